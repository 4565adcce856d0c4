/*
 * Binds WPF elements to translation keys through the attached TransKey property and rewrites their
 * text when translations change. Setting the property registers the element in elements under its
 * key and writes the current provider's text into the property that PropertyDic picks for the
 * element's type. UpdateAll rewrites every registered element after a provider rebuild, and
 * ReplaceVal edits one keyword and pushes the new text to its elements. Types are matched to
 * PropertyDic by walking base classes, so a Button, which derives from ContentControl, gets
 * ContentProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TranslationsLib
{
    public class TransService
    {
        /// <summary>
        /// Lists are never removed, even when emptied; only elements within them are.
        /// </summary>
        public static Dictionary<string, List<UIElement>> elements = new Dictionary<string, List<UIElement>>();
        /// <summary>
        /// Lookup is by exact type, after GetNearestType has mapped an element's type onto one of
        /// these keys.
        /// </summary>
        public static Dictionary<Type, DependencyProperty> PropertyDic = new Dictionary<Type, DependencyProperty>
        {
            {typeof(ContentPresenter), ContentPresenter.ContentProperty},
            {typeof(TextBlock), TextBlock.TextProperty },
            {typeof(ContentControl), ContentControl.ContentProperty }
        };

        public static readonly DependencyProperty TransKeyProperty = DependencyProperty.RegisterAttached("TransKey", typeof(string), typeof(TransService),
            new PropertyMetadata(null, OnTransKeyPropertyChanged));

        public static string GetTransKey(UIElement obj)
        {
            return (string)obj.GetValue(TransKeyProperty);
        }

        public static void SetTransKey(UIElement obj, string value)
        {
            obj.SetValue(TransKeyProperty, value);
        }

        /// <summary>
        /// Changes the text in memory only. If GetNewNamespace cannot place the key, nameSpace
        /// stays the sentinel and GetTransContainer throws.
        /// </summary>
        public static void ReplaceVal(string key, string value)
        {
            var nameSpace = TransProvider.Instance.GetNamespace(key);
            if (nameSpace == "No Namespace Included")
            {
                nameSpace = Dictionary_Updater.GetNewNamespace(TransProvider.Instance.Language, nameSpace, key);
            }
            int indexTrans = TransProvider.Instance.GetTransContainer(nameSpace).Trans_List.
                FindIndex(x => x.Keyword == key);
            TransProvider.Instance.GetTransContainer(nameSpace).Trans_List[indexTrans].Text = value;
            TransProvider.Instance.GetTransContainer(nameSpace).RefreshDictionary();
            Update(key, value);
        }

        public static void Update(string key, string value)
        {
            if (elements.Count == 0 || key == null || !elements.ContainsKey(key)) { return; }
            for (int i = 0; i < elements[key].Count(); i++)
            {
                var elType = GetNearestType(elements[key][i].GetType());
                DependencyProperty depProp;
                if (PropertyDic.TryGetValue(elType, out depProp))
                {
                    // SetCurrentValue changes the shown value without replacing any binding or
                    // local value source on the property.
                    elements[key][i].SetCurrentValue(depProp, value);
                }
            }
        }

        public static void UpdateAll()
        {
            foreach (var kvp in elements)
            {
                // An exception is caught per key: the message is shown, the rest of that key's
                // list is skipped, and the next key is processed.
                try
                {
                    kvp.Value.ForEach(x =>
                    {
                        var elType = GetNearestType(x.GetType());
                        DependencyProperty depProp;
                        if (PropertyDic.TryGetValue(elType, out depProp))
                        {
                            x.SetCurrentValue(depProp, TransProvider.Instance[kvp.Key]);
                        }
                    });
                }
                catch (Exception e) { MessageBox.Show(e.Message); }
            }
        }

        /// <summary>
        /// Walks base types until a listed one is found. Any type that does not derive from a
        /// listed type ends at object, which maps to no property, so the element is skipped.
        /// </summary>
        private static Type GetNearestParent(Type type)
        {
            // Reached only at object, whose BaseType is null; object is returned and has no
            // PropertyDic entry.
            if (type.BaseType == null) { return type; }
            bool listed = false;
            foreach (var item in PropertyDic.Keys)
            {
                if (item == type.BaseType)
                {
                    listed = true;
                }
            }
            if (!listed)
            {
                type = GetNearestParent(type.BaseType);
            }
            else
            {
                type = type.BaseType;
            }
            return type;
        }

        private static Type GetNearestType(Type type)
        {
            bool listed = false;
            foreach (var item in PropertyDic.Keys)
            {
                if (item == type)
                {
                    listed = true;
                }
            }
            if (!listed)
            {
                type = GetNearestParent(type);
            }
            return type;
        }

        private static void OnTransKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old key's list exists because every new key gets its list before the type check
            // below.
            if (e.OldValue != null)
            {
                (elements[e.OldValue as string]).Remove(d as UIElement);
            }
            if (e.NewValue == null)
            {
                return;
            }
            string newVal = (string)e.NewValue;
            if (!elements.ContainsKey(newVal))
            {
                elements.Add(newVal, new List<UIElement>());
            }
            var elType = GetNearestType(d.GetType());
            DependencyProperty depProp;
            // Elements of unmapped types get no text and are not registered, though their key
            // still gets an empty list.
            if (PropertyDic.TryGetValue(elType, out depProp))
            {
                d.SetCurrentValue(depProp, TransProvider.Instance[newVal]);
                elements[newVal].Add(d as UIElement);
            }
        }
    }
}
