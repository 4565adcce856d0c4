using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace EvbeZa
{
    public partial class ColorPicker : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly List<Color> RGB_Violet_Pink_Brown_Yellow__ColorSchemaList = new List<Color>
        {
            createColor(89, 89, 255),
            createColor(122, 122, 255),
            createColor(155, 155, 255),
            createColor(189, 189, 255),
            createColor(222, 222, 255),
            createColor(142, 67, 159),
            createColor(165, 105, 178),
            createColor(187, 142, 197),
            createColor(210, 180, 217),
            createColor(232, 217, 236),
            createColor(236, 28, 122),
            createColor(240, 70, 149),
            createColor(244, 119, 175),
            createColor(247, 164, 202),
            createColor(251, 210, 228),
            createColor(160, 85, 25),
            createColor(179, 119, 71),
            createColor(198, 153, 117),
            createColor(217, 187, 163),
            createColor(236, 221, 209),
            createColor(23, 160, 36),
            createColor(69, 179, 80),
            createColor(116, 198, 124),
            createColor(162, 217, 167),
            createColor(209, 236, 211),
            createColor(249, 236, 33),
            createColor(250, 240, 77),
            createColor(251, 244, 122),
            createColor(253, 247, 166),
            createColor(254, 251, 211),
            createColor(175, 20, 28),
            createColor(191, 67, 73),
            createColor(207, 114, 119),
            createColor(223, 161, 164),
            createColor(239, 208, 210),
        };



        public static readonly Color[] DefaultColors = { System.Windows.Media.Colors.Blue, System.Windows.Media.Colors.Green, System.Windows.Media.Colors.Red, System.Windows.Media.Colors.Orange };


        ToggleButton _LastCheckedButton;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event RoutedEventHandler BackButtonClicked;

        private List<Color> _SelectableColors;
        public System.Collections.ObjectModel.ReadOnlyCollection<Color> SelectableColors
        {
            // This returns a new read-only wrapper on each call, and null until the list is first
            // built.
            get { return _SelectableColors?.AsReadOnly(); }
        }


        public int Columns {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(int), typeof(ColorPicker),
            new PropertyMetadata(0, OnColumnsChanged));
        /// <summary>
        /// Columns changes only the layout, so the list of colours is not rebuilt.
        /// </summary>
        static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorPicker).refreshView();
        }


        public bool ShowCustomColorArea {
            get { return (bool)GetValue(ShowCustomColorAreaProperty); }
            set { SetValue(ShowCustomColorAreaProperty, value); }
        }
        public static readonly DependencyProperty ShowCustomColorAreaProperty =
            DependencyProperty.Register("ShowCustomColorArea", typeof(bool), typeof(ColorPicker),
            new PropertyMetadata(false));


        /// <summary>
        /// Sets the available colors which get displayed as the color selection palette.
        /// </summary>
        public List<Color> Colors {
            get { return (List<Color>)GetValue(ColorsProperty); }
            set { SetValue(ColorsProperty, value); }
        }
        public static readonly DependencyProperty ColorsProperty =
            DependencyProperty.Register("Colors", typeof(List<Color>), typeof(ColorPicker),
            new PropertyMetadata(DefaultColors.ToList(), OnColorsChanged));
        static void OnColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cp = d as ColorPicker;
            if(cp != null)
                cp.refreshColorsAndView();
        }



        public byte SubColorOpacityDecrease {
            get { return (byte)GetValue(SubColorOpacityDecreaseProperty); }
            set { SetValue(SubColorOpacityDecreaseProperty, value); }
        }
        public static readonly DependencyProperty SubColorOpacityDecreaseProperty =
            DependencyProperty.Register("SubColorOpacityDecrease", typeof(byte), typeof(ColorPicker),
            new PropertyMetadata((byte)25, OnSubColorOpacityDecreaseChanged));
        static void OnSubColorOpacityDecreaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cp = d as ColorPicker;
            if (cp != null)
                cp.refreshColorsAndView();
        }


        private List<Color> _ExtraColors;

        public List<Color> ExtraColors
        {
            get { return _ExtraColors; }
            // This is a plain property. Every assignment rebuilds the list and the view, even when
            // the same list is assigned again.
            set
            {
                _ExtraColors = value;
                refreshColorsAndView();
            }
        }


        public int SubColorCount {
            get { return (int)GetValue(SubColorCountProperty); }
            set { SetValue(SubColorCountProperty, value); }
        }
        public static readonly DependencyProperty SubColorCountProperty =
            DependencyProperty.Register("SubColorCount", typeof(int), typeof(ColorPicker),
            new PropertyMetadata(0, OnSubColorCountChanged));
        static void OnSubColorCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cp = d as ColorPicker;
            if (cp != null)
                cp.refreshColorsAndView();
        }




        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new PropertyMetadata(null, OnSelectedColorChanged));
        /// <summary>
        /// The buttons and SelectedBrush are updated before the routed event is raised, so its
        /// handlers see a consistent state.
        /// </summary>
        static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cp = d as ColorPicker;
            if (cp != null)
            {
                cp.OnColorChanged(e.NewValue as Color?);
                cp.raiseSelectedColorChanged();
            }
        }

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));

        public event RoutedEventHandler SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private void raiseSelectedColorChanged()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ColorPicker.SelectedColorChangedEvent);
            RaiseEvent(newEventArgs);
        }

        void RaisePropertyChanged(string nm)
        { if (PropertyChanged != null) { PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nm)); } }


        public ColorPicker()
        {
            InitializeComponent();
            // The container exists only after InitializeComponent.
            createCustomColorButton();
        }


        static Color createColor(byte R, byte G, byte B)
        {
            // Palette colours made this way are fully opaque (A = 255).
            return createColor(255, R, G, B);
        }


        static Color createColor(byte A, byte R, byte G, byte B)
        {
            return new Color()
            {
                A = A,
                R = R,
                G = G,
                B = B
            };
        }

        #region RefreshView

        /// <summary>
        /// Updates the color selection view if the column or the color settings were changed.
        /// </summary>
        public void Update()
        {
            refreshColorsAndView();
        }

        public void OnColorChanged(Color? c)
        {
            RaisePropertyChanged("SelectedBrush");

            // Wenn dieser ColorPicker als Source in einem Binding benutzt wird und eine 2-Wege-Bindung besteht, wird c ein anderer Wert, als man es erwartet.
            // Dieser Fall sollte also korrigrt werden.
            if(SelectedColor != null && !SelectedColor.Equals(this._LastCheckedButton?.Tag))
                // Sonst wird der aktuell gesetze Button nicht angezeigt.
                this.CheckSelectedColor();
        }

        private void CheckSelectedColor()
        {
            // There is no return here. A palette button of the same colour is checked after this
            // one and takes the selection from it.
            if (this.CustomColor == this.SelectedColor)
            {
                this._customColorButton.IsChecked = true;
            }

            foreach (ToggleButton tb in this.ColorButtonsGrid.Children)
            {
                // Palette buttons are always created from a non-null Color, so this unboxing
                // cannot meet null.
                Color tag = (Color)tb.Tag;
                if (this.SelectedColor == tag)
                {
                    tb.IsChecked = true;
                    return;
                }
            }

            foreach (ToggleButton tb in this.ExtraColorButtonsPanel.Children)
            {
                Color tag = (Color)tb.Tag;
                if (this.SelectedColor == tag)
                {
                    tb.IsChecked = true;
                    return;
                }
            }
        }


        public Brush SelectedBrush
        {
            get
            {
                // A new brush is created on each read.
                if (!SelectedColor.HasValue)
                    return null;
                else
                    return new SolidColorBrush(SelectedColor.Value);
            }
        }

        Color? _customColor;
        public Color? CustomColor
        {
            get
            {
                return this._customColor;
            }
            set
            {
                // Assigning an equal value changes nothing and selects nothing.
                if (value == this._customColor)
                    return;

                // This must be read before _customColor is overwritten. If the old custom colour
                // was selected, or nothing was, the new one becomes the selection, and a null
                // custom colour clears it.
                bool wasSelected = this.SelectedColor != null && this.SelectedColor.Value.Equals(this._customColor);

                this._customColor = value;
                this.onCustomColorChanged();

                // Behandelte Farbe war vorher schon ausgewählt, also auch neue Farbe auswählen
                if (wasSelected || this.SelectedColor == null)
                    this.SelectedColor = this._customColor;
            }
        }
        #endregion


        #region SubColors

        /// <summary>
        /// Each shade keeps R, G and B and lowers alpha by SubColorOpacityDecrease times its index.
        /// Alpha 255, decrease 25 and count 3 give 230, 205 and 180. Decrease 100 and count 4 give
        /// 155, 55 and 0, and the second 0 is not added.
        /// </summary>
        private IEnumerable<Color> createSubColorsFromColor(Color c)
        {
            List<Color> subColorsFromC = new List<Color>();
            if (this.SubColorOpacityDecrease == 0)
                return subColorsFromC;      // Wenn nichts abzuziehen ist, braucht gar kein Loop chalten.

            bool isLastColorAdded = false;
            for (int i = 0; i < this.SubColorCount; i++)
            {
                Color newSubColor = new Color()
                {
                    A = this.doByteSubtraction(c.A, this.SubColorOpacityDecrease * (i + 1)),
                    B = c.B,
                    R = c.R,
                    G = c.G
                };

                // Erstmal nicht beendet die Schleife, wenn 0 erreicht ist. Immerhin will der Benutzer ausdrücklich auf diese Weise dealen.
                // Aber zugleich wird verhindert, dass die gleiche Farbe erneut hinzugefügt wird.
                if (newSubColor.A > 0 || !isLastColorAdded)
                    subColorsFromC.Add(newSubColor);

                if (newSubColor.A == 0)
                    isLastColorAdded = true;
            }
            return subColorsFromC;
        }

        /// <summary>
        /// Insures, that the result always will be a valid byte (0 - 255),
        /// because the usual real byte substractions don't always result in a byte.
        /// This Method simulates the byte substractions, but automaticly checks its validation.
        /// Otherwise the minimum byte value is returned (0).
        /// </summary>
        private byte doByteSubtraction(byte a, int b)
        {
            // Results below 0 become 0. Example: 30 - 50 gives 0. b is never negative here, so
            // results above 255 do not occur.
            byte result = 0;
            var dif = a - b;
            if (dif <= byte.MaxValue && dif >= byte.MinValue)   // Wenn die Subtraktion eine gültige ergibt, diese auswerten
                result = Convert.ToByte(dif);

            return result;
        }
        #endregion


        private void refreshColorsAndView()
        {
            this.initSelectableColorsList();
            this.refreshView();
        }

        private void initSelectableColorsList()
        {
            // With null or empty Colors, the list built earlier is kept as it is.
            if ((this.Colors != null) && (this.Colors.Count > 0))
            {
                this._SelectableColors = new List<Color>();

                foreach (var c in this.Colors)
                {
                    this._SelectableColors.Add(c);
                    this._SelectableColors.AddRange(this.createSubColorsFromColor(c));
                }
            }
        }

        private ToggleButton createColorButton(Color? color)
        {
            ToggleButton tb = new ToggleButton();
            this.configureColorButton(tb, color);

            return tb;
        }


        private void configureColorButton(ToggleButton tb, Color? color)
        {
            if(color != null)
                tb.BorderBrush = new SolidColorBrush((Color)color);
            tb.Tag = color;
            // A button without a colour is disabled, so the custom button cannot be chosen until
            // all four fields hold valid bytes. A null colour leaves the previous BorderBrush in
            // place.
            tb.IsEnabled = (color != null);
        }

        private Brush getNoColorBrush()
        {
            return new DrawingBrush(
                new System.Windows.Media.GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Red, 1),
                new System.Windows.Media.LineGeometry(new Point(0, 0), new Point(5, 5)))
            );
        }



        private void refreshView()
        {
            // The old buttons are removed below, so a reference to one of them must not survive.
            // The custom button is not removed and stays.
            if (this._LastCheckedButton != this._customColorButton)
                this._LastCheckedButton = null;
            this.ColorButtonsGrid.Children.Clear();
            this.ExtraColorButtonsPanel.Children.Clear();

            this.ColorButtonsGrid.ColumnDefinitions.Clear();
            this.ColorButtonsGrid.RowDefinitions.Clear();

            if (this.SelectableColors == null)
                return;

            // With shades, there are SubColorCount + 1 rows and the columns the list built last
            // needs, one per base colour (Colors may be null or empty since, keeping that list).
            // Without shades, Columns decides, and rows are rounded up: 10 colours in 4 columns
            // give (10+3)/4 = 3 rows. A column count of 0 becomes 1.
            var ColumnCount = this.SubColorCount <= 0 ? this.Columns : (this.SelectableColors.Count + this.SubColorCount) / (this.SubColorCount + 1);  // x
            if (ColumnCount == 0) ColumnCount = 1;

            var RowCount = (this.SubColorCount <= 0 ? (this.SelectableColors.Count + ColumnCount - 1) / ColumnCount : this.SubColorCount + 1);  // y


            for (int x = 0; x < ColumnCount; x++)
            {
                ColumnDefinition colDef = new ColumnDefinition();
                colDef.Width = GridLength.Auto;
                this.ColorButtonsGrid.ColumnDefinitions.Add(colDef);
            }

            for (int y = 0; y < RowCount; y++)
            {
                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = GridLength.Auto;
                this.ColorButtonsGrid.RowDefinitions.Add(rowDef);
            }



            int x0 = 0;
            int y0 = 0;

            // True when nothing is selected, so no button is searched for. Otherwise only the
            // first button whose colour matches is checked.
            bool colorIsSelected = !this.SelectedColor.HasValue ? true : false;
            foreach (Color c in this.SelectableColors)
            {
                ToggleButton tb = this.createColorButton(c);
                // The button is added to the grid before it is checked, so its bubbling Checked
                // event reaches ColorButtonsGrid_Button_Checked and becomes _LastCheckedButton.
                this.ColorButtonsGrid.Children.Add(tb);
                if (!colorIsSelected && this.SelectedColor.Value.Equals(c))
                    tb.IsChecked = colorIsSelected = true;

                Grid.SetRow(tb, y0);
                Grid.SetColumn(tb, x0);

                // Buttons fill a column top to bottom before moving to the next column.
                if (y0 < RowCount - 1)
                    y0++;
                else
                {
                    x0++;
                    y0 = 0;
                }
            }



            // Extra-Color

            if (this.ExtraColors != null)
            {
                foreach (Color c in this._ExtraColors)
                {
                    ToggleButton tb = this.createColorButton(c);
                    this.ExtraColorButtonsPanel.Children.Add(tb);
                    if (!colorIsSelected && this.SelectedColor.Value.Equals(c))
                        tb.IsChecked = colorIsSelected = true;
                }
            }

            // A selected custom colour stays selected.
            if (!colorIsSelected && this.SelectedColor.Value.Equals(this._customColor))
                this._customColorButton.IsChecked = colorIsSelected = true;

            // The selected colour is cleared when it matches neither a palette, an extra nor the
            // custom colour.
            if (!colorIsSelected)
            {
                // 1. Dass eine Farbe überhaupt angezeigt wird.
                // 2. Dass die vorher selektierte Farbe nicht mehr wählbar ist.
                this.SelectedColor = default(Color?);
            }
        }

        #region Custom Color
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if(this.BackButtonClicked != null)
                this.BackButtonClicked(this, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Values set before loading are applied here, in case no property callback has built
            // the view yet.
            refreshColorsAndView();
        }
        #endregion

        #region Color Selection

        /// <summary>
        /// The grid, the extra panel and the custom colour container all route Checked here.
        /// ToggleButtons do not group themselves, so the previous button is unchecked by hand to
        /// keep a single selection.
        /// </summary>
        private void ColorButtonsGrid_Button_Checked(object sender, RoutedEventArgs e)
        {
            // Re-checking the current button would only set SelectedColor to the same value again.
            if (_LastCheckedButton == e.OriginalSource)
                return;

            if (_LastCheckedButton != null)
                _LastCheckedButton.IsChecked = false;

            _LastCheckedButton = (ToggleButton)e.OriginalSource;
            _LastCheckedButton.IsChecked = true;
            SelectedColor = (Color?)_LastCheckedButton.Tag;
        }
        #endregion


        #region Custom Color Area
        /// <summary>
        /// Wird gesetzt, um von dem durch onCustomColorTextChanged ausgelösten OnPropertyChanged abzugrenzen.
        /// Man setzt immerhind custom color von außerhalb des Colorpickers, und im Colorpicker selber muss sich durch die Logik
        /// einiges ändern. Aber dies sollten gewisse Listener nicht zwangsläufig mitbekommen, außer halt SelectedColor.
        /// </summary>
        bool _ignoreCustomColorChanging;
        private void CustomColorTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While this is true, onCustomColorChanged leaves the text boxes alone, so the text
            // the user is typing is not replaced by its re-formatted value, for example "007"
            // becoming "7".
            this._customColorChangedByTextBox = true;
            this.onCustomColorTextChanged();
            this._customColorChangedByTextBox = false;
        }
        #endregion

        #region CustomColorSelection

        private void createCustomColorButton()
        {
            _customColorButton = createColorButton(null);
            // Placed inside the container, the custom button's Checked events reach the shared
            // selection handler.
            customColorButton_container.Child = _customColorButton;
        }


        private void onCustomColorChanged()
        {
            // The button holds the new colour before CheckSelectedColor may check it, so the
            // selection takes the new colour and not the one replaced.
            this.configureColorButton(this._customColorButton, this._customColor);
            this.CheckSelectedColor();

            // The flag is saved and then restored. Writing the text boxes raises TextChanged, and
            // onCustomColorTextChanged must return early then instead of parsing the fields it is
            // filling.
            bool wasCustomColorChanging = this._ignoreCustomColorChanging;

            // Das Ändern der TextBoxes dürfte nicht Schuld sein, da in dieser Methode nurreingeschrieben wird.
            // Man muss also nicht das Flag richtig setzen, um eine mögliche Linearität zu vermeiden.
            this._ignoreCustomColorChanging = true; 

            if (!this._customColorChangedByTextBox)
                this.setCustomColorToTextBoxes();

            this._ignoreCustomColorChanging = wasCustomColorChanging;
        }

        private void setCustomColorToTextBoxes()
        {
            Color? c = this.CustomColor;

            // A null custom colour empties all four boxes.
            var R = c == null ? (string)null : ((Color)c).R.ToString();
            var G = c == null ? (string)null : ((Color)c).G.ToString();
            var B = c == null ? (string)null : ((Color)c).B.ToString();
            var A = c == null ? (string)null : ((Color)c).A.ToString();

            this.customColorTextBox_R.Text = R;
            this.customColorTextBox_G.Text = G;
            this.customColorTextBox_B.Text = B;
            this.customColorTextBox_A.Text = A;
        }

        private void onCustomColorTextChanged()
        {
            // Re-entry guard: setting CustomColor below writes back to the boxes, which would call
            // this method again.
            if (this._ignoreCustomColorChanging)
                return;

            this._ignoreCustomColorChanging = true;

            string R = this.customColorTextBox_R.Text;
            string G = this.customColorTextBox_G.Text;
            string B = this.customColorTextBox_B.Text;
            string A = this.customColorTextBox_A.Text;
            byte t;

            // Single & is used so all four fields are parsed, and t is thrown away because
            // Convert.ToByte parses each one again. An empty or out-of-range field, such as "256",
            // makes CustomColor null.
            if (byte.TryParse(R, out t) & byte.TryParse(G, out t) & byte.TryParse(B, out t) & byte.TryParse(A, out t))
            {
                // Color.FromArgb takes alpha first.
                this.CustomColor = Color.FromArgb(Convert.ToByte(A), Convert.ToByte(R), Convert.ToByte(G), Convert.ToByte(B));
            }
            else
                this.CustomColor = null;

            this._ignoreCustomColorChanging = false;
        }
        private ToggleButton _customColorButton;

        /// <summary>
        /// Wird gesetzt, um von dem durch OnCustomColorChanged ausgelösten OnPropertyChanged abzugrenzen.
        /// Will man eine CustomColor in der Halterung setzen, kann man durch OnCustomColorChangde die Halterung wieder überschreiben.
        /// Man will dann die Custom-Color-Textbox garnicht überschreiben, weil es die OnTextChanged befehlen.
        /// </summary>
        bool _customColorChangedByTextBox;


        #endregion
    }
}
