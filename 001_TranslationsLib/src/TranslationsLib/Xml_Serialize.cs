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
            // Deleting first keeps OpenOrCreate from leaving trailing bytes of a longer old file.
            if (File.Exists(fpath))
                File.Delete(fpath);

            try
            {
                using (var fs = new FileStream(fpath, FileMode.OpenOrCreate))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        ser.Serialize(sw, t);
                    }
                }
            }
            catch (Exception ex)
            {
                // Write errors are only printed; the caller is not told.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns default(T), which is null for classes, on any read or parse error, including a
        /// missing file.
        /// </summary>
        public static T Read<T>(string fpath)
        {
            var ser = new XmlSerializer(typeof(T));

            T t;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true
                };
                using (var xr = XmlReader.Create(fpath, settings))
                {
                    t = (T)ser.Deserialize(xr);

                    return t;
                }
            }
            catch (Exception)
            {
                t = default(T);

                return t;
            }
        }
    }
}
