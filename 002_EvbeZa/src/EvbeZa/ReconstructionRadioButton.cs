using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuariVik.ToothSelection;

namespace EvbeZa
{
	/// <summary>
	/// Radio button that shows the color and text of a reconstruction color key.
	/// </summary>
	public class ReconstructionRadioButton : RadioButton
	{
		public static readonly DependencyProperty ColorKeyDataProperty = DependencyProperty.Register("ColorKeyData", typeof(ReconstructionColorKeyObject), typeof(ReconstructionRadioButton));

		public ReconstructionColorKeyObject ColorKeyData
		{
			get { return (ReconstructionColorKeyObject)GetValue(ColorKeyDataProperty); }
			set { SetValue(ColorKeyDataProperty, value); }
		}

		public static readonly DependencyProperty ColorKeyProperty = DependencyProperty.Register("ColorKey", typeof(string), typeof(ReconstructionRadioButton), new PropertyMetadata(null, OnColorKeyChanged));

		private string _colorKey;
		public string ColorKey
		{
			get { return (string)GetValue(ColorKeyProperty); }
			set { SetValue(ColorKeyProperty, value); }
		}

		private static void OnColorKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A null key, as a binding without a source gives, leaves ColorKeyData unchanged (the
			// dictionary lookups below throw for null).
			if (e.NewValue != null)
				((ReconstructionRadioButton)d).SetColorKeyData();
		}

		/// <summary>
		/// Runs on every change of ColorKey, whether set in code, XAML, a binding or a style.
		/// </summary>
		private void SetColorKeyData()
		{
			// A copy of the key is kept in a field.
			_colorKey = ColorKey;

			// The key is registered with the provider before the lookup, so a new key can
			// already be found below.
			ZZToothSelectionColorProvider.AddUnknownColorKeyIfNeeded(ColorKey, null);

			if (ZZToothSelectionColorProvider.ToothSelectionColors.ContainsKey(_colorKey))
			{
				var col = ZZToothSelectionColorProvider.ToothSelectionColors[_colorKey];
				var cko = ZZToothSelectionColorProvider.GetColorKeyObjectFromColorKey(_colorKey);
				// The colour and text come from the provider's key object; the colour looked
				// up just above is not used.
				ColorKeyData = new ReconstructionColorKeyObject(cko.Brush, cko.Text);
			}
			else
			{
				// An unknown key falls back to the current border brush. An empty or null key
				// leaves ColorKeyData unchanged.
				if (!string.IsNullOrEmpty(_colorKey))
				{
					ColorKeyData = new ReconstructionColorKeyObject((SolidColorBrush)BorderBrush, _colorKey);
				}
			}
		}

		public object ReconstructionType { get; set; }

		static ReconstructionRadioButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ReconstructionRadioButton), new FrameworkPropertyMetadata(typeof(ReconstructionRadioButton)));
		}

		public ReconstructionRadioButton()
		{

		}
	}
}
