/*
 * Holds static configuration for icon lookup, translations and brand colors. Registering an icon
 * folder or an assembly icon location appends it and rescans every registered folder into
 * ApplicationMethods.IconFiles, while assembly icons are kept for ApplicationMethods to search
 * lazily. Setting the language path rebuilds ApplicationMethods.Translate from an XML file and the
 * files it includes. setBrandColors finds the main resource dictionary among the application's
 * merged dictionaries. It then overrides, at application level, each brush or color in the brushes
 * dictionary that currently equals the brand or disabled brand color.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ZZApplicationSpecific;
using System.Windows;

using System.Windows.Media;

namespace ZZApplicationSpecific
{
    public static class ApplicationData
    {
        
        /// <summary>
        /// AppDataFullPath stays null until this is set; after that it combines the user's roaming
        /// application data folder with this name.
        /// </summary>
        public static string AppDataDirectoryName = null;

        public static string AppDataFullPath
        {
            get
            {
                if (AppDataDirectoryName != null)
                {
                    return Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            AppDataDirectoryName);
                }
                return null;
            }
        }

        private static List<string> IconPaths { get; set; }

        public static string ToothSelectionControlColorsDictionaryPath = null;

        private static string LanguagePath { get; set; }
        private static List<AssemblyIconInfo> AssemblyIcons { get; set; }

        /// <summary>
        /// Rebuilds the file list from scratch on each call, recursing into subfolders and taking
        /// every file regardless of extension. Folders that do not exist are skipped, and with no
        /// registered paths the list ends up empty rather than null.
        /// </summary>
        private static void GetAllIconFiles()
        {

            ApplicationMethods.IconFiles = new List<FileInfo>();

            if (getIconPaths() != null)
            {
                foreach (string iconpath in getIconPaths())
                {
                    if (Directory.Exists(iconpath))
                    {
                        DirectoryInfo diricon = new DirectoryInfo(iconpath);
                        ApplicationMethods.IconFiles.AddRange(diricon.EnumerateFiles("*.*", SearchOption.AllDirectories));
                    }
                }
            }


        }


        public static List<string> getIconPaths()
        {
            return IconPaths;
        }

        public static List<AssemblyIconInfo> getAssemblyIcons()
        {
            return AssemblyIcons;
        }

        public static void addToIconPaths(string path)
        {
            if (IconPaths == null)
            {
                IconPaths = new List<string>();
            }
            IconPaths.Add(path);
            GetAllIconFiles();

        }

        public static void addToAssemblyIcons(System.Reflection.Assembly assem, string iconpath_separated_by_dot)
        {
            if (AssemblyIcons == null)
            {
                AssemblyIcons = new List<AssemblyIconInfo>();
            }
            AssemblyIcons.Add(new AssemblyIconInfo(assem, iconpath_separated_by_dot));
            // The rescan refreshes only the folder file list; assembly resources are read later by
            // AssemblyIconInfo.
            GetAllIconFiles();

        }

        #region Language



        public static string getLanguagePath()
        {
            return LanguagePath;
        }

        /// <summary>
        /// Replaces any earlier path and discards all previously loaded translations; a null or
        /// empty path leaves an empty dictionary.
        /// </summary>
        public static void addLanguagePath(string path)
        {
            LanguagePath = path;

            GetAllLanguageFiles();

        }

        private static void GetAllLanguageFiles()
        {
            ApplicationMethods.Translate = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(getLanguagePath()))
            {
                getAllTranslations(getLanguagePath());
            }
        }

        /// <summary>
        /// A file's own entries are added before its includes are read, and a keyword already
        /// present is never overwritten, so the first definition met wins. Example: if main.xml
        /// defines Save and includes extra.xml, which also defines Save, the text from main.xml is
        /// kept. Include names are resolved relative to the including file's folder.
        /// </summary>
        private static void getAllTranslations(string path)
        {
            TranslationContainer trans;
            using (FileStream stream = new FileStream(path,
                FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TranslationContainer));

                trans = (TranslationContainer)serializer.Deserialize(stream);
                stream.Close();
            }
            if (trans != null)
            {
                foreach (var translation in trans.Translations)
                {
                    if (!ApplicationMethods.Translate.Keys.Contains(translation.Keyword))
                    {
                        ApplicationMethods.Translate.Add(translation.Keyword, translation.Text);
                    }
                }

                foreach (var include in trans.IncludeFiles)
                {
                    getAllTranslations(Path.Combine(Path.GetDirectoryName(path), include));
                }

            }

        }



        #endregion

        #region Brushes
        /// <summary>
        /// Depth-first search for the first dictionary whose Source ends with the main resources
        /// component path, compared case-insensitively. It checks the given dictionary, then each
        /// merged dictionary and its own merged dictionaries in order, and returns null when none
        /// match.
        /// </summary>
        static ResourceDictionary getResourceDictionary(ResourceDictionary topDic)
        {
            string MainResourceFileName = "QuariVik;component/Resources/MainResources.xaml".ToLowerInvariant();

            if (topDic.Source?.ToString().ToLower().EndsWith(MainResourceFileName) ?? false)
            {
                return topDic;
            }
            else
            {
                foreach (ResourceDictionary d in topDic.MergedDictionaries)
                {
                    var s = d.Source?.ToString().ToLower();
                    if (d.Source?.ToString().ToLower().EndsWith(MainResourceFileName) ?? false)
                    {
                        return d;
                    }
                    var subd = getResourceDictionary(d);
                    if (subd != null && subd.Source.ToString().ToLower().EndsWith(("QuariVik;component/Resources/MainResources.xaml".ToLower())))
                    {
                        return subd;
                    }
                }
            }
            return null;
        }

        public static void setBrandColors(System.Windows.Media.Color BrandColor, System.Windows.Media.Color DisabledBrandColor)
        {

            var AMainResource = getResourceDictionary(Application.Current.Resources);
            if (AMainResource == null) { return; }

            // Source is compared against the relative path exactly as written in the merged
            // dictionary declaration, ignoring case.
            var myColorBrushes = AMainResource.MergedDictionaries.Where(res => res.Source.ToString().ToLower() == "common/brushes.xaml".ToLower()).FirstOrDefault();
            // A fresh Button resolves these keys through the normal lookup chain, which reaches
            // the application resources, so this yields the brand colors currently in effect.
            System.Windows.Media.Color MyBrandColor = (System.Windows.Media.Color)(new System.Windows.Controls.Button().FindResource("BrandColor"));
            System.Windows.Media.Color MyDisabledBrandColor = (System.Windows.Media.Color)(new System.Windows.Controls.Button().FindResource("DisabledBrandColor"));
            int ind = 0;
            // Example: if BrandColor is currently #FF0078D7 and a key in the brushes dictionary
            // holds a SolidColorBrush of #FF0078D7, that key is set at application level to a new
            // brush of the supplied BrandColor. Entries of any other type or color are left alone.
            foreach (var key in myColorBrushes.Keys)
            {
                if (myColorBrushes[key].GetType() == typeof(System.Windows.Media.SolidColorBrush))
                {
                    System.Windows.Media.Color color = ((System.Windows.Media.SolidColorBrush)myColorBrushes[key]).Color;

                    if (color.Equals(MyBrandColor))
                    {
                        // Writing to the application dictionary instead of the merged one works
                        // because keys defined directly in a dictionary are found before those in
                        // its merged dictionaries, so dynamic references pick up the new brush.
                        Application.Current.Resources[key] = new System.Windows.Media.SolidColorBrush(BrandColor);
                    }
                    else if (color.Equals(MyDisabledBrandColor))
                    {
                        Application.Current.Resources[key] = new System.Windows.Media.SolidColorBrush(DisabledBrandColor);
                    }


                }
                else if (myColorBrushes[key].GetType() == typeof(System.Windows.Media.Color))
                {
                    System.Windows.Media.Color color = (System.Windows.Media.Color)myColorBrushes[key];

                    if (color.Equals(MyBrandColor))
                    {
                        Application.Current.Resources[key] = BrandColor;
                    }
                    else if (color.Equals(MyDisabledBrandColor))
                    {
                        Application.Current.Resources[key] = DisabledBrandColor;
                    }
                }
                ind++;
            }
        }
        #endregion
    }

    #region Xml Translation
    /// <summary>
    /// Expected XML: a TranslationContainer root with a Translations element of Translation items,
    /// each holding Keyword and Text elements, plus an IncludeFiles element of IncludeFile names.
    /// </summary>
    [XmlRoot]
    public class TranslationContainer
    {
        [XmlArray]
        [XmlArrayItem("Translation")]
        public List<KeyAndValue> Translations { get; set; }
        [XmlArray]
        [XmlArrayItem("IncludeFile")]
        public List<string> IncludeFiles { get; set; }
    }

    public class KeyAndValue
    {

        [XmlElement]
        public string Keyword { get; set; }
        [XmlElement]
        public string Text { get; set; }
    }


    #endregion


}
