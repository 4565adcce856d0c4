/*
 * An image button that cycles IsChecked through true and false, and through null when IsThreeState
 * is set. Each change is reported as routed events. A click goes through OnClick to OnToggle,
 * which works out the next value and assigns IsChecked. The change callback then raises Checked,
 * Unchecked or Indeterminate through the virtual On* methods, and after that CheckedChanged.
 * ToggleState takes the same path with byUser false, so StateChangeableByUser does not block it.
 */
using System.ComponentModel;
using System.Windows;
using ZZBaseControls;

namespace EvbeZa
{
    [DefaultEvent("Checked")]
    public class ImageToggleButton : ImageButton
    {
        #region Constructor

        /// <summary>
        /// Static field initializers, including the routed events, run before this body, so the
        /// events already exist when the properties are registered.
        /// </summary>
        static ImageToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageToggleButton), new FrameworkPropertyMetadata(typeof(ImageToggleButton)));
            StateChangeableByUserProperty =
                DependencyProperty.Register(
                    "StateChangeableByUser",
                    typeof(bool),
                    typeof(ImageToggleButton),
                    new PropertyMetadata(true));
            IsThreeStateProperty =
                DependencyProperty.Register(
                    "IsThreeState",
                    typeof(bool),
                    typeof(ImageToggleButton),
                    new PropertyMetadata(false));
            // IsChecked defaults to false, binds two-way by default and is journaled. Its callback
            // is the single place where state events are raised.
            IsCheckedProperty =
                DependencyProperty.Register(
                    "IsChecked",
                    typeof(bool?),
                    typeof(ImageToggleButton),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, new PropertyChangedCallback(OnIsCheckedChanged)));
        }

        #endregion

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on this type, so d is an ImageToggleButton or a subclass
            // of it.
            ImageToggleButton button = d as ImageToggleButton;
            bool? isChecked = (bool?)e.NewValue;
            if (isChecked.HasValue)
            {
                if (isChecked.Value)
                {
                    // This call is virtual, which lets ImageRadioButton clear the rest of its
                    // group before Checked is raised.
                    button.OnChecked(new RoutedEventArgs(CheckedEvent, button));
                }
                else
                {
                    button.OnUnchecked(new RoutedEventArgs(UncheckedEvent, button));
                }
            }
            else
            {
                button.OnIndeterminate(new RoutedEventArgs(IndeterminateEvent, button));
            }

            // CheckedChanged follows the state-specific event, so its handlers run after the
            // Checked, Unchecked or Indeterminate handlers.
            if (e.NewValue != e.OldValue)
            {
                button.OnCheckedChanged(new RoutedEventArgs(CheckedChangedEvent, button));
            }
        }
        #region Public Methods

        /// <summary>
        /// Toggles current state. Note: Does not simulate click
        /// </summary>
        public void ToggleState()
        {
            // byUser false skips the StateChangeableByUser gate in OnToggle. OnClick is not
            // called.
            this.OnToggle(false);
        }

        private void OnCheckedChanged(RoutedEventArgs routedEventArgs)
        {
            RaiseEvent(routedEventArgs);
        }

        #endregion


        #region Public properties

        /// <summary>
        /// When true, a checked button moves to null instead of false, giving the cycle false,
        /// true, null and back to false.
        /// </summary>
        [Bindable(true)]
        public bool IsThreeState
        {
            get { return (bool)GetValue(IsThreeStateProperty); }
            set { SetValue(IsThreeStateProperty, value); }
        }

        /// <summary>
        /// The default is true. Setting it to false blocks only user clicks, because OnToggle
        /// checks it only when byUser is true.
        /// </summary>
        [Bindable(true)]
        public bool StateChangeableByUser
        {
            get { return (bool)GetValue(StateChangeableByUserProperty); }
            set { SetValue(StateChangeableByUserProperty, value); }
        }

        [Category("Appearance")]
        [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
        [TypeConverter(typeof(NullableBoolConverter))]
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        #endregion
        #region Public events

        [Category("Behavior")]
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        [Category("Behavior")]
        public event RoutedEventHandler Indeterminate
        {
            add { AddHandler(IndeterminateEvent, value); }
            remove { RemoveHandler(IndeterminateEvent, value); }
        }

        [Category("Behavior")]
        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        [Category("Behavior")]
        public event RoutedEventHandler CheckedChanged
        {
            add { AddHandler(CheckedChangedEvent, value); }
            remove { RemoveHandler(CheckedChangedEvent, value); }
        }

        #endregion

        #region Event Callbacks and Overrides

        /// <summary>
        /// 在按鈕勾選時發生
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnChecked(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        protected override void OnClick()
        {
            // The state is updated before base.OnClick runs, so anything that call triggers
            // already sees the new IsChecked.
            OnToggle(byUser: true); // 在這裡面呼叫了 OnCheck --> 因此改變狀態(checked, unchecked, indeterminate)改以事件方式觸發。
            base.OnClick();
        }

        /// <summary>
        /// 在 IsChecked 處於 null 狀態時發生
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnIndeterminate(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// 在按鈕彈起時發生
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnUnchecked(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// 按下後引起的變化
        /// </summary>
        protected internal virtual void OnToggle(bool byUser)
        {
            // Code can still change the state through ToggleState or by setting IsChecked
            // directly.
            if (!StateChangeableByUser && byUser) //如果不允許透過 GUI 改變狀態時，直接返回不進行任何操作，但程式內部還是可以改變狀態。
            {
                return;
            }

            bool? isChecked = null;
            if (IsChecked.HasValue)
            {
                if (IsChecked.Value)
                {
                    // Example with IsThreeState false: true becomes false. With IsThreeState true:
                    // true becomes null, and a later toggle turns null into false.
                    isChecked = IsThreeState ? null : (bool?)false;
                }
                else
                {
                    isChecked = true;
                }
            }
            else
            {
                isChecked = false;
            }
            this.IsChecked = isChecked;
        }
        #endregion

        #region Routed events

        /// <summary>
        /// These routed events bubble, so a container can handle the state changes of all the
        /// buttons inside it.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent =
            EventManager.RegisterRoutedEvent(
                "Checked",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ImageToggleButton));

        public static readonly RoutedEvent UncheckedEvent =
            EventManager.RegisterRoutedEvent(
                "Unchecked",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ImageToggleButton));

        public static readonly RoutedEvent IndeterminateEvent =
            EventManager.RegisterRoutedEvent(
                "Indeterminate",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ImageToggleButton));

        public static readonly RoutedEvent CheckedChangedEvent =
            EventManager.RegisterRoutedEvent(
                "CheckedChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ImageToggleButton));
        #endregion

        #region Dependency properties
        /// <summary>
        /// These fields are assigned in the static constructor rather than at their declarations.
        /// </summary>
        public static readonly DependencyProperty StateChangeableByUserProperty;

        [Bindable(true)]
        public static readonly DependencyProperty IsThreeStateProperty;

        public static readonly DependencyProperty IsCheckedProperty;
        #endregion
    }
}
