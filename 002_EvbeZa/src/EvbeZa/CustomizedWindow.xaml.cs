/*
 * Builds a window holding one element by handing its owner, title and behaviour flags to the
 * inherited configuration routine.
 */
using System.Windows;

namespace EvbeZa
{
    public class CustomizedWindow : ZZWindow
    {
        /// <summary>
        /// All three behaviour flags default to false, so callers opt in to moving, resizing or
        /// preventing closing.
        /// </summary>
        public CustomizedWindow(Window _owner, FrameworkElement _controlToHold, string keywordtitle, bool _isMoveable = false, 
            bool _isResizable = false, bool _preventClosing = false)
        {
            ConfigureWindow(_owner, _controlToHold, keywordtitle, null, _isMoveable, _isResizable, _preventClosing);
        }
    }
}
