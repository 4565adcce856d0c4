/*
 * Holds the display options for a message box: buttons per row, whether a close button shows, a
 * placement option and subtitle arguments. The parameterized constructor turns a null argument
 * list into an empty array, while the parameterless one leaves SubtitleArgs null. Both static
 * helpers build a new instance on each call, so a caller may change the result without affecting
 * others.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvbeZa.MessageBox
{
    public class Settings
    {
        public double ButtonsPerRow { get; set; }
        public bool ShowCloseButton { get; set; }
        public ZZMessageBoxOptions MessageBoxOptions { get; set; }
        public string[] SubtitleArgs;

        public Settings(double btnPRow, bool showCloseButton, ZZMessageBoxOptions messageBoxOptions = ZZMessageBoxOptions.VerticallyCentered, string[] subtitleArgs = null)
        {
            ButtonsPerRow = btnPRow;
            ShowCloseButton = showCloseButton;
            MessageBoxOptions = messageBoxOptions;
            SubtitleArgs = subtitleArgs == null ? new string[0] : subtitleArgs;
        }
        public Settings()
        {
            ButtonsPerRow = 0;
            ShowCloseButton = false;
            MessageBoxOptions = ZZMessageBoxOptions.VerticallyCentered ;
        }

        /// <summary>
        /// Every call returns a fresh default instance with zero buttons per row and no close
        /// button, carrying args as the subtitle arguments.
        /// </summary>
        public static Settings CreateDefaultSettings(params string[] args) 
        {
            return new Settings(0, false, ZZMessageBoxOptions.VerticallyCentered, args);
           
        }
        /// <summary>
        /// Gives the same values as CreateDefaultSettings called with no arguments: the null
        /// argument becomes an empty array.
        /// </summary>
        public static Settings DefaultSettings
        {
            get { return new Settings(0, false); }
        }
    }
}
