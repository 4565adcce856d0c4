using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuariVik.ToothSelection;
using ZZHelper;

namespace EvbeZa
{
	/// <summary>
	/// Tooth button control that belongs to the ToothSelection control
	/// </summary>
	public class ToothAndButton : Button
	{
		public ZZToothSelectionControl tscontrol;

		#region Input properties
		#region Tooth
		/// <summary>
		/// Gets or sets the tooth.
		/// </summary>
		/// <value>The tooth.</value>
		public static readonly DependencyProperty ToothProperty = DependencyProperty.Register("Tooth", typeof(object), typeof(ToothAndButton),
			new FrameworkPropertyMetadata(null,
													FrameworkPropertyMetadataOptions.AffectsRender,
													OnToothChanged));


		public object Tooth
		{
			get { return GetValue(ToothProperty); }
			set { SetValue(ToothProperty, value); }
		}

		private static void OnToothChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ToothAndButton tab = d as ToothAndButton;
			// The routed event is raised only for a real change, so handlers do not fire when the
			// same object is set again.
			if (e.OldValue != e.NewValue)
			{
				tab.OnToothWorkChanged(new RoutedEventArgs(ToothWork_ChangedEvent, tab));
			}
		}
		#endregion
		#region Tooth Number
		private int _ToothNumber ;
		public int ToothNumber
		{
			get { return _ToothNumber; }
            set
            {
                _ToothNumber = value;
                // Setting the tooth number also resets the source number, so both show the same
                // value until ToothSrcNumber is set on its own.
                _ToothSrcNumber = value;
                setContent(_ToothSrcNumber);
            }
		}
		#endregion
		#region Tooth Src Number
		private int _ToothSrcNumber ;
		public int ToothSrcNumber
		{
			get { return _ToothSrcNumber; }
			set
			{
                _ToothSrcNumber = value;
                setContent(_ToothSrcNumber);
            }
        }
		#endregion

		#region InEditMode
		public static readonly DependencyProperty InEditModeProperty = DependencyProperty.Register("InEditMode", typeof(bool), typeof(ToothAndButton), new PropertyMetadata(false));
		public bool InEditMode
		{
			get { return (bool)GetValue(InEditModeProperty); }
            set { SetValue(InEditModeProperty, value); }
		}
		#endregion
		#region Selected
		public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(ToothAndButton), new PropertyMetadata(false, OnSelectedChanged));

		public bool Selected
		{
			get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
		}

		private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ToothAndButton tab = (ToothAndButton)d;
			// A non-empty colour key takes precedence over the plain colour for the matching
			// state. Setting ColorKey then recolours the border through OnColorKeyChanged; a key
			// that is already set raises no change, so the border is recoloured directly as well.
			if (tab.Selected)
			{
				if (string.IsNullOrEmpty(tab.SelectedColorKey))
				{
					tab.setColor(tab.SelectedColor);
				}
				else
				{
					tab.ColorKey = tab.SelectedColorKey;
					tab.SetColorKey();
				}
			}
			else
			{
				if (string.IsNullOrEmpty(tab.UnselectedColorKey))
				{
					tab.setColor(tab.UnselectedColor);
				}
				else
				{
					tab.ColorKey = tab.UnselectedColorKey;
					tab.SetColorKey();
				}
			}
		}
		#endregion
				
		/// <summary>
		/// Gets or sets the jaw.
		/// </summary>
		/// <value>The jaw.</value>
		public object Jaw
		{
			get;
			set;
		}

		public ColorKeyObject ColorKeyData { get; set; }

        #region ColorKey
        public static readonly DependencyProperty ColorKeyProperty = DependencyProperty.Register("ColorKey", typeof(string), typeof(ToothAndButton),new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, OnColorKeyChanged));

        public string ColorKey
        {
            get
            {
				return (string)GetValue(ColorKeyProperty);
			}
			set
			{
				SetValue(ColorKeyProperty, value);
			}
		}

		private static void OnColorKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((d as ToothAndButton)).SetColorKey();
		}

        private void SetColorKey()
        {
            // A null key is swapped for the control's null value. That set re-enters this method
            // through the change callback. If the control is not yet found, null is set again and
            // no new change is raised.
            if (ColorKey == null)
            {
                ColorKey = this.tscontrol?.ColorKeyNullValue;
            }
            else if (ZZToothSelectionColorProvider.ToothSelectionColors.ContainsKey(ColorKey))
            {
                var col = ZZToothSelectionColorProvider.ToothSelectionColors[ColorKey];
                ColorKeyData = ZZToothSelectionColorProvider.GetColorKeyObjectFromColorKey(ColorKey);
                this.setColor(ColorKeyData.Brush);
            }
            else
            {
                if (!string.IsNullOrEmpty(ColorKey))
                {
                    // An unknown, non-empty key keeps the current border brush and uses the key as
                    // its own text. This cast throws if the border brush is not a SolidColorBrush.
                    ColorKeyData = new ColorKeyObject((SolidColorBrush)getColor(), ColorKey);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the color of the unselected.
        /// </summary>
        /// <value>The color of the unselected.</value>
        public Color UnselectedColor
		{
			get;
			set;
		}

		private Color selectedcolor;
		/// <summary>
		/// Gets or sets the color of the selected.
		/// </summary>
		/// <value>The color of the selected.</value>
		public Color SelectedColor
		{
			get { return selectedcolor; }
			set { selectedcolor = value; }
		}

		/// <summary>
		/// Gets or sets the color key of the unselected.
		/// </summary>
		/// <value>The color key of the unselected.</value>
		public string UnselectedColorKey
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the color key of the selected.
		/// </summary>
		/// <value>The color key of the selected.</value>
		public string SelectedColorKey
		{
			get;
			set;
		}

        protected static bool SpecialCaseOperation { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether the connector of this <see cref="ToothAndButton"/> is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool _connectorEnabled;
		public bool ConnectorEnabled
		{
			get
			{
				return _connectorEnabled;
			}
			set
			{
				if (ToothNumber % 10 == 1 && tscontrol != null)
                {
					// Tooth numbers ending in 1 mirror their connector state onto the tooth ten
					// above or below. If the tens digit is even, 10 is subtracted, so 21 maps to
					// 11. If it is odd, 10 is added, so 11 maps to 21.
					int matchTN = ToothNumber / 10 % 2 == 0 ? ToothNumber - 10 : ToothNumber + 10;
					ToothAndButton partner = tscontrol.AllToothButtons[matchTN];
					// The static flag stops the partner's setter from calling back into this one,
					// which would recurse forever. It is shared by all instances, so it must be
					// cleared again after the nested set.
					if (!SpecialCaseOperation)
					{
						SpecialCaseOperation = true;
						partner.ConnectorEnabled = value;
						SpecialCaseOperation = false;
					}
                }
				_connectorEnabled = value;
			}

        }

        public bool _connectorSelected;

        /// <summary>
        /// Gets or sets a value indicating whether the connector of this <see cref="ToothAndButton"/> is selected.
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
        public bool ConnectorSelected
        {
            get
            {
                return _connectorSelected;
            }
            set
            {
                // The local field is stored before the partner is updated, so the nested call sees
                // this tooth already in its new state.
                _connectorSelected = value;
				if (ToothNumber % 10 == 1 && tscontrol != null)
				{
					// As in ConnectorEnabled, only the teeth ending in 1 share their connector (the
					// midline one) with the tooth ten away, so its state is mirrored there.
					int matchTN = ToothNumber / 10 % 2 == 0 ? ToothNumber - 10 : ToothNumber + 10;
					ToothAndButton partner = tscontrol.AllToothButtons[matchTN];
					if (!SpecialCaseOperation)
                    {
						SpecialCaseOperation = true;
						partner.ConnectorSelected = value;
						SpecialCaseOperation = false;
					}
				}
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ToothAndButton"/> is clicked.
        /// </summary>
        /// <value><c>true</c> if clicked; otherwise, <c>false</c>.</value>
        public bool Clicked
		{
			get;
			internal set;
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs when [tooth work_ changed].
		/// </summary>
		public static readonly RoutedEvent ToothWork_ChangedEvent = EventManager.RegisterRoutedEvent("ToothWork_Changed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToothAndButton));
		#region OnPropertyChanged
		/// <summary>
		/// Called when the value of a property is changed.
		/// </summary>
		/// <param name="e">Event data with information about the property value change.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
		}
		#endregion
		#region Ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="ToothAndButton"/> class.
		/// </summary>
		public ToothAndButton()
		{
			this.Loaded += new RoutedEventHandler(ToothAndButton_Loaded);
			this.Unloaded += new RoutedEventHandler(ToothAndButton_Unloaded);
		}

        private void ToothAndButton_Unloaded(object sender, RoutedEventArgs e)
        {
			tscontrol = null;
        }

        private void ToothAndButton_Loaded(object sender, RoutedEventArgs e)
        {
			// The parent selection control is looked up again on every load and dropped on unload.
			// Connector and display features therefore work only while the button is in the visual
			// tree. A number set before the control was known is shown in its display string now.
			tscontrol = UIHelper.FindVisualParent<ZZToothSelectionControl>(this);
			if (tscontrol != null)
				setContent(_ToothSrcNumber);
		}
		#endregion
		#region setColor
		/// <summary>
		/// Sets the border color of the button
		/// </summary>
		/// <param name="c">The new button border color</param>
		/// <remarks>No need to call InvalidateVisual(), because setting a Property 
		/// on a DependancyObject, does that for you</remarks>
		public void setColor(Color c)
		{
			BorderBrush = new SolidColorBrush(c);
		}
		public void setColor(SolidColorBrush c)
		{
			BorderBrush = c;
		}
		#endregion
		#region getColor
		/// <summary>
		/// Gets the border brush of the button
		/// </summary>
		/// <returns>Current border brush of the button</returns>
		public Brush getColor()
		{
			return BorderBrush;
		}
		#endregion
		#region Events
		/// <summary>
		/// Called when [tooth work_ changed].
		/// </summary>
		/// <param name="routedEventArgs">The instance containing the event data.</param>
		private void OnToothWorkChanged(RoutedEventArgs routedEventArgs)
		{
			RaiseEvent(routedEventArgs);
		}

		/// <summary>
		/// Tooth work changed handler property
		/// </summary>
		[System.ComponentModel.Category("Behavior")]
		public event RoutedEventHandler ToothWork_Changed
		{
			add { AddHandler(ToothWork_ChangedEvent, value); }
			remove { RemoveHandler(ToothWork_ChangedEvent, value); }
		}

		/// <summary>
		/// Tooth Clicked event handler
		/// </summary>
		public event EventHandler ToothClickedHandler;

		/// <summary>
		/// Event handler for button click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		internal void Button_Click(object sender, RoutedEventArgs e)
        {
			if (this.ToothClickedHandler != null)
			{
				this.ToothClickedHandler(sender, e);
			}
		}
		#endregion
		#endregion
		#region Convenience Methods
		/// <summary>
		/// Utility method for setting the connector lock for this button
		/// </summary>
		/// <param name="msg">Message to be displayed onscreen when lock is displayed.</param>
		public void SetConnectorLock(string msg, ZZToothSelectionControl tsc)
        {
			tsc.LockConnector(msg, this);
        }
		public void SetConnectorLock(string msg)
		{
			SetConnectorLock(msg, tscontrol);
		}

		/// <summary>
		/// Sets the state of the connector if it exists for this tooth.
		/// </summary>
		/// <param name="value"></param>
		public void SetConnectorChecked(bool value)
        {
			ConnectorSelected = value;
			// ConnectorSelected is set first so that the control reads the new state when it
			// refreshes the connector.
			tscontrol.SetConnectorStateByName(this);
		}

		/// <summary>
		/// Use this method to return the connector (implied or true) based on this tooth.
		/// </summary>
		/// <returns></returns>
		public ConnectorButton GetConnector()
        {
            // This throws if the button is not loaded, because the parent control is null then.
            return tscontrol.GetConnectorByToothAndButton(this);
		}

        public void ClearConnectorLock(ZZToothSelectionControl tsc)
        {
			tsc.SetConnectorStateByName(this);
		}

        private void setContent(int tn)
        {
            // Before the button is loaded there is no parent control, so the raw number is shown.
            // It is reformatted when the control is found on load.
            if (tscontrol == null)
            {
                this.Content = tn.ToString();
            }
            else
            {
                this.Content = tscontrol.getToothDisplayStringFromTnumber(tn);
            }


        }



		#endregion

	    internal void SetBorderThickness(double thickness)
	    {
            BorderThickness = new Thickness(thickness);
	    }
	}
}
