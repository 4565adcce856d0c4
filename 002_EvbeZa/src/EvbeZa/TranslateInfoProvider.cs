using System;

namespace QuariVik.ApplicationSpecific.EditModeSupport
{
    /// <summary>
    /// Edit-mode switch for translators: while ShowKeyword is on, translated controls show their
    /// keywords instead of the translations. Controls listen to ShowKeywordStateChanged to switch.
    /// </summary>
    public static class TranslateInfoProvider
    {
        private static bool _showKeyword = false;

        /// <summary>
        /// Raised with the new state whenever ShowKeyword changes; the sender is null.
        /// </summary>
        public static event EventHandler<bool> ShowKeywordStateChanged;

        public static bool ShowKeyword
        {
            get { return _showKeyword; }
            set
            {
                if (_showKeyword == value) return;
                _showKeyword = value;
                ShowKeywordStateChanged?.Invoke(null, value);
            }
        }

        /// <summary>
        /// Puts the text (e.g. a keyword) on the clipboard. With skipEmpty set, a null or empty
        /// text leaves the clipboard as it is.
        /// </summary>
        public static void CopyToClipboard(string text, bool skipEmpty)
        {
            if (skipEmpty && string.IsNullOrEmpty(text)) return;
            System.Windows.Clipboard.SetText(text ?? string.Empty);
        }
    }
}
