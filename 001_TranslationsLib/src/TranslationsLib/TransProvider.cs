/*
 * Holds one language's namespaces keyed by name and answers key lookups across them. Instance is
 * the active provider: each constructor call replaces it, and TransService and Dictionary_Updater
 * read it. A key is resolved by scanning the namespaces for the first dictionary that contains it.
 * If that gives nothing and Dictionary_Updater has fallback enabled, the fallback language is
 * searched.
 */
using System.Collections.Generic;
using System.Windows;
using TranslationsLib.Properties;

namespace TranslationsLib
{
    public class TransProvider : Dictionary<string, TranslationContainer>
    {
        public string Language;

        public static TransProvider Instance
        {
            get;
            set;
        }

        public TransProvider(string language)
        {
            Language = language;
            // Instance points at the new provider even before it has any namespaces added.
            Instance = this;
        }

        public bool TryGetTranslationValue(string key, out string result)
        {
            result = null;

            if (string.IsNullOrEmpty(key)) { return false; }

            var nameSpace = GetNamespace(key);
            TranslationContainer container;

            if (TryGetValue(nameSpace, out container)) { container.dic.TryGetValue(key, out result); }

            if (string.IsNullOrEmpty(result) && Dictionary_Updater.UseFallBackLanguage)
            {
                Dictionary_Updater.TryGetFallBackValue(key, out result);
            }

            if (string.IsNullOrEmpty(result)) { return false; }

            return true;
        }

        public string GetNamespace(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                foreach (var item in Values)
                {
                    if (item.dic.ContainsKey(key))
                    {
                        return item.Namespace;
                    }
                }
            }
            // This sentinel is also compared against by the indexer and by
            // TransService.ReplaceVal.
            return "No Namespace Included";
        }

        public TranslationContainer GetTransContainer(string key)
        {
            // Throws KeyNotFoundException for an unknown namespace, including the sentinel.
            return base[key];
        }

        public new string this[string key]
        {
            get
            {
                if (key == null) { return ""; }

                var nameSpace = GetNamespace(key);
                string outVal = "No Namespace Included";
                TranslationContainer container;
                if (TryGetValue(nameSpace, out container)) { container.dic.TryGetValue(key, out outVal); }
                // For an unknown key with fallback off, the sentinel text itself is returned. With
                // fallback on, the fallback text is returned if found, else "No translation".
                if (string.IsNullOrEmpty(outVal) || outVal == "No Namespace Included")
                {
                    if (Dictionary_Updater.UseFallBackLanguage)
                    {
                        if (!Dictionary_Updater.TryGetFallBackValue(key, out outVal))
                        {
                            outVal = "No translation";
                        }
                    }
                }

                return outVal;
            }
        }
    }
}
