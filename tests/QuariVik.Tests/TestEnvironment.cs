using System;
using System.IO;

namespace QuariVik.Tests
{
	/// <summary>
	/// Points the user's application-data folders (HOME and the XDG folders that Mono maps
	/// ApplicationData and LocalApplicationData to) at one temporary folder, before any library
	/// static reads them. Every test that writes through the library touches AppData first.
	/// </summary>
	public static class TestEnvironment
	{
		public static string AppData { get; }

		static TestEnvironment()
		{
			AppData = Path.Combine(Path.GetTempPath(), "QuariVik.Tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(AppData);
			Environment.SetEnvironmentVariable("HOME", AppData);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(AppData, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(AppData, "data"));
		}

		/// <summary>
		/// A new empty folder below AppData.
		/// </summary>
		public static string NewFolder()
		{
			string dir = Path.Combine(AppData, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
