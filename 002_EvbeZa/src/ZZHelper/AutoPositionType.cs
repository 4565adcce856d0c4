namespace ZZHelper
{
    /// <summary>
    /// How WindowHelper currently positions a window.
    /// </summary>
    public enum AutoPositionType
    {
        None,
        Floating,
        Docked,
        Both
    }
}
