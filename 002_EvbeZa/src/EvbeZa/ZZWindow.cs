using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using ZZApplicationSpecific;

namespace EvbeZa
{
    /// <summary>
    /// A borderless window. Its template (Themes/Generic.xaml) draws the border
    /// (WindowBorderBoldness, BorderBrush), an optional title bar PART_TitleBar showing the
    /// translated keyword title, and the close button PART_CloseButton. Moving by the title bar
    /// and resizing are off unless requested; PreventClosing cancels every close while it is set.
    /// </summary>
    [TemplatePart(Name = PART_TitleBar, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_CloseButton, Type = typeof(ButtonBase))]
    public class ZZWindow : Window
    {
        private const string PART_TitleBar = "PART_TitleBar";
        private const string PART_CloseButton = "PART_CloseButton";

        private FrameworkElement _titleBar;
        private ButtonBase _closeButton;

        #region Dependency properties

        public static readonly DependencyProperty ShowTitleBarProperty =
            DependencyProperty.Register("ShowTitleBar", typeof(bool), typeof(ZZWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty TitleBarHeightProperty =
            DependencyProperty.Register("TitleBarHeight", typeof(double?), typeof(ZZWindow), new PropertyMetadata((double?)30.0));

        public static readonly DependencyProperty HasCloseButtonProperty =
            DependencyProperty.Register("HasCloseButton", typeof(bool), typeof(ZZWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty PreventClosingProperty =
            DependencyProperty.Register("PreventClosing", typeof(bool), typeof(ZZWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsMoveableProperty =
            DependencyProperty.Register("IsMoveable", typeof(bool), typeof(ZZWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsResizableProperty =
            DependencyProperty.Register("IsResizable", typeof(bool), typeof(ZZWindow), new PropertyMetadata(false, OnIsResizableChanged));

        public static readonly DependencyProperty KeywordTitleProperty =
            DependencyProperty.Register("KeywordTitle", typeof(string), typeof(ZZWindow), new PropertyMetadata(null, OnKeywordTitleChanged));

        public static readonly DependencyProperty WindowBorderBoldnessProperty =
            DependencyProperty.Register("WindowBorderBoldness", typeof(Thickness), typeof(ZZWindow), new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty WindowTransparencyProperty =
            DependencyProperty.Register("WindowTransparency", typeof(double?), typeof(ZZWindow), new PropertyMetadata(null, OnWindowTransparencyChanged));

        #endregion

        static ZZWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZZWindow), new FrameworkPropertyMetadata(typeof(ZZWindow)));
        }

        /// <summary>
        /// Borderless and transparent-capable, so a transparent Background, Opacity and
        /// WindowTransparency show what lies below; not resizable until IsResizable is set.
        /// </summary>
        public ZZWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// A window holding content, titled with the translated keyword.
        /// </summary>
        public ZZWindow(Window owner, FrameworkElement content, string keywordTitle, bool moveable = false, bool resizable = false, bool preventClosing = false)
            : this()
        {
            ConfigureWindow(owner, content, keywordTitle, null, moveable, resizable, preventClosing);
        }

        /// <summary>
        /// Sets owner, content, keyword title, title bar height (null keeps the current one) and the
        /// move, resize and close permissions. An owner that has never been shown can't own a
        /// window and is skipped.
        /// </summary>
        protected void ConfigureWindow(Window owner, FrameworkElement content, string keywordTitle, double? titleBarHeight,
            bool moveable, bool resizable, bool preventClosing)
        {
            if (owner != null && owner != this && new WindowInteropHelper(owner).Handle != IntPtr.Zero)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            Content = content;
            KeywordTitle = keywordTitle;
            if (titleBarHeight != null)
            {
                TitleBarHeight = titleBarHeight;
            }
            IsMoveable = moveable;
            IsResizable = resizable;
            PreventClosing = preventClosing;
        }

        #region Properties

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        /// <summary>
        /// Height of the title bar; null lets the bar size to its content.
        /// </summary>
        public double? TitleBarHeight
        {
            get { return (double?)GetValue(TitleBarHeightProperty); }
            set { SetValue(TitleBarHeightProperty, value); }
        }

        public bool HasCloseButton
        {
            get { return (bool)GetValue(HasCloseButtonProperty); }
            set { SetValue(HasCloseButtonProperty, value); }
        }

        /// <summary>
        /// While true, every attempt to close the window is cancelled.
        /// </summary>
        public bool PreventClosing
        {
            get { return (bool)GetValue(PreventClosingProperty); }
            set { SetValue(PreventClosingProperty, value); }
        }

        /// <summary>
        /// Whether the window can be dragged by its title bar.
        /// </summary>
        public bool IsMoveable
        {
            get { return (bool)GetValue(IsMoveableProperty); }
            set { SetValue(IsMoveableProperty, value); }
        }

        /// <summary>
        /// Switches ResizeMode between CanResizeWithGrip (the template's resize grip; a transparent
        /// window has no resize border) and NoResize.
        /// </summary>
        public bool IsResizable
        {
            get { return (bool)GetValue(IsResizableProperty); }
            set { SetValue(IsResizableProperty, value); }
        }

        /// <summary>
        /// Keyword of the title; Title gets its translation.
        /// </summary>
        public string KeywordTitle
        {
            get { return (string)GetValue(KeywordTitleProperty); }
            set { SetValue(KeywordTitleProperty, value); }
        }

        /// <summary>
        /// Thickness of the border drawn by the template in BorderBrush.
        /// </summary>
        public Thickness WindowBorderBoldness
        {
            get { return (Thickness)GetValue(WindowBorderBoldnessProperty); }
            set { SetValue(WindowBorderBoldnessProperty, value); }
        }

        /// <summary>
        /// Transparency from 0 (opaque) to 1 (invisible), applied as Opacity = 1 - value; null
        /// leaves the window opaque.
        /// </summary>
        public double? WindowTransparency
        {
            get { return (double?)GetValue(WindowTransparencyProperty); }
            set { SetValue(WindowTransparencyProperty, value); }
        }

        /// <summary>
        /// True once the window has closed.
        /// </summary>
        public bool IsClosed { get; private set; }

        #endregion

        private static void OnIsResizableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZZWindow)d).ResizeMode = (bool)e.NewValue ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
        }

        private static void OnKeywordTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZZWindow)d).Title = ApplicationMethods.MethodsProvider.TranslateText((string)e.NewValue) ?? string.Empty;
        }

        private static void OnWindowTransparencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            double? transparency = (double?)e.NewValue;
            ((ZZWindow)d).Opacity = transparency.HasValue ? 1 - transparency.Value : 1;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown -= TitleBar_MouseLeftButtonDown;
            }
            if (_closeButton != null)
            {
                _closeButton.Click -= CloseButton_Click;
            }

            _titleBar = GetTemplateChild(PART_TitleBar) as FrameworkElement;
            _closeButton = GetTemplateChild(PART_CloseButton) as ButtonBase;

            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }
            if (_closeButton != null)
            {
                _closeButton.Click += CloseButton_Click;
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMoveable && e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (PreventClosing)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;
            base.OnClosed(e);
        }

        /// <summary>
        /// Shows the window modally without blocking the caller: ShowDialog is queued on the
        /// window's dispatcher and the task completes with its result once the window closes. A
        /// window closed before its turn completes with null.
        /// </summary>
        public Task<bool?> ShowDialogAsync()
        {
            TaskCompletionSource<bool?> completion = new TaskCompletionSource<bool?>();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    completion.SetResult(IsClosed ? null : ShowDialog());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            }));
            return completion.Task;
        }
    }
}
