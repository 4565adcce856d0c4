using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TranslationsLib
{
    static class Xml_Serialize
    {
        public static void Write<T>(string fpath, T t)
        {
            var ser = new XmlSerializer(typeof(T));
            // The text goes to a temporary file first, so a failed write leaves the old file whole.
            var tmpPath = fpath + ".tmp";

            try
            {
                using (var fs = new FileStream(tmpPath, FileMode.Create))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        ser.Serialize(sw, t);
                    }
                }
                if (File.Exists(fpath))
                    File.Replace(tmpPath, fpath, null);
                else
                    File.Move(tmpPath, fpath);
            }
            catch (Exception ex)
            {
                // Write errors are printed and passed on to the caller. The temporary file is
                // removed, so a loader reading every file of the folder does not meet it.
                Console.WriteLine(ex.Message);
                if (File.Exists(tmpPath))
                    File.Delete(tmpPath);
                throw;
            }
        }

        /// <summary>
        /// Returns default(T), which is null for classes, on any read or parse error, including a
        /// missing file.
        /// </summary>
        public static T Read<T>(string fpath)
        {
            var ser = new XmlSerializer(typeof(T));

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true
                };
                using (var xr = XmlReader.Create(fpath, settings))
                {
                    return (T)ser.Deserialize(xr);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
