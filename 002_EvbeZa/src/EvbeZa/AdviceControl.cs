using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using static ZZApplicationSpecific.ApplicationMethods;


namespace EvbeZa
{
	[TemplatePart(Name = "PART_Header", Type = typeof(TextBlock))]
	[TemplatePart(Name = "PART_Message", Type = typeof(TextBlock))]
	[TemplatePart(Name = "PART_Button", Type = typeof(ButtonBase))]
	[ContentProperty("ExtraContent")]
	public class AdviceControl : Control
	{
		#region Events
		public static readonly RoutedEvent ButtonClickEvent = EventManager.RegisterRoutedEvent("ButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdviceControl));

		#endregion Events


		#region DependencyProperties
		/// <summary>
		/// Default is an empty string, but that default value does not run OnMessageChanged, so
		/// MessageIsString keeps its false default until Message is set.
		/// </summary>
		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(AdviceControl), new PropertyMetadata("", OnMessageChanged));
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(AdviceControl), new PropertyMetadata(""));
		public static readonly DependencyProperty ExtraContentProperty = DependencyProperty.Register("ExtraContent", typeof(object), typeof(AdviceControl), new PropertyMetadata(null));

		public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(AdviceControl), new PropertyMetadata(Brushes.White));
		public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(AdviceControl), new PropertyMetadata(21d));

		public static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register("ButtonContent", typeof(object), typeof(AdviceControl), new PropertyMetadata(null));
		public static readonly DependencyProperty HideButtonProperty = DependencyProperty.Register("HideButton", typeof(bool), typeof(AdviceControl), new PropertyMetadata(true));

		/// <summary>
		/// Read-only to callers; only the Message change callback writes it through the key.
		/// </summary>
		private static readonly DependencyPropertyKey MessageIsStringPropertyKey = DependencyProperty.RegisterReadOnly
			("MessageIsString", typeof(bool), typeof(AdviceControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
		public static readonly DependencyProperty MessageIsStringProperty = MessageIsStringPropertyKey.DependencyProperty;

		#endregion DependencyProperties

		#region Properties

		#region CLR

		public object Message
		{
			get { return GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}
		/// <summary>
		/// A null message gives a null type, so MessageIsString becomes false; only an exact string
		/// type gives true, so templates can choose a text display.
		/// </summary>
		private static void OnMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mesType = e.NewValue?.GetType();
			d.SetValue(MessageIsStringPropertyKey, mesType == typeof(string));
		}
		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
		public object ExtraContent
		{
			get { return GetValue(ExtraContentProperty); }
			set { SetValue(ExtraContentProperty, value); }
		}

		public Brush HeaderForeground
		{
			get { return (Brush)GetValue(HeaderForegroundProperty); }
			set { SetValue(HeaderForegroundProperty, value); }
		}
		public double HeaderFontSize
		{
			get { return (double)GetValue(HeaderFontSizeProperty); }
			set { SetValue(HeaderFontSizeProperty, value); }
		}

		public object ButtonContent
		{
			get { return GetValue(ButtonContentProperty); }
			set { SetValue(ButtonContentProperty, value); }
		}
		public bool HideButton
		{
			get { return (bool)GetValue(HideButtonProperty); }
			set { SetValue(HideButtonProperty, value); }
		}

		public bool MessageIsString
		{
			get { return (bool)GetValue(MessageIsStringProperty); }
			private set { SetValue(MessageIsStringPropertyKey, value); }
		}

		/// <summary>
		/// Setting the keyword replaces Message with its translation; setting Message directly
		/// later leaves this keyword unchanged.
		/// </summary>
		public string KeywordMessage
		{
			get { return _KeywordMessage; }
			set
			{
				_KeywordMessage = value;
				Message = MethodsProvider.TranslateText(value);
			}
		}
		public string KeywordHeader
		{
			get { return _KeywordHeader; }
			set
			{
				_KeywordHeader = value;
				Header = MethodsProvider.TranslateText(value);
			}
		}
		public bool PopupStaysOpen { get; set; }

		public Popup Popup { get; private set; }

		#endregion CLR
		#endregion Properties


		#region OverridableProperties

		protected string _KeywordMessage;
		protected string _KeywordHeader;

		#endregion OverridableProperties


		#region Ctors
		static AdviceControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdviceControl),
				new FrameworkPropertyMetadata(typeof(AdviceControl)));

		}

		public AdviceControl()
		{
		}

		/// <summary>
		/// When opensPopup is true, the control becomes the popup's child; the caller still has to
		/// open the popup through the Popup property.
		/// </summary>
		public AdviceControl(bool opensPopup, bool popupStayOpen) : this()
		{
			if(opensPopup)
				createPopup(this, popupStayOpen);
		}
		#endregion Ctors

		#region PrivateMethods
		private void RaiseButtonClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(AdviceControl.ButtonClickEvent);
			RaiseEvent(newEventArgs);
		}
		#endregion PrivateMethods

		#region PublicMethods
		/// <summary>
		/// The control can be the child of only one popup; it is also stored in c.Popup so that
		/// callers can open or close it.
		/// </summary>
		public static Popup createPopup(AdviceControl c, bool popupstaysopen)
		{
			Popup popup = new Popup() { Child = c, StaysOpen = popupstaysopen };
			c.Popup = popup;

			return popup;
		}
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// FindName matches names exactly, so this finds a part named "PART_BUTTON" and not one
			// declared as "PART_Button"; without a match, ButtonClick is never raised.
			ButtonBase tButton = Template.FindName("PART_BUTTON", this) as ButtonBase;
			if(tButton != null)
			{
				_TButton = tButton;
			}
			BindTemplateLogic();
		}
		#endregion PublicMethods

		#region TemplateLogic
		/// <summary>
		/// Each template application adds another Click handler to the stored button, even if it is
		/// the same button as before.
		/// </summary>
		private void BindTemplateLogic()
		{
			if(_TButton != null)
			{
				_TButton.Click += _TButton_Click;
			}
		}

		#region events
		private void _TButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseButtonClickEvent();
		}
		#endregion events

		#region DependencyObjects
		private ButtonBase _TButton = null;
		#endregion
		#endregion TemplateLogic
	}
}
