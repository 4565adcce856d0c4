namespace EvbeZa.MessageBox
{
    /// <summary>
    /// The plain kind of a message box result. NONE means the box was closed without a button,
    /// ZZCustomButton means the identifier tells which custom button was pressed.
    /// </summary>
    public enum SimpleResult
    {
        NONE,
        OK,
        Cancel,
        Close,
        Save,
        DontSave,
        Yes,
        No,
        ZZCustomButton
    }
}
