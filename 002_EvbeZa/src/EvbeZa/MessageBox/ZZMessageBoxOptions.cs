namespace EvbeZa.MessageBox
{
    /// <summary>
    /// Where the message box banner is placed over its owner, and what happens to the other
    /// windows while it is open.
    /// </summary>
    public enum ZZMessageBoxOptions
    {
        VerticallyCentered,
        VerticallyBottomed,
        FullScreen,
        Centered_AllOtherWindowsHidden
    }
}
