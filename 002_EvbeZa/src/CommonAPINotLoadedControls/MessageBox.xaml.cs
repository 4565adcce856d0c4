/*
 * Shows a modal dialog whose buttons are supplied by the caller, and returns the Result of the
 * button that was clicked. Show builds the window and translates the header and message through
 * the shared translation provider. It numbers any button still holding the -1 default by its
 * position, wires each click to store that button's Result and close the window, then blocks in
 * ShowDialog. OnClosing cancels every close attempt while the result is still -1, so the window
 * closes only after a button sets a result. When shown, the window is stretched to the full width
 * of the monitor it opened on.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace CommonAPINotLoadedControls
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class MessageBox : Window, INotifyPropertyChanged
    {
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {

            if (_Result == -1)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// The native window handle exists only once the source is initialized, so the screen
        /// lookup has to happen here rather than in the constructor. Screen.FromHandle picks the
        /// monitor that holds the largest part of the window.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            System.Windows.Forms.Screen whichScreen;

            whichScreen =
              System.Windows.Forms.Screen.FromHandle(
                new System.Windows.Interop.WindowInteropHelper(this).Handle);
            this.Width = whichScreen.Bounds.Width;
            this.Left = whichScreen.Bounds.Location.X;


        }

        public MessageBox()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own Header and Message.
            this.DataContext = this;
        }

        private string _Header;
        private string _Message;
        /// <summary>
        /// -1 means no button has been clicked yet, and OnClosing relies on that value.
        /// </summary>
        private int _Result = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(value);
                RaisePropertyChanged();
            }
        }


        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(value);
                RaisePropertyChanged();
            }
        }

        public int Result
        {
            get
            {
                return _Result;
            }
        }




        private void RaisePropertyChanged([CallerMemberName] string propnm = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propnm));
        }

        public static int Show(string header, string message, params MessageBoxButton[] buttons)
        {
            MessageBox msg = new MessageBox();
            msg.Header = header;
            msg.Message = message;

            // Example: three buttons left at the default get Results 0, 1 and 2, while a button
            // preset to 5 keeps 5.
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Result == -1)
                {
                    buttons[i].Result = i;
                }
                buttons[i].Click += (o, e) =>
                {
                    msg._Result = (o as MessageBoxButton).Result;
                    msg.Close();
                };
                msg.buttonGrid.Children.Add(buttons[i]);
            }

            msg.ShowDialog();

            // ShowDialog returns only after the window has closed, so Result holds the clicked
            // button's value here.
            return msg.Result;

        }
    }
}
