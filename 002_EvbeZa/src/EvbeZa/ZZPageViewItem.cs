using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvbeZa
{
    /// <summary>
    /// This is a simple item that is used with the ZZPageView
    /// </summary>
    public class ZZPageViewItem : Button
    {
        /// <summary>
        /// the class needs a Default Constructor
        /// </summary>
        public ZZPageViewItem()
        {
            try
            {
                // The flag is static, so only the first item ever constructed overrides the
                // metadata. A second OverrideMetadata call for the same type throws, and the catch
                // swallows that.
                if (!metadataOverridden)
                {
                    // This makes the item use the style keyed to its own type instead of the
                    // Button style.
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(ZZPageViewItem), new FrameworkPropertyMetadata(typeof(ZZPageViewItem)));
                    metadataOverridden = true;
                }
            }
            catch { }
        }

        public ZZPageViewItem(Object content)
        {
            //set the content
            this.Content = content;
            try
            {
                if (!metadataOverridden)
                {
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(ZZPageViewItem), new FrameworkPropertyMetadata(typeof(ZZPageViewItem)));
                    metadataOverridden = true;
                }
            }
            catch (Exception) { }
        }

        static bool metadataOverridden = false;

        static void IsSelectedPropertyChanged(DependencyObject sender,
                                     DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Event on firing of which the caller can check the Selection state
        /// </summary>
        public event PropertyChangedEventHandler IsSelectedChanged;

        /// <summary>
        /// This defines the EventHandling method that is called.
        /// To get the changed state the caller can check IsSelected directly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void PropertyChangedEventHandler(Object sender, ZZPageViewEventArgs e);

        /// <summary>
        /// This class presents the EventArgs for the EventNotifyer 
        /// via the EventHandler
        /// </summary>
        public class ZZPageViewEventArgs : EventArgs
        {
            private String EventInfo;

            public ZZPageViewEventArgs(String Text)
            {
                EventInfo = Text;
            }

            public String GetInfo()
            {
                return EventInfo;
            }
        }

        public static readonly DependencyProperty IsSelectedProperty
           = DependencyProperty.Register("IsSelected", typeof(Boolean),
                                        typeof(ZZPageViewItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, IsSelectedPropertyChanged));

        public Boolean IsSelected
        {
            get { return (Boolean)GetValue(IsSelectedProperty); }
            set
            {
                // The event is raised only when the value is set through this property. A binding,
                // style or direct SetValue changes the value without firing IsSelectedChanged.
                SetValue(IsSelectedProperty, value);
                // The event fires on every set, even when the value does not change.
                if (null != IsSelectedChanged)
                {
                    // The info text reads, for example, "IsSelected: True". Handlers can also read
                    // IsSelected directly.
                    IsSelectedChanged(this, new ZZPageViewEventArgs("IsSelected: "+value.ToString()));
                }
            }
        }

        /// <summary>
        /// integer to show to which page the item belongs to
        /// </summary>
        public int Page
        {
            // This is a plain CLR property, so it cannot be bound to, styled or animated.
            get;
            set;
        }

        /// <summary>
        /// For some given reason this allows to change the Selection state
        /// </summary>
        void ChangeSelection()
        {
            // The toggle goes through the IsSelected setter so that IsSelectedChanged fires.
            IsSelected = !IsSelected;
        }

        public static readonly DependencyProperty AlternationIndexProperty =
            DependencyProperty.Register("AlternationIndex",
                typeof(int?), typeof(ZZPageViewItem),
                new FrameworkPropertyMetadata((int?)null,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public int AlternationIndex
        {
            get { return (int?)GetValue(AlternationIndexProperty) ?? 0; }
            set { SetValue(AlternationIndexProperty, value); }
        }

    }
}
