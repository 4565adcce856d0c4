using System;

namespace ZZHelper
{
    /// <summary>
    /// Where a docked window sits relative to the window or area it docks to. Edge flags place it
    /// inside that edge, Center centers it on the axes without an edge flag, and Outside puts it
    /// beyond the given edge.
    /// </summary>
    [Flags]
    public enum WindowAlignment
    {
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        Center = 16,
        Outside = 32,
        BottomRight = Bottom | Right
    }
}
