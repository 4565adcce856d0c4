/*
 * Pairs a reconstruction's solid colour and key with a background brush of the same colour at
 * about half opacity.
 */
using System.Windows.Media;
using QuariVik.ToothSelection;

namespace EvbeZa
{
    /// <summary>
    /// Style for any reconstruction button.
    /// </summary>
    public class ReconstructionColorKeyObject : ColorKeyObject
    {
        #region Private members
        private const byte BG_ALPHA_CHANNEL = 127;
        #endregion Private members

        public ReconstructionColorKeyObject(SolidColorBrush brush, string key) : base(brush, key)
        {
            // null danger
            if (brush == null) return;

            Color col = brush.Clone().Color;
            // Alpha 127 out of 255 gives roughly 50% opacity; red, green and blue stay unchanged.
            col.A = BG_ALPHA_CHANNEL;
            BackgroundBrush = new SolidColorBrush(col);
        }

        #region Public properties
        /// <summary>
        /// Stays null when the constructor received a null brush.
        /// </summary>
        public Brush BackgroundBrush { get; set; }
        #endregion Public properties
    }
}
