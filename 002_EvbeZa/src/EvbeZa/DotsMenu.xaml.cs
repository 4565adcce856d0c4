/*
 * A user control that hosts a menu whose items come from the MenuItems collection, with the
 * popup's offsets and placement exposed as dependency properties. When TranslateMenuItemHeader is
 * on, each MenuItem added to the collection gets a one-time Loaded handler that replaces a string
 * Header with the text returned by ApplicationMethods.MethodsProvider.TranslateText. The
 * collection-changed handler follows whichever collection MenuItems currently holds and moves when
 * the property is replaced. Hiding the control or clicking an item unchecks menuButton, and
 * IsMenuOpen and MenuItems raise PropertyChanged so bindings can follow them.
 */
using ZZApplicationSpecific;

using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Automation;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;

using System.Runtime.CompilerServices;

namespace EvbeZa
{
    /// <summary>
    /// Interaction logic for DotsMenu.xaml
    /// </summary>
    public partial class DotsMenu : UserControl, INotifyPropertyChanged
    {
        bool _IsMenuOpen = false;
        public bool IsMenuOpen
        {
            get { return _IsMenuOpen; }
            set
            {
                // PropertyChanged is raised on every set, even when the value does not change.
                _IsMenuOpen = value;
                OnPropertyChanged();
            }
        }

        void OnPropertyChanged([CallerMemberName]string propertyName = null) => Notify(propertyName);
        void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public DotsMenu()
        {
            // The handler is attached before Clear, so Clear raises a Reset notification. NewItems
            // is null for that notification, so MenuItems_CollectionChanged returns without doing
            // anything.
            InitializeComponent();
            addCollectionChangedHandler();
            MenuItems.Clear();
        }

        bool _TranslateMenuItemHeader = true;
        public bool TranslateMenuItemHeader
        {
            get { return _TranslateMenuItemHeader; }
            set
            {
                // The flag is only read when items are added. Items that were already added keep
                // their pending translation if the flag is turned off later.
                if (value == _TranslateMenuItemHeader) return;
                _TranslateMenuItemHeader = value;
            }
        }

        /// <summary>
        /// This default of 27.0 and the other defaults below apply until a value is set.
        /// </summary>
        public static readonly DependencyProperty
            PopupHorizontalOffsetProperty =
            DependencyProperty.Register(
            "PopupHorizontalOffset", typeof(Double), typeof(DotsMenu), new PropertyMetadata(27.0));
        public double PopupHorizontalOffset
        {
            get { return (double)GetValue(PopupHorizontalOffsetProperty); }
            set { SetValue(PopupHorizontalOffsetProperty, value); }
        }

        public static readonly DependencyProperty
            PopupVerticalOffsetProperty =
            DependencyProperty.Register(
            "PopupVerticalOffset"
            , typeof(Double)
            , typeof(DotsMenu)
            , new PropertyMetadata(-6.0));
        public double PopupVerticalOffset
        {
            get { return (double)GetValue(PopupVerticalOffsetProperty); }
            set { SetValue(PopupVerticalOffsetProperty, value); }
        }

        public static readonly DependencyProperty
            PlacementProperty =
            DependencyProperty.Register(
            "Placement"
            , typeof(PlacementMode)
            , typeof(DotsMenu)
            , new PropertyMetadata(PlacementMode.Bottom));
        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }
        public ObservableCollection<object> MenuItems
        {
            get { return _MenuItems; }
            set
            {
                // The handler is detached from the old collection before the swap, so the old
                // collection no longer hooks new items. It is then attached to the new one.
                removeCollectionChangedHandler();
                _MenuItems = value;
                addCollectionChangedHandler();
                OnPropertyChanged();
            }
        }
        ObservableCollection<object> _MenuItems = new ObservableCollection<object>();

        void addCollectionChangedHandler()
        {
            // The handler is removed first so that repeated calls never attach it twice. Removing
            // a delegate that is not attached does nothing.
            removeCollectionChangedHandler();
            if (MenuItems != null)
                this.MenuItems.CollectionChanged += new NotifyCollectionChangedEventHandler(MenuItems_CollectionChanged);
        }

        void removeCollectionChangedHandler()
        {
            // A null collection is allowed and is simply skipped, both here and when attaching.
            if (MenuItems != null)
                this.MenuItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(MenuItems_CollectionChanged);
        }

        void removeCollectionChangedHandler(ObservableCollection<System.Windows.Controls.MenuItem> coll)
        {
            if (coll != null)
                coll.CollectionChanged -= new NotifyCollectionChangedEventHandler(MenuItems_CollectionChanged);
        }

        void MenuItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_TranslateMenuItemHeader)
            {
                // Reset and Remove notifications have no new items, so only adds and replaces
                // reach the loop.
                if (e.NewItems == null) return;
                foreach (object newItem in e.NewItems)
                {
                    // Objects that are not MenuItem, such as separators or plain data, are left
                    // untouched.
                    if (newItem is System.Windows.Controls.MenuItem)
                        (newItem as System.Windows.Controls.MenuItem).Loaded += Mi_Loaded;
                }
            }
        }

        void Mi_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem mi = (System.Windows.Controls.MenuItem)sender;
            // Only string headers are translated. A header such as "Save" is passed to
            // TranslateText and replaced with its result, while element headers stay as they are.
            if (mi.Header is string)
            {
                mi.Header = ApplicationMethods.MethodsProvider.TranslateText(mi.Header.ToString());
            }
            // Unsubscribing after the first load keeps an already translated header from being
            // translated again when the item reloads, for example each time the menu reopens.
            mi.Loaded -= Mi_Loaded;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible value, so menuButton is unchecked only when the
            // control becomes hidden.
            if ((Boolean)e.NewValue == false)
            {
                menuButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Choosing a menu item closes the menu.
        /// </summary>
        private void menu_ItemClick(object sender, RoutedEventArgs e)
        {
            menuButton.IsChecked = false;
        }
    }
}
