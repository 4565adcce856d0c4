using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using QuariVik.ToothSelection;
using QuariVik.Utils;
namespace EvbeZa
{
    /// <summary>
    /// This class provides the editor with selected Information when a connector button is clicked.
    /// Furthermore this class builds new Visuals out of derived objects while changing its properties.
    /// </summary>
    public class ConnectorButton : Button, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged([CallerMemberName] string propnm = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propnm));
        }

        #region DependencyProperty
        /// <summary>
        /// Saves if mouse currently above button.
        /// Is true even when all clickstates of this tooth are set.
        /// </summary>
        public static readonly DependencyProperty MouseAboveAreaProperty =
            DependencyProperty.Register("MouseAboveArea", typeof(bool),
            typeof(ConnectorButton), new PropertyMetadata(false));

        /// <summary>
        /// Saves orientation of the connector set by template.
        /// </summary>
        public static readonly DependencyProperty ConnectorOrientationProperty =
            DependencyProperty.Register("ConnectorOrientation",
            typeof(Orientation), typeof(ConnectorButton),
            new PropertyMetadata(Orientation.Vertical));

        /// <summary>
        /// Saves if Checkstate of the Button is set.
        /// </summary>
        internal static readonly DependencyPropertyKey IsCheckedKey =
            DependencyProperty.RegisterReadOnly("IsChecked", typeof(bool),
            typeof(ConnectorButton), new PropertyMetadata(false,
            OnIsCheckedChanged));

        /// <summary>
        /// DependencyProperty for IsChecked.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            IsCheckedKey.DependencyProperty;

        /// <summary>
        /// Distal tooth id of this connector.
        /// </summary>
        private string distaltoothid;

        /// <summary>
        /// Saves if the connector is locked.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(bool),
            typeof(ConnectorButton), new PropertyMetadata(false));

        public static readonly DependencyProperty UncheckedBackgroundBrushProperty =
            DependencyProperty.Register("UncheckedBackgroundBrush",
            typeof(Brush), typeof(ConnectorButton),
            new PropertyMetadata((Brush)Brushes.Transparent));

        public static readonly DependencyProperty CheckedBackgroundBrushProperty =
            DependencyProperty.Register("CheckedBackgroundBrush",
            typeof(Brush), typeof(ConnectorButton),
            new PropertyMetadata((Brush)Brushes.Gray));

        public static readonly DependencyProperty BorderColorBrushProperty =
            DependencyProperty.Register("BorderColorBrush",
            typeof(Brush), typeof(ConnectorButton),
            new PropertyMetadata((Brush)Brushes.Gray));

        public static readonly DependencyProperty ConnectorLockedBrushProperty =
            DependencyProperty.Register("ConnectorLockedBrush",
            typeof(Brush), typeof(ConnectorButton),
            new PropertyMetadata((Brush)Brushes.Red));

        #endregion DependencyProperty

        /// <summary>
        /// Default ctor for Control instanciation.
        /// Sets the default brushes of the connector.
        /// </summary>
        public ConnectorButton()
        {
            defaultState();
        }

        public bool MouseAboveArea
        {
            get { return (bool)GetValue(MouseAboveAreaProperty); }
            set
            {
                SetValue(MouseAboveAreaProperty, value);
            }
        }

        public Orientation ConnectorOrientation
        {
            get { return (Orientation)GetValue(ConnectorOrientationProperty); }
            set { SetValue(ConnectorOrientationProperty, value); }

        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }

            // The setter is protected, so from outside IsChecked changes only through toggleState
            // or setState.
            protected set { SetValue(IsCheckedKey, value); }
        }

        private static void OnIsCheckedChanged(DependencyObject d,
                                               DependencyPropertyChangedEventArgs e)
        {
            _ = (ConnectorButton)d;
        }

        /// <summary>
        /// The mesial toothid as string.
        /// </summary>
        public string MesialToothId { get; internal set; }
        /// <summary>
        /// Returns the Int ID of the MesialToothID
        /// </summary>
        public int MesialToothID_Int
        {
            // Int32.Parse throws when the id is null or not numeric.
            get { return Int32.Parse(MesialToothId); }
        }
        /// <summary>
        /// Returns the Int ID of the DistalToothID
        /// </summary>
        public int DistalToothID_Int
        {
            get { return Int32.Parse(DistalToothId); }
        }
        /// <summary>
        /// The distal toothid.
        /// </summary>
        public string DistalToothId
        {
            get { return distaltoothid; }
            internal set
            {
                distaltoothid = value;
                setMesial();
                // The name is built from the distal id, e.g. "14" gives "conbtn14". A numeric id
                // keeps it a valid element name.
                this.Name = "conbtn" + distaltoothid;
            }
        }

        /// <summary>
        /// Gets/sets whether button is locked
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// Converts the important fields to
        /// strings for debugging issues.
        /// </summary>
        /// <returns>string representation of object</returns>
        public override string ToString()
        {
            return "M:" + MesialToothId + "\tD:" + DistalToothId +
                "\tCheck: " + (IsChecked ? 1 : 0) +
                "\tLock: " + (IsLocked ? 1 : 0);
        }

        /// <summary>
        /// Occurs when mouse cursor leaves button
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            MouseAboveArea = false;
        }

        /// <summary>
        /// Occurs when mouse cursor enters button
        /// </summary>
        /// <param name="e">args</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            MouseAboveArea = true;
        }
        /// <summary>
        /// Message of current error message.
        /// </summary>
        public string errorMessage
        {
            get { return _errorMessage; }
            // Raised so that the lock's message shown by the style follows each new lock.
            internal set { _errorMessage = value; RaisePropertyChanged(); }
        }
        private string _errorMessage;

        /// <summary>
        /// Sets mesial toothid by the distal id.
        /// </summary>
        private void setMesial()
        {
            // In FDI numbering, the neighbour across the midline of 11 is 21 and that of 31 is 41.
            // Otherwise the mesial id is the distal id minus one, e.g. 14 gives 13. A non-numeric
            // id parses to 0 and gives "-1".
            if (distaltoothid == "11")
            {
                MesialToothId = "21";
                return;
            }
            if (distaltoothid == "31")
            {
                MesialToothId = "41";
                return;
            }
            int.TryParse(distaltoothid, out int currentID);
            MesialToothId = (currentID - 1).ToString();
        }

        /// <summary>
        /// Sets the ConnectorButton as Locked
        /// </summary>
        public void setLocked(string msg)
        {
            IsLocked = true;
            errorMessage = msg;
        }

        /// <summary>
        /// Sets the connector button on unlocked and clears the error message.
        /// </summary>
        public void setUnlocked()
        {
            IsLocked = false;
            errorMessage = "";
        }

        public Brush UncheckedBackgroundBrush
        {
            get
            {
                return (Brush)GetValue(UncheckedBackgroundBrushProperty);
            }
            set
            {
                SetValue(UncheckedBackgroundBrushProperty, value);
            }
        }

        public Brush CheckedBackgroundBrush
        {
            get
            {
                return (Brush)GetValue(CheckedBackgroundBrushProperty);
            }
            set
            {
                SetValue(CheckedBackgroundBrushProperty, value);
            }
        }

        public Brush BorderColorBrush
        {
            get
            {
                return (Brush)GetValue(BorderColorBrushProperty);
            }
            set
            {
                SetValue(BorderColorBrushProperty, value);
            }
        }

        public Brush ConnectorLockedBrush
        {
            get
            {
                return (Brush)GetValue(ConnectorLockedBrushProperty);
            }
            set
            {
                SetValue(ConnectorLockedBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets if this connectorbutton had a Button event on its currentState.
        /// </summary>
        public bool SetByUser
        {
            get;
            private set;
        }

        /// <summary>
        /// Toggles this connectors button state by changing its
        /// visuals and informs its distal tooth.
        /// </summary>
        /// <param name="tsc">Current toothselection control</param>
        /// <param name="setByUser">Has to be set true if the event origin is the user.</param>
        public void toggleState(ZZToothSelectionControl tsc, bool setByUser = false)
        {
            // Any toggle clears the lock, but errorMessage is kept until setUnlocked.
            IsLocked = false;
            // The tooth lookup uses the distal id, the same as in setState.
            int.TryParse(DistalToothId, out var distalId);
            ToothAndButton currentTooth = tsc.GetButton(distalId);
            if (IsChecked)
            {
                IsChecked = false;
            }
            else if (!IsChecked)
            {
                IsChecked = true;
            }
            SetByUser = setByUser;
            // The tooth's ConnectorSelected always mirrors IsChecked after the toggle.
            currentTooth.ConnectorSelected = IsChecked;
        }

        /// <summary>
        /// Sets Distal and Mesial tooth state by the given value.
        /// </summary>
        /// <param name="tsc">Current toothselection control</param>
        /// <param name="ischecked">value to set for both connector teeth</param>
        public void setState(ZZToothSelectionControl tsc, bool ischecked, bool setByUser = false)
        {
            int.TryParse(DistalToothId, out int distalId);
            var tooth = tsc.GetButton(distalId);

            // The lock is cleared before the state is set. As in toggleState, errorMessage is left
            // untouched.
            IsLocked = false;
            IsChecked = ischecked;

            SetByUser = setByUser;

            tooth.ConnectorSelected = IsChecked;
        }

        /// <summary>
        /// Sets the brushes from the tooth selection colors, with fallback colors if missing.
        /// </summary>
        public void defaultState()
        {
            // The colour table supplies the brushes. Each one still null afterwards, its key missing
            // from the table, gets a fixed fallback below; "#00000000" is fully transparent.
            Brush colorOf(string key) => ZZToothSelectionColorProvider.
                ToothSelectionColors.TryGetValue(key, out ColorKeyObject o) ? o.Brush : null;
            UncheckedBackgroundBrush = colorOf("ConnectorBackgroundUnchecked");
            CheckedBackgroundBrush = colorOf("ConnectorBackgroundChecked");
            BorderColorBrush = colorOf("ConnectorBorder");
            ConnectorLockedBrush = colorOf("ConnectorLockedColor");

            if (UncheckedBackgroundBrush == null)
                UncheckedBackgroundBrush = (Brush)new BrushConverter().ConvertFromString("#00000000");
            if (CheckedBackgroundBrush == null)
                CheckedBackgroundBrush = (Brush)new BrushConverter().ConvertFromString("#464646");
            if (BorderColorBrush == null)
                BorderColorBrush = (Brush)new BrushConverter().ConvertFromString("#888888");
            if (ConnectorLockedBrush == null)
                ConnectorLockedBrush = Brushes.Red;
        }
    }
}
