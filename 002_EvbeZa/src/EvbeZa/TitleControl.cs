using System.Windows;
using System.Windows.Controls;
using ZZApplicationSpecific;
using EvbeZa;
using static ZZApplicationSpecific.ApplicationMethods;

namespace EvbeZa
{
    /// <summary>
    /// Kind of header a TitleControl draws; see TitleControl.HeaderTypeProperty.
    /// </summary>
    public enum HeaderTypes
    {
        WindowHeader,
        MainHeader,
        LowerHeader
    }

    /// <summary>
    /// View state offered by the view-state button of a TitleControl; None hides the button.
    /// </summary>
    public enum EViewState
    {
        None,
        Small,
        Big
    }

    /// <summary>
    /// Titelzeilenklasse für Fenster und Unterpunkte der Menüs
    /// </summary>
    public class TitleControl : ContentControl, QuariVik.ITranslatable
    {
        /// <summary>
        /// Dependency Property on which the title is based
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(TitleControl),
            new PropertyMetadata(
                "",
                OnTitleChanged,
                CoerceTitleProperty)
        );

        /// <summary>
        /// Dependency property on which the InfoKeyword is based
        /// </summary>
        public static readonly DependencyProperty InfoKeywordProperty =
            DependencyProperty.Register(
                "InfoKeyword",
                typeof(string),
                typeof(TitleControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Kind of title, Window has window icon, minimize and close button and doesn't show the framework keyword,
        /// MainHeader has no icon, doesn't show close and minimize button and doesn't show the framework keyword
        /// LowerHeader has no icon, doesn't show close and minimize button and shows the framework keyword
        /// </summary>
        public static readonly DependencyProperty HeaderTypeProperty = DependencyProperty.Register(
            "HeaderType",
            typeof(HeaderTypes),
            typeof(TitleControl),
            new PropertyMetadata(
                HeaderTypes.LowerHeader,
                OnHeaderTypeChanged));

        /// <summary>
        /// Margin of Icon to the border, set in code, because of problems with Padding and Window ControlTemplate.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register(
            "IconMargin",
            typeof(Thickness),
            typeof(TitleControl),
            new PropertyMetadata(
                new Thickness(0.0, 0.0, 5.0, 0.0)));

        /// <summary>
        /// Margin of Textblock to the border and the icon, set in the ControlTemplate and set in code.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(
            "TextMargin",
            typeof(Thickness),
            typeof(TitleControl),
            new PropertyMetadata(new Thickness(10.0, 5.0, 0.0, 0.0)));

        #region Dependency properties for used icons
        public static readonly DependencyProperty MouseIconProperty =
            DependencyProperty.Register("MouseIcon", typeof(FrameworkElement), typeof(TitleControl));


        public static readonly DependencyProperty InfoIconProperty =
            DependencyProperty.Register("InfoIcon", typeof(FrameworkElement), typeof(TitleControl));
 

        public static readonly DependencyProperty CloseIconProperty =
            DependencyProperty.Register("CloseIcon", typeof(FrameworkElement), typeof(TitleControl));
        #endregion

        public static readonly DependencyProperty ViewStateProperty = DependencyProperty.Register(
            "ViewState",
            typeof(EViewState),
            typeof(TitleControl),
            new PropertyMetadata(
                EViewState.None,
                OnViewStateChanged));

        /// <summary>
        /// DependencyProperty für einen User definierten Button
        /// </summary>
        public static readonly DependencyProperty CustomButtonProperty = DependencyProperty.Register(
            "CustomButton",
            typeof(FrameworkElement),
            typeof(TitleControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Delegat, der bei einem abweichenden ViewState aufgerufen wird.
        /// </summary>
        private ViewStateDelegate _viewStateCallback;

        static TitleControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleControl), new FrameworkPropertyMetadata(typeof(TitleControl)));
        }

        /// <summary>
        /// Stores the previous ViewState and asks the callback for the next one.
        /// </summary>
        /// <param name="d">The current TitleControl</param>
        /// <param name="e">EventArgs</param>
        private static void OnViewStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old value is stored before the callback runs, so the callback receives both the
            // previous and the current state.
            TitleControl tc = (TitleControl)d;
            tc._PreviousState = (EViewState)e.OldValue;
            tc.invokeViewStateCallback();
        }

        private void UpdateViewStateButton()
        {
            if (_viewStateButton != null)
            {
                string iconToLoad = null;
                var iconControl = _viewStateButton.Content as IconControl;
                // The button is collapsed whenever no next state is offered. Its icon is only
                // changed when its content is an IconControl.
                _viewStateButton.Visibility = _NextState == EViewState.None ? Visibility.Collapsed : Visibility.Visible;
                if (iconControl == null)
                    return;

                switch (_NextState)
                {
                    case EViewState.Small:
                        iconToLoad = "ViewState.Small.Icon";
                        break;
                    case EViewState.Big:
                        iconToLoad = "ViewState.Big.Icon";
                        break;
                    case EViewState.None:
                        break;
                }
                // For None, iconToLoad stays null, so the icon keyword is cleared.
                iconControl.KeywordIcon = iconToLoad;
            }
        }

        /// <summary>
        /// Runs on every Title set. In a WindowHeader with keywords hidden, the stored value is
        /// upper-cased, e.g. "Settings" becomes "SETTINGS". In every other case the value is kept
        /// as given.
        /// </summary>
        private static object CoerceTitleProperty(DependencyObject d, object baseValue)
        {
            TitleControl tc = (TitleControl)d;
            string curValue = (string)baseValue;
            if (tc.HeaderType == HeaderTypes.WindowHeader &&
                  !QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.ShowKeyword)
            {
                return curValue?.ToUpperInvariant();
            }
            return curValue;
        }

        /// <summary>
        /// The HeaderType property changes, then we set the required ControlTemplate.
        /// </summary>
        /// <param name="d">The current TitleControl</param>
        /// <param name="e">EventArgs</param>
        private static void OnHeaderTypeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            TitleControl tc = (TitleControl)d;
            tc.setStyle();
        }
        public TitleControl() : this("", HeaderTypes.LowerHeader)
        {
        }

        /// <summary>
        /// HeaderType is set before KeywordTitle so that the translated title is coerced against
        /// the final header type.
        /// </summary>
        public TitleControl(string text, HeaderTypes hType)
        {
            HeaderType = hType;
            KeywordTitle = text;
            // The keyword-state subscription is made on Loaded and dropped on Unloaded, so keyword
            // toggles reach this control only while it is loaded, and the static event does not
            // keep it alive.
            Loaded += TitleControl_Loaded;
            // Like the old TitleControl, a loaded title follows a change of language.
            Unloaded += (s, e) =>
            {
                QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.ShowKeywordStateChanged -= ShowKeywordStateChanged;
                UnsubscribeTranslationChangedNotifier();
            };
            MouseRightButtonUp += TitleControl_MouseRightButtonUp;
        }

        private void TitleControl_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.CopyToClipboard(KeywordTitle, true);
        }

        private void TitleControl_Loaded(object sender, RoutedEventArgs e)
        {
            QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.ShowKeywordStateChanged += ShowKeywordStateChanged;
            SubscribeTranslationChangedNotifier();
            RefreshTranslations(null);
        }

        public QuariVik.TranslationInfo[] GetTranslationInfo()
        {
            return new[] { new QuariVik.TranslationInfo("Title", "The title of TitleControl", KeywordTitle) };
        }

        public void SubscribeTranslationChangedNotifier()
        {
            QuariVik.TranslationChangedNotifier.SubscribeChangedNotifier(this);
        }

        public void UnsubscribeTranslationChangedNotifier()
        {
            QuariVik.TranslationChangedNotifier.UnsubscribeChangedNotifier(this);
        }

        /// <summary>
        /// A null keyword means all texts changed; otherwise only a matching KeywordTitle is translated again.
        /// </summary>
        public void RefreshTranslations(string keyword)
        {
            if (!string.IsNullOrEmpty(KeywordTitle) && (keyword == null || keyword == KeywordTitle))
            {
                ShowKeywordStateChanged(this, QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.ShowKeyword);
            }
        }

        /// <summary>
        /// Shows the raw keyword while keyword display is on and the translation otherwise. Setting
        /// Title then passes through coercion, so window headers get upper case again.
        /// </summary>
        private void ShowKeywordStateChanged(object sender, bool showKeyword)
        {
            Title = showKeyword ? KeywordTitle : MethodsProvider.TranslateText(KeywordTitle);
        }

        public EViewState ViewState
        {
            get { return (EViewState)GetValue(ViewStateProperty); }
            set { SetValue(ViewStateProperty, value); }
        }

        public FrameworkElement CustomButton { get { return (FrameworkElement)GetValue(CustomButtonProperty); } set { SetValue(CustomButtonProperty, value); } }

        /// <summary>
        /// The setter invokes the callback at once, so the view-state button reflects the new
        /// callback without waiting for a ViewState change.
        /// </summary>
        public ViewStateDelegate ViewStateCallback
        {
            get { return _viewStateCallback; }
            set
            {
                _viewStateCallback = value;
                invokeViewStateCallback();
            }
        }

        /// <summary>
        /// Occurs when the Title changes. If the TitleControl has a HeaderType of WindowHeader
        /// and the keywords are not shown, the Title is set to UpperCase.
        /// </summary>
        /// <param name="d">current title control</param>
        /// <param name="e">EventArgs</param>
        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting Title here is re-coerced to the same upper-case text. An unchanged value
            // raises no further change, so this callback does not recurse.
            TitleControl tc = (TitleControl)d;
            if ((tc.HeaderType == HeaderTypes.WindowHeader) && e.NewValue != null && !QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.ShowKeyword)
            {
                tc.Title = e.NewValue.ToString().ToUpperInvariant();
            }
        }

        #region Events
        public static readonly RoutedEvent InfoMouseClickEvent =
            EventManager.RegisterRoutedEvent("InfoMouseClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TitleControl));

        public static readonly RoutedEvent InformationClickEvent =
           EventManager.RegisterRoutedEvent("InformationClick", RoutingStrategy.Bubble,
           typeof(RoutedEventHandler), typeof(TitleControl));

        public static readonly RoutedEvent CloseClickEvent =
          EventManager.RegisterRoutedEvent("CloseClick", RoutingStrategy.Bubble,
          typeof(RoutedEventHandler), typeof(TitleControl));

        /// <summary>
        /// Event bei Klick auf das Mousehilfe - Symbol
        /// </summary>
        public event RoutedEventHandler InfoMouseClick
        {
            add { AddHandler(InfoMouseClickEvent, value); }
            remove { RemoveHandler(InfoMouseClickEvent, value); }
        }

        /// <summary>
        /// Event bei Klick auf das Explanation - Symbol
        /// </summary>
        public event RoutedEventHandler InformationClick
        {
            add { AddHandler(InformationClickEvent, value); }
            remove { RemoveHandler(InformationClickEvent, value); }
        }

        /// <summary>
        /// Event bei Click auf das Schließen Symbol
        /// </summary>
        public event RoutedEventHandler CloseClick
        {
            add { AddHandler(CloseClickEvent, value); }
            remove { RemoveHandler(CloseClickEvent, value); }
        }
        #endregion

        #region event handler
        private void _mouseHelpContainer_Click(object sender, RoutedEventArgs e)
        {
            // Marks the click as handled, then raises this control's own bubbling event in its
            // place.
            e.Handled = true;

            RoutedEventArgs newEventArgs = new RoutedEventArgs(TitleControl.InfoMouseClickEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Event handler für Info-Button
        /// </summary>
        /// <param name="sender">Control, das den Event ausgelöst hat</param>
        /// <param name="e">Event-Argumente</param>
        private void _infoHelpContainer_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // A non-empty InfoKeyword opens help directly. InformationClick is raised only when no
            // keyword is set.
            if (!string.IsNullOrEmpty(InfoKeyword))
            {
                MethodsProvider.OpenHelp(InfoKeyword);
            }
            else
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(TitleControl.InformationClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Event handler für close-Button
        /// </summary>
        /// <param name="sender">Control, das den Event ausgelöst hat</param>
        /// <param name="e">Event-Argumente</param>
        private void _closeButtonContainer_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TitleControl.CloseClickEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        public static readonly DependencyProperty KeywordTitleProperty = DependencyProperty.Register
            ("KeywordTitle", typeof(string), typeof(TitleControl), new PropertyMetadata
            ("", OnKeywordTitleChanged));

        public string KeywordTitle
        {
            get { return (string)GetValue(KeywordTitleProperty); }
            set { SetValue(KeywordTitleProperty, value); }
        }

        /// <summary>
        /// Every KeywordTitle change pushes the translated keyword into Title, or the keyword itself
        /// while keywords are shown. Title then goes through coercion, e.g. for a WindowHeader.
        /// </summary>
        private static void OnKeywordTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleControl tc = d as TitleControl;
            tc.Title = QuariVik.ApplicationSpecific.EditModeSupport.TranslateInfoProvider.ShowKeyword ? e.NewValue as string : MethodsProvider.TranslateText(e.NewValue as string);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// HelpProperty Mousehilfe aktiv.
        /// </summary>
        public bool MouseHelp
        {
            get { return _mouseHelp; }
            set { _mouseHelp = value; }
        }

        /// <summary>
        /// HelpProperty Erklärung aktiv.
        /// </summary>
        public bool InfoHelp
        {
            // Changing InfoHelp refreshes visibility, handlers and the view-state button at once.
            // MouseHelp has no such refresh and only takes effect at the next refresh.
            get { return _infoHelp; }
            set
            {
                _infoHelp = value;
                setVisibilityValues();
                setClicks();
                UpdateViewStateButton();
            }
        }

        public static readonly DependencyProperty CloseButtonProperty = DependencyProperty.Register
             ("CloseButton", typeof(bool), typeof(TitleControl), new PropertyMetadata(false, OnHasButtonChanged));

        public bool CloseButton
        {
            get { return (bool)GetValue(CloseButtonProperty); }
            set { SetValue(CloseButtonProperty, value); }
        }

        /// <summary>
        /// Only visibility depends on CloseButton, so only that is refreshed.
        /// </summary>
        private static void OnHasButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleControl tc = (TitleControl)d;
            tc.setVisibilityValues();
        }

        public string InfoKeyword
        {
            get { return (string)GetValue(InfoKeywordProperty); }
            set { SetValue(InfoKeywordProperty, value); }
        }

        public HeaderTypes HeaderType
        {
            get { return (HeaderTypes)GetValue(HeaderTypeProperty); }
            set { SetValue(HeaderTypeProperty, value); }
        }

        private FrameworkElement MouseIcon
        {
            get { return (FrameworkElement)GetValue(MouseIconProperty); }
            set { SetValue(MouseIconProperty, value); }
        }

        private FrameworkElement InfoIcon
        {
            get { return (FrameworkElement)GetValue(InfoIconProperty); }
            set { SetValue(InfoIconProperty, value); }
        }

        private FrameworkElement CloseIcon
        {
            get { return (FrameworkElement)GetValue(CloseIconProperty); }
            set { SetValue(CloseIconProperty, value); }
        }

        /// <summary>
        /// Marginabstand Icon.
        /// </summary>
        public Thickness IconMargin
        {
            get { return (Thickness)GetValue(IconMarginProperty); }
            set { SetValue(IconMarginProperty, value); }
        }

        /// <summary>
        /// Marginabstand des Textes.
        /// </summary>
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        /// <summary>
        /// Textblock-Instanz im Template.
        /// </summary>
        private TextBlock _titleText_tb;
        /// <summary>
        /// "Maushilfe" Symbol Button
        /// </summary>
        private Button _mouseHelpContainer;
        /// <summary>
        /// "Info" Symbol Button.
        /// </summary>
        private Button _infoHelpContainer;
        /// <summary>
        /// Fenster schließen Button.
        /// </summary>
        private Button _closeButtonContainer;
        /// <summary>
        /// Titlebar.
        /// </summary>
        private Border _titleArea;
        /// <summary>
        /// Button zum Festlegen des Viewstate
        /// </summary>
        private Button _viewStateButton;

        public Border TitleArea { get { return _titleArea; } }

        /// <summary>
        /// Überschriebene Methode aus der Control-Basisklasse.
        /// Template wird gesetzt.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast throws if a template part exists with a different type. The title area and
            // view-state button use "as" and may be null. Every helper checks the parts for null,
            // because they are unset before a template is applied.
            _titleText_tb = (TextBlock)Template.FindName("PART_TitleText", this);
            _mouseHelpContainer = (Button)Template.FindName("PART_MouseHelp", this);
            _infoHelpContainer = (Button)Template.FindName("PART_InfoHelp", this);
            _closeButtonContainer = (Button)Template.FindName("PART_CloseButton", this);
            _titleArea = Template.FindName("PART_TitleArea", this) as Border;
            _viewStateButton = Template.FindName("VIEW_ViewState", this) as Button;

            refreshTemplate();
        }

        /// <summary>
        /// Moving to the offered next state changes ViewState. That runs the callback again, which
        /// computes the following next state.
        /// </summary>
        private void _viewStateButton_Click(object sender, RoutedEventArgs e)
        {
            ViewState = _NextState;
        }

        /// <summary>
        /// Refreshes all Visibilityvalues of the TitleControl.
        /// </summary>
        private void refreshTemplate()
        {
            setStyle();
            setVisibilityValues();
            setClicks();
            UpdateViewStateButton();
        }

        /// <summary>
        /// Sets the style of the titlecontrol via code, because the
        /// stylekeyoverride doesn't work correctly in wpf
        /// </summary>
        private void setStyle()
        {
            string styletoset = "";
            styletoset = "TitleControlBaseStyle";

            // All header types load the icons, but only WindowHeader replaces the base style.
            switch (HeaderType)
            {
                case HeaderTypes.WindowHeader:
                    styletoset = "WindowHeaderControlStyle";
                    LoadIcon();
                    break;
                case HeaderTypes.MainHeader:
                    LoadIcon();
                    break;

                case HeaderTypes.LowerHeader:
                    LoadIcon();
                    break;
            }

            // TryFindResource returns null when the key is missing, which leaves the control with
            // no explicit Style.
            Style = Application.Current.TryFindResource(styletoset) as Style;
        }

        private FrameworkElement getIcon(string iconName)
        {
            return QuariVik.Utils.ResManager.getIconFromStream(QuariVik.Utils.ResManager.getIconStreamFromResources(iconName)) as FrameworkElement;
        }

        /// <summary>
        /// Sets dependencyproperties for the three icons and changes their color to the current forecolor
        /// </summary>
        private void LoadIcon()
        {
            MouseIcon = getIcon("TitleControl.Mouse.Icon");

            InfoIcon = getIcon("TitleControl.Help.Icon");

            CloseIcon = getIcon("WindowCloseIcon");

            // Icons are tinted with Foreground as it is at load time.
            ChangeIconBrush();
        }

        /// <summary>
        /// Setzt die Visibility der Elemente auf Visible wenn sie true sind. Sonst wird sie auf Collapsed gesetzt.
        /// </summary>
        private void setVisibilityValues()
        {
            if (_mouseHelpContainer != null)
            {
                _mouseHelpContainer.Visibility = MouseHelp ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_infoHelpContainer != null)
            {
                _infoHelpContainer.Visibility = InfoHelp ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_closeButtonContainer != null)
            {
                _closeButtonContainer.Visibility = CloseButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Setzt die Events auf die vorhandenen Buttons.
        /// Vorher wird das Event entfernt, damit es nur einmal registriert ist.
        /// </summary>
        private void setClicks()
        {
            if (_mouseHelpContainer != null)
            {
                // Removing the handler before adding it keeps exactly one registration, however
                // often refreshTemplate or InfoHelp runs.
                _mouseHelpContainer.Click -= _mouseHelpContainer_Click;
                _mouseHelpContainer.Click += _mouseHelpContainer_Click;
            }

            if (_infoHelpContainer != null)
            {
                _infoHelpContainer.Click -= _infoHelpContainer_Click;
                _infoHelpContainer.Click += _infoHelpContainer_Click;
            }

            if (_closeButtonContainer != null)
            {
                _closeButtonContainer.Click -= _closeButtonContainer_Click;
                _closeButtonContainer.Click += _closeButtonContainer_Click;
            }

            if (_viewStateButton != null)
            {
                _viewStateButton.Click -= _viewStateButton_Click;
                _viewStateButton.Click += _viewStateButton_Click;
            }

        }

        private void invokeViewStateCallback()
        {
            // Without a callback there is never a next state, so the view-state button stays
            // collapsed.
            if (ViewStateCallback == null)
                _NextState = EViewState.None;
            else
                ViewStateCallback(this, _PreviousState, ViewState, out _NextState);

            UpdateViewStateButton();
        }

        private EViewState _NextState = EViewState.None, _PreviousState = EViewState.None;

        private bool _mouseHelp;

        private bool _infoHelp;


        /// <summary>
        /// Recalculates the brushes of the used icons, when the enabled state changes
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Icons are re-tinted with the current Foreground when IsEnabled changes, because the
            // shapes hold their own Fill.
            if (e.Property.Name == IsEnabledProperty.Name)
            {
                this.ChangeIconBrush();
            }
        }

        #region Icon handling
        /// <summary>
        /// Changes the fillbrush of all used icons on this control
        /// </summary>
        private void ChangeIconBrush()
        {
            ChangeIconBrush(Foreground);
        }

        /// <summary>
        /// Changes the fillbrush and strokebrush of all used icons on this control
        /// </summary>
        private void ChangeIconBrush(System.Windows.Media.Brush fillBrush, System.Windows.Media.Brush strokeBrush = null)
        {
            if (MouseIcon != null)
            {
                // Only Shape elements among the logical children are recoloured. A null brush
                // leaves that property as it was.
                ZZHelper.UIHelper.GetLogicalChildrenOfType<System.Windows.Shapes.Shape>(MouseIcon).ForEach(s =>
                {
                    if (fillBrush != null)
                        s.Fill = fillBrush;
                    if (strokeBrush != null)
                        s.Stroke = strokeBrush;
                });
            }
            if (InfoIcon != null)
            {
                ZZHelper.UIHelper.GetLogicalChildrenOfType<System.Windows.Shapes.Shape>(InfoIcon).ForEach(s =>
                {
                    if (fillBrush != null)
                        s.Fill = fillBrush;
                    if (strokeBrush != null)
                        s.Stroke = strokeBrush;
                });
            }
            if (CloseIcon != null)
            {
                ZZHelper.UIHelper.GetLogicalChildrenOfType<System.Windows.Shapes.Shape>(CloseIcon).ForEach(s =>
                {
                    if (fillBrush != null)
                        s.Fill = fillBrush;
                    if (strokeBrush != null)
                        s.Stroke = strokeBrush;
                });
            }

        }
        #endregion Icon handling
        /// <summary>
        /// The callback gets the old and current state and returns through nextState the state the
        /// view-state button offers next; None hides the button.
        /// </summary>
        public delegate void ViewStateDelegate(TitleControl titleControl,EViewState oldState, EViewState currentState, out EViewState nextState);

    }

}
