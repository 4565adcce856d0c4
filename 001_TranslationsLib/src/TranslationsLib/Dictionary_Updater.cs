using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZZApplicationSpecific;
using QuariVik;

namespace TranslationsLib
{
    public static class Dictionary_Updater
    {
        public static string FallBackLanguage { get; set; } = LANGUAGE_FALLBACK;
        public static bool UseFallBackLanguage { get; set; } = false;
        public const string LANGUAGE_FALLBACK = "english";

        /// <summary>
        /// Language name, then namespace, then container. Filled only by Add, so a second
        /// initialization without clearing throws on a duplicate language.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TranslationContainer>> arc = new Dictionary<string, Dictionary<string, TranslationContainer>>();
        public static Dictionary<string, Dictionary<string, TranslationContainer>> dicCorrections = new Dictionary<string, Dictionary<string, TranslationContainer>>();

        public static string AbsolutePath { get; set; }
        public static string CurrentLanguage { get; set; }

        private static void UpdateSpecialButtons()
        {
            // Every file in the current language folder is registered as a language path.
            foreach (var file_path in Directory.GetFiles(Path.Combine(AbsolutePath, CurrentLanguage)))
            {
                ApplicationData.addLanguagePath(file_path);
            }

            // Each file replaced the table, so the keys of every namespace of the language are
            // written into it, with their corrections.
            foreach (var st_dic in arc[CurrentLanguage])
            {
                foreach (var trans in st_dic.Value.dic)
                {
                    ApplicationMethods.Translate[trans.Key] = trans.Value;
                }
            }
        }

        private static void SerializeDictionary()
        {
            foreach (var path in Directory.EnumerateDirectories(AbsolutePath))
            {
                var namespace_dic = new Dictionary<string, TranslationContainer>();

                foreach (var file2 in Directory.EnumerateFiles(path))
                {
                    var ns = Path.GetFileNameWithoutExtension(file2);

                    // File names of the form "prefix-ns" give the namespace "ns". Without a dash
                    // the whole name is used, because LastIndexOf returns -1.
                    var nss = ns.Substring(ns.LastIndexOf("-") + 1);

                    // Read returns null on a parse failure, so the next line then throws.
                    var st = Xml_Serialize.Read<TranslationContainer>(file2);

                    st.Namespace = nss;

                    st.RefreshDictionary();

                    namespace_dic.Add(nss, st);
                }
                // Drops one trailing character before searching so a trailing backslash is
                // ignored. With "C:\\Lang\\german" the folder name is "german".
                var symbolIndex = path.Substring(0, path.Length - 1).LastIndexOf(@"\") + 1;
                var CurrentLanguage = path.Substring(symbolIndex, path.Length - symbolIndex);
                arc.Add(CurrentLanguage, namespace_dic);
            }
        }

        public static void Dictionary_initializes(string pathName)
        {
            AbsolutePath = pathName;
            Dictionary_initializes();
        }

        public static void Dictionary_initializes()
        {
            foreach (var directoryPath in Directory.GetDirectories(AbsolutePath))
            {
                var namespace_dic = new Dictionary<string, TranslationContainer>();
                var nameSpaceCorrections = new Dictionary<string, TranslationContainer>();

                foreach (var file1 in Directory.GetFiles(directoryPath))
                {
                    var name = Path.GetFileNameWithoutExtension(file1);

                    var ns = name.Substring(name.LastIndexOf("-") + 1, name.Length - name.LastIndexOf("-") - 1);

                    // Corrections mirror the language tree: the path segment "Languages" is
                    // swapped for "Corrections", so the base path must contain that word.
                    var newPath = file1.Replace("Languages", "Corrections");

                    TranslationContainer stCorrection = null;

                    if (File.Exists(newPath))
                    {
                        stCorrection = Xml_Serialize.Read<TranslationContainer>(newPath);

                        stCorrection.Namespace = ns;
                    }

                    var st = Xml_Serialize.Read<TranslationContainer>(file1);

                    if (stCorrection != null)
                    {
                        var st_correctMix = new TranslationContainer();

                        // A matching correction is added once per matching base entry, and a
                        // correction absent from the base file once.
                        foreach (var corrections in stCorrection.Trans_List)
                        {
                            foreach (var translation in st.Trans_List)
                            {
                                if (corrections.Keyword == translation.Keyword)
                                {
                                    st_correctMix.Trans_List.Add(corrections);

                                    // Corrections are written into the base list here, and again
                                    // by UpdateTransProvider from the stored mix.
                                    translation.Text = corrections.Text;
                                }
                            }

                            if (st.Trans_List.FindIndex(x => x.Keyword == corrections.Keyword) == -1)
                            {
                                st_correctMix.Trans_List.Add(corrections);
                            }
                        }
                        nameSpaceCorrections.Add(ns, st_correctMix);
                    }

                    st.Namespace = ns;

                    st.RefreshDictionary();

                    namespace_dic.Add(ns, st);
                }

                var symbolIndex = directoryPath.Substring(0, directoryPath.Length - 1).LastIndexOf(@"\") + 1;
                var CurrentLanguage = directoryPath.Substring(symbolIndex, directoryPath.Length - symbolIndex);
                arc.Add(CurrentLanguage, namespace_dic);

                if (nameSpaceCorrections.Count != 0)
                {
                    dicCorrections.Add(CurrentLanguage, nameSpaceCorrections);
                }
            }

            // Builds the provider and pushes texts to bound elements before the special buttons
            // are refreshed.
            UpdateTransProvider();

            UpdateSpecialButtons();
        }

        public static void InitializeDictionaryWithoutCorrections()
        {
            UseFallBackLanguage = false;

            SerializeDictionary();

            UpdateTransProvider();

            UpdateSpecialButtons();
        }

        public static void InitializeDictionaryWithoutCorrections(string language, string fallBackLanguage)
        {
            UseFallBackLanguage = false;

            CurrentLanguage = language;

            // The fallback is reset to the default first; the fallBackLanguage argument is used
            // only if that folder was loaded, otherwise the default stays.
            FallBackLanguage = LANGUAGE_FALLBACK;

            SerializeDictionary();

            if (!string.IsNullOrEmpty(fallBackLanguage))
            {
                FallBackLanguage = !arc.ContainsKey(fallBackLanguage) ? LANGUAGE_FALLBACK : fallBackLanguage;

                UseFallBackLanguage = true;
            }

            // An unknown language switches to the fallback, so arc must contain that key or
            // UpdateTransProvider throws.
            if (!arc.ContainsKey(CurrentLanguage))
            {
                CurrentLanguage = FallBackLanguage;
            }

            UpdateTransProvider();

            UpdateSpecialButtons();
        }

        public static void UpdateTransProvider(string lan)
        {
            if (CurrentLanguage == lan)
            {
                return;
            }
            CurrentLanguage = lan;

            // An unknown language gets an empty folder created, and everything is reloaded from
            // disk with cleared caches.
            if (!arc.Keys.Contains(CurrentLanguage))
            {
                Directory.CreateDirectory(Path.Combine(AbsolutePath, CurrentLanguage));
                arc = new Dictionary<string, Dictionary<string, TranslationContainer>>();
                dicCorrections = new Dictionary<string, Dictionary<string, TranslationContainer>>();

                Dictionary_initializes();
            }

            UpdateTransProvider();

            UpdateSpecialButtons();

            // A null key notifies subscribers that all texts changed.
            TranslationChangedNotifier.NotifySubscribers((string)null);
        }

        public static void UpdateTransProvider()
        {
            // The new provider becomes Instance immediately through its constructor, before any
            // namespaces are added.
            var transPr = new TransProvider(CurrentLanguage);

            for (int i = 0; i < arc[CurrentLanguage].Count; i++)
            {
                // Rebuilds the key and value lists every iteration; pairs match by index because
                // both come from the same dictionary.
                var keyVal = new KeyValuePair<string, TranslationContainer>(arc[CurrentLanguage].Keys.ToList()[i],
                    arc[CurrentLanguage].Values.ToList()[i]);

                if (dicCorrections.Keys.Contains(CurrentLanguage))
                {
                    if (dicCorrections[CurrentLanguage].Keys.Contains(keyVal.Key))
                    {
                        foreach (var corrections in dicCorrections[CurrentLanguage][keyVal.Key].Trans_List)
                        {
                            var stIndex = keyVal.Value.Trans_List.FindIndex(x => x.Keyword == corrections.Keyword);
                            if (stIndex == -1)
                            {
                                keyVal.Value.Trans_List.Add(new Translation() { Keyword = corrections.Keyword, Text = corrections.Text });
                            }
                            else
                            {
                                keyVal.Value.Trans_List[stIndex].Text = corrections.Text;
                            }
                        }
                    }
                }

                keyVal.Value.RefreshDictionary();

                transPr.Add(keyVal.Key, keyVal.Value);
            }
            if (dicCorrections.Keys.Contains(CurrentLanguage))
            {
                var nameSpaceKeys = dicCorrections[CurrentLanguage].Keys;

                foreach (var key in nameSpaceKeys)
                {
                    // Correction namespaces with no base file become new containers and are also
                    // stored in arc.
                    if (!arc[CurrentLanguage].Keys.Contains(key))
                    {
                        var st = new TranslationContainer() { Namespace = key };

                        foreach (var corrections in dicCorrections[CurrentLanguage][key].Trans_List)
                        {
                            st.Trans_List.Add(new Translation() { Keyword = corrections.Keyword, Text = corrections.Text });
                        }

                        st.RefreshDictionary();

                        arc[CurrentLanguage].Add(key, st);

                        transPr.Add(key, st);
                    }
                }
            }

            // UpdateAll reads TransProvider.Instance, which already points at transPr, the
            // instance the constructor set.
            TransService.UpdateAll();
            TransProvider.Instance = transPr;
        }

        public static bool TryGetFallBackValue(string key, out string result)
        {
            result = "";

            if (string.IsNullOrEmpty(key)) { return false; }

            Dictionary<string, TranslationContainer> dicVal;

            // Every namespace of the fallback language is searched; the first that holds the key
            // wins.
            if (arc.TryGetValue(FallBackLanguage, out dicVal))
            {
                foreach (var translationContainer in dicVal.Values)
                {
                    if (translationContainer.dic.TryGetValue(key, out result)) { break; }
                }
            }

            if (string.IsNullOrEmpty(result)) { return false; }

            return true;
        }

        /// <summary>
        /// Finds the namespace holding SetKeyword in the default language. If la lacks that
        /// namespace, it adds a placeholder correction for it, then rebuilds the provider. If the
        /// keyword is unknown, Setns is returned unchanged.
        /// </summary>
        internal static string GetNewNamespace(string la, string Setns, string SetKeyword)
        {
            var fallBackLanguage = LANGUAGE_FALLBACK;

            // break leaves only the inner loop; later namespaces are still scanned.
            foreach (var ns in arc[fallBackLanguage].Keys)
            {
                foreach (var trans in arc[fallBackLanguage][ns].Trans_List)
                {
                    if (trans.Keyword == SetKeyword)
                    {
                        Setns = ns;

                        if (arc[la].Keys.Contains(Setns)) { break; }

                        if (!dicCorrections.Keys.Contains(la))
                        {
                            var nameSpaceCorrections = new Dictionary<string, TranslationContainer>();
                            dicCorrections.Add(la, nameSpaceCorrections);
                        }

                        if (dicCorrections[la].Keys.Contains(Setns)) { break; }

                        var st = new TranslationContainer()
                        {
                            Trans_List = new List<Translation>()
                        };
                        st.Trans_List.Add(new Translation() { Keyword = SetKeyword, Text = "No Translation" });
                        st.RefreshDictionary();
                        st.Namespace = Setns;
                        dicCorrections[la].Add(Setns, st);
                        break;
                    }
                }
            }
            UpdateTransProvider();
            return Setns;
        }
    }
}
