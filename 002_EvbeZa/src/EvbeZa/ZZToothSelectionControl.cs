using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QuariVik.ToothSelection;

namespace EvbeZa
{
	/// <summary>
	/// Chart of the permanent teeth of both jaws (FDI numbers 11-48) as ToothAndButtons, with a
	/// ConnectorButton between neighbouring teeth. A click on a tooth toggles its selection, a click on
	/// a connector toggles the bridge between its two teeth.
	/// </summary>
	[TemplatePart(Name = "PART_UpperJaw", Type = typeof(Panel))]
	[TemplatePart(Name = "PART_LowerJaw", Type = typeof(Panel))]
	public class ZZToothSelectionControl : Control
	{
		/// <summary>
		/// Upper jaw as seen facing the patient: from the right third molar over the midline to the left one.
		/// </summary>
		private static readonly int[] UpperJawTeeth = { 18, 17, 16, 15, 14, 13, 12, 11, 21, 22, 23, 24, 25, 26, 27, 28 };
		private static readonly int[] LowerJawTeeth = { 48, 47, 46, 45, 44, 43, 42, 41, 31, 32, 33, 34, 35, 36, 37, 38 };

		/// <summary>
		/// Colour key of a selected tooth.
		/// </summary>
		public const string SelectedToothColorKey = "ToothSelected";

		/// <summary>
		/// Colour key of an unselected tooth.
		/// </summary>
		public const string UnselectedToothColorKey = "ToothUnselected";

		/// <summary>
		/// All teeth by their FDI number.
		/// </summary>
		public Dictionary<int, ToothAndButton> AllToothButtons { get; } = new Dictionary<int, ToothAndButton>();

		/// <summary>
		/// The connectors by their name, "conbtn" and the distal tooth number.
		/// </summary>
		private readonly Dictionary<string, ConnectorButton> connectors = new Dictionary<string, ConnectorButton>();

		// teeth and connectors of each jaw in the order they are shown
		private readonly List<UIElement> upperJawElements = new List<UIElement>();
		private readonly List<UIElement> lowerJawElements = new List<UIElement>();

		/// <summary>
		/// The colour key a tooth gets when its ColorKey is set to null.
		/// </summary>
		public string ColorKeyNullValue { get; set; } = UnselectedToothColorKey;

		static ZZToothSelectionControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ZZToothSelectionControl), new FrameworkPropertyMetadata(typeof(ZZToothSelectionControl)));
		}

		public ZZToothSelectionControl()
		{
			// Loads the colour definitions file on first use, before any connector reads its brushes from
			// it. Tooth state keys missing from the file get a computed colour.
			ZZToothSelectionColorProvider.AddUnknownColorKeyIfNeeded(SelectedToothColorKey);
			ZZToothSelectionColorProvider.AddUnknownColorKeyIfNeeded(UnselectedToothColorKey);

			foreach (int tn in UpperJawTeeth)
				AllToothButtons[tn] = CreateTooth(tn);
			foreach (int tn in LowerJawTeeth)
				AllToothButtons[tn] = CreateTooth(tn);

			FillJaw(UpperJawTeeth, upperJawElements);
			FillJaw(LowerJawTeeth, lowerJawElements);
		}

		private ToothAndButton CreateTooth(int tn)
		{
			ToothAndButton tab = new ToothAndButton();
			// Known before the button is loaded, so the number is shown in the dental notation at once.
			tab.tscontrol = this;
			tab.ToothNumber = tn;
			tab.SelectedColorKey = SelectedToothColorKey;
			tab.UnselectedColorKey = UnselectedToothColorKey;
			tab.ColorKey = UnselectedToothColorKey;
			tab.SetBorderThickness(2);
			// The selection changes before the tooth's own handler hands the click on to the host.
			tab.Click += Tooth_Click;
			tab.Click += tab.Button_Click;
			return tab;
		}

		/// <summary>
		/// Puts the teeth of a jaw in order, with the connector between each two neighbours. The connector
		/// is named after its distal tooth: the one farther from the midline, or 11 and 31 at the midline.
		/// </summary>
		private void FillJaw(int[] teeth, List<UIElement> elements)
		{
			for (int i = 0; i < teeth.Length; i++)
			{
				if (i > 0)
				{
					int distal = i < teeth.Length / 2 ? teeth[i - 1] : teeth[i];
					// at the midline the tooth of quadrant 1 or 3, whose mesial neighbour ConnectorButton
					// takes to be 21 or 41
					if (i == teeth.Length / 2)
						distal = teeth[i - 1] / 10 % 2 == 1 ? teeth[i - 1] : teeth[i];
					elements.Add(CreateConnector(distal));
				}
				elements.Add(AllToothButtons[teeth[i]]);
			}
		}

		private ConnectorButton CreateConnector(int distal)
		{
			ConnectorButton con = new ConnectorButton();
			con.DistalToothId = distal.ToString();
			con.ConnectorOrientation = Orientation.Horizontal;
			connectors[con.Name] = con;
			con.Click += (s, e) => con.toggleState(this, true);
			// Teeth 11 and 31 pass this on to 21 and 41, which share the midline connector.
			GetButton(distal).ConnectorEnabled = true;
			return con;
		}

		private void Tooth_Click(object sender, RoutedEventArgs e)
		{
			ToothAndButton tab = (ToothAndButton)sender;
			tab.Clicked = true;
			tab.Selected = !tab.Selected;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			PlaceJaw(GetTemplateChild("PART_UpperJaw") as Panel, upperJawElements);
			PlaceJaw(GetTemplateChild("PART_LowerJaw") as Panel, lowerJawElements);
		}

		private static void PlaceJaw(Panel panel, List<UIElement> elements)
		{
			if (panel == null)
				return;
			foreach (UIElement el in elements)
			{
				// a new template gets the elements from the panel of the former one
				if (el is FrameworkElement fe && fe.Parent is Panel old)
					old.Children.Remove(el);
				panel.Children.Add(el);
			}
		}

		/// <summary>
		/// The tooth with the given FDI number, or null.
		/// </summary>
		public ToothAndButton GetButton(int toothNumber)
		{
			ToothAndButton tab;
			return AllToothButtons.TryGetValue(toothNumber, out tab) ? tab : null;
		}

		/// <summary>
		/// The connector between the tooth and its mesial neighbour: its own one, or for 21 and 41 the
		/// midline connector of 11 and 31. Null for an unknown tooth.
		/// </summary>
		public ConnectorButton GetConnectorByToothAndButton(ToothAndButton tab)
		{
			ConnectorButton con;
			if (connectors.TryGetValue("conbtn" + tab.ToothNumber, out con))
				return con;
			if (tab.ToothNumber % 10 == 1 && connectors.TryGetValue("conbtn" + (tab.ToothNumber - 10), out con))
				return con;
			return null;
		}

		/// <summary>
		/// Locks the tooth's connector, showing the message.
		/// </summary>
		public void LockConnector(string msg, ToothAndButton tab)
		{
			GetConnectorByToothAndButton(tab)?.setLocked(msg);
		}

		/// <summary>
		/// Shows the tooth's ConnectorSelected and ConnectorEnabled on its connector, clearing its lock.
		/// </summary>
		public void SetConnectorStateByName(ToothAndButton tab)
		{
			ConnectorButton con = GetConnectorByToothAndButton(tab);
			if (con == null)
				return;
			con.setState(this, tab.ConnectorSelected);
			con.IsEnabled = tab.ConnectorEnabled;
		}

		/// <summary>
		/// The tooth number as shown in the FDI notation of ApplicationMethods.GetDentalNotationForToothSelectionControl.
		/// </summary>
		public string getToothDisplayStringFromTnumber(int tn)
		{
			return tn.ToString();
		}
	}
}
