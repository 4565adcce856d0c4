/*
 * A WPF control for entering a date in three digit-only text boxes for day, month and year, with a
 * calendar popup button beside them. It keeps the nullable Date dependency property and the box
 * text in step in both directions. Typing fires DateParts_TextChanged, which joins the boxes and
 * parses them as dd/MM/yyyy into Date. A change to Date fires OnDateChanged, which rewrites the
 * boxes, refreshes IsDefault, DateString and the optional message, then raises DateChanged_Event.
 * Shared flags mark which direction is running so neither side echoes back into the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using EvbeZa.Watermarks;

namespace EvbeZa
{
    /// <summary>
    /// Interaction logic for ZZDatePicker.xaml
    /// </summary>
    public partial class ZZDatePicker : UserControl, INotifyPropertyChanged
    {
        #region Attribute Fields
        /// <summary>
        /// True while handlers rewrite box text themselves (mid-text overwrite, zero padding,
        /// clearing). DateParts_TextChanged still re-parses Date for these writes but skips its
        /// focus auto-advance.
        /// </summary>
        private bool _internalTextChange = false;
        /// <summary>
        /// When true, TextBox_PreviewKeyDown returns at once without any navigation or padding.
        /// </summary>
        private bool _internalKeyPress = false;
        /// <summary>
        /// Taken when the control is constructed. Calendar_Loaded shows this month when Date is
        /// null.
        /// </summary>
        private DateTime _UnselectedDateCalendarDisplayDate = DateTime.Now;
        /// <summary>
        /// Guards TextBox_PreviewTextInput against recursion, because it re-raises filtered input
        /// that enters the same handler again.
        /// </summary>
        private bool _raisedEventInternally = false;
        /// <summary>
        /// The only accepted input format, parsed with the invariant culture. For example,
        /// "05/03/2024" gives 5 March 2024, and empty boxes give "//", which fails and yields null.
        /// </summary>
        private string[] _dateformats = {
            "dd/MM/yyyy"
        };
        /// <summary>
        /// True while code writes the boxes from Date. DateParts_TextChanged returns at once, so
        /// half-written intermediate text such as a new year with an old month is never parsed back
        /// into Date.
        /// </summary>
        private bool _TextIsAdjustingToDate = false;
        /// <summary>
        /// True while DateParts_TextChanged assigns Date. OnDateChanged then leaves the boxes
        /// alone. Without it, typing a lone "1" parses to null and the callback would wipe the
        /// boxes mid-typing.
        /// </summary>
        private bool _dateIsAdjustingToText = false;
        /// <summary>
        /// Compared with Date to compute IsDefault.
        /// </summary>
        private DateTime? _DefaultDate = null;
        #endregion

        /// <summary>
        /// Returns whether a message should be shown and passes its text out through msg.
        /// </summary>
        public delegate bool MyFunc<T>(ZZDatePicker instance, out T msg);

        #region Constructors
        public ZZDatePicker()
        {
            InitializeComponent();
            // I-beam cursor over the date parts unless read-only, the same rule that
            // OnIsReadOnlyChanged applies later.
            DateParts_Grid.Cursor = IsReadOnly ? null : Cursors.IBeam;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The setter recomputes IsDefault at once, because OnDateChanged only does so when Date
        /// itself changes. Two nulls compare equal, so a null DefaultDate with no date makes
        /// IsDefault true.
        /// </summary>
        public DateTime? DefaultDate
        {
            get { return _DefaultDate; }
            set
            {
                _DefaultDate = value;
                IsDefault = Date == DefaultDate;
            }
        }

        /// <summary>
        /// Called by OnDateChanged after every Date change. Its return value sets ShowMessage and
        /// its out text sets Message.
        /// </summary>
        public MyFunc<string> ShowMessageFunction { get; set; }

        #region DateString
        /// <summary>
        /// Only set in OnDateChanged, from the raw box text rather than from Date. It can therefore
        /// lag behind typing that leaves Date unchanged, for example null staying null.
        /// </summary>
        public static readonly DependencyProperty DateStringProperty = DependencyProperty.Register(
            "DateString",
            typeof(string),
            typeof(ZZDatePicker),
            new PropertyMetadata("")
        );
        public string DateString
        {
            get { return (string)GetValue(DateStringProperty); }
            protected set { SetValue(DateStringProperty, value); }
        }
        #endregion DateString


        #region ShowCalendar
        /// <summary>
        /// Defaults to true, so the calendar button is visible unless turned off.
        /// </summary>
        public static readonly DependencyProperty ShowCalendarProperty = DependencyProperty.Register(
            "ShowCalendar",
            typeof(bool),
            typeof(ZZDatePicker),
            new PropertyMetadata(true, new PropertyChangedCallback(OnShowCalendarChanged))
        );
        public bool ShowCalendar
        {
            get { return (bool)GetValue(ShowCalendarProperty); }
            set { SetValue(ShowCalendarProperty, value); }
        }
        private static void OnShowCalendarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZZDatePicker datePicker = (ZZDatePicker)d;
            // Hidden rather than Collapsed, so the button keeps its layout space.
            datePicker.ShowCalendarPopup_Button.Visibility = (datePicker.ShowCalendar) ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region EmptyTextBoxes
        /// <summary>
        /// Recomputed on every text change. AffectsRender makes a change re-run OnRender, which
        /// redraws the separators, and RenderCenteredText omits them when this is true and the
        /// picker is read-only.
        /// </summary>
        public static readonly DependencyProperty EmptyTextBoxesProperty = DependencyProperty.Register(
            "EmptyTextBoxes",
            typeof(bool),
            typeof(ZZDatePicker),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool EmptyTextBoxes
        {
            get { return (bool)GetValue(EmptyTextBoxesProperty); }
            set { SetValue(EmptyTextBoxesProperty, value); }
        }
        #endregion

        #region IsReadOnly
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(ZZDatePicker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnIsReadOnlyChanged))
            );
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        /// <summary>
        /// Syncs the cursor and the three boxes' IsReadOnly with the control's flag.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZZDatePicker self = (ZZDatePicker)d;
            self.DateParts_Grid.Cursor = self.IsReadOnly ? null : Cursors.IBeam;
            self.Year_TextBox.IsReadOnly = self.Month_TextBox.IsReadOnly = self.Day_TextBox.IsReadOnly = self.IsReadOnly;

            // A read-only picker without a date drops any partial digits left in the boxes. The
            // resulting TextChanged parses "//" to null, so Date is not changed.
            if (self.Date == null && self.IsReadOnly)
            {
                self.Year_TextBox.Text = self.Month_TextBox.Text = self.Day_TextBox.Text = "";
            }

            // Prevents showing of the watermarks, when they are supposed to be forced invisible
            self.setWatermarks();
        }
        /// <summary>
        /// Runs on load and on every IsReadOnly change, and passes null as the watermark text while
        /// read-only.
        /// </summary>
        private void setWatermarks()
        {
            // Empty boxes show what belongs in them, except in a read-only picker.
            WatermarkService.DisplayWatermark(Year_TextBox, IsReadOnly ? null : "YYYY");
            WatermarkService.DisplayWatermark(Month_TextBox, IsReadOnly ? null : "MM");
            WatermarkService.DisplayWatermark(Day_TextBox, IsReadOnly ? null : "DD");
        }
        #endregion

        #region Message
        /// <summary>
        /// Filled by OnDateChanged from ShowMessageFunction, or set to "" when no function is set.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message",
            typeof(string),
            typeof(ZZDatePicker),
            new PropertyMetadata("")
        );
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        #endregion
        #region ShowMessage
        /// <summary>
        /// Set to false by OnDateChanged when no ShowMessageFunction is set.
        /// </summary>
        public static readonly DependencyProperty ShowMessageProperty = DependencyProperty.Register(
            "ShowMessage",
            typeof(bool),
            typeof(ZZDatePicker),
            new PropertyMetadata(false)
        );
        public bool ShowMessage
        {
            get { return (bool)GetValue(ShowMessageProperty); }
            set { SetValue(ShowMessageProperty, value); }
        }
        #endregion
        #region MessageBorderBrush
        /// <summary>
        /// Defaults to yellow.
        /// </summary>
        public static readonly DependencyProperty MessageBorderBrushProperty = DependencyProperty.Register(
            "MessageBorderBrush",
            typeof(Brush),
            typeof(ZZDatePicker),
            new PropertyMetadata(Brushes.Yellow)
        );
        public Brush MessageBorderBrush
        {
            get { return (Brush)GetValue(MessageBorderBrushProperty); }
            set { SetValue(MessageBorderBrushProperty, value); }
        }
        #endregion

        #region IsDefault
        /// <summary>
        /// Recomputed whenever Date or DefaultDate changes, so a value set from outside lasts only
        /// until the next such change.
        /// </summary>
        public static readonly DependencyProperty IsDefaultProperty = DependencyProperty.Register(
        "IsDefault",
        typeof(bool),
        typeof(ZZDatePicker),
        new PropertyMetadata(false)
    );

        public bool IsDefault
        {
            get { return (bool)GetValue(IsDefaultProperty); }
            set { SetValue(IsDefaultProperty, value); }
        }
        #endregion

        #region Date
        /// <summary>
        /// Null means the boxes do not hold a complete, valid dd/MM/yyyy date.
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register(
         "Date",
         typeof(DateTime?),
         typeof(ZZDatePicker),
         new PropertyMetadata(null, new PropertyChangedCallback(OnDateChanged), new CoerceValueCallback(OnCoerceDateProperty))
         );
        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>
        /// Returns the incoming value unchanged, so every value, including dates outside
        /// DateRangeStart and DateRangeEnd, is accepted.
        /// </summary>
        private static object OnCoerceDateProperty(DependencyObject d, object baseValue)
        {
            ZZDatePicker instance = (ZZDatePicker)d;

            return baseValue;
        }

        #region DateChanged_Event

        /// <summary>
        /// Raised last in OnDateChanged with empty EventArgs, after the boxes, DateString and
        /// message have already been updated.
        /// </summary>
        public event EventHandler DateChanged_Event;

        /// <summary>
        /// Runs only when the Date value actually changes, because dependency properties skip equal
        /// values.
        /// </summary>
        private static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get instance of variables
            ZZDatePicker datePicker = (ZZDatePicker)d;
            datePicker.IsDefault = datePicker.Date == datePicker.DefaultDate;


            // Show message if func is set
            string msg = "";
            var showmsg = false;
            if (datePicker.ShowMessageFunction != null)
            {
                // For example, a function returning true with msg "Too early" sets ShowMessage to
                // true and Message to "Too early".
                showmsg = datePicker.ShowMessageFunction(datePicker, out msg);
            }
            datePicker.ShowMessage = showmsg;
            datePicker.Message = msg;

            // If DateText has not been changed internally, then change it to formatted date
            if (!datePicker._dateIsAdjustingToText)
            {
                // Skipped when the change came from typing, so the user's exact text stays as
                // typed.
                datePicker.SetTextBoxesTextFromDate(datePicker.Date);
            }
            // Built after the boxes are rewritten, so a Date of 5 March 2024 set from code gives
            // "05/03/2024".
            datePicker.DateString = datePicker.GetDateStringFromTextFields();
            // Raise event
            datePicker.DateChanged_Event?.Invoke(datePicker, new EventArgs());
        }
        #endregion DateChanged_Event
        #endregion Date

        #region Text / Validation



        #region Text
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
         "Text",
         typeof(string),
         typeof(ZZDatePicker),
         new FrameworkPropertyMetadata("",FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                   FrameworkPropertyMetadataOptions.AffectsArrange|
                                                   FrameworkPropertyMetadataOptions.AffectsRender)
         );

        /// <summary>
        /// The setter is private, so only this control can change the value.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            private set { SetValue(TextProperty, value); }
        }
        #endregion

        #endregion
        #region UnselectedDateCalendarDisplayMode
        /// <summary>
        /// Calendar view used when the popup opens with no date selected, month view by default.
        /// </summary>
        public static readonly DependencyProperty UnselectedDateCalendarDisplayModeProperty = DependencyProperty.Register(
            "UnselectedDateCalendarDisplayMode",
            typeof(CalendarMode),
            typeof(ZZDatePicker),
            new PropertyMetadata(CalendarMode.Month)
        );
        public CalendarMode UnselectedDateCalendarDisplayMode
        {
            get { return (CalendarMode)GetValue(UnselectedDateCalendarDisplayModeProperty); }
            set { SetValue(UnselectedDateCalendarDisplayModeProperty, value); }
        }
        #endregion

        #region DateRangeStart
        /// <summary>
        /// Nullable, and defaults to the earliest DateTime so the range is open at the start.
        /// </summary>
        public static readonly DependencyProperty DateRangeStartProperty = DependencyProperty.Register(
            "DateRangeStart",
            typeof(DateTime?),
            typeof(ZZDatePicker),
            new PropertyMetadata(DateTime.MinValue)
        );
        public DateTime? DateRangeStart
        {
            get { return (DateTime?)GetValue(DateRangeStartProperty); }
            set { SetValue(DateRangeStartProperty, value); }
        }
        #endregion DateRangeStart

        #region DateRangeEnd
        /// <summary>
        /// Nullable, and defaults to the latest DateTime so the range is open at the end.
        /// </summary>
        public static readonly DependencyProperty DateRangeEndProperty = DependencyProperty.Register(
            "DateRangeEnd",
            typeof(DateTime?),
            typeof(ZZDatePicker),
            new PropertyMetadata(DateTime.MaxValue)
        );
        public DateTime? DateRangeEnd
        {
            get { return (DateTime?)GetValue(DateRangeEndProperty); }
            set { SetValue(DateRangeEndProperty, value); }
        }
        #endregion DateRangeEnd

        #region UnselectedDateCalendarDisplayDate
        /// <summary>
        /// A plain property that notifies through INotifyPropertyChanged and raises PropertyChanged
        /// on every set, even when the value is unchanged.
        /// </summary>
        public DateTime UnselectedDateCalendarDisplayDate
        {
            get { return _UnselectedDateCalendarDisplayDate; }
            set
            {
                _UnselectedDateCalendarDisplayDate = value;
                RaisePropertyChanged("UnselectedDateCalendarDisplayDate");
            }
        }
        #endregion



        #endregion Properties

        #region Events

        #region UI Events
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Grid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Order matters here. The selected date is brought into view first, then with no Date the
        /// display date is overridden by UnselectedDateCalendarDisplayDate in
        /// UnselectedDateCalendarDisplayMode.
        /// </summary>
        private void Calendar_Loaded(object sender, RoutedEventArgs e)
        {
            // Selected dates

            if (Calendar_Control.SelectedDate != null)
            {
                DateTime dt = Calendar_Control.SelectedDate.Value;
                Calendar_Control.DisplayDate = dt;
            }
            Calendar_Control.DisplayMode = (Date == null) ? UnselectedDateCalendarDisplayMode : CalendarMode.Month;

            if (Date == null)
            {
                Calendar_Control.DisplayDate = UnselectedDateCalendarDisplayDate;
            }
        }
        #endregion UI Events

        #region Day/Month/Year input textboxes

        /// <summary>
        /// EmptyTextBoxes is updated before any early return, so it stays accurate even for
        /// internal writes.
        /// </summary>
        private void DateParts_TextChanged(object sender, TextChangedEventArgs e)
        {
            EmptyTextBoxes = (Year_TextBox.Text == "" && Month_TextBox.Text == "" && Day_TextBox.Text == "");

            if (_TextIsAdjustingToDate)
            {
                return;
            }
            else
            {
                _dateIsAdjustingToText = true;
                // For example, day "05", month "03" and year "2024" give "05/03/2024" and so 5
                // March 2024, while any incomplete or invalid part sets Date to null.
                Date = StringToDateTime(GetDateStringFromTextFields());
                _dateIsAdjustingToText = false;
            }

            // Internal rewrites must not move focus, because the overwrite path sets the caret
            // itself afterwards.
            if (_internalTextChange)
            {
                return;
            }

            TextBox tb = e.OriginalSource as TextBox;
            if (tb == null)
            {
                return;
            }
            Int32 maxLength = tb.MaxLength; // Length of text rule
            Int32 ci = tb.CaretIndex; //Position of cursor/caret
                                      // Do not act if caret index is -1
            if (ci == -1)
            {
                return;
            }
            // Auto-advance happens when the caret reaches MaxLength, so filling the day or month
            // box jumps to the next box. The year box is excluded.
            if (ci == maxLength && tb != Year_TextBox)
            {
                tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }



        /// <summary>
        /// Lets only digits through. A typed "a" leaves validText empty, the event is marked
        /// handled, and nothing is inserted.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox _sender = (TextBox)sender;
            string validText = "";
                                   // Only allow digits in string
            for (Int32 i = 0; i < e.Text.Length; i++)
            {
                if (Char.IsDigit(e.Text[i]))
                {
                    validText += e.Text[i].ToString();
                }
            }
            // Allow writing in middle of text
            if (validText.Length > 0 && _sender.IsKeyboardFocused)
            {
                // Caret is NOT at the last position
                if (_sender.CaretIndex != _sender.MaxLength && _sender.CaretIndex < _sender.Text.Length)
                {
                    //Remove character(CaretIndex) , Then Insert where it was
                    _internalTextChange = true;
                    int caretIndex = _sender.CaretIndex;
                    _sender.Text = _sender.Text.Remove(_sender.CaretIndex, 1);
                    _sender.Text = _sender.Text.Insert(caretIndex, validText);
                    e.Handled = true;
                    _sender.CaretIndex = caretIndex + 1;
                    _internalTextChange = false;
                    return;
                }
            }
            // Re-raise the filtered text input on the focused element
            if (!_raisedEventInternally)
            {
                // The re-raised events come back into this handler, where the flag skips this
                // block. They are then left unhandled, so the focused TextBox inserts the digits.
                _raisedEventInternally = true;
                TextCompositionEventArgs newEventPreviewTextInput = new TextCompositionEventArgs(
                        e.Device, new TextComposition(InputManager.Current, _sender, validText, e.TextComposition.AutoComplete)
                        );
                // mark the event handled
                e.Handled = true;
                if (validText.Length > 0)
                {
                    // Move to next input box
                    if (_sender.CaretIndex == _sender.MaxLength && Grid.GetColumn(_sender) != 4)
                    {
                        _sender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        // Set newly movde to input box cursor/caret 
                        if (Keyboard.FocusedElement is TextBox)
                        {
                            (Keyboard.FocusedElement as TextBox).CaretIndex = 0;
                        }
                    }
                    //Proporgate the event (Best for controls)
                    IInputElement _eventHelper = Keyboard.FocusedElement;
                    // The filtered text goes to whichever element now has keyboard focus, first as
                    // PreviewTextInput and then as TextInput, reusing the same args object.
                    if (_eventHelper != null)
                    {
                        newEventPreviewTextInput.RoutedEvent = TextCompositionManager.PreviewTextInputEvent;
                        _eventHelper.RaiseEvent(newEventPreviewTextInput);
                        newEventPreviewTextInput.RoutedEvent = TextCompositionManager.TextInputEvent;
                        _eventHelper.RaiseEvent(newEventPreviewTextInput);
                    }
                }
                _raisedEventInternally = false;
            }
        }

        /// <summary>
        /// pre-approvesed keycode actions, moves focus to next or previous inputbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // If Keydown generated internally
            if (_internalKeyPress)
            {
                return;
            }

            bool _previewkeydownStateEventHandleConfirmation = false;
            TextBox _sender = (TextBox)sender;
            //  Essentials
            if (e.Key == Key.Back || e.Key == Key.Left)
            {
                // Backspace or Left at the start of a box moves focus to the previous box, except
                // in column 0. Only Left without Ctrl is marked handled, and Backspace is left
                // unhandled.
                if (_sender.CaretIndex == 0)
                {
                    int _column = Grid.GetColumn(_sender); // Avoid relooping
                    if (_column != 0)
                    {
                        _previewkeydownStateEventHandleConfirmation = _sender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        e.Handled = e.Key == Key.Left && !e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control);
                    }
                }
            }
            if (e.Key == Key.Delete || e.Key == Key.Right)
            {
                // Delete or Right at the end of a box moves focus to the next box, except in
                // column 4. Only Right without Ctrl is marked handled.
                if (_sender.CaretIndex == _sender.Text.Length)
                {
                    int _column = Grid.GetColumn(_sender); // Avoid relooping
                    if (_column != 4)
                    {
                        _previewkeydownStateEventHandleConfirmation = _sender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        e.Handled = e.Key == Key.Right && !e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control);
                    }
                }
            }
            // Tab counts as leaving the box, so it also triggers padding.
            if (e.Key == Key.Tab)
            {
                _previewkeydownStateEventHandleConfirmation = true;
            }

            // If focus is leaving the box and the text is numeric, pad it with leading zeros to its full length
            Int32 intval;
            // Pads only when focus actually moved or Tab was pressed, and only for numeric text.
            // Empty text fails TryParse and is left as it is.
            if (_previewkeydownStateEventHandleConfirmation && Int32.TryParse(_sender.Text, out intval))
            {
                _internalTextChange = true;
                if (_sender.Text.Length < _sender.MaxLength && (_sender.Text.Length>0))
                {
                    string formatstr = "{0:";
                    for (int i = 0; i < _sender.MaxLength; i++)
                    {
                        formatstr += "0";
                    }
                    formatstr += "}";
                    // For example, MaxLength 2 builds "{0:00}", which turns "3" into "03". The
                    // write still re-parses Date, because only _internalTextChange is raised here.
                    _sender.Text = string.Format(formatstr, intval);
                }
                _internalTextChange = false;
            }
        }

        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
        }
        #endregion
        #endregion Events


        #region Methods
        #region Non-Static

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when none is passed.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propnm = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propnm));
        }
        #endregion

        /// <summary>
        /// Get a string with format dd/MM/yyyy from the textfields
        /// </summary>
        /// <returns>The date in string format in the form of (string) DatePicker.DateString</returns>
        private string GetDateStringFromTextFields()
        {
            // Joins the boxes in day/month/year order to match _dateformats. All boxes empty give
            // "//".
            return Day_TextBox.Text + "/" + Month_TextBox.Text + "/" + Year_TextBox.Text;
        }

        /// <summary>
        /// Convert a given string into a DateTime?, null if string is malformed<br/>
        /// Excepted format: dd/MM/yyyy
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private DateTime? StringToDateTime(string s)
        {
            DateTime dt;
            try
            {
                // ParseExact throws on any mismatch, and the catch turns every failure into null.
                dt = DateTime.ParseExact(s, _dateformats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (Exception)
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Change Textboxes to hold the representation of the date
        /// </summary>
        /// <param name="date"></param>
        private void SetTextBoxesTextFromDate(DateTime? date)
        {
            // Every box write below fires DateParts_TextChanged, which returns early because of
            // this flag.
            _TextIsAdjustingToDate = true;
            if (Date != null)
            {
                // Zero-padded widths are used, so 5 March 2024 fills the boxes with "2024", "03"
                // and "05".
                Year_TextBox.Text = Date.Value.Year.ToString("D4");
                Month_TextBox.Text = Date.Value.Month.ToString("D2");
                Day_TextBox.Text = Date.Value.Day.ToString("D2");
            }
            else
            {
                Year_TextBox.Text = "";
                Month_TextBox.Text = "";
                Day_TextBox.Text = "";
            }
            _TextIsAdjustingToDate = false;
        }

        /// <summary>
        /// Empties <b>all</b> input fields
        /// </summary>
        private void ClearInputFields()
        {
            // Raises both flags around clearing Date and the three boxes.
            _TextIsAdjustingToDate = _internalTextChange = true;
            Date = null;
            Year_TextBox.Text = Month_TextBox.Text = Day_TextBox.Text = "";
            _TextIsAdjustingToDate = _internalTextChange = false;
        }
        #endregion Non-Static
        #endregion Methods

        private void Calendar_Control_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // on datetime selected close context
            ShowCalendarPopup_Button.IsChecked = (bool?) false;
        }

        private void DateParts_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsReadOnly) return;
        }
        private void DateParts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first condition will prevent textboxes from automatically aligning themselves with the left most side of the mouse/self
            if ((e.OriginalSource is TextBlock || e.OriginalSource == DateParts_Grid))
            {
                var pos = e.GetPosition(Year_TextBox);
                IInputElement focusToBeSet = null;
                // Compare widths depending on which is left-most to the mouse click position
                var year = GetMouseXDistanceAbs(e, Year_TextBox);
                var day = GetMouseXDistanceAbs(e, Day_TextBox) ;
                var mon = GetMouseXDistanceAbs(e, Month_TextBox);
                // -1 marks that no distance has been chosen yet.
                double minxwidth = -1;

                if (year < day)
                {
                    minxwidth = year;
                }
                else // if day is munor than mouse
                {
                    minxwidth = day;
                }

                if (minxwidth > mon)
                {
                    minxwidth = mon;
                }


                // On ties the year box wins, then the day box, then the month box, following the
                // order of these checks.
                if (minxwidth == year) // if year value is smallest
                {
                    focusToBeSet = Year_TextBox;
                }
                else if (minxwidth == day) // if day has the shortest path
                {
                    focusToBeSet = Day_TextBox;
                }
                else if (minxwidth != -1) // if month is shortest and not set towards -1
                {
                    focusToBeSet = Month_TextBox;
                }

                if (focusToBeSet != null)
                {
                    Keyboard.Focus(focusToBeSet);
                    // Marking the click handled stops the grid from acting on it after the chosen
                    // box has taken focus.
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// EmptyTextBoxes and IsReadOnly re-render the picker; the separators are drawn by their
        /// own areas, so these are re-rendered with it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            renderArea0.InvalidateVisual();
            renderArea1.InvalidateVisual();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            
            base.OnGotKeyboardFocus(e);
        }

        /// <summary>
        /// Measures the click's X relative to the element's left edge. A click 10 px left of a box
        /// gives 10. A click 30 px past the left edge of a 40 px box gives 30 + 40 = 70, so boxes
        /// at or left of the click score higher than their plain offset.
        /// </summary>
        private double GetMouseXDistanceAbs(MouseButtonEventArgs e, FrameworkElement fe)
        {
            var dist = e.GetPosition(fe).X;
            if (dist > 0)
            {
                dist += fe.ActualWidth;
            }
            else
            {
                dist = Math.Abs(dist);
            }
            return dist;
        }

        /// <summary>
        /// Gets triggered when the UserControl loads
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_Loaded(object sender, RoutedEventArgs e)
        {
            // Watermarks are applied once the control has loaded, and again on each IsReadOnly
            // change.
            setWatermarks();
        }

        /// <summary>
        /// Sets the render delegate for the RenderArea showing the separator between the textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RenderArea_Initialized(object sender, EventArgs e)
        {
            ((Utils.RenderArea)sender).CustomRenderingDelegate = new Action<Utils.RenderArea, DrawingVisual, DrawingContext>(RenderCenteredText);
        }
        private void RenderCenteredText(Utils.RenderArea renderArea, DrawingVisual visual, DrawingContext drawingContext)
        {
            // An empty read-only picker draws no separators at all.
            if (EmptyTextBoxes && IsReadOnly) return;

            DrawingContext dc = drawingContext;

            // Uses the control's own font and Foreground, so the "/" matches the box text.
            var ft = new FormattedText("/", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground);

            var geom = ft.BuildGeometry(new Point(0,0));

            var dim = geom.Bounds;

            var dy = -dim.Height;
            var dx = (dim.Width / 2);

            // Shifts the glyph right by half its width and up by its full height. Bounds of 6 by
            // 14 give an offset of (3, -14).
            geom.Transform = new MatrixTransform(1, 0, 0, 1, dx, dy);

            dc.DrawGeometry(Foreground, new Pen(), geom);
        }

    }
}
