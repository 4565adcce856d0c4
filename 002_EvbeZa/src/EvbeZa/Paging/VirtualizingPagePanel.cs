using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EvbeZa.Paging
{
    public class VirtualizingPagePanel : VirtualizingPanel, IScrollInfo, INotifyPropertyChanged
    {
        #region Fields
        // Define the DependencyProperty backing store.
        #region DependencyProperty Backing Stores
        /// <summary>
        /// Identifies the <see cref="CurrentPage"/> dependency property.
        /// </summary>
        /// <value>The <c>DependencyProperty</c> identifier for the <see cref="CurrentPage"/> property.</value>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(Int32),
            typeof(VirtualizingPagePanel),
            new FrameworkPropertyMetadata(0x00,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnCurrentPageChanged, CoerceCurrentPageProperty
            ));


        /// <summary>
        /// DependencyProperty for <see cref="PageCount" /> property (0)
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(VirtualizingPagePanel),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, OnPageCountChanged, null, false, UpdateSourceTrigger.PropertyChanged));

        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent(
            "PageChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(VirtualizingPagePanel));

        /// <summary>
        /// Identifies the <see cref="Rows"/> dependency property.
        /// </summary>
        /// <value>The <c>DependencyProperty</c> identifier for the <see cref="Rows"/> property.</value>
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(Int32),
            typeof(VirtualizingPagePanel),
            new FrameworkPropertyMetadata(0x01,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange,
            OnLayoutChanged, CoerceRowsProperty
                ));

        /// <summary>
        /// Identifies the <see cref="Columns"/> dependency property.
        /// </summary>
        /// <value>The <c>DependencyProperty</c> identifier for the <see cref="Columns"/> property.</value>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(Int32),
            typeof(VirtualizingPagePanel),
            new FrameworkPropertyMetadata(0x01,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange,
            OnLayoutChanged, CoerceColumnsProperty
                ));
        #endregion
        private Size _ChildSize;
        private ScrollViewer _owner;
        private bool _canHScroll = false;
        private bool _canVScroll = false;

        // Used to represent the amount of the extent that is currently visible
        // Not currently used in this sample due to the wrapping nature in this panel
        private Point _offset = new Point();

        /// <summary>
        /// -1 until the first page change, which means there has been no previous page yet.
        /// </summary>
        private int _PreviousPage = -1;
        private TranslateTransform _trans = new TranslateTransform();
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        #endregion

        #region Event Hanlders
        /// <summary>
        /// Occurs when the page is changed.
        /// </summary>
        [Category("Behavior")]
        public event RoutedPropertyChangedEventHandler<int> PageChanged
        {

            add { AddHandler(PageChangedEvent, value); }

            remove { RemoveHandler(PageChangedEvent, value); }

        }


        private void raisePageChangedEvent(int oldVal, int newVal)
        {

            RoutedPropertyChangedEventArgs<int> args = new

                RoutedPropertyChangedEventArgs<int>(oldVal, newVal);

            args.RoutedEvent = PageChangedEvent;

            RaiseEvent(args);

        }
        #endregion

        #region Constructors
        public VirtualizingPagePanel()
        {
            var owner = ItemsControl.GetItemsOwner(this);

            // The transform is attached at construction; nothing shown changes its offsets.
            RenderTransform = _trans;

        }
        #endregion

        #region Methods
        protected void refreshPages()
        {
            PageCount = CalcPageCount();
        }


        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.PreviewMouseWheel" /> event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement" />-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent elements can give to child elements.</param>
        /// <returns>
        /// The size that this <see cref="T:System.Windows.FrameworkElement" /> determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // An infinite height cannot be split into rows, nor an infinite width into columns,
            // so measuring is skipped and no children are realized.
            if (availableSize.Height == double.PositiveInfinity ||
                availableSize.Width == double.PositiveInfinity)
                return Size.Empty;

            _ChildSize = GetChildSize(availableSize);

            // Runs after GetChildSize, so the extent is computed from this pass's cell size.
            UpdateScrollInfo(availableSize);

            int firstVisibleItemIndex, lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);


            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            GeneratorPosition startPos = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // Get index where we'd insert the child for this position. If the item is realized
            // (position.Offset == 0), it's just position.Index, otherwise we have to add one to
            // insert after the corresponding child
            int childPos = startPos.Offset == 0 ? startPos.Index : startPos.Index + 1;
            // allowStartAtRealizedItem is true, so items already realized on this page are
            // returned again instead of being regenerated.
            using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++childPos)
                {
                    bool newlyRealized;
                    // Get or create the child
                    UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;
                    // Only new containers are inserted and prepared; reused ones are already in
                    // InternalChildren at childPos.
                    if (newlyRealized)
                    {
                        // Figure out if we need to insert the child at the end or somewhere in the middle
                        if (childPos >= children.Count)
                        {
                            base.AddInternalChild(child);
                        }
                        else
                        {
                            base.InsertInternalChild(childPos, child);
                        }
                        ItemContainerGenerator.PrepareItemContainer(child);
                    }
                    else
                    {
                        // The child has already been created, let's be sure it's in the right spot
                        System.Diagnostics.Debug.Assert(child == children[childPos], "Wrong child was generated");
                    }
                    // Measurements will depend on layout algorithm
                    child.Measure(_ChildSize);
                }
            }
            // Must run after generation so that containers from the previous page, which fall
            // outside the new index range, are removed and the panel only holds the visible page.
            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            // An infinite size returned earlier, so these only guard the size reported to layout,
            // which must be finite.
            if (availableSize.Height == double.PositiveInfinity)
                availableSize.Height = 0;

            if (availableSize.Width == double.PositiveInfinity)
                availableSize.Width = 0;

            return availableSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for
        /// a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object
        /// should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // enforce clipping
            this.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, finalSize.Width, finalSize.Height) };

            IItemContainerGenerator generator = ItemContainerGenerator;
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];
                // Each realized child is at generator offset 0, so this maps the child's position
                // back to its item index.
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));


                // The item index is made relative to the page start and split into row and column.
                // Example: with 3 columns, 2 rows and page 1, item 8 maps to offset 2, which is
                // row 0, column 2.
                int currentrow = (itemIndex - (CurrentPage * (Columns * Rows))) / Columns;
                int currentcolumn = (itemIndex - (CurrentPage * (Columns * Rows))) % Columns;

                ArrangeChild(child, finalSize, currentcolumn, currentrow);

            }

            return finalSize;
        }
        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;

            // Iterates backwards so that removing a child does not shift the indexes of children
            // not yet visited.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    // The generator entry is removed first, then the matching visual child, which
                    // keeps both in step with each other.
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // For these actions the affected containers are dropped at their old position
                    // (for a move, where the item was) before the page count is recomputed.
                    RemoveInternalChildRange(args.Action == NotifyCollectionChangedAction.Move ? args.OldPosition.Index : args.Position.Index, args.ItemUICount);
                    refreshPages();
                    break;
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Reset:
                {
                    refreshPages();
                    break;
                }
            }
        }

        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            Size size = new Size();

            // calculated extent in pixels
            size.Width = Columns * _ChildSize.Width;
            // The extent is always one page of cells, independent of itemCount, so a ScrollViewer
            // sees no scrollable content beyond the viewport.
            size.Height = _ChildSize.Height * Rows;

            return size;
        }

        private void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            // assume even distribution of items in UI and calculate visible range from there using CurrentPage
            firstVisibleItemIndex =
                 CurrentPage * (Columns * Rows);
            // One past the end of the page, minus one. Example: 3 columns by 2 rows on page 2
            // gives items 12 to 17.
            lastVisibleItemIndex =
                (CurrentPage + 1) * (Columns * Rows) - 1;

            // get a reference to the ItemsControl to track item count
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            // Assumes the panel has an items owner; GetItemsOwner returns null when the panel is
            // not an items host.
            int itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;

            // correct the range if too close to the end
            if (lastVisibleItemIndex >= itemCount)
            {
                // On the last partial page the range is cut at the last item; with no items this
                // becomes -1, so the generation loop does not run.
                lastVisibleItemIndex = itemCount - 1;
            }
        }

        private Point ArrangeChild(UIElement child, Size finalSize, int column, int row)
        {
            double x = _ChildSize.Width * column;
            double nextX = x + _ChildSize.Width;

            // Comparing with NaN through == is always false, so this fallback never runs;
            // isValidArrangePoint below uses Equals, which does match NaN.
            if (nextX == double.NaN)
                nextX = child.DesiredSize.Width + x;

            double y = _ChildSize.Height * row;
            double nextY = y + _ChildSize.Height;

            if (nextY == double.NaN)
                nextY = child.DesiredSize.Height + y;

            // Children are arranged only when position and size are finite; otherwise they keep
            // their previous arrangement.
            if (isValidArrangePoint(nextY - y) && isValidArrangePoint(y) && isValidArrangePoint(nextX - x) && isValidArrangePoint(x))
                child.Arrange(new Rect(x, y, nextX - x, nextY - y));
            return new Point(nextX, nextY);
        }

        private bool isValidArrangePoint(double val)
        {
            return !(val.Equals(double.NaN) || double.IsPositiveInfinity(val) || double.IsNegativeInfinity(val));

        }

        private int? CalculateChildrenPerRow(Size availableSize)
        {
            // Figure out how many children fit on each row
            int? val;
            // Not called by the layout shown here; with a single row it counts every realized
            // child as one row.
            if (Rows == 1)
            {
                val = Children.Count;
            }
            else if (Columns != 0)
            {
                val = Columns;
            }
            else
            {
                return null;
            }
            return val;
        }


        private Size GetChildSize(Size availableSize)
        {
            double cellHeight;
            // Rows is never 0 after coercion from zero, but a negative Rows becomes 0, so this
            // branch avoids a division by zero.
            if (Rows == 0) // has no rows
            {
                cellHeight = availableSize.Height;
            }
            else
            {
                cellHeight = availableSize.Height / Rows;
            }


            double cellWidth;

            // Columns is coerced to at least 1, so this branch only covers the uncoerced default.
            if (Columns == 0) // no colunns
            {
                cellWidth = availableSize.Width;
            }
            else
            {
                cellWidth = availableSize.Width / Columns;
            }



            return new Size(cellWidth, cellHeight);
        }


        #endregion

        #region Properties
        public int PreviousPage
        {

            get { return _PreviousPage; }

        }
        /// <summary>
        /// Gets or sets the CurrentPage. This is a DependencyProperty.
        /// </summary>
        /// <value>The CurrentPage.</value>
        public Int32 CurrentPage
        {
            get { return (Int32)GetValue(VirtualizingPagePanel.CurrentPageProperty); }
            set { SetValue(VirtualizingPagePanel.CurrentPageProperty, value); }
        }

        /// <summary>
        /// Handles change to the CurrentPage property.
        /// </summary>
        /// <param name="d"><see cref="DependencyObject"/> on which the property changed.</param>
        /// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>

        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPagePanel panel = (VirtualizingPagePanel)d;
            // Re-coerces the page against the current PageCount, since PageCount can change after
            // the value was first set.
            d.CoerceValue(e.Property);
            // Boxed old and new values are compared by reference here, so PreviousPage is updated
            // whenever the boxes differ, even for equal numbers.
            if (e.NewValue != e.OldValue)
            {
                panel._PreviousPage = (int)e.OldValue;
            }

            panel.PropertyChanged?.Invoke(panel, new PropertyChangedEventArgs("CanMoveBack"));
            panel.PropertyChanged?.Invoke(panel, new PropertyChangedEventArgs("CanMoveForward"));
            // The routed event is raised on every change callback, carrying the old and new page
            // numbers.
            panel.raisePageChangedEvent((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Validates the CurrentPage value whenever there is an attempt to set it.
        /// <see cref="BaseValueSource "/>, is a memeber of the Coerce delegate type, and is capable of coercing the propety value from its basevalue. 
        /// returns the coerced value
        /// </summary>
        /// <param name="d"><see cref="DependencyObject "/> on which the coercion applies.</param>
        /// <param name="baseValue"><see cref="Object"/> the <see cref="BaseValueSource"/> value of the dependency property.</param>
        /// <returns><see cref="Object"/> The coerced value.</returns>
        private static object CoerceCurrentPageProperty(DependencyObject d, object baseValue)
        {
            VirtualizingPagePanel panel = (VirtualizingPagePanel)d;

            // Check bounds
            Int32 val = (Int32)baseValue;
            // A value inside 0..PageCount-1 passes unchanged. Above the range it clamps to the
            // last page, and below zero it clamps to 0. When PageCount is 0 and the value is
            // non-negative, it falls through and is returned as given.
            if (val >= 0 && val < panel.PageCount)
                return val;
            else if (val >= panel.PageCount && panel.PageCount > 0)
                return (panel.PageCount - 1);
            else if (val < 0)
                return 0;

            // Reached only when PageCount is 0 or less and the value is not negative, so
            // CurrentPage can sit above the last page until PageCount grows.
            return baseValue;
        }


        /// <summary>
        /// Gets or sets the PageCount. This is a DependencyProperty.
        /// </summary>
        /// <value></value>
        public Int32 PageCount
        {
            get { return (Int32)GetValue(VirtualizingPagePanel.PageCountProperty); }
            set { SetValue(VirtualizingPagePanel.PageCountProperty, value); }
        }

        /// <summary>
        /// Handles change to the PageCount property.
        /// </summary>
        /// <param name="d"><see cref="DependencyObject"/> on which the property changed.</param>
        /// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>
        private static void OnPageCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPagePanel panel = (VirtualizingPagePanel)d;

            object currentPageBaseValue = d.GetValue(VirtualizingPagePanel.CurrentPageProperty);
            object newCoercedValue = CoerceCurrentPageProperty(d, currentPageBaseValue);

            // Both values are boxed ints, so this compares references; distinct boxes for the same
            // number still take this branch and trigger a coercion and a change notification.
            if (currentPageBaseValue != newCoercedValue)
            {
                panel.CoerceValue(CurrentPageProperty);

                // Immediately execute OnCurrentPageChanged
                panel.OnPropertyChanged(new DependencyPropertyChangedEventArgs(VirtualizingPagePanel.CurrentPageProperty,
                    currentPageBaseValue,
                    newCoercedValue));
            }
            panel.PropertyChanged?.Invoke(panel, new PropertyChangedEventArgs("CanMoveBack"));
            panel.PropertyChanged?.Invoke(panel, new PropertyChangedEventArgs("CanMoveForward"));
        }

        public int CalcPageCount()
        {
            // Falls back to the realized child count only when there is no items owner; otherwise
            // it uses the full item count.
            int itemCount = this.InternalChildren.Count;
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            if (itemsControl != null)
            {
                itemCount = itemsControl.Items != null ? itemsControl.Items.Count : 0;
            }
            // Rows and Columns are coerced to at least 1 when zero, so the divisor is normally
            // positive; with a negative Rows coerced to 0 the product is 0 and the division yields
            // infinity or NaN before the cast.
            double roundUp = ((double)((Columns * Rows) - 1) / (double)(Columns * Rows));

            // Adding (Columns*Rows - 1)/(Columns*Rows) before truncating rounds the page count up.
            // Example: 10 items at 3 columns by 2 rows gives 10/6 + 5/6 = 2.5, truncated to 2
            // pages; 12 items gives 2 + 5/6, still 2; 13 items gives 3.
            return (int)(((double)itemCount) / (double)(Columns * Rows) + roundUp); // Rounds up by calling toint

        }

        /// <summary>
        /// Gets or sets the Rows. This is a DependencyProperty.
        /// </summary>
        /// <value></value>
        public Int32 Rows
        {
            get { return (Int32)GetValue(VirtualizingPagePanel.RowsProperty); }
            set { SetValue(VirtualizingPagePanel.RowsProperty, value); }
        }

        /// <summary>
        /// Validates the Rows value whenever there is an attempt to set it.
        /// <see cref="BaseValueSource "/>, is a memeber of the Coerce delegate type, and is capable of coercing the propety value from its basevalue. 
        /// returns the coerced value
        /// </summary>
        /// <param name="d"><see cref="DependencyObject "/> on which the coercion applies.</param>
        /// <param name="baseValue"><see cref="Object"/> the <see cref="BaseValueSource"/> value of the dependency property.</param>
        /// <returns><see cref="Object"/> The coerced value.</returns>
        private static object CoerceRowsProperty(DependencyObject d, object baseValue)
        {
            // Zero rows becomes 1, but a negative value becomes 0, so Rows can still end up 0
            // after coercion.
            if ((Int32)baseValue == 0)
                return 1;
            if ((Int32)baseValue < 0)
                return 0;


            return baseValue;
        }

        /// <summary>
        /// Handles change to the Rows or Columns property.
        /// </summary>
        /// <param name="d"><see cref="DependencyObject"/> on which the property changed.</param>
        /// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>
        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rows and Columns are re-coerced together because the column coercion reads the
            // current Rows value; PageCount is then recomputed from the new grid size.
            d.CoerceValue(RowsProperty);
            d.CoerceValue(ColumnsProperty);
            // PageCount is set as a local value, which triggers OnPageCountChanged and so
            // re-clamps CurrentPage.
            d.SetValue(VirtualizingPagePanel.PageCountProperty, ((VirtualizingPagePanel)d).CalcPageCount());
        }

        /// <summary>
        /// Gets or sets the Columns. This is a DependencyProperty.
        /// </summary>
        /// <value></value>
        public Int32 Columns
        {
            get { return (Int32)GetValue(VirtualizingPagePanel.ColumnsProperty); }
            set { SetValue(VirtualizingPagePanel.ColumnsProperty, value); }
        }

        /// <summary>
        /// Validates the Columns value whenever there is an attempt to set it.
        /// <see cref="BaseValueSource "/>, is a memeber of the Coerce delegate type, and is capable of coercing the propety value from its basevalue. 
        /// returns the coerced value
        /// </summary>
        /// <param name="d"><see cref="DependencyObject "/> on which the coercion applies.</param>
        /// <param name="baseValue"><see cref="Object"/> the <see cref="BaseValueSource"/> value of the dependency property.</param>
        /// <returns><see cref="Object"/> The coerced value.</returns>
        private static object CoerceColumnsProperty(DependencyObject d, object baseValue)
        {
            int rows = (int)d.GetValue(RowsProperty);
            Int32 val = (Int32)baseValue;
            // Zero and negative columns both become 1, so Columns is always at least 1 after
            // coercion; the check on rows never changes the result because val == 0 has already
            // returned.
            if (val == 0)
                return 1;
            if (rows == 0 && val == 0)
                return 1;
            if (val < 0)
                return 1;

            return baseValue;
        }

        private void UpdateScrollInfo(Size availableSize)
        {


            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);

            // See how many items there are
            if (!(itemsControl.IsArrangeValid || itemsControl.IsLoaded))
                return;

            int itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;

            Size extent = CalculateExtent(availableSize, itemCount);

            // See if the extent is different
            bool extentChanged = extent != _extent;

            // Update extent
            if (extentChanged)
            {
                _extent = extent;
                if (_owner != null)
                    _owner.InvalidateScrollInfo();
            }

            // The viewport is the whole available size, so ViewportHeight and ViewportWidth match
            // the extent once a page is laid out.
            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                if (_owner != null)
                    _owner.InvalidateScrollInfo();
            }
        }
        #endregion

        #region IScrollInfo implementation
        public ScrollViewer ScrollOwner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public bool CanHorizontallyScroll
        {
            get
            {
                return _canHScroll;
            }
            set
            {
                _canHScroll = value;
            }
        }

        public bool CanVerticallyScroll
        {
            get
            {
                return _canVScroll;
            }
            set
            {
                _canVScroll = value;
            }
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        #region CanMoveForward
        /// <summary>
        /// Gets whether there is a page after the current one.
        /// </summary>
        public Boolean CanMoveForward
        {
            // Depends only on CurrentPage and PageCount; listeners are notified through
            // PropertyChanged whenever either of these changes.
            get { return (CurrentPage + 1 < PageCount && PageCount > 0); }
        }
        #endregion

        #region CanMoveBack
        /// <summary>
        /// Gets whether there is a page before the current one.
        /// </summary>
        public Boolean CanMoveBack
        {
            get { return (CurrentPage > 0 && PageCount > 0); }

        }
        #endregion

        /// <summary>
        /// Every scroll command moves one whole page; the CurrentPage coercion keeps the result
        /// within 0..PageCount-1.
        /// </summary>
        public void LineUp() { CurrentPage--; }
        public void LineDown() { CurrentPage++; }
        public void PageUp() { CurrentPage--; }
        public void PageDown() { CurrentPage++; }
        public void MouseWheelUp() { CurrentPage--; }
        public void MouseWheelDown() { CurrentPage++; }
        public void LineLeft() { CurrentPage--; }
        public void LineRight() { CurrentPage++; }
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // An empty rect is returned, so bringing an item into view does not change the page.
            return new Rect();
        }

        public void MouseWheelLeft() { CurrentPage--; }
        public void MouseWheelRight() { CurrentPage++; }
        public void PageLeft() { CurrentPage--; }
        public void PageRight() { CurrentPage++; }
        /// <summary>
        /// Offsets never change, so HorizontalOffset and VerticalOffset always stay at 0.
        /// </summary>
        public void SetHorizontalOffset(double offset) { }
        public void SetVerticalOffset(double offset) { }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
