namespace EvbeZa.MessageBox
{
    /// <summary>
    /// ALNOVIK MessageBox waarop opdracht bestaat om te wachten met return
    /// </summary>
    public class ZZMessageBoxResult
    {
        /// <summary>
        /// Representeert het resultaat van een gebruiker met op een ZZMessageBox
        /// </summary>
        /// <param name="zzResultType">her eenvoudige type van het resultaat</param>
        /// <param name="identifier">evt. indentificiatie voor complexere resultaten</param>
        public ZZMessageBoxResult(SimpleResult zzResultType, int? identifier)
        {
            ResultType = zzResultType;
            // The identifier may be null. GetZZCustomButtonResult then returns null.
            Identifier = identifier;
        }

        /// <summary>
        /// Returnt gewoon het eenvoudige type van ding
        /// </summary>
        /// <returns></returns>
        public SimpleResult GetSimpleResult()
        {
            // This returns the same value as the ResultType property.
            return ResultType;
        }

        /// <summary>
        /// Returnt de identifier van de gekozen knop.
        /// </summary>
        /// <returns></returns>
        public int? GetZZCustomButtonResult()
        {
            // This returns the same value as the Identifier property.
            return Identifier;
        }

        /// <summary>
        /// Het eenvoudige type van het resultaat.
        /// </summary>
        public SimpleResult ResultType { get; private set; }

        /// <summary>
        /// De identifier van de gekozen knop, indien van toepassing.
        /// </summary>
        public int? Identifier { get; private set; }
    }
}
