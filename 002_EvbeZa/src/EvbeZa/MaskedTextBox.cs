/*
 * A WPF text box that edits its input through a masked text provider and, for date boxes, keeps a
 * nullable Date in step with the text. The TextBox's own text is painted transparent, and a
 * templated TextBlock named PART_DisplayText shows the provider's display string as runs, with
 * entered characters in Foreground and placeholders in PlaceHolderBrush. OnPreviewKeyDown,
 * OnPreviewTextInput and OnTextInput write characters into the provider first and then rebuild
 * Text from it. OnTextChanged then derives Date, IsInvalidDate, IsFilledCompletly, ShowError and
 * ErrorMessage. Mask or DisplayMask has to be set before keys arrive, because most members use the
 * provider without a null check.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace EvbeZa
{
    /// <summary>
    /// Interaction logic for xmlns:controls="clr-namespace:EvbeZa;assembly=EvbeZaCS"
    /// </summary>
    public class MaskedTextBox : TextBox, INotifyPropertyChanged
    {
        #region fields
        /// <summary>
        /// Holds the mask and the entered characters. Each Mask or DisplayMask setter replaces it
        /// with a new instance, and characters held by the old instance are not carried over.
        /// </summary>
        QuariVik.ZZMaskedTextProvider.ZZMaskedTextProvider _mprovider;
        /// <summary>
        /// Set while SetTextFromDate writes Text and while OnTextInput reverts Text. OnTextChanged
        /// does not reparse Date while it is set, and SetTextFromDate returns at once while it is
        /// set, which stops the Date/Text round trip from recursing.
        /// </summary>
        bool _internalTextChange;
        /// <summary>
        /// Only read, in OnLostFocus, so it keeps its default value of false.
        /// </summary>
        bool PreviousInsertState;
        /// <summary>
        /// Set after the first focus, so the synthetic Insert press in OnGotFocus is sent once per
        /// instance.
        /// </summary>
        bool _InsertIsON;
        bool _stayInFocusUntilValid;
        /// <summary>
        /// Result of the latest check in OnPreviewTextInput. OnTextInput reads it to decide whether
        /// the composed text reaches the base TextBox.
        /// </summary>
        bool _NewTextIsOk;

        /// <summary>
        /// Found in OnApplyTemplate. It stays null before the template is applied, and setInlines
        /// does nothing while it is null.
        /// </summary>
        TextBlock _displayTextBlock;
        #endregion fields

        #region dependency properties
        /// <summary>
        /// Defaults to null. Any change runs OnDateChanged, which rewrites the masked text from the
        /// new value.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(DateTime?), typeof(MaskedTextBox), new PropertyMetadata(null, OnDateChanged));
        /// <summary>
        /// this property will be updated if Text has been set
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return (DateTime?)GetValue(DateProperty);
            }
            set
            {
                SetValue(DateProperty, value);
            }
        }
        /// <summary>
        /// Setting Date to null leaves the text as it is, because SetTextFromDate returns on null.
        /// </summary>
        static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskedTextBox instance = (MaskedTextBox)d;
            instance.SetTextFromDate(instance.Date);
        }


        /// <summary>
        /// Registered on this class and hides TextBox.Foreground. The constructor makes the base
        /// brush transparent, and this brush colours the runs of assigned characters in setInlines.
        /// Defaults to white.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
           DependencyProperty.Register("Foreground", typeof(Brush), typeof(MaskedTextBox), new PropertyMetadata(Brushes.White));
        public new Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// Colours the runs of unassigned positions. setInlines clones it before changing opacity,
        /// because Brushes.Gray is frozen and cannot be modified.
        /// </summary>
        public static readonly DependencyProperty PlaceHolderBrushProperty =
           DependencyProperty.Register("PlaceHolderBrush", typeof(Brush), typeof(MaskedTextBox), new PropertyMetadata(Brushes.Gray));
        public Brush PlaceHolderBrush
        {
            get { return (Brush)GetValue(PlaceHolderBrushProperty); }
            set { SetValue(PlaceHolderBrushProperty, value); }
        }

        /// <summary>
        /// Recomputed in OnTextChanged. The fallback error check reads it, so it is assigned before
        /// the error function runs.
        /// </summary>
        public static readonly DependencyProperty IsFilledCompletlyProperty =
            DependencyProperty.Register("IsFilledCompletly", typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(false));
        /// <summary>
        /// to be used when otherwise text begins to blink to prevent user to leave the ctrl
        /// </summary>
        public bool IsFilledCompletly
        {
            get { return (bool)GetValue(IsFilledCompletlyProperty); }
            set { SetValue(IsFilledCompletlyProperty, value); }
        }


        /// <summary>
        /// Assigned in OnTextChanged. It is true only for a date box whose current text does not
        /// parse to a date.
        /// </summary>
        public static readonly DependencyProperty IsInvalidDateProperty =
            DependencyProperty.Register("IsInvalidDate", typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(false));

        public bool IsInvalidDate
        {
            get { return (bool)GetValue(IsInvalidDateProperty); }
            private set { SetValue(IsInvalidDateProperty, value); }
        }

        /// <summary>
        /// a userdefined function or use <see cref="ErrorFunction"/> to set and get the ULE-Code
        /// </summary>
        public delegate bool MyFunc<T>(MaskedTextBox instance, out T errormsg);
        #endregion dependency properties

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The template with PART_DisplayText comes from the theme style keyed on MaskedTextBox.
        /// </summary>
        static MaskedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MaskedTextBox), new FrameworkPropertyMetadata(typeof(MaskedTextBox)));
        }
        /// <summary>
        /// Hides the base text so that only the display TextBlock is seen, while caret, selection
        /// and input still belong to the TextBox.
        /// </summary>
        public MaskedTextBox()
        {
            base.Foreground = Brushes.Transparent;
            Loaded += MaskedTextBox_Loaded;
        }
        /// <summary>
        /// For a date box the text is rebuilt from Date; otherwise it is rebuilt from the provider,
        /// which exists only after Mask or DisplayMask has been set. Measuring with infinite size
        /// and then calling UpdateLayout sizes the control to the new runs.
        /// </summary>
        private void MaskedTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsDateBox)
            {
                SetTextFromDate(Date);
            }
            else
            {
                Text = _mprovider.ToDisplayString();
            }
            setInlines();
            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            UpdateLayout();
        }

        #region properties
        /// <summary>
        /// only the masked positions
        /// </summary>
        public string Mask
        {
            get
            {
                // Without a provider the mask reads as the empty string.
                if (_mprovider != null)
                {
                    return _mprovider.Mask;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // DisplayMask is read from the provider being replaced. When it is empty, the mask
                // also serves as the display mask, so setting Mask "00.00.0000" first gives both
                // masks that value until DisplayMask is set.
                _mprovider = new QuariVik.ZZMaskedTextProvider.ZZMaskedTextProvider(value, string.IsNullOrEmpty(DisplayMask) ? value : DisplayMask);
                if (IsDateBox)
                {
                    SetTextFromDate(Date);
                }
                else
                {
                    Text = _mprovider.ToDisplayString();
                }
                setInlines();
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                UpdateLayout();
            }
        }
        public string DisplayMask
        {
            get
            {
                if (_mprovider != null)
                {
                    return _mprovider.DisplayMask;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // Uses the current Mask, which is the empty string if no provider exists yet.
                _mprovider = new QuariVik.ZZMaskedTextProvider.ZZMaskedTextProvider(Mask, value);
                if (IsDateBox)
                {
                    SetTextFromDate(Date);
                }
                else
                {
                    Text = _mprovider.ToDisplayString();
                }
                setInlines();
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                UpdateLayout();
            }
        }


        /// <summary>
        /// if set to true validity of Text will be checked when the ctrl loses focus, if not the date remains Null, <br />
        /// If set to true and the text is Invalid, the ctrl will never yield the focus until text becomes valid,<br />
        /// default value is false
        ///  
        /// </summary>
        public bool StayInFocusUntilValid
        {
            get { return _stayInFocusUntilValid; }
            set { _stayInFocusUntilValid = value; }
        }

        public bool NewTextIsOk
        {
            get { return _NewTextIsOk; }
            set { _NewTextIsOk = value; }
        }

        /// <summary>
        /// Defaults to true. While true, OnPreviewKeyDown marks Space as handled, and it takes no
        /// part in input.
        /// </summary>
        bool _ignoreSpace = true;
        public bool IgnoreSpace
        {
            get { return _ignoreSpace; }
            set { _ignoreSpace = value; }
        }
        /// <summary>
        /// A plain property, not a dependency property. It turns on date parsing, the fallback
        /// error check and zero-padding of parts on Tab.
        /// </summary>
        public bool IsDateBox { get; set; }
        #endregion properties


        #region internal methodes /events
        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propnm = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propnm));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing part gives null, which the cast keeps as null. A part that is not a
            // TextBlock makes the cast throw.
            _displayTextBlock = (TextBlock)Template.FindName("PART_DisplayText", this);
            setInlines();
        }

        /// <summary>
        /// gets a value indicating wether the given key is a key which could produce a text char
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool KeyIsTextChar(Key key)
        {
            // Covers letters, top-row and numpad digits, numpad operators and the OEM punctuation
            // keys. Navigation and function keys give false. The result decides whether a
            // selection is cleared before typing and whether the caret skips ahead to an edit
            // position.
            if (
                (key >= Key.A && key <= Key.Z) ||
                (key >= Key.D0 && key <= Key.D9) ||
                (key >= Key.NumPad0 && key <= Key.NumPad9) ||
                key == Key.Oem2 || key == Key.Oem7 ||
                key == Key.OemPlus || key == Key.Oem4 || key == Key.Oem6 || key == Key.OemMinus ||
                key == Key.DeadCharProcessed ||
                key == Key.Oem1 || key == Key.Oem7 ||
                key == Key.OemPeriod || key == Key.OemComma || key == Key.OemMinus || key == Key.Add || key == Key.Divide || key == Key.Multiply || key == Key.Subtract || key == Key.Oem102 || key == Key.Decimal
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// desides witch type of key is pressed and implements the appropriate method
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // With a selection, Delete or Back clears the selected range in the provider and
            // consumes the key. A text key clears the range and falls through, so the typed
            // character lands at the range start. For example, three characters selected from
            // caret index 2 pass 2 and 5.
            if (SelectionLength > 0)//Se situation A.5
            {
                int start = CaretIndex;
                if (e.Key == Key.Delete || e.Key == Key.Back)
                {
                    _mprovider.ResetString(start, SelectionLength + start);
                    Text = _mprovider.ToDisplayString();
                    CaretIndex = start;
                    e.Handled = true;
                    base.OnPreviewKeyDown(e);
                    return;
                }
                else if (KeyIsTextChar(e.Key))
                {
                    _mprovider.ResetString(start, SelectionLength + start);
                    Text = _mprovider.ToDisplayString();
                    CaretIndex = start;
                }
            }
            // Text is rebuilt from the provider before any key is handled, with the caret
            // restored. Every branch below then works on the provider's view of the text.
            int usercaretindex = CaretIndex;
            Text = _mprovider.ToDisplayString();
            CaretIndex = usercaretindex;
            if (e.Key == Key.Insert || e.Key == Key.Delete || e.Key == Key.Back || (e.Key == Key.Space && _ignoreSpace))
            {
                if (e.Key == Key.Delete)
                {
                    // Scans forward from the caret to the next assigned position, skipping
                    // literals and empty slots. If it runs past Text.Length + 1, the key is
                    // consumed and nothing changes.
                    int pos = CaretIndex;
                    while (!_mprovider.IsAssignedPosition(pos))
                    {
                        pos++;
                        if (pos > Text.Length + 1)
                        {
                            e.Handled = true;
                            base.OnPreviewKeyDown(e);
                            return;
                        }
                    }
                    if (_mprovider.IsAssignedPosition(pos))
                    {
                        _mprovider.ResetChar(pos);
                        Text = _mprovider.ToDisplayString();
                        if (_mprovider.AssignedEditPositionCount == 0)
                        {
                            CaretIndex = 0;
                        }
                        else
                        {
                            // The caret moves one place past the cleared position while pos + 1 is
                            // at most Text.Length. It goes to 0 once no position is assigned any
                            // more.
                            CaretIndex = (pos + 1 < Text.Length + 1 ? pos + 1 : pos);
                        }
                    }
                }
                else if (e.Key == Key.Back)
                {
                    // Scans backward from the character left of the caret. Dropping below 0
                    // consumes the key and puts the caret at 0. Otherwise the caret ends on the
                    // cleared position.
                    int pos = CaretIndex - 1;
                    while (!_mprovider.IsAssignedPosition(pos))
                    {
                        pos--;
                        if (pos < 0)
                        {
                            e.Handled = true;
                            CaretIndex = 0;
                            base.OnPreviewKeyDown(e);
                            return;
                        }
                    }
                    if (_mprovider.IsAssignedPosition(pos))
                    {
                        _mprovider.ResetChar(pos);
                        Text = _mprovider.ToDisplayString();
                        if (_mprovider.AssignedEditPositionCount == 0)
                        {
                            CaretIndex = 0;
                        }
                        else
                        {
                            CaretIndex = pos;
                        }
                    }
                }
                // Insert, Delete, Back and, while IgnoreSpace is set, Space are all consumed here,
                // so the TextBox never edits its own text for them.
                e.Handled = true;
            }
            else if (e.Key == Key.Tab || e.Key == Key.OemBackTab)
            {
                // Parts are inclusive start/end index pairs, as the selection length end − start +
                // 1 shows. With parts [0,1], [3,4] and [6,9], a caret at 4 selects part 1. A caret
                // at 2 meets part [3,4] starting after it and takes the part before, index 0.
                int partIndex = -1;
                int end_index = -1;
                int curr_start_index = 0;
                // Compared for equality, so Shift is detected only when it is the sole modifier.
                bool shiftKeyPressed = e.KeyboardDevice.Modifiers == ModifierKeys.Shift;
                partIndex = -1;
                for (int i = 0; i < _mprovider.EditablePartsList.Count; i++)
                {
                    int[] part = _mprovider.EditablePartsList[i];
                    if (part[0] <= CaretIndex && part[1] >= CaretIndex)
                    {
                        partIndex = i;
                        break;
                    }
                    else if (part[0] > CaretIndex)
                    {
                        partIndex = i - 1;
                        break;
                    }
                }
                // No part starts after the caret, so the caret lies behind all parts and the last
                // part is taken as current. A caret before the first part has no current part, and
                // Tab selects the first part.
                if (partIndex == -1 && _mprovider.EditablePartsList.Count > 0 && _mprovider.EditablePartsList[0][0] <= CaretIndex)
                {
                    partIndex = _mprovider.EditablePartsList.Count - 1;
                }
                else if (partIndex == -1 && _mprovider.EditablePartsList.Count > 0 && !shiftKeyPressed)
                {
                    // A caret before the first part and plain Tab select the first part. partIndex
                    // stays −1, so nothing below runs.
                    int[] range = _mprovider.EditablePartsList[0];
                    CaretIndex = range[0];
                    Select(CaretIndex, range[1] - range[0] + 1);
                    e.Handled = true;
                }
                if (partIndex >= 0 && _mprovider.EditablePartsList.Count > partIndex)
                {
                    curr_start_index = _mprovider.EditablePartsList[partIndex][0];
                    end_index = _mprovider.EditablePartsList[partIndex][1];
                }
                else
                {
                    end_index = -1;
                }
                if (end_index >= 0)
                {
                    // In a date box, if the last position of the current part is empty, the part's
                    // digits are right-aligned and zero-filled before moving on, so "5_" becomes
                    // "05".
                    if (IsDateBox && !_mprovider.IsAssignedPosition(end_index))
                    {
                        correctDateString(curr_start_index, end_index);
                        Text = _mprovider.ToDisplayString();
                    }
                    if (!shiftKeyPressed)
                    {
                        // When the current part ends at the last character, end + 1 equals
                        // Text.Length. Tab is then left unhandled, and focus moves on in the usual
                        // way.
                        if (end_index + 1 < Text.Length)
                        {
                            // A found index is always below Count, so this adds one. If literal
                            // characters follow the last part, the index passes the list, the
                            // caret goes to the last character and Tab is not handled.
                            partIndex = partIndex == _mprovider.EditablePartsList.Count ? _mprovider.EditablePartsList.Count - 1 : partIndex + 1;
                            if (partIndex >= 0 && partIndex < _mprovider.EditablePartsList.Count)
                            {
                                int[] range = _mprovider.EditablePartsList[partIndex];
                                CaretIndex = range[0];
                                Select(CaretIndex, range[1] - range[0] + 1);
                                e.Handled = true;
                            }
                            else
                            {
                                CaretIndex = Text.Length - 1;
                            }
                        }
                    }
                    else
                    {
                        // Shift+Tab inside the first part selects that part again and consumes the
                        // key, so it does not leave the control from there.
                        partIndex = partIndex == 0 ? 0 : partIndex - 1;
                        if (partIndex >= 0 && partIndex < _mprovider.EditablePartsList.Count)
                        {
                            int[] range = _mprovider.EditablePartsList[partIndex];
                            CaretIndex = range[0];
                            Select(CaretIndex, range[1] - range[0] + 1);
                            e.Handled = true;
                        }
                        else
                        {
                            CaretIndex = 0;
                        }
                    }
                }
            }
            else if (KeyIsTextChar(e.Key))
            {
                // Moves the caret over literal positions to the next edit position, so the
                // character lands in a slot. Past Text.Length + 1 the key is passed on unchanged.
                int pos = CaretIndex;
                while (!_mprovider.IsEditPosition((pos)))
                {
                    pos++;

                    if (pos > Text.Length + 1)
                    {
                        base.OnPreviewKeyDown(e);
                        return;
                    }
                }
                CaretIndex = pos;
            }
            base.OnPreviewKeyDown(e);
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The names are compared, so a change to the hidden TextBox.Foreground, which is also
            // named "Foreground", redraws the runs too.
            if (e.Property.Name == ForegroundProperty.Name)
            {
                setInlines();
            }
        }

        /// <summary>
        /// verifies one ore more chars which  are inserted to the ctrl,<br />
        /// if verification was succesfull the char(s) are inserted to the private <see cref="QuariVik.ZZMaskedTextProvider.ZZMaskedTextProvider"/><br />
        /// sets the value for newTextIsOk field,<br />
        /// in the case that Text consists of more than one char only first char will be checked
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            MaskedTextResultHint hint;

            if (e.Text.Length == 1)
            {
                // The character is checked at the caret and written into the provider here, before
                // the TextBox inserts it. By the time OnTextInput runs, the provider already holds
                // it.
                _NewTextIsOk = _mprovider.VerifyChar(e.Text[0], CaretIndex, out hint);
                if (NewTextIsOk)
                {
                    _mprovider.SetChar(e.Text[0], CaretIndex);
                }
            }
            else
            {
                int cindex = 0;
                // Several characters at once are checked as one string. They are written starting
                // at the index that VerifyString reports.
                _NewTextIsOk = _mprovider.VerifyString(e.Text, out cindex, out hint);
                if (NewTextIsOk)
                {
                    _mprovider.SetString(e.Text, cindex);
                }
            }
            base.OnPreviewTextInput(e);
        }
        /// <summary>
        /// overrides the textinput and surpresses it if the new text is not ok
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            string previousText = Text;
            if (NewTextIsOk)
            {
                // The base TextBox inserts the text. Insert mode is toggled on when focus first
                // arrives, so this overwrites the character at the caret instead of shifting the
                // rest.
                base.OnTextInput(e);
                int caretindex = CaretIndex;
                // If the resulting Text fails the provider's check, the old text comes back under
                // _internalTextChange, so Date is not reparsed from it.
                if (!_mprovider.VerifyString(Text))
                {
                    bool lasttextChange = _internalTextChange;
                    _internalTextChange = true;
                    Text = previousText;
                    _internalTextChange = lasttextChange;
                }
                // Skips literal positions, up to the provider's Length. With display mask
                // "DD.MM.YYYY", typing the second day digit leaves the caret at 2, on the dot, and
                // this moves it to 3.
                while (!_mprovider.IsEditPosition(caretindex) && _mprovider.Length > caretindex)
                {
                    caretindex++;
                }
                CaretIndex = caretindex;
            }
            else
            {
                // Input that failed the check is consumed, so the TextBox never inserts it.
                e.Handled = true;
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (!_InsertIsON)
            {
                // Sends one synthetic Insert press on the first focus, which puts the TextBox into
                // overtype for masked entry.
                PressKey(Key.Insert);
                _InsertIsON = true;
            }
        }

        /// <summary>
        /// this method is called once the Ctrl is about to lose focus,<br />
        /// if <see cref="StayInFocusUntilValid"/> is set to true, validity of the masked input,  
        /// <br /> is checked, if input is not valid, the focus will not change 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (StayInFocusUntilValid)
            {
                // The provider is reloaded from the current Text. While the mask is not full, the
                // focus change is cancelled and the control keeps keyboard focus.
                _mprovider.Clear();
                _mprovider.Add(Text);
                if (!_mprovider.MaskFull)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewLostKeyboardFocus(e);
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Because PreviousInsertState stays false, this sends another Insert press whenever
            // Insert is toggled on as focus leaves.
            if (PreviousInsertState != Keyboard.PrimaryDevice.IsKeyToggled(Key.Insert))
            {
                PressKey(Key.Insert);
            }
        }
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (IsDateBox)
            {
                if (!_internalTextChange)
                {
                    // The D and Y letters are lowercased into .NET date specifiers, and a fixed
                    // time suffix is added. For display mask "DD.MM.YYYY", the text "05.10.2010"
                    // is tried as "05.10.2010 00:00:00" against "dd.MM.yyyy hh:mm:ss". Partial or
                    // impossible dates set Date to null.
                    var pattern = (DisplayMask.Replace('D', 'd').Replace('Y', 'y')) + (" hh:mm:ss");
                    if (DateTime.TryParseExact(Text + " 00:00:00", pattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                    {
                        Date = result;
                    }
                    else
                    {
                        Date = null;
                    }
                }
            }
            // The runs are redrawn before the base raises TextChanged, so handlers see the display
            // already updated.
            setInlines();
            base.OnTextChanged(e);
            if (IsDateBox)
            {
                IsInvalidDate = !Date.HasValue;
            }
            else
            {
                IsInvalidDate = false;
            }
            bool isFilledCompletly = false;
            // The mask counts as filled when every position is either assigned or not editable.
            // The first open edit position stops the loop with false, and an empty mask leaves the
            // value false.
            for (int i = 0; i < _mprovider.Mask.Length; i++)
            {
                isFilledCompletly = _mprovider.IsAssignedPosition(i) || !_mprovider.IsEditPosition(i);
                if (!isFilledCompletly)
                {
                    break;
                }
            }
            IsFilledCompletly = isFilledCompletly;
            string msg = "";
            // Without an ErrorFunction a date box checks with _fallbackErrorFunc; other boxes then
            // show no error and the message is the empty string.
            MyFunc<string> errorFunction = ErrorFunction ?? (IsDateBox ? _fallbackErrorFunc : (MyFunc<string>)null);
            // ShowError is true only when a function exists and returns true. Without one, msg
            // keeps the empty string.
            ShowError = errorFunction != null && errorFunction(this, out msg);

            ErrorMessage = msg;
        }
        /// <summary>
        /// Flags an error only when every slot is filled but Date is null. Partly entered dates are
        /// never reported.
        /// </summary>
        bool _fallbackErrorFunc(MaskedTextBox instance, out string errormsg)
        {
            errormsg = "";
            if (instance.IsFilledCompletly)
            {
                if (!instance.Date.HasValue)
                {
                    errormsg = "Entered date is not valid";
                }
                else
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// the functions which returns true if an error occured and sets the given var to the ULE code
        /// </summary>
        public MyFunc<string> ErrorFunction { get; set; }

        public bool ShowError
        {
            get { return (bool)GetValue(ShowErrorProperty); }
            set { SetValue(ShowErrorProperty, value); }
        }
        public static readonly DependencyProperty ShowErrorProperty =
            DependencyProperty.Register("ShowError", typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(false));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(MaskedTextBox), new PropertyMetadata(""));
        #region private methodes
        /// <summary>
        /// simple utility function wich overwrites the unassigned positions within specified  range with 
        /// given char and updates the text of the ctrl
        /// </summary>
        /// <param name="c">the char to be written</param>
        /// <param name="pos0">the start index</param>
        /// <param name="pos1">the end index</param>
        void setUnassignedPositions(char c, int pos0, int pos1)
        {
            // pos1 is exclusive. Only empty edit positions in [pos0, pos1) receive c; literals and
            // entered characters stay as they are.
            for (int i = pos0; i < pos1; i++)
            {
                if (_mprovider.IsEditPosition(i) && !_mprovider.IsAssignedPosition(i))
                {
                    _mprovider.SetChar(c, i);
                }
            }
            Text = _mprovider.ToDisplayString();
        }
        /// <summary>
        /// makes sure to correctly format the date string " as ex : 5.10.2010 --> 05.10.2010
        /// </summary>
        /// <param name="pos0">start index from which to start</param>
        /// <param name="pos1">end indext for wich to correct</param>
        void correctDateString(int pos0, int pos1)
        {
            // The range is inclusive. For part [0,1] with only index 0 holding '5', the reverse
            // loop puts '5' into subStr[1], and the forward loop fills subStr[0] with '0', giving
            // "05". Characters are read from Text, so Text must match the provider when this is
            // called.
            int length = pos1 - pos0 + 1;
            char[] subStr = new char[length];
            int j = length - 1;
            //reverse loop to transfer assigned positions at the end of the string
            for (int i = pos1; i > pos0 - 1; i--)
            {
                if (_mprovider.IsAssignedPosition(i))
                {
                    subStr[j] = Text[i];
                    j--;
                }
            }
            j = 0;
            //and fill the unassigned with 0
            for (int i = pos0; i < pos1 + 1; i++)
            {
                if (!_mprovider.IsAssignedPosition(i))
                {
                    subStr[j] = '0';
                    j++;
                }
            }
            _mprovider.SetString(new string(subStr), pos0);
            Text = _mprovider.ToDisplayString();
        }

        /// <summary>
        /// makes sure to update the inlines (used for custom colored display)
        /// </summary>
        void setInlines()
        {
            // Groups consecutive positions that share an assigned state into one Run, and closes a
            // run each time the state flips.
            if (_displayTextBlock == null)
            {
                return;
            }
            string text = _mprovider.ToDisplayString();

            _displayTextBlock.Inlines.Clear();
            string runText = "";
            // A leading literal counts as assigned for the starting state.
            bool previousAssigned = _mprovider.IsAssignedPosition(0) || !_mprovider.IsEditPosition(0);
            if (text == null)
            {
                return;
            }
            for (int i = 0; i < text.Length; i++)
            {
                bool currentAssigned = _mprovider.IsAssignedPosition(i);
                if (previousAssigned != currentAssigned)
                {
                    // A finished run of assigned characters gets a clone of Foreground. Any other
                    // run gets a clone of PlaceHolderBrush, at half opacity when position i, which
                    // opens the next run, is an edit position. Cloning is needed because the stock
                    // brushes are frozen.
                    Brush b = !previousAssigned ? PlaceHolderBrush.Clone() : Foreground.Clone();
                    double opac = 1;
                    if (!previousAssigned && _mprovider.IsEditPosition(i))
                    {
                        opac = 0.5d;
                        b.Opacity = opac;
                    }
                    _displayTextBlock.Inlines.Add(new Run(runText) { Foreground = b });
                    runText = "";
                    previousAssigned = currentAssigned;
                }
                runText += text[i];
            }
            // The last run takes the brush without cloning or any opacity change.
            Brush brsh = !previousAssigned ? PlaceHolderBrush : Foreground;
            _displayTextBlock.Inlines.Add(new Run(runText) { Foreground = brsh });
            runText = "";
        }
        #endregion private methodes
        #endregion internal methodes / events

        public bool ValidateText()
        {
            return true;
        }

        private void PressKey(Key key)
        {
            // Builds a KeyDown event for the primary keyboard and its active source, with
            // timestamp 0. It is pushed through the current InputManager so that it is routed like
            // a real key press.
            var routedEvent = UIElement.KeyDownEvent;
            var args = new KeyEventArgs(
                Keyboard.PrimaryDevice,
                Keyboard.PrimaryDevice.ActiveSource,
                0,
                key);
            args.RoutedEvent = routedEvent;
            InputManager.Current.ProcessInput(args);
        }
        #region set dependency properties 
        /// <summary>
        /// Does nothing for a null date, while a change is already in progress, or before a
        /// provider exists. Day and month are written as two digits at the first 'd' and 'm' of the
        /// display mask, ignoring case. The year is padded to the count of y letters. For
        /// "DD.MM.YYYY" and 5 Oct 2010, this writes "05" at 0, "10" at 3 and "2010" at 6.
        /// </summary>
        public void SetTextFromDate(DateTime? dt)
        {
            if (dt == null || _internalTextChange == true)
            {
                return;
            }
            // Keeps OnTextChanged from reparsing the text into Date while it is being written.
            _internalTextChange = true;
            if (IsDateBox)
            {
                if (_mprovider != null)
                {
                    _mprovider.SetString(dt.Value.Date.Day.ToString("D2"), DisplayMask.ToLowerInvariant().IndexOf('d'));
                    _mprovider.SetString(dt.Value.Date.Month.ToString("D2"), DisplayMask.ToLowerInvariant().IndexOf('m'));
                    _mprovider.SetString(dt.Value.Date.Year.ToString("D" + DisplayMask.Count(x => char.ToLowerInvariant(x) == 'y').ToString()), DisplayMask.ToLowerInvariant().IndexOf('y'));
                    Text = _mprovider.ToDisplayString();
                }

            }
            _internalTextChange = false;

        }
        #endregion set dependency properties

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
    }
}
