using System.IO;
using System.Xml.Serialization;
using QuariVik.InternalViews.Data;

namespace QuariVik.InternalViews
{
    /// <summary>
    /// Holds the one TitleHelp the TitlehelpEditor works on, and reads and writes it as XML, one file per key in
    /// the TitleHelp folder of the application data folder.
    /// </summary>
    public class TitleHelpSingleton
    {
        private static readonly TitleHelpSingleton instance = new TitleHelpSingleton();
        private TitleHelp titleHelp = new TitleHelp();

        private TitleHelpSingleton()
        {

        }

        public static TitleHelpSingleton GetInstance()
        {
            return instance;
        }

        public TitleHelp GetTitleHelp()
        {
            return titleHelp;
        }

        public void SetTitleHelp(TitleHelp value)
        {
            titleHelp = value;
        }

        /// <summary>
        /// Loads the TitleHelp saved for the key; for a key with no file yet an empty TitleHelp with that key is
        /// edited.
        /// </summary>
        public void loadData(string key)
        {
            string path = GetFilePath(key);
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    titleHelp = (TitleHelp)new XmlSerializer(typeof(TitleHelp)).Deserialize(stream);
                }
            }
            else
            {
                titleHelp = new TitleHelp();
                titleHelp.Key = key;
            }
        }

        /// <summary>
        /// Writes the TitleHelp under its key, with LastEdited set to now.
        /// </summary>
        public void saveData()
        {
            titleHelp.Update();
            string path = GetFilePath(titleHelp.Key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(TitleHelp)).Serialize(stream, titleHelp);
            }
        }

        private static string GetFilePath(string key)
        {
            return Path.Combine(Config.CommonAPI_AppDataDir, "TitleHelp", key + ".xml");
        }
    }
}
