/*
 * Keeps a short history of recent values for each slider key in memory and persists it as XML in
 * the application data directory. The dictionary is loaded lazily from the file on first access
 * through getSliderValues. Adding a value moves it to the front of that key's list and restarts a
 * five-second one-shot timer, so a burst of changes ends in a single write when the timer elapses.
 * Saving wraps the dictionary's collections in ValueSliderValues; loading turns them back into a
 * dictionary. Read and write failures are swallowed, leaving an empty history or a false result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using QuariVik;
using QuariVik.Extensions;

namespace LormeTec
{
    public static class ValueSliderXmlSerialization
    {
        /// <summary>
        /// Set while a load runs, so calls made meanwhile return at once instead of waiting on the
        /// lock.
        /// </summary>
        private static bool _loadingFromXml = false;
        private static object _loadingFromXmlLock = new object();
        private static Dictionary<string, ValueCollection> _sliderValues;
        private const string FILENAMEENDING = "_vs_LastValues.xml";
        private const double SAVESOON_TIME_INTERVALL = 5000; // 5 seconds
        private static string _applicationName { get { return Assembly.GetEntryAssembly().GetName().Name; } }
        /// <summary>
        /// The entry assembly's name plus the suffix, so an assembly named MyApp uses
        /// MyApp_vs_LastValues.xml.
        /// </summary>
        private static string FullFileName = _applicationName + FILENAMEENDING;
        public static string FullFilePath = System.IO.Path.Combine(Config.CommonAPI_AppDataDir, FullFileName);

        private static System.Timers.Timer _timer;

        static ValueSliderXmlSerialization()
        {
            _timer = new System.Timers.Timer(SAVESOON_TIME_INTERVALL);
            // With AutoReset off, each Start yields at most one Elapsed event, which the debounce
            // in saveSoon relies on.
            _timer.AutoReset = false; // stop after first elapsed event
            _timer.Elapsed +=
                new System.Timers.ElapsedEventHandler(_timer_Elapsed);
        }

        private static void _timer_Elapsed(object sender,
                                      System.Timers.ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread, because no SynchronizingObject is set on the timer.
            SaveValuesToXml();
            _timer.Stop();
        }

        /// <summary>
        /// If loading left _sliderValues null, for example because a load was already in progress,
        /// a new empty dictionary is returned that is not kept, so changes made to it are not
        /// stored.
        /// </summary>
        private static Dictionary<string, ValueCollection> getSliderValues()
        {
            if (_sliderValues == null)
                LoadValuesFromXml();

            return _sliderValues ?? new Dictionary<string, ValueCollection>();
        }

        #region serialization
        /// <summary>
        /// Serializes as valueSliderValues, then valCols, then one valCol per key, each with a key
        /// attribute and a vs list of v elements.
        /// </summary>
        [XmlRoot("valueSliderValues")]
        public class ValueSliderValues
        {
            [XmlArray("valCols")]
            [XmlArrayItem("valCol")]
            public List<ValueCollection> ValueCollections { get; set; }

            public static ValueSliderValues FromDictionary(Dictionary<string, ValueCollection> dic)
            {
                var valueCollections = (dic ?? new Dictionary<string, ValueCollection>()).Values;
                return new ValueSliderValues { ValueCollections = new List<ValueCollection>(valueCollections) };
            }

            public Dictionary<string, ValueCollection> ToDictionary()
            {
                var dic = new Dictionary<string, ValueCollection>();
                if (ValueCollections != null)
                    foreach (ValueCollection valueCol in ValueCollections)
                    {
                        // Entries with a null or empty key are skipped, and for repeated keys only
                        // the first entry is kept.
                        if (!String.IsNullOrEmpty(valueCol.Key) && !dic.ContainsKey(valueCol.Key))
                            dic.Add(valueCol.Key, valueCol);
                    }
                return dic;
            }
        }

        [XmlRoot("valCol")]
        public class ValueCollection
        {
            [XmlAttribute("key")]
            public string Key { get; set; }

            [XmlArray("vs")]
            [XmlArrayItem("v")]
            public List<double> Values { get; set; }

            /// <summary>
            /// Newest value first, with near-duplicates removed. For example, with Values [3, 5,
            /// 7], adding 5 first gives [5, 3, 5, 7]; the loop then drops the older 5, giving [5,
            /// 3, 7].
            /// </summary>
            public void AddValue(double value, int max_valueCount = 10)
            {
                if (Values == null)
                    Values = new List<double>();

                if (Values.Count == 0)
                {
                    Values.Add(value);
                    return;
                }

                Values.Insert(0, value);
                for (var i = 1; i < Values.Count; i++)
                {
                    if (Values[i].AlmostEquals(value, 10))
                    {
                        // Decrementing i keeps the index in place, so the element that shifts into
                        // position i is checked next.
                        Values.RemoveAt(i--);
                    }
                }

                // Trims the oldest entries at the end. For example, [5, 3, 7] with max_valueCount
                // 2 becomes [5, 3].
                if (Values.Count > max_valueCount)
                {
                    Values.RemoveRange(max_valueCount, Values.Count - max_valueCount);
                }
            }

            public double[] GetValues(int valuesCount)
            {
                if (Values == null)
                    return new double[] {};

                // Returns the first valuesCount entries, newest first, or fewer if the list is
                // shorter.
                var doubles = new double[Math.Min(valuesCount, Values.Count)];
                for (var i = 0; i < doubles.Length; i++)
                {
                    doubles[i] = Values[i];
                }
                return doubles;
            }
        }
        #endregion serialization

        public static bool SaveValuesToXml()
        {
            if (!Directory.Exists(Config.CommonAPI_AppDataDir))
                Directory.CreateDirectory(Config.CommonAPI_AppDataDir);

            var xmlSerializer = new XmlSerializer(typeof(ValueSliderValues));
            try
            {
                // File.Create overwrites any existing file. getSliderValues may trigger a load
                // from that file first.
                using (var fileStream = File.Create(FullFilePath))
                {
                    xmlSerializer.Serialize(fileStream, ValueSliderValues.FromDictionary(getSliderValues() ?? new Dictionary<string, ValueCollection>()));
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static void LoadValuesFromXml()
        {
            if (_loadingFromXml)
                return;

            lock (_loadingFromXmlLock)
            {
                try
                {
                    _loadingFromXml = true;
                    if (!Directory.Exists(Config.CommonAPI_AppDataDir))
                        Directory.CreateDirectory(Config.CommonAPI_AppDataDir);

                    var xmlSerializer = new XmlSerializer(typeof(ValueSliderValues));
                    ValueSliderValues valueSliderValues = null;
                    try
                    {
                        using (var fileStream = File.OpenRead(FullFilePath))
                        {
                            valueSliderValues = (ValueSliderValues)xmlSerializer.Deserialize(fileStream);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // A missing, unreadable or malformed file leaves an empty dictionary rather
                    // than null.
                    _sliderValues = (valueSliderValues ?? new ValueSliderValues()).ToDictionary();
                }
                finally
                {
                    _loadingFromXml = false;
                }
            }
        }

        public static void ClearValuesForSlider(string id)
        {
            if (id == null)
                return;

            if (getSliderValues().ContainsKey(id))
            {
                getSliderValues().Remove(id);
            }
        }

        public static void AddValueForSlider(string id, ushort max_valuecount, string str_value)
        {
            if (str_value == null)
                return;

            double double_value;
            // NumberStyles.Any with the invariant culture accepts thousands separators, so
            // "1,234.5" parses as 1234.5. Text that cannot be parsed is silently ignored.
            if (double.TryParse(str_value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out double_value))
            {
                AddValueForSlider(id, max_valuecount, double_value);
            }
        }
        public static void AddValueForSlider(string id, ushort max_valuecount, double value)
        {
            // A zero count would keep nothing, so the call returns without creating an entry or
            // scheduling a save.
            if (max_valuecount == 0 || String.IsNullOrEmpty(id))
                return;

            if (!getSliderValues().ContainsKey(id))
                getSliderValues().Add(id, new ValueCollection { Key = id });

            getSliderValues()[id].AddValue(value, max_valuecount);

            saveSoon();
        }

        public static bool GetValuesForSlider(string name, ushort valuecount, out double[] values)
        {
            values = new double[]{};
            ValueCollection valueCollection;
            if (getSliderValues().TryGetValue(name, out valueCollection))
            {
                values = valueCollection.GetValues(valuecount);
            }
            // Returns true only when the key exists and has at least one stored value; values is
            // never left null.
            return (values != null && values.Length > 0);
        }

        private static void saveSoon()
        {
            // Stop followed by Start restarts the five-second countdown, so the save happens five
            // seconds after the last change.
            _timer.Stop();
            _timer.Start();
        }
    }
}
