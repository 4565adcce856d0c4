using System;

namespace EvbeZa.MessageBox
{
    /// <summary>
    /// The standard buttons of the message box. One bit each, so a combined value such as
    /// OKCancel is split into its single buttons when the box is built.
    /// </summary>
    [Flags]
    public enum ZZMessageBoxButton
    {
        OK = 1,
        Cancel = 2,
        Close = 4,
        Save = 8,
        DontSave = 16,
        Yes = 32,
        No = 64,
        OKCancel = OK | Cancel,
        YesNo = Yes | No
    }
}
