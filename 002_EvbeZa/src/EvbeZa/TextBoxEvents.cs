using System.Windows.Controls;

namespace EvbeZa
{
    /// <summary>
    /// The text box of the colour picker's custom colour fields (A, R, G, B). It is a plain
    /// TextBox; the picker reads its Text and handles its TextChanged event.
    /// </summary>
    public class TextBoxEvents : TextBox
    {
    }
}
