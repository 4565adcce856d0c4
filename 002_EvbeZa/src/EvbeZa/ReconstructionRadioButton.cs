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

		public static readonly DependencyProperty ColorKeyProperty = DependencyProperty.Register("ColorKey", typeof(string), typeof(ReconstructionRadioButton));

		private string _colorKey;
		public string ColorKey
		{
			get { return (string)GetValue(ColorKeyProperty); }
			set
			{
				SetValue(ColorKeyProperty, value);
				// A copy is kept in a field, but only this setter writes it, so values set through
				// binding or styles never reach it.
				_colorKey = value;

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
		}

		public object ReconstructionType { get; set; }

		public ReconstructionRadioButton()
		{

		}
	}
}
