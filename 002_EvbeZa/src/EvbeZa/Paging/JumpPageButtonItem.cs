using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvbeZa.Paging
{
    /// <summary>
    /// One slot of the PagePanelController's page buttons. The controller reuses the slots and
    /// changes them in place, so every change is announced to the bound button.
    /// </summary>
    public class JumpPageButtonItem : INotifyPropertyChanged
    {
        private int _Page;
        private bool _IsCurrent;
        private bool _IsThreeDotPageButton;

        /// <summary>
        /// Zero-based page this button jumps to; -1 for the "…" gap.
        /// </summary>
        public int Page
        {
            get { return _Page; }
            set
            {
                if (setField(ref _Page, value))
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PageNumber)));
            }
        }

        /// <summary>
        /// The one-based number the button shows for <see cref="Page"/>.
        /// </summary>
        public int PageNumber
        {
            get { return Page + 1; }
        }

        /// <summary>
        /// True when the button stands for the page shown.
        /// </summary>
        public bool IsCurrent
        {
            get { return _IsCurrent; }
            set { setField(ref _IsCurrent, value); }
        }

        /// <summary>
        /// True when the slot is the "…" gap before the last page.
        /// </summary>
        public bool IsThreeDotPageButton
        {
            get { return _IsThreeDotPageButton; }
            set { setField(ref _IsThreeDotPageButton, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private bool setField<T>(ref T field, T value, [CallerMemberName] string propnm = null)
        {
            if (Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propnm));
            return true;
        }
    }
}
