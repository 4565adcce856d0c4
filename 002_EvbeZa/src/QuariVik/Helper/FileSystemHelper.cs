using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuariVik.Helper
{
	/// <summary>
	/// Checks of a path typed or chosen in a FileSystemSelectorButton.
	/// </summary>
	public static class FileSystemHelper
	{
		/// <summary>
		/// The characters of the path that no path may hold, each once, in order of appearance; for a file selector
		/// the file name (the part after the last separator) is also checked for characters no file name may hold.
		/// None means the path is valid.
		/// </summary>
		public static IEnumerable<char> GetInvalidCharsInPath(string path, bool isFileSelector)
		{
			char[] invalidPathChars = Path.GetInvalidPathChars();
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			int fileNameStart = isFileSelector ? path.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1 : path.Length;
			List<char> invalid = new List<char>();
			for (int i = 0; i < path.Length; i++)
			{
				bool bad = invalidPathChars.Contains(path[i]) || (i >= fileNameStart && invalidFileNameChars.Contains(path[i]));
				if (bad && !invalid.Contains(path[i]))
				{
					invalid.Add(path[i]);
				}
			}
			return invalid;
		}

		/// <summary>
		/// true when a file or a directory is found at the path
		/// </summary>
		public static bool PathExists(string path)
		{
			return File.Exists(path) || Directory.Exists(path);
		}
	}
}
