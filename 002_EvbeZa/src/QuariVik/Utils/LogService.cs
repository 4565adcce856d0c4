/*
 * Collects log text in one static string and writes it to a file on Save. The folder and file name
 * start as fixed values under local application data, and SetLogSavePath replaces them for the
 * next Save. AppendLine puts its newline before the text, so the log starts with an empty line.
 */
using System;
using System.IO;

namespace QuariVik.Utils
{
	public static class LogService
	{
		private static string _logSaveDir;
		private static string _logSaveFname;
		private static string _log;

		static LogService()
		{
			// Build path to AppData directory
			_logSaveDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DentalDB");

			// Set log file name
			_logSaveFname = "dentaldb_log.log";
		}

		public static string LogSaveDir
		{
			get { return _logSaveDir; }
		}

		public static string LogSaveFname
		{
			get { return _logSaveFname;  }
		}

		public static string Log
		{
			get { return _log;  }
		}

		public static void SetLogSavePath(string dir, string fname)
		{
			_logSaveDir = dir;
			_logSaveFname = fname;
		}

		public static void AppendLine(string str)
		{
			if (_log == null)
				_log = "";

			_log += "\n" + str;
		}

		public static void Append(string str)
		{
			if (_log == null)
				_log = "";

			_log += str;
		}

		public static void Clear()
		{
			_log = "";
		}

		/// <summary>
		/// File.Create overwrites any earlier file, so each save holds the whole current log, and a
		/// log that is still null gives an empty file; every failure is swallowed.
		/// </summary>
		public static void Save()
		{
			try
			{
				// Create AppData directory if not exist
				if (!Directory.Exists(_logSaveDir))
					Directory.CreateDirectory(_logSaveDir);

				// Write the log file to AppData directory
				var fs = File.Create(Path.Combine(_logSaveDir, _logSaveFname));
				using (var sw = new StreamWriter(fs))
				{
					sw.Write(Log);
				}
				fs.Close();
				fs.Dispose();
			}
			catch { }
		}

	}
}
