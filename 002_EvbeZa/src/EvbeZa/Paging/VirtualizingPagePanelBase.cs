using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace EvbeZa.Paging
{
    /// <summary>
    /// A base class for <see cref="VirtualizingPanel"/>s that,
    /// in addition to standard support for logical scrolling, 
    /// also provide support for paging.
    /// </summary>
    public class VirtualizingPagePanelBase : VirtualizingPanel, IScrollInfo, INotifyPropertyChanged, PaggingControl
    {
        #region Properties

        #region 'RoutedEvents'

        /// <summary>
        /// Identifies the <see cref="PageCountChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PageCountChangedEvent =
            EventManager.RegisterRoutedEvent("PageCountChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<int>), typeof(VirtualizingPagePanelBase));

        /// <summary>
        /// Occurs when the value of the <see cref="PageCount"/> property changes.
        /// </summary>
        [Category("Behavior")]
        public event RoutedPropertyChangedEventHandler<int> PageCountChanged
        {
            add { AddHandler(PageCountChangedEvent, value); }
            remove { RemoveHandler(PageCountChangedEvent, value); }
        }

        /// <summary>
        /// Raises the <see cref="PageCountChanged"/> event.
        /// </summary>
        /// <param name="oldVal">The old value.</param>
        /// <param name="newVal">The new value.</param>
        private void raisePageCountChangedEvent(int oldVal, int newVal)
        {
            // Bubbles up from the panel, so an enclosing ItemsControl or window can listen for
            // page count changes without holding a reference to the panel.
            var e = new RoutedPropertyChangedEventArgs<int>(oldVal, newVal);
            e.RoutedEvent = PageCountChangedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Identifies the <see cref="PageChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PageChangedEvent =
            EventManager.RegisterRoutedEvent("PageChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<int>), typeof(VirtualizingPagePanelBase));

        /// <summary>
        /// Occurs when the value of the <see cref="CurrentPage"/> property changes.
        /// </summary>
        [Category("Behavior")]
        public event RoutedPropertyChangedEventHandler<int> PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }

        /// <summary>
        /// Raises the <see cref="PageChanged"/> event.
        /// </summary>
        /// <param name="oldVal">The old value.</param>
        /// <param name="newVal">The new value.</param>
        private void raisePageChangedEvent(int oldVal, int newVal)
        {
            var e = new RoutedPropertyChangedEventArgs<int>(oldVal, newVal);
            e.RoutedEvent = PageChangedEvent;
            RaiseEvent(e);
        }
        #endregion // 'RoutedEvents'

        #region INotifyPropertyChanged
        /// <summary>
        /// Notifies the clients that a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="propnm">Name of the changed property</param>
        protected void raisePropChanged([System.Runtime.CompilerServices.CallerMemberName] string propnm = null)
        {
            // With no argument, the calling member's name is used as the property name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propnm));
        }
        #endregion // INotifyPropertyChanged

        #region IPageInfo Members

        /// <summary>
        /// Gets a value that indicates whether the panel is able to scroll to
        /// a previous page.
        /// </summary>
        public bool CanMoveBack
        {
            // False on page 0.
            get { return CurrentPage > 0; }
        }

        /// <summary>
        /// Gets a value that indicates whether the panel is able to scroll to
        /// a next page.
        /// </summary>
        public bool CanMoveForward
        {
            // With PageCount 0 this compares against -1, so it is false. With 5 pages it is true
            // up to page 3.
            get { return CurrentPage < (PageCount - 1); }
        }

        /// <summary>
        /// Gets the number of items on the page on which
        /// the panel currently displays.
        /// </summary>
        /// <value>The items on page.</value>
        public int ItemsOnPage
        {
            get
            {
                // Counts the containers currently realized as children, not the items of the
                // owning ItemsControl.
                if (InternalChildren != null)
                    return InternalChildren.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets the ItemsControl that the current panel is 
        /// parented 
        /// </summary>
        public ItemsControl ItemsControl
        {
            // Null when the panel is not the items host of an ItemsControl.
            get { return ItemsControl.GetItemsOwner(this); }
        }

        /// <summary>
        /// gets the Index of the previous Page
        /// </summary>
        public int PreviousPage
        {
            // Set only in OnCurrentPageChanged. It holds the page shown before the latest change
            // and starts at 0.
            get { return mPreviousPage; }
        }

        /// <summary>
        /// This DependecyProperty allows you to control this Panel via Keyboard.
        /// It is enabled per default.
        /// </summary>
        public bool CanBeControlledWithKeys
        {
            get { return (bool)GetValue(CanBeControlledWithKeysProperty); }
            set { SetValue(CanBeControlledWithKeysProperty, value); }
        }


        /// <summary>
        /// Defaults to true, so OnPreviewKeyDown pages by keyboard unless this is turned off.
        /// </summary>
        public static readonly DependencyProperty CanBeControlledWithKeysProperty =
            DependencyProperty.Register("CanBeControlledWithKeys", typeof(bool),
            typeof(VirtualizingPagePanelBase), new PropertyMetadata(true));
        #endregion

        #region CurrentPage

        /// <summary>
        /// Gets or sets the current page which is displayed.
        /// </summary>
        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// AffectsMeasure makes a page change remeasure the panel, which is where a subclass
        /// realizes the containers of the new page. The coercion callback keeps the value inside
        /// the page range once PageCount is positive.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage",
            typeof(int),
            typeof(VirtualizingPagePanelBase),
            new FrameworkPropertyMetadata(0,
                FrameworkPropertyMetadataOptions.AffectsMeasure
                | FrameworkPropertyMetadataOptions.AffectsArrange
                | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnCurrentPageChanged, CoerceCurrentPageProperty, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Is invoked whenever CurrentPage is changed.
        /// Raises the <see cref="PageChanged"/> event
        /// </summary>
        /// <param name="d">The dependecy object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // CanMoveBack and CanMoveForward derive from CurrentPage but are not dependency
            // properties, so their change is announced by hand here.
            var instance = (VirtualizingPagePanelBase)d;
            if (e.NewValue != e.OldValue)
            {
                instance.mPreviousPage = (int)e.OldValue;
            }
            instance.PropertyChanged?.Invoke(instance, new PropertyChangedEventArgs("CanMoveBack"));
            instance.PropertyChanged?.Invoke(instance, new PropertyChangedEventArgs("CanMoveForward"));
            instance.raisePageChangedEvent((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Makes sure that the CurrentPageProperty is legal.
        /// </summary>
        /// <param name="d">The dependecy object.</param>
        /// <param name="baseValue">The desired base value.</param>
        /// <returns></returns>
        private static object CoerceCurrentPageProperty(DependencyObject d, object baseValue)
        {
            // Examples with PageCount 5: 3 stays 3, 7 becomes 4 and -2 becomes 0. With PageCount 0
            // a negative value becomes 0, and any other value is returned as given.
            var instance = (VirtualizingPagePanelBase)d;
            var value = (int)baseValue;

            // Make sure that the PageIndex is not out of range.
            if (value >= 0 && value < instance.PageCount)
            {
                return value;
            }
            else if (value >= instance.PageCount && instance.PageCount > 0)
            {
                return instance.PageCount - 1;

            }
            else if (value < 0)
            {
                return 0;
            }
            return baseValue;
        }
        #endregion

        #region PageCount

        /// <summary>
        /// Gets the page count.
        /// </summary>
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="PageCount"/>.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int),
                typeof(VirtualizingPagePanelBase),
                new PropertyMetadata(0,
                    new PropertyChangedCallback(OnPageCountChanged)));

        /// <summary>
        /// Is invoked when PageCount is changed. Makes sure that CurrentPage is still 
        /// valid when PageCount is changed.
        /// </summary>
        /// <param name="d">The dependecy object</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPageCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-coercing CurrentPage clamps it to the new range. Shrinking from 5 pages to 3
            // while on page 4 moves to page 2 and raises PageChanged before PageCountChanged is
            // raised below.
            var instance = (VirtualizingPagePanelBase)d;
            var oldValue = (int)e.OldValue;
            var newValue = (int)e.NewValue;
            if (oldValue != newValue)
                instance.CoerceValue(CurrentPageProperty);

            instance.raisePageCountChangedEvent(oldValue, newValue);
            instance.PropertyChanged?.Invoke(instance, new PropertyChangedEventArgs("CanMoveBack"));
            instance.PropertyChanged?.Invoke(instance, new PropertyChangedEventArgs("CanMoveForward"));
        }

        #endregion
        #endregion // Properties
        #region Implementation of IScrollInfo

        /// <summary>
        /// Always returns false, since scrolling is not supported in this panel.
        /// </summary>
        public bool CanVerticallyScroll
        {
            // The setter ignores the value, so this stays false whatever the ScrollViewer asks
            // for.
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always returns false, since scrolling is not supported in this panel.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always returns 0, since scrolling is not supported in this panel.
        /// </summary>
        public double ExtentWidth
        {
            // A zero extent and a zero viewport leave an owning ScrollViewer with no scrollable
            // range.
            get { return 0; }
        }

        /// <summary>
        /// Always returns 0, since scrolling is not supported in this panel.
        /// </summary>
        public double ExtentHeight
        {
            get { return 0; }
        }

        /// <summary>
        /// Always returns 0, since scrolling is not supported in this panel.
        /// </summary>
        public double ViewportWidth
        {
            get { return 0; }
        }

        /// <summary>
        /// Always returns 0, since scrolling is not supported in this panel.
        /// </summary>
        public double ViewportHeight
        {
            get { return 0; }
        }

        private double mHorizontalOffset;

        /// <summary>
        /// Returns the horizontal offset last set with <see cref="SetHorizontalOffset"/>.
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return mHorizontalOffset;
            }
        }

        private double mVerticalOffset;
        /// <summary>
        /// Returns the vertical offset last set with <see cref="SetVerticalOffset"/>.
        /// </summary>
        public double VerticalOffset
        {
            get
            {
                return mVerticalOffset;
            }
        }

        private ScrollViewer mScrollOwner;
        /// <summary>
        /// Gets or sets the scroll owner.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            get
            {
                return mScrollOwner;
            }
            set
            {
                mScrollOwner = value;
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void LineDown()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void LineLeft()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void LineRight()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void LineUp()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            //Not supported
            return new Rect();
        }

        /// <summary>
        /// Changes pages when the mouse is moved.
        /// </summary>
        public void MouseWheelDown()
        {
            // Wheel down and wheel right go to the next page, and up and left go to the previous
            // one. At the first or last page nothing changes.
            changePage(PageChanges.Next);
        }

        /// <summary>
        /// Changes pages when the mouse is moved.
        /// </summary>
        public void MouseWheelLeft()
        {
            changePage(PageChanges.Previous);
        }

        /// <summary>
        /// Changes pages when the mouse is moved.
        /// </summary>
        public void MouseWheelRight()
        {
            changePage(PageChanges.Next);
        }

        /// <summary>
        /// Changes pages when the mouse is moved.
        /// </summary>
        public void MouseWheelUp()
        {
            changePage(PageChanges.Previous);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void PageDown()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void PageLeft()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void PageRight()
        {
            //Not supported
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void PageUp()
        {
            //Not supported
        }

        /// <summary>
        /// Stores the horizontal offset. <seealso cref="IScrollInfo.SetHorizontalOffset"/>
        /// </summary>
        /// <param name="offset">The desired value.</param>
        public void SetHorizontalOffset(double offset)
        {
            mHorizontalOffset = offset;
        }

        /// <summary>
        /// Stores the vertical offset. <seealso cref="IScrollInfo.SetVerticalOffset"/>
        /// </summary>
        /// <param name="offset">The desired value</param>
        public void SetVerticalOffset(double offset)
        {
            mVerticalOffset = offset;
        }

        /// <summary>
        /// Change the value of <see cref="CurrentPage"/>. 
        /// </summary>
        /// <param name="dir">The desired value.</param>
        private void changePage(PageChanges dir)
        {
            // -1 marks "no change", so a move past either end leaves CurrentPage untouched. First
            // and Last use the same guards: Last from page 1 of 4 sets page 3, but from page 3 it
            // does nothing.
            int newPage = -1;
            switch (dir)
            {
                case PageChanges.Previous:
                    if (CanMoveBack == true) newPage = CurrentPage - 1;
                    break;
                case PageChanges.Next:
                    if (CanMoveForward == true) newPage = CurrentPage + 1;
                    break;
                case PageChanges.First:
                    if (CanMoveBack == true) newPage = 0;
                    break;
                case PageChanges.Last:
                    if (CanMoveForward == true) newPage = PageCount - 1;
                    break;
                default:
                    break;

            }
            if (newPage != -1) CurrentPage = newPage;
        }

        /// <summary>
        /// Turns the page as the keys and the wheel do, for a <see cref="PaggingControl"/> user.
        /// </summary>
        public void Navigate(PageChanges change)
        {
            changePage(change);
        }

        private IComparer mSortComparer;
        /// <summary>
        /// Sorts the owning ItemsControl's collection view, so the pages are cut from the sorted
        /// order of all items.
        /// </summary>
        public IComparer SortComparer
        {
            get { return mSortComparer; }
            set
            {
                mSortComparer = value;
                var view = CollectionViewSource.GetDefaultView(ItemsControl?.ItemsSource) as ListCollectionView;
                if (view != null)
                    view.CustomSort = value;
            }
        }

        /// <summary>
        /// Calculates the pagecount
        /// </summary>
        /// <returns>Returns the new pagecount</returns>
        public virtual int CalcPageCount()
        {
            // Subclasses return the real count. With this default PageCount stays 0, both CanMove
            // properties are false, and keyboard and wheel paging do nothing.
            return 0;
        }

        #endregion // IScrollInfo

        #region Overrides

        #region Properties

        /// <summary>
        /// Gets or sets whether debug messages are enabled.
        /// </summary>
        public bool ShowDebugMessages
        {
            get
            {
                return mShowDebugMessages;
            }
            set
            {
                mShowDebugMessages = value;
            }
        }
        protected bool mShowDebugMessages = false;

        private int mPreviousPage;
        #endregion // Properties

        #region OnInitialized
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // An old value of -1 marks the initial notification, so listeners get the starting
            // PageCount and CurrentPage even though neither has changed yet.
            this.raisePageCountChangedEvent(-1, PageCount);
            this.raisePageChangedEvent(-1, CurrentPage);
        }
        #endregion // OnInitialized

        #region OnItemsChanged
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Containers of removed, replaced or moved items are dropped at their
                    // generator position (for a move, the old one) so InternalChildren stays in
                    // step with the generator. ItemUICount is 0 when the item had no realized
                    // container.
                    RemoveInternalChildRange(args.Action == NotifyCollectionChangedAction.Move ? args.OldPosition.Index : args.Position.Index, args.ItemUICount);
                    PageCount = CalcPageCount();
                    break;
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Reset:
                    // Added items get containers at the next measure, so only the page count needs
                    // updating here.
                    PageCount = CalcPageCount();
                    break;
            }
        }
        #endregion // OnItemsChanged

        #region ArrangeOverride

        /// <summary>
        /// Arrange the Visual Children to their final poisition
        /// </summary>
        /// <param name="finalSize">Final size</param>
        /// <returns>Size</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }
        #endregion // ArrangeOverride

        #region BringIndexIntoView
        /// <summary>
        /// Bring the item at the desired index into view
        /// </summary>
        /// <param name="index">Index of the item to bring into view</param>
        protected override void BringIndexIntoView(int index)
        {
            // Instead of scrolling, an item is brought into view by switching to the page that
            // holds it.
            bringIndexIntoViewPrivate(index);
        }
        #endregion // BringIndexIntoView

        #region MeasureOverride
        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }
        #endregion //MeasureOverride

        #region OnClearChildren
        protected override void OnClearChildren()
        {
            base.OnClearChildren();
        }
        #endregion // OnClearChildren



        /// <summary>
        /// Down and PageDown go to the next page, Up and PageUp to the previous one, and Home and
        /// End to the first and last. Running in the preview phase and setting Handled lets the
        /// panel take these keys before the focused item does. They are marked handled even at a
        /// page boundary where nothing changes. Keys already handled by an earlier handler are left
        /// alone.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (CanBeControlledWithKeys == true && e.Handled == false)
            {
                bool handled = true;
                switch (e.Key)
                {
                    case Key.Down:
                    case Key.Next:
                        changePage(PageChanges.Next);
                        break;

                    case Key.Up:
                    case Key.Prior:
                        changePage(PageChanges.Previous);
                        break;

                    case Key.End:
                        changePage(PageChanges.Last);
                        break;

                    case Key.Home:
                        changePage(PageChanges.First);
                        break;

                    default:
                        handled = false;
                        break;
                }
                e.Handled = handled;
            }
        }
        #region OnMouseWheel
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
        }
        #endregion // OnMouseWeel

        #region OnPreviewMouseWheel
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
        }
        #endregion // OnPreviewMouseWheel

        #region OnRenderSizeChanged
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }
        #endregion //OnRenderSizeChanged

        #region OnVisualChildrenChanged
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }
        #endregion // OnVisualChildrenChanged

        #region ShouldItemsChangeAffectLayoutCore
        protected override bool ShouldItemsChangeAffectLayoutCore(bool areItemChangesLocal, ItemsChangedEventArgs args)
        {
            return base.ShouldItemsChangeAffectLayoutCore(areItemChangesLocal, args);
        }
        #endregion // ShouldItemsChangeAffectLayoutCore

        #endregion // Overrides

        #region Helpers

        #region bringIndexIntoViewPrivate
        /// <summary>
        /// Rejects negative indexes and, while an ItemsControl is present, indexes past
        /// Items.Count. With no ItemsControl the lifted comparison is false, so only the sign is
        /// checked. Index 7 with 6 items per page gives page 1. With the base ItemsPerPage of -1
        /// the result is negative, and coercion turns it into page 0.
        /// </summary>
        protected void bringIndexIntoViewPrivate(int index)
        {
            // Invalid index
            if (index < 0 || index > ItemsControl?.Items.Count)
                return;

            if (ItemsPerPage == 0)
                return;

            CurrentPage = ItemsPerPage == 0 ? -1 : index / ItemsPerPage;
        }
        #endregion // bringIndexIntoViewPrivate

        #region IsPositiveInfinityOrNaN
        protected bool isPositiveInfinityOrNaN(double value)
        {
            return (Double.IsPositiveInfinity(value) || Double.IsNaN(value));
        }
        #endregion // IsPositiveInfinityOrNaN

        #region OnPropertyChanged
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // IsItemsHost decides whether the grid's CalcPageCount counts the ItemsControl's items
            // or the panel's own children, so the count is redone when it changes.
            if (e.Property.Name == IsItemsHostProperty.Name)
                PageCount = CalcPageCount();
            base.OnPropertyChanged(e);
        }
        #endregion // OnPropertyChanged

        #region getVisibleIndexRangeCore
        /// <summary>
        /// Returns inclusive indexes, clamped to the last item. With 6 per page, page 2 and 15
        /// items it gives 12..14. A full last page with 18 items gives 12..17. With no items both
        /// are -1.
        /// </summary>
        protected void getVisibleIndexRangeCore(int itemsPerPage, out int firstVisibleIndex, out int lastVisibleIndex)
        {
            int numberOfItems = IsItemsHost && ItemsControl != null ?
                ItemsControl.Items.Count : InternalChildren.Count;

            int firstDisplayedIndex = itemsPerPage * CurrentPage;
            int lastDisplayedIndex = firstDisplayedIndex + itemsPerPage;

            firstVisibleIndex = firstDisplayedIndex > numberOfItems - 1 ? numberOfItems - 1 : firstDisplayedIndex;
            lastVisibleIndex = lastDisplayedIndex > numberOfItems - 1 ? numberOfItems - 1 : lastDisplayedIndex - 1;
        }
        #endregion // getVisibleIndexRangeCore

        #region cleanUpItems
        /// <summary>
        /// Removes unnecessary visual elements.
        /// </summary>
        /// <param name="firstVisibleItemIndex">First visible item index.</param>
        /// <param name="lastVisibleItemIndex">Last visible item index.</param>
        protected void cleanUpItems(int firstVisibleItemIndex, int lastVisibleItemIndex)
        {
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;

            // Walks backwards so that removing child i does not shift the children still to be
            // checked. GeneratorPosition(i, 0) is the i-th realized container, the same slot as
            // InternalChildren[i], and removing from both keeps the two lists aligned.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex)
                {
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }
        #endregion // cleanUpItems

        #region ItemsPerPage Calculation
        /// <summary>
        /// -1 is the base value. Subclasses with a fixed page size override it.
        /// </summary>
        virtual public int ItemsPerPage
        { get { return -1; } }
        #endregion // ItemsPerPage Calculation

        #endregion // Helpers
        /// <summary>
        /// Index 13 with 6 per page opens page 2. A zero ItemsPerPage would throw
        /// DivideByZeroException; the grid's value is never below 1.
        /// </summary>
        public void GoToPageOfItemIndex(int index)
        {
            CurrentPage = index / ItemsPerPage;
        }


    } // class VirtualizingPagePanelBase
} // namespace EvbeZa.Paging
