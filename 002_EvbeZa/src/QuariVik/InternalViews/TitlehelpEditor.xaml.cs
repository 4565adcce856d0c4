/*
 * Edits the shortcut list of the TitleHelp held by TitleHelpSingleton, switching between a list
 * panel and an add/edit panel inside one user control. Clicking Add or Edit fills the form and
 * swaps panels. Recording a shortcut attaches key and mouse handlers that capture one input with
 * its modifiers into inputSequence, then detach themselves. Saving builds or reuses a ShortCut
 * from the form, stores an English description with a SHA-256 hex hash, and adds it back to
 * TitleHelp. Closing asks for confirmation and calls saveData only when the save-and-exit button
 * was used.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using QuariVik.InternalViews.Data;
using EvbeZa;
using EvbeZa.MessageBox;

namespace QuariVik.InternalViews
{
    /// <summary>
    /// Interaction logic for TitlehelpEditor.xaml
    /// </summary>

    public partial class TitlehelpEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The sequence being edited. It is replaced by AddEditClick and by each captured input,
        /// then assigned to the ShortCut on save. In edit mode it is the selected shortcut's own
        /// InputSequence object, so setting Type on it changes that shortcut directly.
        /// </summary>
        private InputSequence inputSequence;

        /// <summary>
        /// Reads and writes go through the singleton instead of a field, so every access sees
        /// whatever TitleHelp the singleton currently holds; the setter raises PropertyChanged so
        /// bindings on this control refresh.
        /// </summary>
        public TitleHelp TitleHelp
        {
            get
            {
                return TitleHelpSingleton.GetInstance().GetTitleHelp();
            }
            set
            {
                TitleHelpSingleton.GetInstance().SetTitleHelp(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TitleHelp)));
            }
        }

        /// <summary>
        /// Raised for TitleHelp when another TitleHelp is set or loaded, so the bindings follow it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True while mainPanel is shown. Only ChangePanel flips it, so every panel switch must go
        /// through ChangePanel to keep the flag and the visibilities in step.
        /// </summary>
        private bool mainVisibile = true;

        public void LoadData(string key)
        {
            // The singleton may hand back a different TitleHelp after loading, which is why the
            // notification below follows the load.
            TitleHelpSingleton.GetInstance().loadData(key);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TitleHelp)));
        }

        public TitlehelpEditor()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control, so TitleHelp and its ShortCuts
            // are reachable from it.
            this.DataContext = this;
        }

        private void Title_CloseClick(object sender, RoutedEventArgs e)
        {
            ZZMessageBoxResult result = ZZMessageBox.Show("Closing", "Do you really want to Close this Window",ZZMessageBoxOptions.VerticallyCentered,true, ZZMessageBoxButton.YesNo);

            if (result.GetSimpleResult() == SimpleResult.Yes)
            {
                // One handler serves both close buttons; only saveNExit writes data before the
                // window closes, and any other sender closes without calling saveData.
                if(sender.Equals(saveNExit))
                    TitleHelpSingleton.GetInstance().saveData();
                Window.GetWindow(this).Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set once on load, so a key loaded after this point does not change the title.
            mainTitle.Title = "Edit - " + TitleHelp.Key;
            
        }



        private void SearchGif_Click(object sender, RoutedEventArgs e)
        {  
            using (CommonOpenFileDialog dialog = new CommonOpenFileDialog())
            {
                string initialDirectory = @"C:\";
                dialog.Title = "Choose Gif";
                dialog.InitialDirectory = initialDirectory;
                dialog.Filters.Clear();
                dialog.Filters.Add(
                                           new CommonFileDialogFilter("GIF", ".gif")
                                         );
                dialog.EnsurePathExists = true;
                dialog.EnsureValidNames = true;
                dialog.Multiselect = false;

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    // Both browse buttons share this handler; the sender picks which text box gets
                    // the path, and any other sender leaves both unchanged.
                    if (sender == generalGifLoadButton)
                    {
                        GifURL.Text = dialog.FileName;
                    }
                    else if (sender == scGifLoadButton)
                    {
                        scGif.Text = dialog.FileName;
                    }
                }
            }

        }
        private void ChangePanel()
        {
            if (mainVisibile)
            {
                mainPanel.Visibility = Visibility.Hidden;
                addEditPanel.Visibility = Visibility.Visible;
            } else
            {
                mainPanel.Visibility = Visibility.Visible;
                addEditPanel.Visibility = Visibility.Hidden;
            }
            mainVisibile = !mainVisibile;
        }

        private ShortCut GetSelectedItem()
        {
            // Null when nothing is selected, letting Delete and Edit return quietly.
            return (ShortCutList.SelectedItem == null) ? null : (ShortCut)ShortCutList.SelectedItem;
        }

        private void Delete_ShortCut(object sender, RoutedEventArgs e)
        {
            ShortCut shortCut = GetSelectedItem();
            if (shortCut == null)
                return;

            TitleHelp.DeleteShortCut(shortCut);
        }

        private void AddEditClick(object sender, RoutedEventArgs e)
        {
            // Starts a fresh sequence for Add. For Edit it is replaced by the shortcut's own
            // sequence, and with no selection the method returns here without switching panels.
            inputSequence = new InputSequence();
            if (sender == EditButton)
            {
                ShortCut shortCut = GetSelectedItem();
                if (shortCut == null)
                    return;
                addEditTitle.Title = "Edit Shortcut - " + shortCut.Name;
                editKey.Content = shortCut.Name;
                scName.Text = shortCut.Name;
                scShortCutText.Text = shortCut.InputSequence.ToString();
                inputSequence = shortCut.InputSequence;
                scHold.IsChecked = shortCut.InputSequence.Type == ShortCutType.HOLD ? true : false;
                // Shows the English description text, or an empty box when the shortcut has no
                // English text.
                scDescription.Text = shortCut.Description.Texts.FirstOrDefault(t => t.Language == LanguageType.ENGLISH)?.PlainText ?? "";
                scGif.Text = shortCut.GifURL;
            }
            else
            {
                addEditTitle.Title = "Add";  
                // editKey keeps the name the shortcut had when editing began; save looks up the
                // existing shortcut by this value, so it stays found after a rename.
                editKey.Content = "";
                scName.Text = "";
                scShortCutText.Text = "";
                scHold.IsChecked = false;
                scDescription.Text = "";
                scGif.Text = "";
                
            }
            // Switches to the add/edit panel only after every field is filled.
            ChangePanel();
        }

        private void AddEdit_Cancel_Click(object sender, RoutedEventArgs e)
        {
            ZZMessageBoxResult result = ZZMessageBox.Show("Closing", "Do you want to return to the former screen? All input data here will be lost", ZZMessageBoxOptions.VerticallyCentered, true, ZZMessageBoxButton.YesNo);

            if (result.GetSimpleResult() == SimpleResult.Yes)
            {
                ChangePanel();
            }
        }

        /// <summary>
        /// Attached when recording starts; each capture handler calls RemoveEvents after its first
        /// input, so one click on record captures one key or mouse action.
        /// </summary>
        private void AddEvents()
        {
            KeyDown += this.UserControl_KeyDown;
            MouseLeftButtonDown += UserControl_MouseLeftButtoDown;
            MouseRightButtonDown += UserControl_MouseRightButtonDown;
            MouseWheel += UserControl_MouseWheel;
        }

        private void RemoveEvents()
        {
            KeyDown -= this.UserControl_KeyDown;
            MouseLeftButtonDown -= UserControl_MouseLeftButtoDown;
            MouseRightButtonDown -= UserControl_MouseRightButtonDown;
            MouseWheel -= UserControl_MouseWheel;
        }

        private void RecordNewShortCut_Click(object sender, RoutedEventArgs e)
        {
            AddEvents();
        }

        public static byte[] GetHash(string inputString)
        {
            // Hashes the UTF-8 bytes with SHA-256, giving 32 bytes.
            return System.Security.Cryptography.SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        public static string GetHashString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetHash(inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }

        private void AddEdit_Save_Click(object sender, RoutedEventArgs e)
        {
            // Looks up by the original name held in editKey rather than the possibly renamed
            // scName text.
            ShortCut oldShortCut = TitleHelp.GetShortCutByName(editKey.Content.ToString());
            ShortCut newShortCut = new ShortCut();
            if (oldShortCut != null)
            {
                // The old shortcut is removed and then reused as the new one, keeping its
                // Description and other fields; AddShortCut below puts it back.
                TitleHelp.DeleteShortCut(oldShortCut);
                newShortCut = oldShortCut;
                newShortCut.Name = scName.Text;
            }
            else
            {
                newShortCut.Name = scName.Text;
                newShortCut.Description = new Description();
            }
            newShortCut.GifURL = scGif.Text;
            newShortCut.InputSequence = inputSequence;
            // Uses .Value on the nullable IsChecked, so the hold box must hold true or false here.
            newShortCut.InputSequence.Type = scHold.IsChecked.Value ? ShortCutType.HOLD : ShortCutType.PRESS;
            Text text = new Text();
            text.Language = LanguageType.ENGLISH;
            // The hash is taken over the plain description text and travels with it in the Text
            // passed to UpdateText.
            text.HashReference = GetHashString(scDescription.Text);
            text.PlainText = scDescription.Text;
            newShortCut.Description.UpdateText(text);

            TitleHelp.AddShortCut(newShortCut);

            // Returns to the list panel with the edited list shown.
            ChangePanel();
        }

        private void UpdateShortCutString()
        {
            scShortCutText.Text = inputSequence.ToString();
        }

        private void SetModifier()
        {
            // Matches the exact combination held right now; any combination not listed, such as
            // one with the Windows key, falls to default and leaves Modifier as a new
            // InputSequence sets it. Example: Ctrl and Shift held gives CTRLSHIFT.
            switch(Keyboard.Modifiers)
            {
                case ModifierKeys.Alt:
                    inputSequence.Modifier = ModifierType.ALT;
                    break;
                case ModifierKeys.Control:
                    inputSequence.Modifier = ModifierType.CTRL;
                    break;
                case ModifierKeys.Control | ModifierKeys.Alt:
                    inputSequence.Modifier = ModifierType.CTRLALT;
                    break;
                case ModifierKeys.Shift:
                    inputSequence.Modifier = ModifierType.SHIFT;
                    break;
                case ModifierKeys.Alt | ModifierKeys.Shift:
                    inputSequence.Modifier = ModifierType.ALTSHIFT;
                    break;
                case ModifierKeys.Control | ModifierKeys.Shift:
                    inputSequence.Modifier = ModifierType.CTRLSHIFT;
                    break;
                case ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift:
                    inputSequence.Modifier = ModifierType.CTRLALTSHIFT;
                    break;
                case ModifierKeys.None:
                    inputSequence.Modifier = ModifierType.NONE;
                    break;
                default:
                    break;
            }
        }

        private void UserControl_MouseLeftButtoDown(object sender, MouseButtonEventArgs e)
        {
            // A new sequence is started so a key captured earlier does not carry over into this
            // mouse capture; recording then stops and the record toggle is cleared.
            inputSequence = new InputSequence();
            SetModifier();
            inputSequence.Button = "LMB";
            RemoveEvents();
            scRecordShortCut.IsChecked = false;
            UpdateShortCutString();
        }

        private void UserControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            inputSequence = new InputSequence();
            SetModifier();
            inputSequence.Button = "RMB";
            RemoveEvents();
            scRecordShortCut.IsChecked = false;
            UpdateShortCutString();
        }

        
        /// <summary>
        /// Any wheel movement counts, in either direction, and is stored as the single button
        /// WHEEL.
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            inputSequence = new InputSequence();
            SetModifier();
            inputSequence.Button = "WHEEL";
            RemoveEvents();
            scRecordShortCut.IsChecked = false;
            UpdateShortCutString();
        }
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Presses of Shift, Alt or Ctrl alone are ignored, so recording waits for a real key
            // while those are held. SystemKey is checked as well because WPF reports keys pressed
            // with Alt there.
            if (!(e.Key == Key.LeftShift || e.SystemKey == Key.LeftShift || e.Key == Key.RightShift || e.SystemKey == Key.RightShift ||
                e.Key == Key.LeftAlt || e.SystemKey == Key.LeftAlt || e.Key == Key.RightAlt || e.SystemKey == Key.RightAlt ||
                e.Key == Key.LeftCtrl || e.SystemKey == Key.LeftCtrl || e.Key == Key.RightCtrl || e.SystemKey == Key.RightCtrl))
            {
                inputSequence = new InputSequence();
                SetModifier();
                // With Alt held, e.Key is Key.System and the real key is in SystemKey; e.g. Alt+F
                // gives Key = System and SystemKey = F, so "F" is stored.
                if (inputSequence.Modifier == ModifierType.ALT || inputSequence.Modifier == ModifierType.ALTSHIFT)
                {
                    inputSequence.Key = e.SystemKey.ToString();
                }
                else
                {
                    inputSequence.Key = e.Key.ToString();
                }
                RemoveEvents();
                scRecordShortCut.IsChecked = false;
                UpdateShortCutString();
            }
        }


        private void ShortCutList_ItemRequestsMove(object sender, DragMoveListBox.MoveArgs e)
        {
            int newIndex = e.NewIndex;
            int oldIndex = e.OldIndex;

            // The drag control reports both indexes, and the list is reordered by moving the item
            // from the old index to the new one.
            TitleHelp.ShortCuts.Move(oldIndex, newIndex);

            e.Moved = newIndex != oldIndex; //tell Control if the item was moved or not
        }
    }
}
