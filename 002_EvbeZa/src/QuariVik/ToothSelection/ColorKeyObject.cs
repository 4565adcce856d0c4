using System.Windows.Media;

namespace QuariVik.ToothSelection
{
    /// <summary>
    /// A colour key's brush and its display text, as ZZToothSelectionColorProvider hands them out.
    /// </summary>
    public class ColorKeyObject
    {
        public ColorKeyObject(SolidColorBrush brush, string text)
        {
            Brush = brush;
            Text = text;
        }

        public SolidColorBrush Brush { get; set; }

        /// <summary>
        /// The text shown for the key. For a key from the colour definitions file it is the TextLink
        /// read there, which GetColorKeyObjectFromColorKey translates.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The translation key of the text, as the colour definitions file names it. It is the same
        /// value as Text.
        /// </summary>
        public string TextLink
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
