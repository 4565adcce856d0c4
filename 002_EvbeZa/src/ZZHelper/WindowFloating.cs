namespace ZZHelper
{
    /// <summary>
    /// The corner of the owner from which floating windows are stacked.
    /// </summary>
    public enum WindowFloating
    {
        Top_Left,
        Bottom_Right
    }
}
