using System;
using System.IO;
using ZZHelper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace EvbeZa.Advanced
{
    /// <summary>
    /// Interaction logic for FileAlreadyExistsActionWnd.xaml
    /// </summary>
    public partial class FileAlreadyExistsActionWnd
    {
        #region Constructors

        /// <summary>
        /// Maakt instance
        /// </summary>
        /// <param name="path">De directory</param>
        /// <param name="fname">De bestandsnaam</param>
        /// <param name="initialTextBoxValue">Bestandsnaam die in textbox moet verschijnen</param>
        public FileAlreadyExistsActionWnd(string path, string fname, string initialTextBoxValue = null)
            : this()
        {
            // Configure writes to named controls, so it runs after InitializeComponent, which is
            // called through this().
            Configure(path, fname, initialTextBoxValue);
        }
        /// <summary>
        /// Initializeert bladerdakvenster
        /// </summary>
        public FileAlreadyExistsActionWnd()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Public helpers

        /// <summary>
        /// Configureert invididuele files die opties krijgen te zien
        /// </summary>
        /// <param name="path">De directory</param>
        /// <param name="fname">De bestandsnaam</param>
        public void Configure(string path, string fname, string initialTextBoxValue = null)
        {
            // With no proposed name, the text box starts with the existing name, so refresh will
            // offer Overwrite when that file exists.
            if (initialTextBoxValue == null)
                initialTextBoxValue = fname;
            //stocking
            FileName = fname;
            FilePath = path;

            //visuele aanpassingen
            nfname_textbox.Text = initialTextBoxValue;
            // This is called explicitly because setting Text to an unchanged value raises no
            // TextChanged event.
            refresh();
        }

        #endregion Public helpers

        #region Show & friends

        /// <summary>
        /// Laat venster zien en returnt gekozen optie zonder de eigendomsovergang over het venster te krijgen
        /// </summary>
        /// <param name="filenameToUse">schrijft naar deze parameter de bestandsnaam die gebruikt moet worden</param>
        /// <returns>Gekozen optie door deze wrapper</returns>
        public EFileAlreadyExistsAction ShowAndGetAction(out string filenameToUse)
        {
            // A remembered Overwrite or Skip is returned without showing the window, together with
            // the original FileName rather than any edited name.
            if (RememberSelection && (Action != EFileAlreadyExistsAction.NewName))
            {
                filenameToUse = FileName;
                return Action;
            }
            // If the window is closed without a button, Action and FileNameToUse keep their
            // previous values.
            ShowDialog();
            filenameToUse = FileNameToUse;
            return Action;
        }

        /// <summary>
        /// Voor command-awarness aanmaken van de functionaliteit, initresetten desgewenst
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        [STAThread]
        public static FileAlreadyExistsActionWnd CreateInstance(Window owner)
        {
            // The window is created without Configure. Configure must be called before
            // ShowAndGetAction so that FilePath and FileName are set.
            FileAlreadyExistsActionWnd wnd = new FileAlreadyExistsActionWnd();
            WindowHelper.ConfigureAsDockedWindow(wnd, owner, owner, new Thickness(0), (WindowAlignment.Left | WindowAlignment.Top), 0, 0);
            return wnd;
        }

        /// <summary>
        /// Laat venster zien
        /// </summary>
        /// <param name="rememberAction">Of de gebruiker aangeduid heeft om de actie te onthouden voor alle volgende bestanden</param>
        /// <param name="filenameToUse">schrijft naar deze parameter de bestandsnaam die gebruikt moet worden</param>
        /// <returns>Gekozen optie door gebruiker</returns>
        public static EFileAlreadyExistsAction Show(out bool rememberAction, out string filenameToUse, Window owner, string path, string fname, string initialTextBoxValue = null)
        {
            FileAlreadyExistsActionWnd wnd = new FileAlreadyExistsActionWnd(path, fname, initialTextBoxValue);
            WindowHelper.ConfigureAsDockedWindow(wnd, owner, owner, new Thickness(0), (WindowAlignment.Left | WindowAlignment.Top), 0, 0);
            wnd.ShowDialog();
            wnd.Close();
            rememberAction = wnd.RememberSelection;
            filenameToUse = wnd.FileNameToUse;
            return wnd.Action;
        }

        #endregion Show & friends

        #region Properties

        /// <summary>
        /// De bestandsnaam die gebruikt moet worden
        /// </summary>
        public string FileNameToUse { get; private set; }

        /// <summary>
        /// De bestandsnaam (met pad)
        /// </summary>
        public string FullFilePathToUse { get; private set; }

        /// <summary>
        /// De gekozen optie
        /// </summary>
        public EFileAlreadyExistsAction Action { get; private set; }

        /// <summary>
        /// Of de gebruiker ervoor koos om de actie te onthouden
        /// </summary>
        public bool RememberSelection { get; private set; }

        /// <summary>
        /// De bestandsnaam van het bestand
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// De locatie van het bestand
        /// </summary>
        public string FilePath { get; private set; }

        #endregion Properties

        #region Private helpers

        /// <summary>
        /// Verwerkt klikken op knop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonGrid_Click(object sender, RoutedEventArgs e)
        {
            EFileAlreadyExistsAction action = EFileAlreadyExistsAction.Skip;
            // Every button in the grid needs a Tag, and the values must match those in the XAML.
            // An unmatched tag falls back to Skip.
            switch (((Button)e.OriginalSource).Tag.ToString())
            {
                case "o":
                    action = EFileAlreadyExistsAction.Override;
                    break;
                case "c":
                    action = EFileAlreadyExistsAction.NewName;
                    break;
                case "s":
                    action = EFileAlreadyExistsAction.Skip;
                    break;

            }
            close(action);
        }

        /// <summary>
        /// Sluit het venster op een veilige manier en zorgt dat opties zijn verzameld die willen weten wat er gemirakeld is.
        /// </summary>
        /// <param name="action"></param>
        private void close(EFileAlreadyExistsAction action)
        {
            // The text box value is taken for every action, including Skip and Override.
            FileNameToUse = nfname_textbox.Text;
            // For example, FilePath "C:\out" and the text "a (2).txt" give "C:\out\a (2).txt".
            FullFilePathToUse = System.IO.Path.Combine(FilePath, FileNameToUse);
            Action = action;
            // NewName is never remembered, because each file needs its own new name.
            RememberSelection = (action != EFileAlreadyExistsAction.NewName) && rememberOption_checkbox.IsChecked == true;
            PreventClosing = false;
            // Hidden, not closed, so ShowAndGetAction can show this instance again for the next file.
            Hide();
        }

        /// <summary>
        /// Verwerkt elke wijziging in de textbox die naar de bestandsnaam toe wijst.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nfname_textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            refresh(); //kleurt de textbox naargelang de bestandsnaam vrij is
        }

        /// <summary>
        /// Test of het dossierpad van het te testen bestand bruikbaar is
        /// </summary>
        /// <param name="path">Dossierpad dat getest moeten worden</param>
        /// <returns>True als bruikbaar</returns>
        public static bool FilePathHasInvalidChars(string path)
        {
            // This returns true only when GetFileName or GetDirectoryName throws
            // ArgumentException. A null or empty path returns false.
            bool hasInvalidChars = false;
            if (!String.IsNullOrEmpty(path))
            {
                try
                {
                    Path.GetFileName(path);
                    Path.GetDirectoryName(path);
                }
                catch (ArgumentException)
                {
                    hasInvalidChars = true;
                }
            }
            return (hasInvalidChars);
        }

        /// <summary>
        /// Verbetert de GUI
        /// </summary>
        private void refresh()
        {
            string path = null;
            try
            {
                // This throws when FilePath is null, for example before Configure, or when either
                // part is invalid. path then stays null.
                path = Path.Combine(FilePath, nfname_textbox.Text);
            }
            catch
            {
            }
            // File.Exists returns false for a null path instead of throwing.
            bool exists = File.Exists(path);

            if ((path == null) || FilePathHasInvalidChars(path) || String.IsNullOrWhiteSpace(nfname_textbox.Text))
            {
                // Only the copy and overwrite buttons are disabled, so Skip always remains
                // available to leave the window.
                copy_button.IsEnabled = overwrite_button.IsEnabled = false;
                // SetCurrentValue changes the brush without replacing a binding or style value,
                // and InvalidateProperty restores that value later.
                nfname_textbox.SetCurrentValue(BorderBrushProperty, Brushes.Red);
            }
            else
            {
                copy_button.IsEnabled = overwrite_button.IsEnabled = true;
                nfname_textbox.InvalidateProperty(BorderBrushProperty);
                if (exists)
                {
                    // When the name is taken, only Overwrite is offered, and its choice may be
                    // remembered.
                    overwrite_button.Visibility = Visibility.Visible;
                    copy_button.Visibility = System.Windows.Visibility.Hidden;
                    rememberOption_checkbox.IsEnabled = true;
                    nfname_textbox.SetCurrentValue(BorderBrushProperty, Brushes.Yellow);
                }
                else
                {
                    // When the name is free, only the new-name button is offered. Remembering is
                    // disabled because NewName is never remembered.
                    copy_button.Visibility = Visibility.Visible;
                    overwrite_button.Visibility = Visibility.Hidden;
                    rememberOption_checkbox.IsEnabled = false;
                    nfname_textbox.InvalidateProperty(BorderBrushProperty);
                }
            }
        }

        #endregion Private helpers

    }

    /// <summary>
    /// De keuze in het venster; Skip is de standaard als het venster zonder keuze sluit
    /// </summary>
    public enum EFileAlreadyExistsAction
    {
        Skip,
        Override,
        NewName,
    }
}
