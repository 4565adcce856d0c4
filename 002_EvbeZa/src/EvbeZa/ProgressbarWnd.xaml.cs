/*
 * Shows a progress window docked at the bottom right of the application's main window and mirrors
 * an IProgressContext into it. Once loaded, it subscribes to the context's Update_Event. Each
 * update copies the percentage, header and messages into the controls. If CloseWhenDone is set, an
 * update also closes the window once the context reports it was aborted or is no longer in
 * progress. The optional abort button asks for confirmation before calling Abort on the context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvbeZa.MessageBox;
using ZZHelper;

namespace EvbeZa
{
    /// <summary>
    /// Interaction logic for ProgressbarWnd.xaml
    /// </summary>
    public partial class ProgressbarWnd : ZZWindow
    {
        /// <summary>
        /// May be null; the window then shows only its static layout and never subscribes for
        /// updates.
        /// </summary>
        IProgressContext _progressContext;
        bool _showAbortButton;
        string _abortTitle;
        string _abortSubTitle;

        /// <summary>
        /// Set to false to keep the window open after the context finishes or is aborted; it is
        /// read again on every update.
        /// </summary>
        public bool CloseWhenDone = true;

        public ProgressbarWnd(IProgressContext progresscontent, bool showAbortButton,string abortTitle="Abort",string abortSubTitle="Do you really want to abort ?")
        {
            InitializeComponent();
            _abortTitle = abortTitle;
            _abortSubTitle = abortSubTitle;
            _progressContext = progresscontent;
            _showAbortButton = showAbortButton;
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            
            
            // Setup waits for Loaded because it reads the main window's width and position and
            // starts listening to the context.
            this.Loaded += ProgressbarWnd_Loaded;
        }

        private void ProgressbarWnd_Loaded(object sender, RoutedEventArgs e)
        {
            init();

        }


        private void init()
        {
            this.ProgressBar.Maximum = 100;
            this.ProgressBar.Visibility = Visibility.Visible;
            // Hidden rather than Collapsed keeps the button's space in the layout when no abort is
            // offered.
            this.btClose.Visibility = _showAbortButton ? Visibility.Visible : Visibility.Hidden;

            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Left= Application.Current.MainWindow?.Left ?? 0;

            if (_progressContext  != null)
            {
                _progressContext.Update_Event += _progressContext_Update_Event;
                // The first refresh runs right away, so a context that has already finished closes
                // the window as soon as it loads.
                UpdateView();
            }
        }

        private void _progressContext_Update_Event(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            this.ProgressBar.Value = _progressContext.GetPercentage();
            this.Title.Text = _progressContext.GetHeader();
            this.SubInfoText.Text = _progressContext.GetSubMessage();
            this.InfoText.Text = _progressContext.GetMessage();

            this.ProgressBar.IsIndeterminate = _progressContext.GetIsIndeterminate();
            // An empty or null text collapses its line so it takes no space in the layout.
            this.Title.Visibility = string.IsNullOrEmpty(_progressContext.GetHeader()) ? Visibility.Collapsed : Visibility.Visible;
            this.SubInfoText.Visibility = string.IsNullOrEmpty(_progressContext.GetSubMessage()) ? Visibility.Collapsed : Visibility.Visible;
            this.InfoText.Visibility = string.IsNullOrEmpty(_progressContext.GetMessage()) ? Visibility.Collapsed : Visibility.Visible;

            if (CloseWhenDone == true)
            {
                if (_progressContext.WasAborted() == true || _progressContext.GetInProgress()==false)
                {
                    CloseDialog();
                }
                

            }
        }

        private void CloseDialog()
        {
            if (_progressContext != null)
            {
                // Detaching first stops later updates from the context from reaching this window
                // after it closes.
                _progressContext.Update_Event -= _progressContext_Update_Event;
            }
            this.PreventClosing = false;
            this.Close();
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            if(ZZMessageBox.Show(_abortTitle,_abortSubTitle,true, ZZMessageBoxButton.OKCancel).GetSimpleResult()== SimpleResult.OK)
            {
                _progressContext.Abort();

            }
            // Checked even when the user cancels, so a context that was already aborted elsewhere
            // also closes the dialog.
            if(_progressContext.WasAborted()==true)
            {
                CloseDialog();
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // CheckAccess is false off the UI thread; Invoke then runs the same docking setup on
            // the dispatcher thread and waits for it to finish.
            if(this.Dispatcher.CheckAccess()==true)
            {
                this.Owner = Application.Current.MainWindow;
                WindowHelper.ConfigureAsDockedWindow(this, this.Owner, this.Owner, new Thickness(0, 0, 0, 0), WindowAlignment.BottomRight, 1, 0, false, false, false);
            } else
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Owner = Application.Current.MainWindow;
                    WindowHelper.ConfigureAsDockedWindow(this, this.Owner, this.Owner, new Thickness(0, 0, 0, 0), WindowAlignment.BottomRight, 1, 0, false, false, false);
                });
            }
        }
    }
}
