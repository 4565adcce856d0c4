namespace ZZData
{
    /// <summary>
    /// Notation in which the tooth selection control shows tooth numbers
    /// </summary>
    public enum DentalNotation
    {
        /// <summary>
        /// Two digits: quadrant 1-4, then the tooth 1-8 counted from the midline (11, 21, 31, 41...)
        /// </summary>
        FDI
    }
}
