using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Timers;

using EvbeZa.MessageBox;

using static ZZApplicationSpecific.ApplicationMethods;

namespace EvbeZa
{
	/// <summary>
	/// Interaction logic for ValueSlider.xaml
	/// </summary>
	public partial class ValueSlider : System.Windows.Controls.UserControl
	{
#region member variables
		/// <summary>
		/// Width of the check box column when IsCheckable is set.
		/// </summary>
		private const double CheckboxColumnWidth = 23.0;

		/// <summary>
		/// This field indicates whether the control has been completly loaded or not.
		/// </summary>
		private bool ControlLoaded = false;

		// Aktualisierung verzögern:
		private bool ValueChangeTimerStarted = false;

		// DoubleClickTimer
		private bool DoubleClick_TimerStarted = false;
		private bool DoubleClick_TimerElapsed = false;

		// ClickTimer
		private bool Click_TimerStarted = false;
		private bool Click_TimerElapsed = false;

		private bool AlwaysShowSliderPosition = true;
		private double DefaultControlWidth = 240;

		// Zeit die der Edit-Value-Modus aktiv ist in Millisekunden
		private int _ValueEdit_TimerInterval = 10000;

		private System.Timers.Timer ValueEditTimer = new System.Timers.Timer();
		private System.Timers.Timer ValueChangeTimer = new System.Timers.Timer();
		private int _DoubleClickInterval = 500; // Millisekunden
		private System.Windows.Forms.Timer DoubleClickTimer = new System.Windows.Forms.Timer();
		private int _ClickInterval = 500; // Millisekunden
		private System.Windows.Forms.Timer ClickTimer = new System.Windows.Forms.Timer();
		private System.Windows.Threading.DispatcherTimer MouseTrackerTimer = new System.Windows.Threading.DispatcherTimer();

		private bool ValueIsNull = false;
		private double SliderLeftMargin = 0.0;
		private double SliderRightMargin = 0.0;
		private double SliderInactivePos = 0.0;
		private int SliderTxtFormatLength = 0;
		public int DecimalAccuracy = 1;
		private bool ValueEdit_Start = false;

		private bool MouseButtonClicked = false;

		public bool ValueSliderIsActive = false;

		// Min and Max Slider ist doppelt, statt min, max verschieden gewählt werden soll ein zweiter Slider für
		// max angezeigt werden, der von min unterschieden werden kann.
		// Ziel ist es die Anzeige idntisch lassen zu können wie bei einem einfachen Slider
		// es können die linke oder rechte Seite des Sliders selektiert werden.
		private bool LeftSliderSelected = false;

		// OldValue: Wert vor Eingabe im TextBox und Änderung über Mousewheel
		// Aktueller Wert ist OldValue + Änderung
		private double? oldValue = 0.0;
		// Alter Wert im value_changed
		private double? oldChangeValue = 0.0;

		/// <summary>
		/// The value at load time, used as the reset target when DefaultValue is null.
		/// </summary>
		private double? InitialValue = 0.0;
		public double MouseWheelValueStep = 0.1;

		private bool ShowInactiveInNeutralPos = true;

		private double SliderInactiveRelPos = 0.81;

		// Formatstring für die Anzeige des Slider-Wertes (als Text)
		private string SliderTxtFormat = "0.00";

		private valueRange valRange = valueRange.Empty;

		private Point OldMousePosition = new Point(0.0, 0.0);

		private Orientation _orientation = Orientation.Horizontal;
#endregion

		public Orientation Orientation
		{
			get { return _orientation; }
			set 
			{ 
				_orientation = value;
				RotateSlider();
			}
		}

		double centerX = 0;
		double centerY = 0;

		/// <summary>
		/// Throws if the text is not an invariant-culture number, for example when it is empty.
		/// </summary>
		public double DisplayedNumber
		{
			get
			{
				return double.Parse(ValueTxtEdit.Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public bool? FocusActualSliderElement()
			{
			if (IsLoaded) Focus();
			return IsFocused;
			}
		
		public void DoMouseWheelEvent(int step, bool b)
			{
			ValueSlider_MouseWheelAction(step, true);
			}
		
		public bool IsSliderVisibleForMouseWheelScrolling
			{
			get{ return IsVisible; }
			}
		
public bool AutoCompleteContextIsMaterialDependent
			{
 get { return (bool)GetValue(AutoCompleteContextIsMaterialDependentProperty); }
    set { SetValue(AutoCompleteContextIsMaterialDependentProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for AutoCompleteContextIsMaterialDependentProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty AutoCompleteContextIsMaterialDependentProperty = DependencyProperty.Register("AutoCompleteContextIsMaterialDependent", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		
public string AutoCompleteContext
			{
 get { return (string )this.GetValue(AutoCompleteContextProperty); }
    set { this.SetValue(AutoCompleteContextProperty, value); }
			}
		// Using a DependencyProperty as the backing store for AutoCompleteContext.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty AutoCompleteContextProperty = DependencyProperty.Register("AutoCompleteContext", typeof(string), typeof(ValueSlider), new PropertyMetadata(null));
		
		public bool AllowMouseWheelWithoutFocus
			{
 get { return (bool)this.GetValue(AllowMouseWheelWithoutFocusProperty); }
    set { this.SetValue(AllowMouseWheelWithoutFocusProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for AllowMouseWheelWithoutFocusProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty AllowMouseWheelWithoutFocusProperty = DependencyProperty.Register("AllowMouseWheelWithoutFocus", typeof(bool), typeof(ValueSlider), new PropertyMetadata(true));
		
public bool? IsActualySliderElementFocused
			{
 get { 
				if(!IsLoaded) return null;
				else return IsFocused;
			 }
    set { 
				Focus();
				}
			}

		// Wertebereich des XML-Wertes als String
		// um ihn per XAML setzen zu können
public string ValueRange
			{
 get { return (string )this.GetValue(ValueRangeProperty); }
    set {
				base.SetValue(ValueRangeProperty, value);
				StringToRange(value);
				}
			}
		// Using a DependencyProperty as the backing store for ValueRangeProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ValueRangeProperty = DependencyProperty.Register("ValueRange", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));

		/// <summary>
		/// Format "min,max" in invariant culture, e.g. "0,100". A single number sets both Min and
		/// Max. An empty string leaves the range unchanged. More than two parts are ignored.
		/// </summary>
		private void StringToRange(string range)
			{
			if(range != string.Empty)
				{
				string[] parts = range.Split(new char[]{','});
				valRange.Min = Convert.ToDouble(parts[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				if(parts.GetLength(0) > 1)
					{
					valRange.Max = Convert.ToDouble(parts[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					}
				else
					valRange.Max = valRange.Min;
				}
			}

		// Range: jeweils einzelnes Element für Min, Max statt Strings
public double MinSlider
			{
 get { return (double )this.GetValue(MinSliderProperty); }
    set {
				base.SetValue(MinSliderProperty, value);
				valRange.Min = value;
				Slider.Minimum = value;
				DetermineStepAndDigitFormat();
				}
			}
		
		// Using a DependencyProperty as the backing store for MinSliderProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty MinSliderProperty =
			DependencyProperty.Register("MinSlider", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));

		
public double MaxSlider
			{
 get { return (double )this.GetValue(MaxSliderProperty); }
    set {
				base.SetValue(MaxSliderProperty, value);
				valRange.Max = value;
				Slider.Maximum = value;
				DetermineStepAndDigitFormat();
				}
			}
		
		// Using a DependencyProperty as the backing store for MaxSliderProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty MaxSliderProperty =
			DependencyProperty.Register("MaxSlider", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));

		public double[] Range
			{
			get { return new double[]{valRange.Min, valRange.Max}; }
			set 
				{
				valRange.Min = value[0];
				valRange.Max = value[1];
				Slider.Minimum = valRange.Min;
				Slider.Maximum = valRange.Max;
				}
			}
public valueRange range
			{
 get { return (valueRange)this.GetValue(rangeProperty); }
    set { this.SetValue(rangeProperty, value); }
			}
		// Using a DependencyProperty as the backing store for range.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty rangeProperty =
			DependencyProperty.Register("range", typeof(valueRange), typeof(ValueSlider), new PropertyMetadata(valueRange.Empty));


public string Description
			{
 get { return (string)this.GetValue(DescriptionProperty); }
    set { this.SetValue(DescriptionProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for Description.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));
		
		public bool ShowLimitWarnings
			{
 get { return (bool)this.GetValue(ShowLimitWarningsProperty); }
    set { this.SetValue(ShowLimitWarningsProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for ShowLimitWarnings.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ShowLimitWarningsProperty =
			DependencyProperty.Register("ShowLimitWarnings", typeof(bool), typeof(ValueSlider), new PropertyMetadata(true));
		
public Nullable<System.Windows.Media.Color> SliderAbsoluteColor{ get; set; }
		
public double SliderWidth
			{
 get { return (double )this.GetValue(SliderWidthProperty); }
    set { this.SetValue(SliderWidthProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for SliderWidthProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty SliderWidthProperty =
			DependencyProperty.Register("SliderWidth", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));
		
		// Interval ms for changing value
		public int ValueChangedTimerInterval
			{
 get { return (int)this.GetValue(ValueChangedTimerIntervalProperty); }
    set { this.SetValue(ValueChangedTimerIntervalProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for ValueChangedTimerIntervalProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ValueChangedTimerIntervalProperty =  DependencyProperty.Register("ValueChangedTimerInterval", typeof(int), typeof(ValueSlider), new PropertyMetadata(500));
		
		public bool ShowInactivePos
			{
 get { return (bool)this.GetValue(ShowInactivePosProperty); }
				set
					{
					this.SetValue(ShowInactivePosProperty, value);
					ShowInactiveInNeutralPos = !value;
					}
			}
		
		// Using a DependencyProperty as the backing store for ShowInactivePos.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ShowInactivePosProperty =
			DependencyProperty.Register("ShowInactivePos", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));
		
public bool IsInvertedSlider
			{
 get { return (bool)this.GetValue(IsInvertedSliderProperty); }
    set { this.SetValue(IsInvertedSliderProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for IsInvertedSlider.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty IsInvertedSliderProperty = DependencyProperty.Register("IsInvertedSlider", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		
public bool SliderFullWidth
			{
 get { return (bool)this.GetValue(SliderFullWidthProperty); }
    set { this.SetValue(SliderFullWidthProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for SliderFullWidth.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty SliderFullWidthProperty =
			DependencyProperty.Register("SliderFullWidth", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));
		

public bool IsMinMaxSlider
			{
 get { return (bool)this.GetValue(IsMinMaxSliderProperty); }
    set { this.SetValue(IsMinMaxSliderProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for IsMinMaxSlider.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty IsMinMaxSliderProperty =
			DependencyProperty.Register("IsMinMaxSlider", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));
		
public string CheckBoxToolTip
			{
 get { return (string)this.GetValue(CheckBoxToolTipProperty); }
    set { this.SetValue(CheckBoxToolTipProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for CheckBoxToolTip.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty CheckBoxToolTipProperty = DependencyProperty.Register("CheckBoxToolTip", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));


public bool IsCheckable
			{
 get { return (bool)this.GetValue(IsCheckableProperty); }
				set
					{
					this.SetValue(IsCheckableProperty, value);
					SetCheckboxColumnWidth();
					}
			}
		
		// Using a DependencyProperty as the backing store for IsCheckable.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		
		public bool ShowSliderOnly
			{
 get { return (bool)this.GetValue(ShowSliderOnlyProperty); }
    set { this.SetValue(ShowSliderOnlyProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for ShowSliderOnly.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ShowSliderOnlyProperty =
			DependencyProperty.Register("ShowSliderOnly", typeof(bool), typeof(ValueSlider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ShowSliderOnlyPropertyChanged)));

internal static void ShowSliderOnlyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
			{
			ValueSlider valueSlider = sender as ValueSlider;
			if((bool)e.NewValue)
				{
				valueSlider.Slider.Margin = new Thickness(0.0d, 0.0d, 0.0d, 0.0d);
				valueSlider.Slider.VerticalAlignment = VerticalAlignment.Center;
				}
			if(!((bool)e.NewValue))
				{
				valueSlider.Slider.Margin = new Thickness(0.0d, 21.0d, 0.0d, 0.0d);
				valueSlider.Slider.VerticalAlignment = VerticalAlignment.Top;
				}
			}
		

/// <summary>
/// A null value leaves the slider enabled, and IsEnabledSlider in turn writes IsChecked back to
/// true or false.
/// </summary>
public bool? IsChecked
			{
 get { return (bool? )this.GetValue(IsCheckedProperty); }
				set
					{
					base.SetValue(IsCheckedProperty, value);
					Checkbox.IsChecked = value;
					IsEnabledSlider = value ?? true;  // ValueUser immer aktiv bei IsChecked==null
					}
			}
		// Using a DependencyProperty as the backing store for IsCheckedProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ValueSlider), new PropertyMetadata(null));

		
		/// <summary>
		/// Also forces IsChecked to the same value, so the check box and the enabled state stay in
		/// step.
		/// </summary>
		public bool IsEnabledSlider
			{
 get { return (bool )this.GetValue(IsEnabledSliderProperty); }
				set
					{
					base.SetValue(IsEnabledSliderProperty, value);
					TxtDescription.IsEnabled = value;
					ValueTxtEdit.IsEnabled = value;
					Slider.IsEnabled = value;

					ValueUnit.IsEnabled = value;

					if(!value)
						{
						ValueSlider_Active(false);
						TxtDescription.Foreground = (SolidColorBrush )Resources["ValueSliderForeground"];
						}

					IsEnabled_SetColor();

					// set IsChecked acocoring to IsEnabled, not IsChecked set in constructor
					if( IsChecked != value ) IsChecked = value;
					}
			}
		
		// Using a DependencyProperty as the backing store for IsEnabledSlider.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty IsEnabledSliderProperty = DependencyProperty.Register("IsEnabledSlider", typeof(bool), typeof(ValueSlider), new PropertyMetadata(true));
		
		
		public bool DoMouseWheelUseLargeChange
			{
 get { return (bool)this.GetValue(DoMouseWheelUseLargeChangeProperty); }
    set { this.SetValue(DoMouseWheelUseLargeChangeProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for DoMouseWheelUseLargeChange.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty DoMouseWheelUseLargeChangeProperty = DependencyProperty.Register("DoMouseWheelUseLargeChange", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		
		

public double AbsoluteMin
			{
 get { return (double)this.GetValue(AbsoluteMinProperty); }
    set { this.SetValue(AbsoluteMinProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for AbsoluteMin.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty AbsoluteMinProperty =
			DependencyProperty.Register("AbsoluteMin", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));
		
		
public double AbsoluteMax
			{
				get { return (double)this.GetValue(AbsoluteMaxProperty); }
				set { this.SetValue(AbsoluteMaxProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for AbsoluteMax.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty AbsoluteMaxProperty =
			DependencyProperty.Register("AbsoluteMax", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));
		
		
public bool MinMaxChangeableByUser
			{
				get { return (bool)this.GetValue(MinMaxChangeableByUserProperty); }
				set { this.SetValue(MinMaxChangeableByUserProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for MinMaxChangeableByUser.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty MinMaxChangeableByUserProperty =
			DependencyProperty.Register("MinMaxChangeableByUser", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		// Kommastellen zur Anzeige
		// Default Wert = -1 (automatisch)
		// also dynamisch nach Wertebereich berechnet
		
public int Decimals
			{
				get { return (int)this.GetValue(DecimalsProperty); }
				set { this.SetValue(DecimalsProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for Decimals.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DecimalsProperty =
			DependencyProperty.Register("Decimals", typeof(int), typeof(ValueSlider), new PropertyMetadata(-1));
		
public double UnitMinWidth
			{
				get { return (double)this.GetValue(UnitMinWidthProperty); }
				set { this.SetValue(UnitMinWidthProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for UnitMinWidth.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty UnitMinWidthProperty =
			DependencyProperty.Register("UnitMinWidth", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));

public string DockPanelSpinBoxMargin
			{
				get { return (string)this.GetValue(DockPanelSpinBoxMarginProperty); }
				set { this.SetValue(DockPanelSpinBoxMarginProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for DockPanelSpinBoxMargin.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DockPanelSpinBoxMarginProperty =
			DependencyProperty.Register("DockPanelSpinBoxMargin", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));
		
public double DescriptionMinWidth
			{
				get { return (double)this.GetValue(DescriptionMinWidthProperty); }
				set { this.SetValue(DescriptionMinWidthProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for DescriptionMinWidth.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DescriptionMinWidthProperty =
			DependencyProperty.Register("DescriptionMinWidth", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));
		
		
public double SliderMinWidth
			{
				get { return (double)this.GetValue(SliderMinWidthProperty); }
				set { this.SetValue(SliderMinWidthProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for SliderMinWidth.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty SliderMinWidthProperty =
			DependencyProperty.Register("SliderMinWidth", typeof(double), typeof(ValueSlider), new PropertyMetadata(0.0));
			
		
public string DescriptionMargin
			{
				get { return (string)this.GetValue(DescriptionMarginProperty); }
				set { this.SetValue(DescriptionMarginProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for DescriptionMargin.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DescriptionMarginProperty =
			DependencyProperty.Register("DescriptionMargin", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));

public string DescriptionFontSize
			{
				get { return (string)this.GetValue(DescriptionFontSizeProperty); }
				set { this.SetValue(DescriptionFontSizeProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for DescriptionFontSize.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DescriptionFontSizeProperty =
			DependencyProperty.Register("DescriptionFontSize", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));
		
public string DescriptionFontWeight
			{
				get { return (string)this.GetValue(DescriptionFontWeightProperty); }
				set { this.SetValue(DescriptionFontWeightProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for DescriptionFontWeight.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DescriptionFontWeightProperty =
			DependencyProperty.Register("DescriptionFontWeight", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));

		
		public bool UnitLabelVisible
			{
 get { return (bool)this.GetValue(UnitLabelVisibleProperty); }
    set {
					base.SetValue(UnitLabelVisibleProperty, value);
					if (value) ValueUnit.Visibility = Visibility.Visible; else ValueUnit.Visibility = Visibility.Hidden;
					}
			}
		
		// Using a DependencyProperty as the backing store for UnitLabelVisible.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty UnitLabelVisibleProperty =
			DependencyProperty.Register("UnitLabelVisible", typeof(bool), typeof(ValueSlider), new PropertyMetadata(true));
		
		
		
		
public bool IntegrateUnitInDescription
			{
 get { return (bool)this.GetValue(IntegrateUnitInDescriptionProperty); }
    set { 
				base.SetValue(IntegrateUnitInDescriptionProperty, value);
				if(value) ValueUnit.Visibility = Visibility.Hidden;
				}
			}
		
		// Using a DependencyProperty as the backing store for IntegrateUnitInDescription.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty IntegrateUnitInDescriptionProperty =
			DependencyProperty.Register("IntegrateUnitInDescription", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		
public bool TextBoxVisible
			{
 get { return (bool)this.GetValue(TextBoxVisibleProperty); }
    set {
				base.SetValue(TextBoxVisibleProperty, value);
				if (value) ValueTxtEdit.Visibility = Visibility.Visible; else ValueTxtEdit.Visibility = Visibility.Hidden;
				}
			}
		
		// Using a DependencyProperty as the backing store for TextBoxVisibleProperty.
		// This enables animation, styling, binding, etc...
		// XAML, styles and bindings set the property without the wrapper, so the box follows it here.
public static readonly DependencyProperty TextBoxVisibleProperty =DependencyProperty.Register("TextBoxVisible", typeof(bool), typeof(ValueSlider), new PropertyMetadata(true, (d, e) => ((ValueSlider)d).ValueTxtEdit.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden));
		
		public bool DisplayPercentage
			{
 get { return (bool)this.GetValue(DisplayPercentageProperty); }
    set { 
				this.SetValue(DisplayPercentageProperty, value);
				}
			}
		
		// Using a DependencyProperty as the backing store for DisplayPercentage.  This enables animation, styling, binding, etc...
public static readonly DependencyProperty DisplayPercentageProperty =DependencyProperty.Register("DisplayPercentage", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false));

		public void SetValue(double? v, bool HideLimitWarnings)
			{
			v = Value_Limit(v.Value);
			Value = v;
			}
		
/// <summary>
/// Null and NaN are not stored. They only set ValueIsNull, which makes the text empty and makes
/// SetValue(string) ignore input.
/// </summary>
public double? Value
			{
				get {return (double?) this.GetValue(ValueProperty);}
				set
				{
					if(value != null && double.IsNaN((double)value) == false)
						{
						if(value != Value)
							{
							// The previous value is captured before it is overwritten, because
							// ValueChanged reports it as the old value.
							oldChangeValue = Value;	// value wird überschrieben -> oldvalue ermitteln
							base.SetValue(ValueProperty, value);
							// Clamping and reformatting happen only after Loaded. Before that the
							// range and format are not yet known.
							if(ControlLoaded)
								{
								Value_Limit();
								Value_UpdateText();
								}
							if(Slider.Value != value) Slider.Value = (double)value;
							IsDefaultValueChange_ValueColor();
							}
						ValueIsNull = false;
						}
					else ValueIsNull = true;
				}
			}
		// Using a DependencyProperty as the backing store for ValueProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ValueProperty =DependencyProperty.Register("Value", typeof(double), typeof(ValueSlider), new PropertyMetadata(ValueChangedN_RaiseEvent));
		
		

public double? DefaultValue
			{
				get { return (double?)this.GetValue(DefaultValueProperty); }
				// Only the slider position is clamped to the range. The stored DefaultValue keeps
				// the value as given.
				set
					{
					if(value != null )
						{
						double clampedDefault = (double)value;

						// falls der default Value außerhalb der Range liegt, wird er korrigiert
						if(clampedDefault < valRange.Min) clampedDefault = valRange.Min;
						if(clampedDefault > valRange.Max) clampedDefault = valRange.Max;
						
						base.SetValue(DefaultValueProperty, value);
						if(value != Slider.Value) Slider.Value = clampedDefault;
						IsDefaultValueChange_ValueColor();
						
						if( this.ContextMenu != null )
							this.ContextMenu.Visibility = Visibility.Visible;
						}
					if(ControlLoaded)
						{
						Value_Limit();
						Value_UpdateText();
						}
					}

			}
		// Using a DependencyProperty as the backing store for DefaultValueProperty.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty DefaultValueProperty =DependencyProperty.Register("DefaultValue", typeof(double?), typeof(ValueSlider), new PropertyMetadata(null));

		
private double MinValue
			{
				get { return (double)this.GetValue(MinValueProperty); }
				set
				{
					base.SetValue(MinValueProperty, value);
					if(value != Slider.Value) Slider.Value = value;
					Value_UpdateText();
				}
			}
		
		// Using a DependencyProperty as the backing store for MinValue.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(ValueSlider), new PropertyMetadata((double)0));
		
		
		private double MaxValue
			{
				get { return (double)this.GetValue(MaxValueProperty); }
				set
				{
					base.SetValue(MaxValueProperty, value);
					Value_UpdateText();
				}
			}
		
		// Using a DependencyProperty as the backing store for MaxValue.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(ValueSlider), new PropertyMetadata((double)0));
		
public string Unit
			{
				get { return (string)this.GetValue(UnitProperty); }
				set { this.SetValue(UnitProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for Unit.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty UnitProperty= DependencyProperty.Register("Unit", typeof(string), typeof(ValueSlider), new PropertyMetadata(string.Empty));

		static SolidColorBrush defaultbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));

		public System.Windows.Media.SolidColorBrush ValueColor
			{
				get { return (System.Windows.Media.SolidColorBrush)this.GetValue(ValueColorProperty); }
				set { this.SetValue(ValueColorProperty, value); }
			}
		
		// Using a DependencyProperty as the backing store for ValueColor.
		// This enables animation, styling, binding, etc...
public static readonly DependencyProperty ValueColorProperty= DependencyProperty.Register("ValueColor", typeof(System.Windows.Media.SolidColorBrush), typeof(ValueSlider), new PropertyMetadata(defaultbrush));


		// Registering value events
		public delegate void ValueSliderChangedEventHandler(object sender, RoutedPropertyChangedEventArgs<double?> e);

public static readonly RoutedEvent ValueChangeCompleteEvent =
				EventManager.RegisterRoutedEvent("ValueChangeComplete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueSlider));
		public event RoutedEventHandler ValueChangeComplete
			{add { AddHandler(ValueChangeCompleteEvent, value); } remove { RemoveHandler(ValueChangeCompleteEvent, value); }}
		
		private void ValueChangeComplete_RaiseEvent()
			{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueChangeCompleteEvent);
			RaiseEvent(newEventArgs);
			}
public static readonly RoutedEvent ValueChangedEvent =
				EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Nullable<double>>), typeof(ValueSlider));
		public event RoutedPropertyChangedEventHandler<double?> ValueChanged
			{add { AddHandler(ValueChangedEvent, value); } remove { RemoveHandler(ValueChangedEvent, value); }}

public static readonly RoutedEvent ValueChangedEventRE =
				EventManager.RegisterRoutedEvent("ValueChangedRE", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueSlider));
		public event RoutedEventHandler ValueChangedRE
			{add { AddHandler(ValueChangedEventRE, value); } remove { RemoveHandler(ValueChangedEventRE, value); }}

		
		// ValueChangedN is raised for every change of Value, from the user, from code or from a
		// binding, before the value is clamped; SliderClip listens to it to keep its sliders together.
public static readonly RoutedEvent ValueChangedNEvent =
				EventManager.RegisterRoutedEvent("ValueChangedN", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Nullable<double>>), typeof(ValueSlider));
		public event RoutedPropertyChangedEventHandler<double?> ValueChangedN
			{add { AddHandler(ValueChangedNEvent, value); } remove { RemoveHandler(ValueChangedNEvent, value); }}

		private static void ValueChangedN_RaiseEvent(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
			ValueSlider valueSlider = (ValueSlider)d;
			valueSlider.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue, ValueChangedNEvent));
			}

		// The value text is drawn with ValueColor, so ValueBrush is the same property under the
		// name SliderClip uses.
public static readonly DependencyProperty ValueBrushProperty = ValueColorProperty;

		/// <summary>
		/// Brush of the slider's thumb, given to the inner slider as its Foreground like the colours
		/// of its states; cleared, the slider gets back the colour of its state.
		/// </summary>
public Brush ThumbBrush
			{
				get { return (Brush)this.GetValue(ThumbBrushProperty); }
				set { this.SetValue(ThumbBrushProperty, value); }
			}
public static readonly DependencyProperty ThumbBrushProperty =
			DependencyProperty.Register("ThumbBrush", typeof(Brush), typeof(ValueSlider), new PropertyMetadata(null, ThumbBrushPropertyChanged));

		private static void ThumbBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
			ValueSlider valueSlider = (ValueSlider)d;
			if(e.NewValue != null) valueSlider.Slider.Foreground = (Brush)e.NewValue;
			else valueSlider.IsEnabled_SetColor();
			}

		/// <summary>
		/// Keeps the slider track shown while the control is inactive, even when ShowInactivePos is
		/// false.
		/// </summary>
public bool IsTrackAlwaysVisible
			{
				get { return (bool)this.GetValue(IsTrackAlwaysVisibleProperty); }
				set { this.SetValue(IsTrackAlwaysVisibleProperty, value); }
			}
public static readonly DependencyProperty IsTrackAlwaysVisibleProperty =
			DependencyProperty.Register("IsTrackAlwaysVisible", typeof(bool), typeof(ValueSlider), new PropertyMetadata(false, IsTrackAlwaysVisiblePropertyChanged));

		private static void IsTrackAlwaysVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
			ValueSlider valueSlider = (ValueSlider)d;
			if((bool)e.NewValue || valueSlider.ValueSliderIsActive || valueSlider.ShowInactivePos) valueSlider.Slider.Visibility = Visibility.Visible;
			else valueSlider.Slider.Visibility = Visibility.Hidden;
			}

		private void ValueChanged_RaiseEventRE()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueChangedEventRE);
			RaiseEvent(newEventArgs);
		}
		private void ValueChanged_RaiseEvent()
			{
			if (!ControlLoaded) return;
			RoutedPropertyChangedEventArgs<double?> newEventArgs = new RoutedPropertyChangedEventArgs<double?>(
				oldChangeValue, Value);
			newEventArgs.RoutedEvent = ValueSlider.ValueChangedEvent;
			RaiseEvent(newEventArgs);
			ValueChanged_RaiseEventRE();
			}
public static readonly RoutedEvent ActiveChangedEvent =
				EventManager.RegisterRoutedEvent("ActiveChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueSlider));
		public event RoutedEventHandler ActiveChanged
			{add { AddHandler(ActiveChangedEvent, value); } remove { RemoveHandler(ActiveChangedEvent, value); }}
		
		private void ActiveChanged_RaiseEvent()
			{
			if (!ControlLoaded) return;
			RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueSlider.ActiveChangedEvent);
			RaiseEvent(newEventArgs);
			}

public static readonly RoutedEvent CheckedEvent =
				EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueSlider));
		public event RoutedEventHandler Checked
			{add { AddHandler(CheckedEvent, value); } remove { RemoveHandler(CheckedEvent, value); }}
		
		private void Checked_RaiseEvent()
			{
			if (!ControlLoaded) return;
			RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueSlider.CheckedEvent);
			RaiseEvent(newEventArgs);
			}
public static readonly RoutedEvent UncheckedEvent =
				EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueSlider));
		public event RoutedEventHandler Unchecked
			{add { AddHandler(UncheckedEvent, value); } remove { RemoveHandler(UncheckedEvent, value); }}
		
		private void Unchecked_RaiseEvent()
			{
			if (!ControlLoaded) return;
			RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueSlider.UncheckedEvent);
			RaiseEvent(newEventArgs);
			}

		private void SetCheckboxColumnWidth()
			{
			double v = 0;
			if(IsCheckable) v = CheckboxColumnWidth; else v = 0.0;

			GridLength CbW = new GridLength(v);
			CheckBoxColumn.Width = CbW;
			if(UnitLabelVisible == false && IntegrateUnitInDescription == false)
				{
				CbW = new GridLength(0.0);
				ValueUnitWidth.Width = CbW;
				}
			}
		
		
		
		/* Min, Max ersetzen */
		
		private double GetSelectedSliderValue()
			{
			double v = 0.0;
			if(IsMinMaxSlider)
				{
				if(LeftSliderSelected == true) v = MinValue; else v = MaxValue;
				}
			else if(Value != null)
				{
				v = (double)Value;
				}
			return v;
			}

		private void SetSelectedSliderValue(double v)
			{
			if(IsMinMaxSlider)
				{
				if(LeftSliderSelected == true) MinValue = v; else MaxValue = v;
				}
			else Value = v;
			}



/*****************************************************************/
		private const double _ValueEdit_SliderHeight = 20.0;           // Höhe des Sliders für Value_Edit Modus

		private static char decimalSeparator = System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator[0];
		

		public ValueSlider()
			{
			InitializeComponent();
			}
		
		// Formatstring für das Textbox und MouseWheelValueStep aus dem Wertebereich berechnen
		private void DetermineStepAndDigitFormat()
			{
			double max_abs = 0.0; // Maximum of positive min and max values

		SliderTxtFormat = "";


		// Aus dem Wertebereich absoluten Maximalwert ermitteln
		double l_abs = (valRange.Min < 0.0)? -valRange.Min : valRange.Min;
		double u_abs = (valRange.Max < 0.0)? -valRange.Max : valRange.Max;
		max_abs = (l_abs > u_abs)? l_abs : u_abs;

		int p = 10;

		MouseWheelValueStep = 1.0 * Math.Pow(10.0, p);


		double xrange = (valRange.Max - valRange.Min) / 100.0;
		if(xrange < 0.0)
			{
			xrange = -xrange;
			}



	/* Die Schrittweite wird auf einen 5er oder 10er Abstand gerundet.*/


	if(xrange > 0.0 && xrange < 1.0)
		{
		double count = 1.0 / xrange;
		double mantissa = count;
		int e = 0;
		while(mantissa > 10.0)
			{
			e++;
			mantissa /= 10.0;
			}
		if(mantissa > 5.0)
			{
			mantissa = 10.0;
			}
		count = Math.Pow(10.0, e) * (int)mantissa;
		xrange = 1.0 / count;
		}


			do
				{
				// MouseWheelValueStep wird in 10^expo Exponentenschritten verkleinert
				MouseWheelValueStep = MouseWheelValueStep / 10.0;

				// Formatstring: Countervariable loop
				if(MouseWheelValueStep <= max_abs)
					{
					if(MouseWheelValueStep == 1.0)
						SliderTxtFormat += ".";	// 1 e-0
					else
						SliderTxtFormat += "0";
					}
				} while(MouseWheelValueStep > xrange);


			// An explicit Decimals value of 0 or more overrides the computed format. Decimals 0
			// also forces a whole-number wheel step. Example: Decimals 2 gives "0.00".
			if(Decimals >= 0)
				{
				if(Decimals == 0) { MouseWheelValueStep = 1.0; }
				
				SliderTxtFormat = "0";


				if(Decimals > 0)
					{
					SliderTxtFormat = "0.";
					for(int i=0; i<Decimals; i++)
						{
						SliderTxtFormat += "0";
						}	
					}
				}
			else
				{

				// Vor-Komma-Stelle
				int DotPos = SliderTxtFormat.IndexOf('.'); 

				// Bei Zahlen > 0.0 Stelle vor Komma
				if(DotPos < 0)
					{
					if(MouseWheelValueStep < 1.0) SliderTxtFormat = "0." + SliderTxtFormat; else SliderTxtFormat = "0";
					}
				if(DotPos == 0) SliderTxtFormat = "0" + SliderTxtFormat;

				
				// Punkt 1 Stelle vor Komma
				if(DotPos > 1) SliderTxtFormat = "0.";


				// Stelle hinter Komma bei Rundung 0.5
				if(MouseWheelValueStep < 1.0)
					{
					if(StringToDouble(SliderTxtFormat + "9") >= MouseWheelValueStep)
						{
						SliderTxtFormat += "0";
						}
				}
			}

			// NumDigits für die gewünschte Genauigkeit der Textdarstellung im Slider
			SliderTxtFormatLength = SliderTxtFormat.Length;

			//  Werden höhere Werte durch den ValueRange vorgeschrieben, wird die Formatstringlänge entsprechend anepasst
			string minstr = ValueToString(valRange.Min);
			string maxstr = ValueToString(valRange.Max);

			int ValueMinLen = minstr.Length;
			if(valRange.Min < 0.0) ValueMinLen -= 1; // '-' nicht mitzählen
			int ValueMaxLen = maxstr.Length;

			if(ValueMinLen > SliderTxtFormatLength) SliderTxtFormatLength = ValueMinLen;
			if(ValueMaxLen > SliderTxtFormatLength) SliderTxtFormatLength = ValueMaxLen;
			
			// Anzahl der Nachkommastellen Im KOmma-Textfeld
			if(SliderTxtFormat.Split('.').Length < 2)
				{
				DecimalAccuracy = 0;
				}
			else
				{
				DecimalAccuracy = SliderTxtFormat.Split('.')[1].Length;
				}
			}


		/// <summary>
		/// Turns both ',' and '.' into the invariant separator, so input typed in either locale
		/// parses the same way.
		/// </summary>
		private string Value_CorrectSeparator(string value)
			{
			// korrigiert den Separator
			return value.Replace(',', ValueSlider.decimalSeparator).Replace('.', ValueSlider.decimalSeparator);
			}
		


/* Event-Handler */

		private void ValueSlider_SizeChanged(object sender, SizeChangedEventArgs e)
			{
			double marginleft = ValueSlider._ValueEdit_SliderHeight / 2.0d;

			// Width == NaN wenn keine Angabe im XAML
			double w = Width;
			// Width is NaN when it is not set in XAML. The code then falls back to ActualWidth and
			// finally to 240.
			if(double.IsNaN(w))
				{
				w = ActualWidth;
				if(double.IsNaN(w) || w == 0.0)
					{
					w = DefaultControlWidth;
					}
				}

			double ctrlw = w;
			
			if(IsCheckable) ctrlw -= CheckBoxColumn.Width.Value;

			if(ShowSliderOnly)
				{
				GridLength zeroWidth = new GridLength(0.0);
				ValueTxtEditWidth.Width = zeroWidth;
				ValueUnitWidth.Width = zeroWidth;
				SliderRightMargin = ctrlw - 2.0 - (ValueSlider._ValueEdit_SliderHeight / 2.0);
				SliderInactivePos = ctrlw * SliderInactiveRelPos;
				}
			else
				{
				if(TextBoxVisible) ctrlw -= ValueTxtEditWidth.Width.Value;
				if(UnitLabelVisible && IntegrateUnitInDescription == false) ctrlw -= ValueUnitWidth.Width.Value;
				SliderInactivePos = ctrlw * SliderInactiveRelPos;
				}
			SliderLeftMargin = marginleft;
			SliderRightMargin = ctrlw - (ValueSlider._ValueEdit_SliderHeight / 2.0);
			if((SliderRightMargin - SliderLeftMargin) < SliderMinWidth)
				SliderRightMargin = SliderLeftMargin + SliderMinWidth - 1.0;
			// A fixed SliderWidth overrides the computed right margin, and SliderFullWidth
			// overrides both.
			if(SliderWidth != 0)
				{
				SliderRightMargin = SliderWidth + SliderLeftMargin - ValueSlider._ValueEdit_SliderHeight + 5.0;
				}
			if(IntegrateUnitInDescription)
				{
				ValueUnit.Visibility = Visibility.Hidden;
				}
			if(SliderFullWidth)
				{
				SliderRightMargin = w;
				}
			// Die Slider-Länge wird nur durch die Min und Max - Position state gefittedet
			Slider.Width = (SliderRightMargin - SliderLeftMargin) + ValueSlider._ValueEdit_SliderHeight - 5.0;
			}
		
		/// <summary>
		/// Order matters: the range must be fixed (parsed, swapped if inverted) and the size
		/// computed before Slider.Value is set, because WPF's Slider coerces the value into its
		/// Minimum and Maximum. The set-up runs once: a later Loaded (the control shown again, e.g.
		/// in a tab) returns at once, so the description is not translated and the unit not appended
		/// again, the height and margin do not grow, and no handler is added twice.
		/// </summary>
		private void ValueSlider_Loaded(object sender, RoutedEventArgs e)
            {
			if(ControlLoaded) return;
			SetCheckboxColumnWidth();
			
			if(CheckBoxToolTip != "") Checkbox.ToolTip = CheckBoxToolTip;
			if(SliderFullWidth)
				{
				double marginbelow = 2.0; // margin Slider to bottom
				Slider.Margin = new Thickness(Slider.Margin.Left, Slider.Margin.Top + marginbelow, Slider.Margin.Right, Slider.Margin.Bottom);
				
				// expand control height to allow margin below slider element
				Height = Height + marginbelow;
				}
			// ToolTip mit Abstand zum Control anzeigen
			if(this.ToolTip != null)
				{
				string toolTipText = this.ToolTip.ToString();
				ToolTip offsetToolTip = new ToolTip();
				offsetToolTip.Content = toolTipText;
				offsetToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
				offsetToolTip.HorizontalOffset = 0.0;
				offsetToolTip.VerticalOffset = 30.0;
				this.ToolTip = offsetToolTip;
				}
			
            // MinSlider and MaxSlider win over the ValueRange string, unless both are 0.
            if(MinSlider == 0.0 && MaxSlider == 0.0) StringToRange(ValueRange);
			else { valRange.Min = MinSlider; valRange.Max = MaxSlider; }

			// Guard MinMax Inversion
			if(valRange.Max < valRange.Min)
			{
				double swap =valRange.Min; valRange.Min = valRange.Max; valRange.Max = swap;
			}
			
			ValueSlider_SizeChanged(null, null);
			
			// Slider hat keine Range, muss also gesetzt werden
			Slider.Minimum = valRange.Min;
			Slider.Maximum = valRange.Max;
			
			if(IsInvertedSlider)
				{
				Slider.FlowDirection = FlowDirection.RightToLeft;
				if(TextBoxVisible)
					{
					ValueTxtEdit.TextAlignment = TextAlignment.Left;
					ValueTxtEdit.FlowDirection = FlowDirection.LeftToRight;
					}
				}
			
			Slider.Value = (double)Value;
			
			ShowInactiveInNeutralPos = ShowInactivePos;
			ValueSlider_Active(false);
			
			if(IsMinMaxSlider)
				{
				ValueSlider_SliderSetPos(true);
				ValueSlider_SliderSetPos(false);
				}
			
			if(ShowInactivePos == false && !IsTrackAlwaysVisible)
				Slider.Visibility = Visibility.Hidden;
			else
				Slider.Visibility = Visibility.Visible;
			
			// Leerzeichenumwandlung
			ValueTxtEdit.Text = Value_CorrectSeparator(ValueTxtEdit.Text);
			
			ValueTxtEdit.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 0, 0));
			
			DetermineStepAndDigitFormat();
			Slider.LargeChange = MouseWheelValueStep;
			
			Value_UpdateText();
			ValueSlider_SliderSetPos();
			oldValue = Value;
			InitialValue = Value;
			DoubleClick_InitTimer();
			Click_InitTimer();
			
			ValueChangeTimer.Interval = ValueChangedTimerInterval;
			ValueChangeTimer.Elapsed += new System.Timers.ElapsedEventHandler(ValueChange_TimerTick);
			
			// Translate Description
			Description = MethodsProvider.TranslateText(Description);
			
			// handledEventsToo is true because the Slider marks its own left-button events as
			// handled.
			Slider.AddHandler(System.Windows.UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_MouseLeftButtonDown), true);

			if(IntegrateUnitInDescription) Description = Description + " (" + Unit + ")";
			
			// Runs before ControlLoaded becomes true, so an out-of-range start value is warned
			// about and clamped, but no ValueChanged event is raised.
			Value_Limit(false); // check value here and warn user on startup, if value is outside the bounds

			// Every event raiser checks this flag, so nothing is raised during initialisation.
			ControlLoaded = true;
			
			// Polls the mouse every 50 ms while a button press started on the control, so a drag
			// keeps updating even when the pointer leaves the control. Releasing the button is
			// also detected here, because MouseUp may never reach this control.
			this.MouseTrackerTimer.Tick += new EventHandler(delegate(Object tickSender, EventArgs tickArgs)
			{
				if(MouseButtonClicked)
				{
					Point p = Mouse.GetPosition(System.Windows.Application.Current.MainWindow);
					
					System.Windows.Application.Current.MainWindow.CaptureMouse();
					
					ValueEdit_StopEdit(true);
					
					if(IsMinMaxSlider)
					{
						GetSelectedSlider();
					}
					
					if(LeftSliderSelected == false) Slider.IsEnabled = true;
					
					if(Mouse.LeftButton == System.Windows.Input.MouseButtonState.Released)
					{
						ValueSlider_MouseReleased();
					}
					// OldPosWhenClicked starts at (-1,-1), so a drag only updates the value after
					// SetMousePositionToCurrentSliderPos has stored a real screen point, and only
					// once the pointer has moved from it.
					if((p != OldPosWhenClicked) && (OldPosWhenClicked.X >= 0))
					{
						ValueSlider_SliderChange();
						OldPosWhenClicked = p;
					}
					
					System.Windows.Application.Current.MainWindow.ReleaseMouseCapture();
				}
			});
			this.MouseTrackerTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
			this.MouseTrackerTimer.Start();

			IsEnabled_SetColor();
			}

		/// <summary>
		/// Parses with the invariant culture ('.' as separator). Any parse failure yields 0.0
		/// instead of throwing.
		/// </summary>
		private double StringToDouble(string s)
		{
			double returnValue = 0.0;

			try
			{
				returnValue = System.Convert.ToDouble(s, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			catch
			{

			}
      
			return returnValue;
        }

		/// <summary>
		/// Empty text is ignored, as is any input while the bound value is null. Text that cannot
		/// be parsed becomes 0 through StringToDouble.
		/// </summary>
		private void SetValue(string text)
			{
			if(text != string.Empty && ValueIsNull == false)
				{
				double v;

				if( DisplayPercentage ) {
					double percentage = StringToDouble( text );
					v = PercentageToValue( percentage );
				} else {

					v = StringToDouble( text );
				}
				SetSelectedSliderValue(v);
					
				}
			}

		private void Value_Limit()
			{
			Value_Limit(true); // set Warning
			}

		/// <summary>
		/// Pure clamp to the range, with no warning and no side effects.
		/// </summary>
		private double Value_Limit( double v )
		{
			if(v < valRange.Min) return valRange.Min;
			if(v > valRange.Max) return valRange.Max;	
			return v;
		}
	
		/// <summary>
		/// Clamps the selected value to the range. Only when a warning is wanted and enabled is the
		/// clamped value written back and a message box shown, with the old and new values in
		/// invariant format followed by the unit. A failing format string leaves the message empty.
		/// </summary>
		private void Value_Limit(bool WarnIfChanged)
			{
			double v = GetSelectedSliderValue();
			bool limited_bottom = false, limited_top = false;

			if(v < valRange.Min) { v = valRange.Min; limited_bottom = true; }
			if(v > valRange.Max) { v = valRange.Max; limited_top = true; }
		
			if(limited_bottom | limited_top)
				{
				if(WarnIfChanged && (ShowLimitWarnings == true) )
					{
					string s_old = ValueToString((double)Value) + Unit;
					string s_new = ValueToString(v) + Unit;
					s_old = ((double)Value).ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + Unit;
					s_new = v.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + Unit;

					string desc = Description;
					string message = "";
					if(limited_bottom) message = MethodsProvider.TranslateText("ValueSliderValueToLowDescription");
					else message = MethodsProvider.TranslateText("ValueSliderValueToHighDescription");
					string msg = "";
					try
						{
						msg = string.Format(message, desc, s_old, s_new);
						}
					catch
						{

						}
					SetSelectedSliderValue(v);
					ZZMessageBox.Show(desc + MethodsProvider.TranslateText("ValueSliderValueToLowHighTitle"), msg, ZZMessageBoxButton.OK);
					}
				}
			
			// For a min/max slider the moved thumb pushes the other one along, so that MinValue
			// never ends up above MaxValue.
			if(IsMinMaxSlider)
				{
				Value_LimitMinMax();
				}
			}

		private void Value_LimitMinMax()
			{
			if(LeftSliderSelected)
				{
				if(MinValue > MaxValue)
					{
					MaxValue = MinValue;
					ValueSlider_SliderSetPos(false);
					}
				}
			else
				{
				if(MaxValue < MinValue)
					{
					MinValue = MaxValue;
					ValueSlider_SliderSetPos(true);
					}
				}
			}
		
		/// <summary>
		/// Example: range 20..70 with a value of 45 gives 50. An empty range divides by zero.
		/// </summary>
		private double ValueToPercentage()
			{
			double v = GetSelectedSliderValue();
			double d = valRange.Max - valRange.Min;
			return (v - valRange.Min) / d * 100.0;
			}
		
		/// <summary>
		/// Inverse of ValueToPercentage. Example: range 20..70 with 50 percent gives 45.
		/// </summary>
		private double PercentageToValue(double vp)
			{
			double d = valRange.Max - valRange.Min;
			return valRange.Min + vp * (d / 100.0);
			}
		
		private string ValueToString()
			{
			if(Value != null && ValueIsNull == false)
			{
			double v = 0.0;
			if(DisplayPercentage)
				{
				// The percentage is shown truncated to a whole number, not rounded.
				return ((int)ValueToPercentage()).ToString();
				}
			
			v = GetSelectedSliderValue();

			return ValueToString(v);
			}
			return "";
		}

		private string ValueToString(double v)
			{
			return v.ToString(SliderTxtFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
		
		private void Value_UpdateText()
			{
			Value_SetText(ValueToString());
			if(IsMinMaxSlider)
				{
				TxtDescription.Text = ValueToString(MinValue) + " .. " + ValueToString(MaxValue);
				}
			}


		private void Value_SetText(string s)
			{
			ValueTxtEdit.Text = s;
			}
		
		
		public void ConfigureSlider(	double minValue, double maxValue, double? currentValue, 
			bool raiseEventChanged,
			double? CustomStepSize = null
		)			
			{		
			// The range comes before Value, so Value is limited against the new range. valRange
			// gets both bounds first, because the inner slider coerces its value as its Minimum
			// and Maximum change, and that value is limited against valRange.
			valRange.Min = minValue; valRange.Max = maxValue;
			MinSlider = minValue;
			MaxSlider = maxValue;
			
			Value = currentValue;
			}
		
		
		public void ValueSlider_Active(bool active)
			{
			ValueSliderIsActive = active;
			
			ValueSlider_SetActivatedColor(active);
			if(active)
				{
				ValueColor = (SolidColorBrush)this.FindResource("BrandBrush");
				Slider.Visibility = Visibility.Visible;
				ValueSlider_SetActivatedColor(false);
				
				if(SliderAbsoluteColor == null)
					{
					Slider.Foreground = ValueColor;
					}
				else
					{
					Slider.Foreground = new SolidColorBrush((Color)SliderAbsoluteColor);
					}
				}
			else
				{
				if(ShowInactivePos == false && !IsTrackAlwaysVisible) Slider.Visibility = Visibility.Hidden;
				else Slider.Visibility = Visibility.Visible;
				
				if(IsEnabledSlider)
					{
					ValueColor = (SolidColorBrush)Resources["TextBoxForeground"];
					IsDefaultValueChange_ValueColor();
					}
				else
					{
					ValueColor = (SolidColorBrush)Resources["ValueSliderDisabled"];
					}
				
				if(SliderAbsoluteColor == null)
					{
					Slider.Foreground = (SolidColorBrush)Resources["ValueSliderForeground"];
					}
				else
					{
					Slider.Foreground = new SolidColorBrush((Color)SliderAbsoluteColor);
					}
				}
			}
		
/// <summary>
/// The value is shown in the neutral colour when it is within half a wheel step of the default, or
/// of the value at load time when no default is set. Example: step 0.1 means a difference below
/// 0.05 counts as unchanged.
/// </summary>
public void IsDefaultValueChange_ValueColor()
			{
			double difference = Value.GetValueOrDefault() - DefaultValue.GetValueOrDefault();
			if(DefaultValue == null) difference = Value.GetValueOrDefault() - (double)InitialValue;
			if(Math.Abs(difference) < 0.5 * MouseWheelValueStep)
				ValueColor = (SolidColorBrush)Resources["ValueSliderForeground"];
			}


/*******************************/
/*     ValueTxtEdit          */
/*******************************/
		
		private void ValueTxtEdit_PreviewKeyDown(object sender, KeyEventArgs e)
			{
			// Dropping the V key blocks pasting with Ctrl+V, so only the filtered keyboard input
			// reaches the text. Typing a plain 'v' is dropped as well.
			if(e.Key == Key.V) e.Handled = true; // Strg + V abfangen
			
			// Return and Tab both confirm the edit, and Escape ends it without applying the typed
			// text.
			if(e.Key == Key.Return)
				{
				ValueEdit_ConfirmEdit();
				}
			if( e.Key == Key.Tab)
				{
				ValueEdit_ConfirmEdit();
				}
			if(e.Key == Key.Escape)
				{
				ValueEdit_StopEdit(false);
				}
			}

		/// <summary>
		/// Accepts at most one decimal separator (both '.' and ',' count). A minus sign is only
		/// accepted at the start of the text, and any other input must end in a digit. Each
		/// accepted digit restarts the edit timeout.
		/// </summary>
		private void ValueTxtEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
			{
			if((e.Text.IndexOf('.') != -1) || (e.Text.IndexOf(',') != -1))
				{   // Key . , eingegeben
				if(ValueTxtEdit.Text.IndexOf(decimalSeparator) != -1)
					{ // bereits . oder , im TxtBox enthalten -> abweisen
					e.Handled = true;
					}
				}
			else if (e.Text.IndexOf('-') != -1)
				{
				if(ValueTxtEdit.SelectionStart > 0)
					{
					e.Handled = true;
					}
				}
			else
				{
				if(!Char.IsNumber(e.Text, e.Text.Length - 1))
					{
					e.Handled = true;
					}

				ValueEdit_ResetTimer();
				}
			}

		private void ValueSlider_KeyUp(object sender, KeyEventArgs e)
			{
			int CaretIdx = ValueTxtEdit.SelectionStart;
			int OldCaretIdx = CaretIdx; // hopfentlich nebenwirkungsfrei
			
			if((e.Key == Key.Up) || (e.Key == Key.Down))
				{
				// Up and Down act as one wheel notch (±120). Handling them on KeyUp means one step
				// per key release.
				if(e.Key == Key.Up)
					{
					ValueSlider_MouseWheelAction(120); // As if mouse wheel was done
					}
				if(e.Key == Key.Down)
					{
					ValueSlider_MouseWheelAction(-120); // As if mouse wheel was done
					}
				// CarretIdx von Textbox wiederherstelllen
				ValueTxtEdit.CaretIndex = OldCaretIdx;
				}
			else
			{
				// Caps the typed text at SliderTxtFormatLength characters, with one more allowed
				// for a minus sign when the current value is negative.
				int negoffset = 0;
				string correctedText = Value_CorrectSeparator(ValueTxtEdit.Text);
				if(correctedText != ValueTxtEdit.Text)
					{
					ValueTxtEdit.Text = correctedText;
					ValueTxtEdit.CaretIndex = OldCaretIdx;
					}
				
				if(CaretIdx > (SliderTxtFormatLength + negoffset)) CaretIdx = SliderTxtFormatLength;
				
				if(GetSelectedSliderValue() < 0.0)
					{
					//in jedem Fall eins mehr Für Vorzeichen
					negoffset = 1;
					}
				// limit Anzahl der EIngabe
				if(ValueTxtEdit.Text.Length > (SliderTxtFormatLength + negoffset) )
					{
					ValueTxtEdit.Text = ValueTxtEdit.Text.Substring(0, SliderTxtFormatLength);
					ValueTxtEdit.CaretIndex	= CaretIdx;
					}
				
				if(OldCaretIdx != CaretIdx)
					{
					// Wiederherstellen der Alten CaretPos
					ValueTxtEdit.CaretIndex	= CaretIdx;
					}
			}
			ValueEdit_ResetTimer();
		}
		
		
		
/* *** ValueEdit und Timer  *** */
		

		// Timer startet wenn Value_edit gestartet wird.
		// Beim Tick ist dann der value_edit modus seit Timer-interval ms aktiv.
		private void ValueEdit_StartEdit(object sender, EventArgs e)
			{
			oldValue = GetSelectedSliderValue();
			
			ValueTxtEdit.Background = (SolidColorBrush)Resources["ValueSlicerEditBackground"];
			
			ValueEdit_StartTimer();
			ValueEdit_Start = true;
			
			ValueTxtEdit.SelectAll();
			ValueTxtEdit.Focus();
			}

		// Von Click auf
		private void ValueTxtEdit_MouseUp(object sender, MouseButtonEventArgs e)
			{
			ValueTxtEdit.SelectAll();
			ValueTxtEdit.Focus();
			}

		/// <summary>
		/// Order matters: the text is parsed and applied first, then clamped (with a warning), then
		/// reformatted. Only after that are the events raised, so listeners see the final value.
		/// </summary>
		private void ValueEdit_ConfirmEdit()
			{
			SetValue(ValueTxtEdit.Text);
			Value_Limit();
			Value_UpdateText();
			ValueEdit_StopEdit(false);
			
			ValueChanged_RaiseEvent();
			ActiveChanged_RaiseEvent();
			ValueChangeComplete_RaiseEvent();
			}
		
		/// <summary>
		/// resetValue restores oldValue, which is the value from before the edit started. Nothing
		/// happens unless edit mode is active.
		/// </summary>
		private void ValueEdit_StopEdit(bool resetValue)
			{
			
			if(ValueEdit_Start)
				{
				if(resetValue)
					{
					// VAlue_Edit stoppen und oldValue zuweisen 
					SetSelectedSliderValue((Double)oldValue);
					}
				
				Value_Limit();
				
				ValueEdit_StopTimer(resetValue);
				
				}
			}

		/// <summary>
		/// Moves logical focus to the nearest focusable ancestor of the text box and clears
		/// keyboard focus, so the text box leaves edit mode. The control is deactivated only if the
		/// mouse is outside its bounds.
		/// </summary>
		private void ValueEdit_StopTimer(bool resetValue)
			{
			ValueTxtEdit.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 0, 0));
			
			//FrameworkElement to force focus
			FrameworkElement parent = (FrameworkElement)ValueTxtEdit.Parent;
			// find with is focusable
			while (parent != null && parent is IInputElement && !((IInputElement)parent).Focusable){
				parent = (FrameworkElement)parent.Parent;
			}
						
			DependencyObject scope = FocusManager.GetFocusScope(ValueTxtEdit);
			if(scope != null) FocusManager.SetFocusedElement(scope, parent as IInputElement);
			Keyboard.ClearFocus();
			ValueTxtEdit.IsEnabled = false;
			
			Point currpos = Mouse.GetPosition(this);
			if((currpos.X < 0.0) || (currpos.Y <= 0.0) || (currpos.X >= this.ActualWidth) || (currpos.Y >= this.Height))
				{
				ValueSlider_Active(false);
				}
				
			ValueTxtEdit.IsEnabled = true;
			
			ValueEdit_Start = false;
			ValueEditTimer.Stop();
			ValueEditTimer.Enabled =  false;
			
			if(resetValue)
				Value = oldValue; // VAlue_Edit stoppen und oldValue zuweisen
			}
		
		
		/// <summary>
		/// Stop followed by Start restarts the full interval, so the timeout counts from the last
		/// keystroke.
		/// </summary>
		private void ValueEdit_ResetTimer()
			{
			ValueEditTimer.Stop();
			ValueEditTimer.Start();
			ValueEditTimer.Enabled =  true;
			}
		
		/// <summary>
		/// Sets the edit timeout and starts the timer. Each call adds another Elapsed handler to
		/// the same timer.
		/// </summary>
		private void ValueEdit_StartTimer()
			{
			
			ValueEditTimer.Interval = _ValueEdit_TimerInterval;
			ValueEditTimer.Elapsed += new System.Timers.ElapsedEventHandler(ValueEdit_TimerTick);
			ValueEditTimer.Start();
			}

		// Nach Ablauf des _ValueEdit_TimerInterval ist der Bearbeitungsmodus für den Wert beendet 
		private void ValueEdit_TimerTick(object sender, EventArgs e)
			{
			// Runs when the edit mode has been idle for _ValueEdit_TimerInterval ms (10000 by
			// default), so the edit is ended and the value goes back to oldValue.
			this.Dispatcher.Invoke(new Action(() => ValueEdit_StopTimer(true)));
			ValueEditTimer.Enabled =  false;		// Timer anhalten
			}

// **************** Value_Change_Timer

		// aktualisiere Ansicht erst wenn Benutzer'Eingabe für Aktualisierung fertig ist,
		// um Flimmern und Aktualisierung im graphicsbuffer innnecessarilly oft zu sparen.
		private void ValueChange_TimerTick(Object sender, EventArgs e)
			{
			// Debounce: every wheel step restarts this timer, so ValueChangeComplete is raised
			// once, ValueChangedTimerInterval ms after the last step. Elapsed comes on a
			// thread-pool thread, hence Dispatcher.Invoke.
			ValueChangeTimer.Stop();
			ValueChangeTimerStarted = false;
			this.Dispatcher.Invoke(new Action(() => ValueChangeComplete_RaiseEvent()));
			}
		
		
		
/*******************************/
/*     ValueSlider Procedures  */
/*******************************/
		
		
		private void ValueSlider_SetActivatedColor(bool active)
			{
			if(!active && ShowInactiveInNeutralPos)
				{
				ValueSlider_SliderSetPosition(SliderInactivePos);
				}
			}
		
		
		private void ValueSlider_SliderSetPosition(double x)
			{
			ValueSlider_SliderSetPosition(x, LeftSliderSelected);
			}
		
		
		
		private void ValueSlider_SliderSetPosition(double x, bool SetLeftSlider)
			{
			}
		
		
		
		// Funktion zum Ändern des Wertes mit MouseWheel
		// Wird die Maus in das TxtBox gelegt, dann nur für das TxtBox möglich
		public void ValueSlider_MouseWheel(object sender, MouseWheelEventArgs e)
			{
			ValueSlider_MouseWheelAction(e.Delta);
			}

		public void ValueSlider_MouseWheelAction(int delta)
			{
			ValueSlider_MouseWheelAction(delta, false);
			}

		/// <summary>
		/// delta is in wheel units, where 120 is one notch and moves the value by
		/// MouseWheelValueStep. Ctrl or bigStep multiplies the move by 10. Example: step 0.1 with
		/// two notches (240) moves 0.2, or 2.0 with Ctrl.
		/// </summary>
		public void ValueSlider_MouseWheelAction(int delta, bool bigStep)
			{
			if(IsEnabledSlider)
				{
				bool strgdown = Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
				double valueChange = MouseWheelValueStep * (double)delta / 120.0;
				
				if(strgdown || bigStep)
					valueChange *= 10.0;
				
				if(IsMinMaxSlider)
					{
					GetSelectedSlider();
					}
				
				// The value is clamped before it is stored. The later Value_Limit call then only
				// checks the min/max pair ordering and never raises a limit warning from the
				// wheel.
				double v = GetSelectedSliderValue();
				v += valueChange;
						
				v = Value_Limit(v);
					
				ValueSlider_Active(true);
					
				SetSelectedSliderValue(v);
				
				Value_Limit();
				ValueSlider_SliderSetPos();
				
				Value_UpdateText();
				ValueChanged_RaiseEvent();

				// The first step starts the debounce timer. Later steps restart it, so
				// ValueChangeComplete waits for a pause.
				if(!ValueChangeTimerStarted)
					{
					ValueChangeTimerStarted = true;
					ValueChangeTimer.Start();
					}
				else
					{
					ValueChangeTimer.Stop();
					ValueChangeTimer.Start();
					}
				}
			}
		

		private void ValueSlider_MouseMove(object sender, MouseEventArgs e)
			{
			}
		
		
		/// <summary>
		/// When the slider is disabled, a click toggles IsChecked, which enables or disables it.
		/// Ctrl or Shift jumps the value straight to the mouse, otherwise the cursor is snapped to
		/// the thumb.
		/// </summary>
		private void ValueSlider_MouseDown(object sender, MouseButtonEventArgs e)
			{
			if(IsEnabledSlider)
				{
				GetSelectedSlider();

				bool strgdown = Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)|| Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
				bool shiftdown = Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)|| Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
				
				if(strgdown || shiftdown)
					{
					ValueSlider_SliderChange();	
					}
				else
					{
					SetMousePositionToCurrentSliderPos();
					}
				MouseButtonClicked = true;
				
				ValueSlider_SliderSetPos();
				
				if(e != null) OldMousePosition = e.GetPosition(sender as IInputElement);
				else OldMousePosition = Mouse.GetPosition(this);
				
				// Wenn gerade im ValuEdit Modus wird der ValueEditModus beendet
				if(ValueEdit_Start)
					{
					ValueEdit_StopEdit(false);
					}
				}
			else
				{
				// OneClick^change Activation of ValueUser
				IsChecked = IsChecked == false ? true : false;
				ValueSlider_Active((bool)IsChecked);
				}
			}
		
		
		private void ValueSlider_MouseUp(object sender, MouseButtonEventArgs e)
			{
			ValueSlider_MouseReleased();
			}
		
		
		/// <summary>
		/// ValueChangeComplete is raised only if the value differs from oldValue.
		/// </summary>
		private void ValueSlider_MouseReleased()
			{
			if(IsEnabledSlider)
				{
				MouseButtonClicked = false;
				ValueSlider_SetActivatedColor(false);
				
				Point mousepos = Mouse.GetPosition(this);
				if((mousepos.X < 0.0) || (mousepos.Y <= 0.0) || (mousepos.X >= this.ActualWidth) || (mousepos.Y >= this.Height))
					{
					ValueSlider_Active(false);
					}
				
				if(oldValue != Value)
					{
					ValueChangeComplete_RaiseEvent();
					}
				}
			}
		
		private void ValueSlider_MouseEnter(object sender, MouseEventArgs e)
			{
			// oneclick activation
			if(IsEnabledSlider && Mouse.LeftButton != MouseButtonState.Pressed)
				{
				// Hovering activates the control, unless it has a check box that is unchecked.
				if((IsCheckable && Checkbox.IsChecked != false) || (IsCheckable == false))
					{
					ValueSlider_Active(true);
					ActiveChanged_RaiseEvent();
					}
				}
			}
		
		
		// Der Slider soll auch angezeigt werden wenn die Maus über dem sichtbaren Controll ist.
		private void ValueSlider_MouseLeave(object sender, MouseEventArgs e)
			{
			if(IsEnabledSlider)
				{
				if((ValueEdit_Start == false) && (Mouse.LeftButton != MouseButtonState.Pressed))
					{
					ValueSlider_Active(false);
					if(ShowInactivePos == false && !IsTrackAlwaysVisible) Slider.Visibility = Visibility.Hidden;
					else Slider.Visibility = Visibility.Visible;
					if(SliderAbsoluteColor == null)
						{
						Slider.Foreground = (SolidColorBrush)Resources["ValueSliderForeground"];
						}
					else
						{
						Slider.Foreground = new SolidColorBrush((Color)SliderAbsoluteColor);
						}
					
					if(ShowInactiveInNeutralPos)
						{
						ValueSlider_SliderSetPos();
						}
					ActiveChanged_RaiseEvent();
					}
				}
			}


		private void ValueTxt_MouseClick(object sender, MouseEventArgs e)
			{
			ValueEdit_StartEdit(sender, e);
			}


		private void MouseSetPosition( int x, int y)
			{
			System.Windows.Forms.Cursor.Position = new System.Drawing.Point(x,y);
			}


		/// <summary>
		/// Moves the system cursor onto the current thumb so that the drag starts from the value
		/// without making it jump. The stored screen point makes the poll timer react only to real
		/// movement.
		/// </summary>
		private void SetMousePositionToCurrentSliderPos()
			{
			Point cursor = Mouse.GetPosition(this);
			
			double v = GetSelectedSliderValue();
			double slidercursor = (int)ValueSlider_ValueToMouse(v);
			double halfHeight = this.ActualHeight/2.0;
			// ActualHeight is NaN before layout, so a fixed half height is used.
			if(double.IsNaN(halfHeight) == true) halfHeight = 16.5;
			
			Point screenCursor = this.PointToScreen(cursor);
			
			double screenY = (int)(screenCursor.Y + (halfHeight - cursor.Y) + 8.0);
			
			// Bewegung horizontal: linksbündig, nur die horizontale Mausposition innherhalb des Sliders wird addiert
			slidercursor = screenCursor.X + (slidercursor - cursor.X) - 5.0 ;
			
			if(Orientation == System.Windows.Controls.Orientation.Vertical)
				{
				double InvertSliderMovementByOrientationFactor = 1.0;
				Point SliderPosInScreen = this.PointToScreen(new Point(0.0, 0.0));
				slidercursor = Slider.PointToScreen(new Point(0.0, 0.0)).X;
				screenY = SliderPosInScreen.Y - (InvertSliderMovementByOrientationFactor * ValueSlider_ValueToMouse(v));
				}
			
			MouseSetPosition((int)slidercursor, (int)screenY);
			OldPosWhenClicked.X = slidercursor;
			OldPosWhenClicked.Y = screenY;
			}
		
	Point OldPosWhenClicked = new Point(-1,-1);		
/// <summary>
/// Only acts while the left button is down. The value follows the mouse x only when the x has
/// changed since the press.
/// </summary>
private void ValueSlider_SliderChange()
			{
			if(Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				{
				ValueSlider_SetActivatedColor(true);
				Point p = Mouse.GetPosition(this);
				
				ValueSlider_SliderSetPosition(p.X);
				
				if(MouseButtonClicked && (OldMousePosition.X != p.X))
					{
					if(ValueEdit_Start)
						{
						ValueEdit_StopEdit(false);
						}
					
					double v = ValueSlider_MouseToValue(p.X);
					v = Value_Limit(v);
					SetSelectedSliderValue(v);
					Value_UpdateText();
					ValueSlider_SliderSetPos();
					
					ValueChanged_RaiseEvent();
					}
				}
			else
				{
				// bleibt im Value-Change-Mode wenn gedragt wurde -> deinit Grau
				ValueSlider_SetActivatedColor(false);
				}
			}
		
		// Bei einem MinMax-Slider wird der Slider ausgewählt, dessen Wert der Mausposition am nächsten liegt
		private void GetSelectedSlider()
			{
			if(IsMinMaxSlider)
				{
				Point p = Mouse.GetPosition(this);
				double valueAtMouse = ValueSlider_MouseToValue(p.X);
				double delta2left = (valueAtMouse - MinValue)* (valueAtMouse - MinValue);
				double delta2right = (valueAtMouse - MaxValue)* (valueAtMouse - MaxValue);
				if(delta2left < delta2right)
					{
					LeftSliderSelected = true;
					}
				else
					LeftSliderSelected = false;
				}
			else LeftSliderSelected = false;
			}
		
		// Ermittle Value aus Cursor.PosX
		private double ValueSlider_MouseToValue(double x)
			{
			double d = x - SliderLeftMargin;
			if(IsInvertedSlider)
				{
				d = SliderRightMargin - d;
				}
			double steigung = SliderRightMargin - SliderLeftMargin;
			double valueSpan = valRange.Max - valRange.Min;
			return valRange.Min + (d /steigung * valueSpan);
			}
		
		// Ermittle xpos des Slider-Controls aus value
		private double ValueSlider_ValueToMouse(double v)
			{
			double steigung = SliderRightMargin - SliderLeftMargin;  // Abstand zwischen x = m und x=n
			double valueSpan = valRange.Max - valRange.Min;    // Wertebereich
			double result = SliderLeftMargin;
			double result2 = result;
			
			// Check FlowDirection RightToLeft for all HorizontalSlider
			bool InvertedFlow = (this.FlowDirection == System.Windows.FlowDirection.RightToLeft);
			
			if(valueSpan != 0)
				{
				result = SliderLeftMargin + (((v - valRange.Min) * steigung / valueSpan));
				}
			
			if(InvertedFlow)
				{
				result = SliderLeftMargin + (((valRange.Max - v) * steigung / valueSpan));
				
				if(TextBoxVisible)
					{
					ValueTxtEdit.TextAlignment = TextAlignment.Left;
					ValueTxtEdit.FlowDirection = FlowDirection.LeftToRight;
					}
				}
			result2 = result;
			
			if(IsInvertedSlider)
				{
				result2 = SliderRightMargin - (result - SliderLeftMargin);
				}
			
			return result2;
			}
		

		public void ValueSlider_SliderSetPos()
			{
			double v = GetSelectedSliderValue();
			
			ValueSlider_SetActivatedColor(true);
			double x = ValueSlider_ValueToMouse(v);
			ValueSlider_SliderSetPosition(x);
			}
		
		
		public void ValueSlider_SliderSetPos(bool SetLeftSlider)
			{
			double v;
			if(SetLeftSlider) v = MinValue;
			else v = MaxValue;
			double x = ValueSlider_ValueToMouse(v);
			ValueSlider_SliderSetPosition(x, SetLeftSlider);
			}

		private void ValueTxtEdit_GotFocus(object sender, RoutedEventArgs e)
			{
			ValueEdit_StartEdit(sender, e);
			}

		private void ValueSlider_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
			{
				IsEnabled_SetColor();
				
				Checkbox_ChangeColor();
			}

		private void IsEnabled_SetColor()
		{
			if(IsEnabled && IsEnabledSlider)
				{
				ValueColor = (SolidColorBrush)Resources["TextBoxForeground"];
				IsDefaultValueChange_ValueColor();
				if(SliderAbsoluteColor == null)
					{
					Slider.Foreground = (SolidColorBrush)Resources["ValueSliderForeground"];
					}
				else
					{
					Slider.Foreground = new SolidColorBrush((Color)SliderAbsoluteColor);
					}
				}
			else
				{
				ValueColor = (SolidColorBrush)Resources["ValueSliderDisabled"];
				Slider.Foreground = (SolidColorBrush)Resources["ValueSliderDisabled"];
				}
		}
		
		/// <summary>
		/// The text is captured before StopEdit, and the formatted value is written back
		/// afterwards, which throws away any unconfirmed input.
		/// </summary>
		private void ValueTxtEdit_LostFocus(object sender, RoutedEventArgs e)
			{
			oldValue = Value;
			string valueText = ValueToString();
			ValueEdit_StopEdit(false);
			ValueTxtEdit.Text = valueText;
			}
		
		
		/// <summary>
		/// On focus loss, restores oldValue when edit mode is active (an unconfirmed edit),
		/// and deactivates the slider when the mouse is outside it.
		/// </summary>
		private void ValueSlider_LostFocus(object sender, RoutedEventArgs e)
			{
			if(ValueEdit_Start)
				{
				Value = oldValue;
				}
			
			Point currpos = Mouse.GetPosition(this);
			
			if((currpos.X < 0.0) || (currpos.Y <= 0.0) || (currpos.X >= this.ActualWidth) || (currpos.Y >= this.Height))
				{
				ValueSlider_Active(false);
				}
			ActiveChanged_RaiseEvent();
			if(ValueEdit_Start)
				{
				ValueEdit_StopEdit(false);
				}
			}
		
		private void Checkbox_ChangeColor()
			{
			if(Checkbox.IsChecked == true)
				{
				if(this.IsEnabled)
					{
					TxtDescription.Foreground = (SolidColorBrush)this.FindResource("BrandBrush");
					}
				else
					{
					TxtDescription.Foreground = (SolidColorBrush)Resources["ValueSliderDisabled"];
					}
				}
			else
				{
				if(this.IsEnabled)
					{
					TxtDescription.Foreground = (SolidColorBrush)Resources["ValueSliderForeground"];
					}
				else
					{
					TxtDescription.Foreground = (SolidColorBrush)Resources["ValueSliderDisabled"];
					}
				}
			}
		
		private void Checkbox_Checked(object sender, RoutedEventArgs e)
			{
			IsEnabledSlider = true;
			ValueSlider_Active(true);
			Checkbox_ChangeColor();
			Checked_RaiseEvent(); // needed to tell parent, that this enabled slider was checked
			}
		
		 
		private void Checkbox_Unchecked(object sender, RoutedEventArgs e)
			{
			IsEnabledSlider = false;
			// weiter Änderungen verkneifen (außer wenn IsChecked = true);
			
			Checkbox_ChangeColor();
			
			Unchecked_RaiseEvent(); // needed to tell parent, that this enabled slider was unchecked
			}
		
		
		/// <summary>
		/// Reacts only to changes made by dragging the WPF Slider. Changes made from Value already
		/// match Value and are skipped.
		/// </summary>
		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
			{
			double? v = Value;
			if(v != Slider.Value && ControlLoaded == true)
				{
				Value = Value_Limit(Slider.Value);
				ValueSlider_SliderSetPos();

				ValueChanged_RaiseEvent();
				Value_UpdateText();	
				}
			}
		
		private void Slider_ValueChangedR(object sender, RoutedPropertyChangedEventArgs<double> e)
			{
			}
		
		private void Slider_MouseWheel(object sender, MouseWheelEventArgs e)
			{
			ValueSlider_MouseWheel(sender, e);
			}
		
		
		private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
			{
			ValueSlider_MouseDown(sender, e);
			}

		private void root_LostMouseCapture(object sender, MouseEventArgs e)
			{
			}

		/// <summary>
		/// Falls back to the value captured in Loaded when no DefaultValue is set. ValueChangedRE
		/// is raised twice here, once inside ValueChanged_RaiseEvent and once directly.
		/// </summary>
		public void ResetToDefault()
			{
			if(DefaultValue != null)
				{
				Value = DefaultValue;
				}
			else
				{
				Value = InitialValue;
				}
			ValueChanged_RaiseEvent();
			ValueChanged_RaiseEventRE();
			}
		
		private void root_Mouse_ResetValues(object sender, MouseButtonEventArgs e)
			{
			ResetToDefault();
			}
		
		private void root_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
			{
			if(ValueEdit_Start)
				{
				ValueTxtEdit_LostFocus(sender, e);
				}
			}
/* Timer-für Unterscheidung Select/DoubleClick */
		
		// Timer wird gestartet wenn Click erkannt wurde.
		private void DoubleClick_ResetTimer()
			{
			DoubleClick_TimerStarted = true;
			DoubleClick_TimerElapsed = false;
			DoubleClickTimer.Stop();
			DoubleClickTimer.Start();
			}
		
		// Init Timer
		private void DoubleClick_InitTimer()
			{
			DoubleClickTimer.Interval = _DoubleClickInterval;						
			DoubleClickTimer.Tick += new EventHandler(DoubleClick_TimerTick);
			}
		
		
		// Timer-Tick
		private void DoubleClick_TimerTick(Object sender, EventArgs e)
			{
			DoubleClickTimer.Stop();
			DoubleClick_TimerElapsed = true;
			DoubleClick_TimerStarted = false;
			}
		
/* Click-Verzögerung (bei SliderOnly */
		
		// Resets Timer to delay click
		private void Click_ResetTimer()
			{
			ClickTimer.Stop();
			ClickTimer.Start();
			Click_TimerStarted = true;
			Click_TimerElapsed = false;
			}
		
		// Init Timer
		private void Click_InitTimer()
			{
			ClickTimer.Interval = _ClickInterval;						
			ClickTimer.Tick += new EventHandler(Click_TimerTick);
			}
		
		
		// Timer-Tick
		private void Click_TimerTick(Object sender, EventArgs e)
			{
			// VErzögerter Click
			if(Click_TimerStarted) ValueSlider_MouseDown(null, null);
			
			DoubleClickTimer.Stop();
			Click_TimerElapsed = true;
			Click_TimerStarted = false;
			}
		
		
		/// <summary>
		/// Tells a double click from two single clicks with a 500 ms window. A second press inside
		/// the window clears the started flag.
		/// </summary>
		private void Slider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
			{
			// Beim 1. Click -> Timer 1 starten
			// Wenn Timer 1 gestartet wurde:
			// -  & Timer 1 gestoppt wird: neuen Timer 2 für neuen Click* starten;
			// - & Timer 1 noch lauft wird: bei 2. CLick ein Doppelklick erkannt.
			if(!DoubleClick_TimerStarted)
				{
				// erster klick
				DoubleClick_ResetTimer();
				}
			else if(DoubleClick_TimerElapsed)
				{
				// Zu langsam angeklickt -> erstmal neueicklicken
				DoubleClick_ResetTimer();
				}
			else
				{
				DoubleClick_TimerStarted = false;
				// Doppelklick erkannt
				}
			}

	private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			ValueSlider_MouseDown(sender, e);
			
			MouseButtonClicked = true; // for slider mode
			
			e.Handled = true;
		}

		private void Slider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
			{
			}

		private void ResetToDefaultValue_Click(object sender, RoutedEventArgs e)
			{
			ResetToDefault();
			}

		/// <summary>
		/// Vertical orientation rotates the whole control by 270 degrees and then recomputes the
		/// sizes. Horizontal applies no transform.
		/// </summary>
		private void RotateSlider()
			{
			int rotateangle = 270;
			centerY = this.Width;
			centerX = this.Height/2.0;
			
			if(Orientation == System.Windows.Controls.Orientation.Horizontal)
				{
				return;
				}
			else if(Orientation == System.Windows.Controls.Orientation.Vertical)
				{
				RotateTransform rotateTransform = new RotateTransform(rotateangle, centerX, centerY);
					
				this.LayoutTransform = rotateTransform;
				ValueSlider_SizeChanged(this, null);
				}
			}
			
		private void ValueTxtEdit_PreviewDragEnter(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.Copy;
		}

		#region structs
		/// <summary>
		/// Mutable struct. Copies such as Range return a snapshot, so changing them does not affect
		/// the field.
		/// </summary>
		public struct valueRange
			{
			private double _min;
			private double _max;
			public valueRange(double min, double max)
				{
				_min = min;
				_max = max;
				}
			public static valueRange Empty { get { return empty; } }

			private static readonly valueRange empty = new valueRange(0, 0);
			public double Min
				{
				get {return _min;}
				set {_min = value;}
				}
			

			public double Max
				{
				get {return _max;}
				set {_max = value;}
				}
			

			public double[] Range
				{
				get {return new double[] {_min, _max};}
				set {_min = value[0]; _max = value[1];}
				}
			}
		#endregion
		}
}
