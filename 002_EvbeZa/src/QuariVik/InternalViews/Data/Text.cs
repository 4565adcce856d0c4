namespace QuariVik.InternalViews.Data
{
    /// <summary>
    /// Language of a text
    /// </summary>
    public enum LanguageType
    {
        ENGLISH
    }

    /// <summary>
    /// Element for a single text
    /// </summary>
    public class Text
    {
        /// <summary>
        /// Description.UpdateText treats Language as the key, replacing any text with the same
        /// language.
        /// </summary>
        private LanguageType language;
        /// <summary>
        /// HashReference is stored unchanged alongside PlainText; nothing here keeps the two in
        /// sync.
        /// </summary>
        private string hashReference;
        /// <summary>
        /// Description.ToString shows this value and throws if it is null on an English text.
        /// </summary>
        private string plainText;

        /// <summary>
        /// Creates a new Text-Element
        /// </summary>
        public Text()
        {

        }

        /// <summary>
        /// Accessing to the languageType of the text
        /// </summary>
        public LanguageType Language
        {
            get
            {
                return language;
            }

            set
            {
                language = value;
            }
        }

        /// <summary>
        /// Accessing to the key (hash) of the text
        /// </summary>
        public string HashReference
        {
            get
            {
                return hashReference;
            }

            set
            {
                hashReference = value;
            }
        }

        /// <summary>
        /// Accessing to the plain text
        /// </summary>
        public string PlainText
        {
            get
            {
                return plainText;
            }

            set
            {
                plainText = value;
            }
        }
    }
}
