using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariVik.InternalViews.Data
{
    /// <summary>
    /// Element for holding a list of texts
    /// </summary>
    public class Description
    {
        private List<Text> texts;

        /// <summary>
        /// Creator for a new Description-Element
        /// </summary>
        public Description()
        {
            // Texts is meant to hold at most one entry per language when callers go through
            // UpdateText.
            texts = new List<Text>();
        }

        /// <summary>
        /// Accessing to the texts
        /// </summary>
        public List<Text> Texts
        {
            get
            {
                return texts;
            }

            set
            {
                texts = value;
            }
        }

        /// <summary>
        /// Function for updating the texts list with a given text
        /// </summary>
        /// <param name="element">The new text, which has to be added or replaced with the list</param>
        /// <returns>True if the element is inside the list, false if it couldn't be added</returns>
        public bool UpdateText(Text element)
        {
            // Only the first text with the same language is removed; if the list already holds
            // duplicates, the rest stay.
            for (int i = 0; i < Texts.Count; i++)
            {
                if (Texts[i].Language == element.Language)
                {
                    DeleteText(Texts[i]);
                    break;
                }
            }
            // The new text is appended at the end, so replacing a language changes the list order.
            return AddText(element);

        }

        /// <summary>
        /// Function for adding a text to the texts list
        /// </summary>
        /// <param name="newText">The new text element which has to be added</param>
        /// <returns>True if the element is inside the list, false if it couldn't be added</returns>
        public bool AddText(Text newText)
        {
            // Text does not override Equals, so this only blocks adding the same instance twice.
            if (!texts.Contains(newText))
            {
                texts.Add(newText);
            }
            return texts.Contains(newText);
        }

        /// <summary>
        /// Function for removing a text from the text list
        /// </summary>
        /// <param name="text">The new text element which has to be deleted</param>
        /// <returns>True if the element has been deleted, false if the text couldn't be deleted</returns>
        public bool DeleteText(Text text)
        {
            return texts.Remove(text);
        }

        /// <summary>
        /// Converts the Description into a string-representation, if no english text could be found
        /// a "/" will be returned
        /// </summary>
        /// <returns>The string-reperesentation of the Description</returns>
        public override string ToString()
        {
            // The first English text wins; other languages are never used as a fallback here.
            foreach (Text text in this.Texts)
            {
                if (text.Language == LanguageType.ENGLISH)
                {
                    // Texts of 100 characters or more are cut to their first 100 and get "..."
                    // appended, so the result is at most 103 characters. A null PlainText throws
                    // here.
                    return text.PlainText.Length < 100 ? text.PlainText : text.PlainText.Substring(0, 100) + "...";
                }
            }
            return "/";
        }

    }
}
