/*
 * A button for the message box that shows a main text, an optional sub text and an optional icon,
 * and binds to itself as its data context. Each text or icon setter stores the value and raises
 * change notifications both for itself and for the matching visibility property, so the XAML hides
 * any part that is empty or null. Text setters pass the value through the shared translation
 * provider only when AutoTranslation is on. Result carries the value the dialog returns when this
 * button is clicked.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace CommonAPINotLoadedControls
{
    /// <summary>
    /// Interaction logic for MessageBoxButton.xaml
    /// </summary>
    public partial class MessageBoxButton : Button, INotifyPropertyChanged
    {
        public MessageBoxButton()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// AutoTranslation is assigned before the texts because the MainText and SubText setters
        /// read it. The parameterless constructor leaves it false, so texts set after that
        /// constructor are stored untranslated unless AutoTranslation is turned on first.
        /// </summary>
        public MessageBoxButton(string mtext, string stext = null, object icon = null,bool translateTexts=true) : this()
        {
            AutoTranslation = translateTexts;
            MainText = mtext;
            SubText = stext;
            Icon = icon;
        }

        private object _Icon;
        private string _MainText;
        private string _SubText;
        /// <summary>
        /// -1 marks an unassigned result, which MessageBox.Show replaces with the button's
        /// position.
        /// </summary>
        private int _Result = -1;

        public int Result
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;
            }
        }

        public Visibility IconVisibility
        {
            get
            {
                if (_Icon != null)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility SubTextVisibility
        {
            get
            {
                // Empty and null both collapse the sub text line.
                if (!String.IsNullOrEmpty(_SubText))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility MainTextVisibility
        {
            get
            {
                if (!String.IsNullOrEmpty(_MainText))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public object Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                _Icon = value;
                // The derived visibility property has no setter, so it is announced here to make
                // bindings re-read it.
                RaisePropertyChanged("IconVisibility");
                RaisePropertyChanged();
            }
        }

        public Boolean AutoTranslation { get; set; }

        public string MainText
        {
            get
            {
                return _MainText;
            }
            set
            {
                if (AutoTranslation)
                {
                    _MainText = ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(value);
                }
                else
                {
                    _MainText = value;
                }
                RaisePropertyChanged("MainTextVisibility");
                RaisePropertyChanged();
            }
        }

        public string SubText
        {
            get
            {
                return _SubText;
            }
            set
            {
                if (AutoTranslation)
                {
                    _SubText = ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(value);
                }
                else
                {
                    _SubText = value;
                }
                RaisePropertyChanged("SubTextVisibility");
                RaisePropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged([CallerMemberName] string propnm = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propnm));
        }


    }
}
