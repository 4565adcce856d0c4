// STAND-IN for the Windows API Code Pack dialogs (not served by any registry here): only what
// QuariVik calls. See README.md, "Stand-ins".
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// How CommonOpenFileDialog.ShowDialog ended: Ok when the user confirmed a choice.
    /// </summary>
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel = 2
    }
}
