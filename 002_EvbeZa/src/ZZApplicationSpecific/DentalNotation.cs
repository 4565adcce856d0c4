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
        FDI,
        /// <summary>
        /// Permanent teeth numbered 1-32, from the upper right third molar (18 is 1) round to the lower right (48 is 32)
        /// </summary>
        Universal,
        /// <summary>
        /// The tooth 1-8 counted from the midline, with the quadrant's corner sign (1┘, └1, 1┐, ┌1 for 11, 21, 41, 31)
        /// </summary>
        Palmer
    }
}
