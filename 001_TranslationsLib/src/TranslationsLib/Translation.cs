/*
 * Defines the XML shape of a translation file, a list of keyword and text pairs, and the lookup
 * table built from it. After deserializing, callers set Namespace and call RefreshDictionary to
 * fill dic, which XmlSerializer ignores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TranslationsLib
{
    [Serializable]
    public class Translation
    {
        public string Keyword
        {
            get;set;
        }

        public string Text
        {
            get;set;
        }
    }

    [XmlRoot("TranslationContainer")]
    public class TranslationContainer
    {
        [XmlArray("Translations")]
        public List<Translation> Trans_List = new List<Translation>();

        [NonSerialized]
        [XmlIgnore]
        public Dictionary<string, string> dic = new Dictionary<string, string>();

        [NonSerialized]
        [XmlIgnore]
        public string Namespace;

        /// <summary>
        /// Keyword and Text must not be null, because both are trimmed. Later duplicate keywords
        /// overwrite earlier ones, and keys already in dic are kept.
        /// </summary>
        public void RefreshDictionary()
        {
            foreach (var translation in Trans_List)
            {
                string key = translation.Keyword.Trim();
                string text = FinalizeTranslation(translation.Text);

                if (dic.Keys.Contains(key))
                {
                    dic[key] = text;
                }
                else
                {
                    dic.Add(key, text);
                }
            }
        }

        /// <summary>
        /// Real line breaks and tabs are dropped, then the two-character escapes become control
        /// characters. For example, "Save" followed by a line break and then "file\nnow", where \n
        /// is written as a backslash and n, becomes "Save", then "file", then a newline, then
        /// "now".
        /// </summary>
        private string FinalizeTranslation(string text)
        {
            text = text.Trim().Replace("\n", "").Replace("\t", "").Replace("\r", "");
            if (text.Contains("\\n"))
            {
                text = text.Replace("\\n", ("\n"));
            }
            if (text.Contains("\\t"))
            {
                text = text.Replace("\\t", ("\t"));
            }
            if (text.Contains("\\r"))
            {
                text = text.Replace("\\r", ("\r"));
            }
            return text;
        }
    }

}
