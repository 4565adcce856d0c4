/*
 * Exposes a per-user application-data folder path, built once when the class is first used.
 */
using System;
using System.IO;

namespace QuariVik
{
	public static class Config
	{
		private static string _appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuariVik_DATA");

		public static string CommonAPI_AppDataDir { get { return _appDataDir; } }
	}
}
