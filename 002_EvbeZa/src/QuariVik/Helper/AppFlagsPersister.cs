using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace QuariVik.Helper
{
	/// <summary>
	/// Serializable class for the XML document
	/// </summary>
	[XmlRoot("AppFlags")]
	public class AppFlags_XML
	{
		[XmlArray("flags"), XmlArrayItem("flag")]
		public List<AppFlags_Flag_XML> Flags;

		public AppFlags_XML()
		{
			this.Flags = new List<AppFlags_Flag_XML>();
		}
	}
	/// <summary>
	/// Serializable class for a flag element
	/// </summary>
	[XmlRoot("Flag")]
	public class AppFlags_Flag_XML
	{
		/// <summary>
		/// Flag ids are matched with exact, case-sensitive string comparison.
		/// </summary>
		[XmlAttribute("id")]
		public string ID = null;
		[XmlText]
		public string Value = null;
	}
	/// <summary>
	/// This class is meant to save various configurations (=flags) that belong to one specific application
	/// in a small file for simple and quick saving. The intention of it is not about saving multi MB of data.
	/// A single application / component should create one instance of this class to save its flags.
	/// </summary>
	public class AppFlagsPersister
	{
		/// <summary>
		/// Returns the file path where the file will be at (not created until the person is actually saving)
		/// </summary>
		public static string GetFilePathForApp(string appname)
		{
			// The application folder is not created here; SetFlagInternal creates it on the first
			// save.
			return Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				appname, "flags.xml"
				);
		}

		/// <summary>
		/// Culture-info that is used to parse numbers from and to strings/serialization
		/// </summary>
		private static CultureInfo _Culture { get { return CultureInfo.InvariantCulture; } }
		/// <summary>
		/// Internal method that is called when a flag is supposed to be set
		/// </summary>
		private static bool SetFlagInternal(string file, string id, string value, bool throwEx)
		{
			// Read existing data from disk using an external XML file
			XmlSerializer serializer = new XmlSerializer(typeof(AppFlags_XML));
			// Every set reads the whole file, changes one flag and rewrites the file; concurrent
			// writers can overwrite each other's flags.
			AppFlags_XML data = null;
			bool create = false, existed = false;
			try
			{
				if (System.IO.File.Exists(file))
				{
					byte[] data_raw = System.IO.File.ReadAllBytes(file);
					existed = true;
					using (MemoryStream stream = new MemoryStream(data_raw))
					{
						data = (AppFlags_XML)serializer.Deserialize(stream);
					}
				}
				else
				{
					create = true;
				}
			}
			catch (Exception ex)
			{
				// A file that exists but cannot be read or parsed is replaced by a new file
				// holding only this flag, so all earlier flags are lost.
				if (existed)
				{
					// Existing file failed to open or serialize -> we are going to create a new file
					create = true;
				}
				else throw ex; // Unknown error that we shall not recover
			}

			if (create)
			{
				data = new AppFlags_XML();
			}

			// Set new data
			bool replaced = false;
			foreach (var flag in data.Flags)
			{
				// Only the first flag with this id is updated; later duplicates keep their old
				// values.
				if (flag.ID == id)
				{
					flag.Value = value;
					replaced = true;
					break;
				}
			}
			if (!replaced)
			{
				data.Flags.Add(new AppFlags_Flag_XML() { ID = id, Value = value });
			}

			// Save to file
			try
			{
				// File.Create truncates the file first, so a failure while serializing can leave
				// it empty or partial; the next set then starts over.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
				using (var stream = System.IO.File.Create(file))
				{
					serializer.Serialize(stream, data);
				}
			}
			catch (Exception ex)
			{
				if (throwEx) throw ex;
				else return false;
			}

			// Done
			return true;
		}
		/// <summary>
		/// Gets the internal untyped value. If the internal value doesnt exist, it returns false
		/// and sets the output to null, else the internal value is written to the output.
		/// </summary>
		private bool GetFlagInternal(string file, string id, out string value, bool throwEx)
		{
			// value stays null on every path that returns false.
			value = null;

			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(AppFlags_XML));
				AppFlags_XML data = null;

				// Get content from file
				using (FileStream stream = System.IO.File.OpenRead(file))
				{
					// A missing file makes OpenRead throw, which counts as not found when throwEx
					// is false and is rethrown as-is when it is true.
					data = (AppFlags_XML)serializer.Deserialize(stream);
				}

				// Check if flag available
				foreach (var flag in data.Flags)
				{
					if (flag.ID == id)
					{
						value = flag.Value;
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				if (throwEx) throw ex;
				else return false;
			}

			// Flag not found!
			if (throwEx) throw new AppFlagNotFoundException(id);
			else return false;
		}

		/// <summary>
		/// Initializes a new persister class that will be working on the given file
		/// </summary>
		/// <param name="file"></param>
		public AppFlagsPersister(string file)
		{
			this.File = file;
		}
		/// <summary>
		/// Gets the file that is currently used for saving / reading.
		/// </summary>
		public string File { get; }

		public bool GetFlag_bool(string id)
		{
			// On a flag that is not found this throws AppFlagNotFoundException; Parse then throws
			// FormatException on a bad value.
			GetFlagInternal(this.File, id, out var value, true);
			return bool.Parse(value);
		}
		public bool TryGetFlag_bool(string id, out bool value)
		{
			value = false;
			bool found = GetFlagInternal(this.File, id, out var value_raw, false);
			if (found)
			{
				// bool.TryParse accepts "True" and "False" in any case, as written by
				// SetFlag_bool.
				return bool.TryParse(value_raw, out value);
			}
			else return false;
		}

		public int GetFlag_int(string id)
		{
			GetFlagInternal(this.File, id, out var value, true);
			return int.Parse(value, NumberStyles.Integer, _Culture);
		}
		public bool TryGetFlag_int(string id, out int value)
		{
			value = 0;
			bool found = GetFlagInternal(this.File, id, out var value_raw, false);
			if (found)
			{
				return int.TryParse(value_raw, NumberStyles.Integer, _Culture, out value);
			}
			else return false;
		}

		public double GetFlag_double(string id)
		{
			GetFlagInternal(this.File, id, out var value, true);
			// NumberStyles.Float with the invariant culture matches the dot decimal separator
			// written by SetFlag_double, whatever the user's locale.
			return double.Parse(value, NumberStyles.Float, _Culture);
		}
		public bool TryGetFlag_double(string id, out double value)
		{
			value = 0;
			bool found = GetFlagInternal(this.File, id, out var value_raw, false);
			if (found)
			{
				return double.TryParse(value_raw, NumberStyles.Float, _Culture, out value);
			}
			else return false;
		}

		public float GetFlag_float(string id)
		{
			GetFlagInternal(this.File, id, out var value, true);
			return float.Parse(value, NumberStyles.Float, _Culture);
		}
		public bool TryGetFlag_float(string id, out float value)
		{
			value = 0;
			bool found = GetFlagInternal(this.File, id, out var value_raw, false);
			if (found)
			{
				return float.TryParse(value_raw, NumberStyles.Float, _Culture, out value);
			}
			else return false;
		}

		public DateTime GetFlag_DateTime(string id)
		{
			GetFlagInternal(this.File, id, out var value, true);
			var binaryValue = long.Parse(value, NumberStyles.Integer, _Culture);
			// The stored number is the ToBinary form, which keeps the DateTimeKind with the ticks,
			// not a plain tick count.
			return DateTime.FromBinary(binaryValue);
		}
		public bool TryGetFlag_DateTime(string id, out DateTime value)
		{
			// Starting from default(DateTime).ToBinary() makes the output default(DateTime)
			// whenever lookup or parsing fails.
			long binaryValue = default(DateTime).ToBinary();
			bool found = GetFlagInternal(this.File, id, out var value_raw, false);
			// long.TryParse sets binaryValue to 0 when it fails, which still decodes to
			// default(DateTime).
			found = found && long.TryParse(value_raw, NumberStyles.Integer, _Culture, out binaryValue);
			value = DateTime.FromBinary(binaryValue);
			return found;
		}

		public string GetFlag_string(string id)
		{
			GetFlagInternal(this.File, id, out var value, true);
			return value;
		}
		public bool TryGetFlag_string(string id, out string value)
		{
			return GetFlagInternal(this.File, id, out value, false);
		}

		public void SetFlag_string(string id, string strval)
		{
			SetFlagInternal(this.File, id, strval, true);
		}
		public void SetFlag_bool(string id, bool value)
		{
			string strval = value.ToString(_Culture);
			SetFlagInternal(this.File, id, strval, true);
		}
		public void SetFlag_int(string id, int value)
		{
			string strval = value.ToString(_Culture);
			SetFlagInternal(this.File, id, strval, true);
		}
		public void SetFlag_float(string id, float value)
		{
			// G9 and G17 keep every digit, so a stored value comes back unchanged.
			string strval = value.ToString("G9", _Culture);
			SetFlagInternal(this.File, id, strval, true);
		}
		public void SetFlag_double(string id, double value)
		{
			string strval = value.ToString("G17", _Culture);
			SetFlagInternal(this.File, id, strval, true);
		}
		public void SetFlag_DateTime(string id, DateTime value)
		{
			// ToBinary keeps the Kind, so a local time comes back as local and a UTC time as UTC.
			var binaryValue = value.ToBinary();
			string strval = binaryValue.ToString(_Culture);
			SetFlagInternal(this.File, id, strval, true);
		}
	}
	/// <summary>
	/// Exception that indicates that there was an error while setting / getting a flag.
	/// </summary>
	public class AppFlagNotFoundException : Exception
	{
		/// <summary>
		/// Gets the ID of the flag that couldnt be found
		/// </summary>
		public string FlagID { get; }
		/// <summary>
		/// Creates a new instance of the exception class
		/// </summary>
		public AppFlagNotFoundException(string id)
		{
			this.FlagID = id;
		}
	}
}
