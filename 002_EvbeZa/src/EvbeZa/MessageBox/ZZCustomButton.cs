namespace EvbeZa.MessageBox
{
    /// <summary>
    /// Controller surrogaatboodschappen
    /// </summary>
    public class ZZCustomButton
    {
        #region (Ctors)

        /// <summary>
        /// Maakt instance
        /// </summary>
        /// <param name="mainText">De hoofdtekst</param>
        /// <param name="subText">De bijtekst</param>
        /// <param name="icon">Het icoon</param>
        /// <param name="hiddenFromUser">Of dit ombaar is voor de gebruiker</param>
        public ZZCustomButton(string mainText, string subText, string icon, bool hiddenFromUser)
        {
            MainText = mainText;
            SubText = subText;
            Icon = icon;
            HiddenFromUser = hiddenFromUser;
            // IsEnabled defaults to true and IsCancel to false in every constructor.
            IsEnabled = true;
        }

        /// <summary>
        /// Maakt instance
        /// </summary>
        /// <param name="mainText">De hoofdtekst</param>
        /// <param name="subText">De bijtekst</param>
        /// <param name="icon">Het icoon</param>
        public ZZCustomButton(string mainText, string subText, string icon)
        {
            MainText = mainText;
            SubText = subText;
            Icon = icon;
            // This constructor matches the four-argument one with hiddenFromUser set to false.
            HiddenFromUser = false;
            IsEnabled = true;
        }

        /// <summary>
        /// Maakt instance
        /// </summary>
        /// <param name="keyWord">Het sleutelwoord waaruit hoofdtekst, bijtekst en icoon worden afgeleid</param>
        public ZZCustomButton(string keyWord)
        {
            // The texts and icon are derived from the keyword. For example, "Save" gives SubText
            // "Save.Description" and Icon "Save.Icon". HiddenFromUser stays false.
            MainText = keyWord;
            SubText = keyWord + ".Description";
            Icon = keyWord + ".Icon";
            IsEnabled = true;
        }
        #endregion (Ctors)

        #region Properties

        /// <summary>
        /// De hoofdtekst
        /// </summary>
        internal string MainText { get; set; }

        /// <summary>
        /// De bijtekst
        /// </summary>
        internal string SubText { get; set; }

        /// <summary>
        /// Het icoon
        /// </summary>
        internal string Icon { get; set; }

        /// <summary>
        /// Of de gebruiker in het geheel geen zicht heeft op deze knop
        /// </summary>
        internal bool HiddenFromUser { get; set; }

        /// <summary>
        /// Of de knop geactiveerd is bij escape
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// Of de knop ingeschakeld is
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion Properties
    }
}
