namespace QuariVik.InternalViews.Data
{
    /// <summary>
    /// Element which holds data for a ShortCut
    /// </summary>
    public class ShortCut
    {
        /// <summary>
        /// Name is the lookup key for TitleHelp.GetShortCutByName; nothing here enforces that it is
        /// unique or non-null.
        /// </summary>
        private string name;
        private string gifURL;
        /// <summary>
        /// InputSequence and Description start as null and must be assigned before their ToString
        /// output is used.
        /// </summary>
        private InputSequence inputSequence;
        private Description description;

        /// <summary>
        /// Creates a new ShortCut Element
        /// </summary>
        public ShortCut()
        {

        }

        /// <summary>
        /// Accessing for the Shortcut's name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Accessing for the Shortcut's Gif-Path
        /// </summary>
        public string GifURL
        {
            get
            {
                // Only the empty string maps to "/"; a null path is returned as null.
                if (gifURL == string.Empty)
                {
                    // "/" is the placeholder shown for a shortcut without its own preview,
                    // matching Description.ToString.
                    return "/";
                }
                else
                {
                    return gifURL;
                }
                
            }

            set
            {
                gifURL = value;
            }
        }

        /// <summary>
        /// Accessing to the ShortCut's InputSequence
        /// </summary>
        public InputSequence InputSequence
        {
            get
            {
                return inputSequence;
            }

            set
            {
                inputSequence = value;
            }
        }

        /// <summary>
        /// Accessing to the ShortCut's description
        /// </summary>
        public Description Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }
    }
}
