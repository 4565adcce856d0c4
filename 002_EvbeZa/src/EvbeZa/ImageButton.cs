using System.Windows;
using ZZBaseControls;
using ZZHelper;

namespace EvbeZa
{
    /// <summary>
    /// Represents a control that responds to user input and raises a Click event. 
    /// 
    /// Its main feature is displaying a background image. The background image is set separately by
    /// assign images to Normal, Mouse-Over and Press state
    /// </summary>
    public class ImageButton : ImageButtonBase
    {
        /// <summary>
        /// Point the default style key at this type, so that its own theme style is picked up
        /// instead of the base control's.
        /// </summary>
        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageButton() : base() { }
    }
}
