/*
 * Loads translation XML files into static tables and builds the active TransProvider from them.
 * Each subfolder of AbsolutePath is a language, and each file in it is a namespace named by the
 * text after the last hyphen of its file name. arc maps language to namespace to container, and
 * dicCorrections holds per-language overrides read from a path where "Languages" is replaced by
 * "Corrections". The loaders fill arc. UpdateTransProvider then merges corrections into the
 * current language's containers and installs a new provider, and UpdateSpecialButtons copies the
 * same texts into ApplicationMethods.Translate. Apart from the two-argument loader,
 * CurrentLanguage must already name a language folder before loading, because the provider step
 * indexes arc by it.
 */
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
        /// <summary>
        /// Used by TryGetFallBackValue, and by TransProvider only while UseFallBackLanguage is
        /// true; GetNewNamespace reads LANGUAGE_FALLBACK directly instead.
        /// </summary>
        public static string FallBackLanguage { get; set; } = LANGUAGE_FALLBACK;
        public static bool UseFallBackLanguage { get; set; } = false;
        public const string LANGUAGE_FALLBACK = "english";

        /// <summary>
        /// Language name, then namespace, then parsed container. UpdateTransProvider also adds
        /// namespaces that exist only as corrections, so it can hold more than the files on disk.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TranslationContainer>> arc = new Dictionary<string, Dictionary<string, TranslationContainer>>();
        /// <summary>
        /// Same shape as arc. A language gets an entry only if one of its correction files was
        /// found or GetNewNamespace added a placeholder for it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TranslationContainer>> dicCorrections = new Dictionary<string, Dictionary<string, TranslationContainer>>();

        public static string AbsolutePath { get; set; }
        public static string CurrentLanguage { get; set; }

        /// <summary>
        /// Needs the folder AbsolutePath\CurrentLanguage to exist for GetFiles, and arc to already
        /// hold CurrentLanguage.
        /// </summary>
        private static void UpdateSpecialButtons()
        {
            foreach (var file_path in Directory.GetFiles(Path.Combine(AbsolutePath, CurrentLanguage)))
            {
                ApplicationData.addLanguagePath(file_path);
            }

            // Each file replaced the table, so the keys of every namespace of the language are
            // written into it, with their corrections.
            foreach (var namespace_entry in arc[CurrentLanguage])
            {
                foreach (var trans in namespace_entry.Value.dic)
                {
                    // The indexer overwrites, so a key present in two namespaces ends with the
                    // text of whichever namespace is enumerated later.
                    ApplicationMethods.Translate[trans.Key] = trans.Value;
                }
            }
        }

        /// <summary>
        /// Same load as Dictionary_initializes but with no correction files. Because arc.Add throws
        /// for a language already present, it expects arc to be empty of every folder it finds.
        /// </summary>
        private static void DeserializeDictionary()
        {
            foreach (var path in Directory.EnumerateDirectories(AbsolutePath))
            {
                var namespace_dic = new Dictionary<string, TranslationContainer>();

                foreach (var file_path in Directory.EnumerateFiles(path))
                {
                    var name = Path.GetFileNameWithoutExtension(file_path);

                    // For "app-menu.xml" the name is "app-menu" and ns is "menu". With no hyphen,
                    // LastIndexOf gives -1, so ns is the whole name.
                    var ns = name.Substring(name.LastIndexOf("-") + 1);

                    var container = Xml_Serialize.Read<TranslationContainer>(file_path);

                    container.Namespace = ns;

                    container.RefreshDictionary();

                    // Two files in one folder ending in the same suffix, such as "a-menu" and
                    // "b-menu", give the same ns, and Add throws.
                    namespace_dic.Add(ns, container);
                }
                // For "C:\Data\Languages\german", the last backslash precedes "german", so
                // language is "german". The search skips the path's final character.
                var symbolIndex = path.Substring(0, path.Length - 1).LastIndexOf(@"\") + 1;
                var language = path.Substring(symbolIndex, path.Length - symbolIndex);
                arc.Add(language, namespace_dic);
            }
        }

        public static void Dictionary_initializes(string pathName)
        {
            AbsolutePath = pathName;
            Dictionary_initializes();
        }

        /// <summary>
        /// Full load with corrections for every language folder, followed by a provider rebuild for
        /// CurrentLanguage. The rebuild throws KeyNotFoundException if that language has no folder.
        /// </summary>
        public static void Dictionary_initializes()
        {
            foreach (var directoryPath in Directory.GetDirectories(AbsolutePath))
            {
                var namespace_dic = new Dictionary<string, TranslationContainer>();
                var nameSpaceCorrections = new Dictionary<string, TranslationContainer>();

                foreach (var file_path in Directory.GetFiles(directoryPath))
                {
                    var name = Path.GetFileNameWithoutExtension(file_path);

                    var ns = name.Substring(name.LastIndexOf("-") + 1, name.Length - name.LastIndexOf("-") - 1);

                    // "...\Languages\german\app-menu.xml" becomes
                    // "...\Corrections\german\app-menu.xml". Only names of files present in the
                    // language folder are checked, so a correction file without a matching base
                    // file is not read here.
                    var correctionPath = file_path.Replace("Languages", "Corrections");

                    TranslationContainer correctionContainer = null;

                    if (File.Exists(correctionPath))
                    {
                        correctionContainer = Xml_Serialize.Read<TranslationContainer>(correctionPath);

                        correctionContainer.Namespace = ns;
                    }

                    var container = Xml_Serialize.Read<TranslationContainer>(file_path);

                    if (correctionContainer != null)
                    {
                        var mixedCorrections = new TranslationContainer();

                        // A matching correction is added once per matching base entry, and a
                        // correction absent from the base file once.
                        foreach (var correction in correctionContainer.Trans_List)
                        {
                            foreach (var translation in container.Trans_List)
                            {
                                if (correction.Keyword == translation.Keyword)
                                {
                                    mixedCorrections.Trans_List.Add(correction);

                                    // The base text is overwritten in memory, so the container
                                    // stored below already shows the corrected text.
                                    translation.Text = correction.Text;
                                }
                            }

                            // A correction for a keyword the base file lacks is still kept, and
                            // UpdateTransProvider later appends it as a new entry.
                            if (container.Trans_List.FindIndex(x => x.Keyword == correction.Keyword) == -1)
                            {
                                mixedCorrections.Trans_List.Add(correction);
                            }
                        }
                        nameSpaceCorrections.Add(ns, mixedCorrections);
                    }

                    container.Namespace = ns;

                    container.RefreshDictionary();

                    namespace_dic.Add(ns, container);
                }

                var symbolIndex = directoryPath.Substring(0, directoryPath.Length - 1).LastIndexOf(@"\") + 1;
                var language = directoryPath.Substring(symbolIndex, directoryPath.Length - symbolIndex);
                arc.Add(language, namespace_dic);

                // Languages without correction files get no entry; UpdateTransProvider tests for
                // this with Keys.Contains before indexing.
                if (nameSpaceCorrections.Count != 0)
                {
                    dicCorrections.Add(language, nameSpaceCorrections);
                }
            }

            UpdateTransProvider();

            UpdateSpecialButtons();
        }

        /// <summary>
        /// CurrentLanguage must already be set and loaded. dicCorrections is not cleared, so
        /// corrections from an earlier load still get merged by UpdateTransProvider.
        /// </summary>
        public static void InitializeDictionaryWithoutCorrections()
        {
            UseFallBackLanguage = false;

            DeserializeDictionary();

            UpdateTransProvider();

            UpdateSpecialButtons();
        }

        public static void InitializeDictionaryWithoutCorrections(string language, string fallBackLanguage)
        {
            UseFallBackLanguage = false;

            CurrentLanguage = language;

            // Reset first so a value from an earlier call does not survive when fallBackLanguage
            // is null or empty.
            FallBackLanguage = LANGUAGE_FALLBACK;

            DeserializeDictionary();

            if (!string.IsNullOrEmpty(fallBackLanguage))
            {
                // With fallBackLanguage "french" and no french folder, FallBackLanguage becomes
                // "english" but fallback lookups are still enabled.
                FallBackLanguage = !arc.ContainsKey(fallBackLanguage) ? LANGUAGE_FALLBACK : fallBackLanguage;

                UseFallBackLanguage = true;
            }

            // With language "german" and no german folder, the current language becomes
            // FallBackLanguage, which is "english" unless a loaded fallback was given.
            if (!arc.ContainsKey(CurrentLanguage))
            {
                CurrentLanguage = FallBackLanguage;
            }

            UpdateTransProvider();

            UpdateSpecialButtons();
        }

        /// <summary>
        /// Switches the active language. A language not yet in arc causes a reload of every
        /// language from disk, with corrections.
        /// </summary>
        public static void UpdateTransProvider(string lan)
        {
            // Same language means no rebuild and no subscriber notification.
            if (CurrentLanguage == lan)
            {
                return;
            }
            CurrentLanguage = lan;

            if (!arc.Keys.Contains(CurrentLanguage))
            {
                // Creating the folder makes the new language appear in the reload. For example,
                // switching to "italian" with no folder gives arc["italian"] an empty namespace
                // table, so every lookup misses and falls back only if enabled.
                Directory.CreateDirectory(Path.Combine(AbsolutePath, CurrentLanguage));
                // Both tables are replaced because Dictionary_initializes adds every language
                // again, and Add would throw on keys left from the earlier load.
                arc = new Dictionary<string, Dictionary<string, TranslationContainer>>();
                dicCorrections = new Dictionary<string, Dictionary<string, TranslationContainer>>();

                // This already runs UpdateTransProvider and UpdateSpecialButtons, so on this path
                // both run twice.
                Dictionary_initializes();
            }

            UpdateTransProvider();

            UpdateSpecialButtons();

            TranslationChangedNotifier.NotifySubscribers(null);
        }

        /// <summary>
        /// Builds a provider for CurrentLanguage from arc and dicCorrections. Corrections are
        /// written into arc's own containers, not into copies. It throws KeyNotFoundException if
        /// CurrentLanguage is not in arc.
        /// </summary>
        public static void UpdateTransProvider()
        {
            var provider = new TransProvider(CurrentLanguage);

            for (int i = 0; i < arc[CurrentLanguage].Count; i++)
            {
                // Keys and Values of one Dictionary enumerate in the same order, so index i pairs
                // each namespace with its own container. Both lists are rebuilt on every
                // iteration.
                var keyVal = new KeyValuePair<string, TranslationContainer>(arc[CurrentLanguage].Keys.ToList()[i],
                    arc[CurrentLanguage].Values.ToList()[i]);

                if (dicCorrections.Keys.Contains(CurrentLanguage))
                {
                    if (dicCorrections[CurrentLanguage].Keys.Contains(keyVal.Key))
                    {
                        foreach (var correction in dicCorrections[CurrentLanguage][keyVal.Key].Trans_List)
                        {
                            // On a repeated call, keywords appended earlier are found here and
                            // overwritten with the same text, so no duplicates build up.
                            var translationIndex = keyVal.Value.Trans_List.FindIndex(x => x.Keyword == correction.Keyword);
                            if (translationIndex == -1)
                            {
                                keyVal.Value.Trans_List.Add(new Translation() { Keyword = correction.Keyword, Text = correction.Text });
                            }
                            else
                            {
                                keyVal.Value.Trans_List[translationIndex].Text = correction.Text;
                            }
                        }
                    }
                }

                // RefreshDictionary adds and overwrites entries but never removes them.
                keyVal.Value.RefreshDictionary();

                provider.Add(keyVal.Key, keyVal.Value);
            }
            if (dicCorrections.Keys.Contains(CurrentLanguage))
            {
                var nameSpaceKeys = dicCorrections[CurrentLanguage].Keys;

                foreach (var key in nameSpaceKeys)
                {
                    // Only namespaces with corrections but no base file reach this branch, for
                    // example placeholders created by GetNewNamespace.
                    if (!arc[CurrentLanguage].Keys.Contains(key))
                    {
                        var container = new TranslationContainer() { Namespace = key };

                        foreach (var correction in dicCorrections[CurrentLanguage][key].Trans_List)
                        {
                            container.Trans_List.Add(new Translation() { Keyword = correction.Keyword, Text = correction.Text });
                        }

                        container.RefreshDictionary();

                        // Stored in arc so that later rebuilds treat it as an ordinary namespace
                        // and skip this branch.
                        arc[CurrentLanguage].Add(key, container);

                        provider.Add(key, container);
                    }
                }
            }

            // UpdateAll reads TransProvider.Instance, which already points at provider, the
            // instance the constructor set.
            TransService.UpdateAll();
            TransProvider.Instance = provider;
        }

        /// <summary>
        /// Searches only FallBackLanguage. It returns false when that language is not loaded or the
        /// key is missing.
        /// </summary>
        public static bool TryGetFallBackValue(string key, out string result)
        {
            result = "";

            if (string.IsNullOrEmpty(key)) { return false; }

            Dictionary<string, TranslationContainer> namespaces;

            // Every namespace of the fallback language is searched; the first that holds the key
            // wins.
            if (arc.TryGetValue(FallBackLanguage, out namespaces))
            {
                foreach (var translationContainer in namespaces.Values)
                {
                    // A failed TryGetValue sets result to null, and the loop moves on to the next
                    // namespace.
                    if (translationContainer.dic.TryGetValue(key, out result)) { break; }
                }
            }

            // An entry whose text is empty counts as missing.
            if (string.IsNullOrEmpty(result)) { return false; }

            return true;
        }

        /// <summary>
        /// Finds the namespace holding keyword in the default language. If language lacks that
        /// namespace, it adds a placeholder correction for it, then rebuilds the provider. If the
        /// keyword is unknown, nameSpace is returned unchanged.
        /// </summary>
        internal static string GetNewNamespace(string language, string nameSpace, string keyword)
        {
            // Uses the constant, not FallBackLanguage, and throws if "english" is not in arc;
            // arc[language] below throws likewise for an unloaded language.
            foreach (var ns in arc[LANGUAGE_FALLBACK].Keys)
            {
                foreach (var trans in arc[LANGUAGE_FALLBACK][ns].Trans_List)
                {
                    if (trans.Keyword == keyword)
                    {
                        nameSpace = ns;

                        // break leaves only the inner loop. The outer loop continues, so a keyword
                        // found in several English namespaces ends with the last one.
                        if (arc[language].Keys.Contains(nameSpace)) { break; }

                        if (!dicCorrections.Keys.Contains(language))
                        {
                            dicCorrections.Add(language, new Dictionary<string, TranslationContainer>());
                        }

                        // A placeholder for this namespace already exists, so nothing is added.
                        if (dicCorrections[language].Keys.Contains(nameSpace)) { break; }

                        var container = new TranslationContainer()
                        {
                            Trans_List = new List<Translation>()
                        };
                        container.Trans_List.Add(new Translation() { Keyword = keyword, Text = "No Translation" });
                        container.RefreshDictionary();
                        container.Namespace = nameSpace;
                        dicCorrections[language].Add(nameSpace, container);
                        break;
                    }
                }
            }
            // The rebuild is for CurrentLanguage, whatever language was passed. The placeholder
            // reaches the provider only when the two match, and the rebuild runs even if nothing
            // was added.
            UpdateTransProvider();
            return nameSpace;
        }
    }
}
