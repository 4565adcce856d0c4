/*
 * Maps colour keys to ColorKeyObject entries (brush plus display text) in one static dictionary
 * shared by every caller. readXml rebuilds that dictionary from an XML file, and
 * AddUnknownColorKey fills gaps with a brush computed from the key's own bytes by keyToBrush.
 * AddUnknownColorKeyIfNeeded loads the file first while the dictionary is still null.
 * AddUnknownColorKey and GetColorKeyObjectFromColorKey do not load it, so the dictionary must be
 * set before they are called.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows;
using System.IO;
using System;
using QuariVik.ToothSelection;
using EvbeZa.MessageBox;
using System.Windows.Media;

namespace QuariVik.ToothSelection
{
    public static class ZZToothSelectionColorProvider
    {

        public static IDictionary<string, ColorKeyObject> ToothSelectionColors { get; set; }

        public static void AddUnknownColorKeyIfNeeded(string ColorKey, string text = null)
        {
            // After readXml the dictionary is never null, even when the file is missing or fails
            // to parse, because it is assigned before either check.
            if (ToothSelectionColors == null)
                readXml();

            if (ColorKey != null && !ToothSelectionColors.ContainsKey(ColorKey))
            {
                AddUnknownColorKey(ColorKey, text);
            }
        }

        public static System.Windows.Media.SolidColorBrush keyToBrush(string key)
        {
            // A default Color has alpha 0, so a null key yields a fully transparent brush.
            System.Windows.Media.Color result = new System.Windows.Media.Color();

            if (key == null)
            {
                return new System.Windows.Media.SolidColorBrush(result);
            }
            // The key's ASCII bytes are split into three runs of runLength bytes for R, G and B. The last
            // run also takes the leftover bytes, so no byte is skipped. If the key is shorter than
            // 3, runLength is 0 and every byte goes to B.
            int runLength = key.Length / 3;

            byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            for (int i = 0; i < 3; i++)
            {
                byte sum = 0;
                // The byte sum wraps past 255. Example: key "AB" gives runLength 0, so R and G
                // stay 0 and B = 65 + 66 = 131. For a 7-character key, runLength is 2: R sums
                // bytes 0–1, G sums bytes 2–3, and B sums bytes 4–6.
                for (int j = (i) * (runLength); j < (i == 2 ? keyBytes.Length : (i + 1) * runLength); j++)
                {
                    sum += keyBytes[j];
                }
                switch (i)
                {
                    case 0:
                        result.R = sum;
                        break;
                    case 1:
                        result.G = sum;
                        break;
                    case 2:
                        result.B = sum;
                        break;
                }
            }
            // Alpha is forced opaque, so every generated colour is visible whatever the key.
            result.A = (byte)255;
            return new System.Windows.Media.SolidColorBrush(result);

        }

        public static void AddUnknownColorKey(string key, string text = null)
        {
            if (key == null)
                return;

            // Existing entries, including ones loaded from the file, are never overwritten.
            if (ToothSelectionColors.ContainsKey(key))
                return;

            ColorKeyObject entry = new ColorKeyObject(keyToBrush(key),key);
            // Without explicit text, the key itself becomes the display text.
            entry.Text = text == null ? key : text;
            ToothSelectionColors.Add(key, entry);
        }

        public static void readXml()
        {
            GenerateColorDictionary();
        }

        private static void GenerateColorDictionary()
        {
            // The old contents are discarded before the file check, so a missing file leaves an
            // empty dictionary rather than the previous one.
            ToothSelectionColors = new Dictionary<string, ColorKeyObject>();

            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            string path = ZZApplicationSpecific.ApplicationData.ToothSelectionControlColorsDictionaryPath;
            if (!File.Exists(path))
            {
                return;
            }

            // nodeNumber and lastKey only feed the error message, to locate the failing entry.
            int nodeNumber = 0;
            string lastKey = "";
            try
            {
                xdoc.Load(path);
                // If the root element is not ArrayOfKeyDefinitions, root is null and the loop
                // throws into the catch below.
                XmlNode root = xdoc.SelectSingleNode("ArrayOfKeyDefinitions");
                foreach (XmlNode definition in root.ChildNodes)
                {
                    nodeNumber++;
                    ColorKeyObject entry = new ColorKeyObject(null, "");
                    string keyStr = "";
                    // Fields are matched by exact element name and unknown ones are ignored. If
                    // Key appears twice, the last value wins. An entry with no Color field keeps a
                    // null Brush.
                    foreach (XmlNode field in definition.ChildNodes)
                    {
                        if (field.Name == "Key")
                        {
                            lastKey = keyStr = field.InnerText;
                        }
                        else if (field.Name == "TextLink")
                        {
                            entry.TextLink = field.InnerText;
                        }
                        else if (field.Name == "Color")
                        {
                            try
                            {
                                entry.Brush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(field.InnerText));
                            }
                            catch (System.Exception)
                            {
                                // A colour string the converter rejects falls back to opaque dark
                                // grey (46, 46, 46).
                                entry.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 46, 46, 46));
                            }
                            if (entry.Brush == null)
                            {
                                entry.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 46, 46, 46));
                            }
                        }
                    }
                    // Entries without a key are dropped, and for duplicate keys the first
                    // definition is kept.
                    if (!string.IsNullOrEmpty(keyStr) && !ToothSelectionColors.ContainsKey(keyStr))
                        ToothSelectionColors.Add(keyStr, entry);
                }
            }

            catch (System.Exception)
            {
                // Entries added before the failure stay in the dictionary.
                string location = "";
                if (File.Exists(path))
                {
                    location = "\nAt Node: " + nodeNumber.ToString() + "\nLast Key: " + lastKey;

                }
                ZZMessageBox.Show("Couldnt read the XML File", "Xml Path: " + path +
                                     "\nFile Exists: " + System.IO.File.Exists(path).ToString()
                                     + location);
            }

        }

        public static ColorKeyObject GetColorKeyObjectFromColorKey(string colorKey)
        {
            // The result is a new object with translated text, so callers do not get the stored
            // entry. An unknown key returns null.
            if (ToothSelectionColors.ContainsKey(colorKey))
            {
                    return new ColorKeyObject(ToothSelectionColors[colorKey].Brush,ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(ToothSelectionColors[colorKey].Text));
            }
            return null;
        }

    }
}
