using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace EvbeZa.Paging
{
    /// <summary>
    /// Arranges child elements into a grid with rows and columns, optimized for performance.
    /// </summary>
    public class VirtualizingUniformPageGrid : VirtualizingPagePanelBase
    {
        #region ItemsPerPage
        /// <summary>
        /// The first row of a page starts at FirstColumn, so it holds that many cells fewer. Rows
        /// and Columns are validated to be at least 1, and FirstColumn counts only below Columns
        /// (as in updateComputedValues), so this is never below 1.
        /// </summary>
        public override int ItemsPerPage
        {
            get { return Rows * Columns - (FirstColumn < Columns ? FirstColumn : 0); }
        }
        #endregion // ItemsPerPage

        #region CalcPageCount
        public override int CalcPageCount()
        {
            int numItems;
            if (IsItemsHost)
            {
                ItemsControl itemsControl = this.ItemsControl;
                numItems = itemsControl.Items != null ? itemsControl.Items.Count : 0;
            }
            else
            {
                numItems = InternalChildren.Count;
            }
            // Rounds up without integer division by adding (itemsPerPage-1)/itemsPerPage before truncating. 13 items
            // at 6 per page: 2.17 + 0.83 gives 3 pages. 12 items: 2 + 0.83 truncates to 2. No
            // items gives 0.
            int itemsPerPage = ItemsPerPage;
            var roundUp = ((double)itemsPerPage - 1) / (double)itemsPerPage;
            return (int)(((double)numItems) / ItemsPerPage + roundUp);
        }
        #endregion // CalcPageCount

        #region FirstColumn
        /// <summary>
        /// Gets or sets the first column that is displayed.
        /// </summary>
        public int FirstColumn
        {
            get { return (int)GetValue(FirstColumnProperty); }
            set { SetValue(FirstColumnProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="FirstColumn"/>.
        /// </summary>
        public static readonly DependencyProperty FirstColumnProperty =
            DependencyProperty.Register(
                "FirstColumn", typeof(int), typeof(VirtualizingUniformPageGrid),
                new FrameworkPropertyMetadata(0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    new PropertyChangedCallback(OnLayoutChanged)),
                o => ValidateFirstColumn(o));

        /// <summary>
        /// Validates the FirstColumnProperty
        /// </summary>
        /// <param name="o">The Object</param>
        /// <returns>Boolean</returns>
        private static Boolean ValidateFirstColumn(object o)
        {
            // A negative first column is rejected, and SetValue then throws ArgumentException.
            return ((int)o >= 0);
        }
        #endregion // FirstColumn

        #region Columns
        /// <summary>
        /// Gets or sets the column count.
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="Columns"/>.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(
                "Columns", typeof(int), typeof(VirtualizingUniformPageGrid),
                new FrameworkPropertyMetadata(1,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    new PropertyChangedCallback(OnLayoutChanged)),
                o => ValidateColumns(o));

        /// <summary>
        /// Validates the Columns to be higher than 0
        /// </summary>
        /// <param name="o">The Object</param>
        /// <returns>Boolean</returns>
        private static Boolean ValidateColumns(object o)
        {
            // Zero columns are rejected, which keeps ItemsPerPage and the cell width divisor
            // non-zero.
            return ((int)o >= 1);
        }
        #endregion // Columns

        #region Rows
        /// <summary>
        /// Gets or sets the row count.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="Rows"/>.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register(
                "Rows", typeof(int), typeof(VirtualizingUniformPageGrid),
                new FrameworkPropertyMetadata(1,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    new PropertyChangedCallback(OnLayoutChanged)),
                o => ValidateRows(o));

        /// <summary>
        /// Validates the Rows to be higher than 0
        /// </summary>
        /// <param name="o">The Object</param>
        /// <returns>Boolean</returns>
        private static Boolean ValidateRows(object o)
        {
            // Zero rows are rejected, which keeps ItemsPerPage and the cell height divisor
            // non-zero.
            return ((int)o >= 1);
        }
        #endregion // Rows

        #region OnLayoutChanged
        /// <summary>
        /// OnLayoutChanged
        /// </summary>
        /// <param name="d">The DependecyObject</param>
        /// <param name="e">The EventArgs</param>
        private static void OnLayoutChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Rows, Columns or FirstColumn change the page size, so the page count is redone. Its
            // change callback then re-coerces CurrentPage.
            var instance = (VirtualizingUniformPageGrid)d;
            instance.PageCount = instance.CalcPageCount();
        }
        #endregion // OnLayoutChanged

        #region MeasureOverride
        protected override Size MeasureOverride(Size constraint)
        {
            var sw = new Stopwatch();
            sw.Start();


            UIElementCollection children = InternalChildren;

            // An empty panel takes the space offered, but an unbounded side is reported as 0,
            // since layout rejects an infinite desired size.
            if (ItemsControl == null || ItemsControl.Items.Count == 0 || ItemContainerGenerator == null)
            {
                return new Size(isPositiveInfinityOrNaN(constraint.Width) ? 0 : constraint.Width, isPositiveInfinityOrNaN(constraint.Height) ? 0 : constraint.Height);
            }

            // Each cell gets an equal share of the space. An infinite constraint stays infinite
            // per cell.
            var childConstraint = new Size(constraint.Width / Columns, constraint.Height / Rows);

            double maxChildDesiredWidth = 0.0;
            double maxChildDesiredHeight = 0.0;

            // Runs before realizing so that ArrangeOverride never starts the first row beyond the
            // last column.
            updateComputedValues();

            int visibleItemsPerPage = ItemsPerPage;

            // Figure out the VisibleIndexRange of the current page.
            int firstVisibleItemIndex, lastVisibleItemIndex;
            getVisibleIndexRangeCore(visibleItemsPerPage, out firstVisibleItemIndex, out lastVisibleItemIndex);

            GeneratorPosition startPos = ItemContainerGenerator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // Offset 0 means the first item of the page already has a container at Index.
            // Otherwise the item falls after that container, so its new child goes at Index + 1.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

            // Passing true makes GenerateNext return already realized containers, with
            // newlyRealized false, instead of skipping them.
            using (ItemContainerGenerator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++childIndex)
                {
                    bool newlyRealized;

                    var child = ItemContainerGenerator.GenerateNext(out newlyRealized) as UIElement;
                    if (child == null) break;

                    if (newlyRealized)
                    {
                        // Inserting at childIndex keeps InternalChildren in item order, which
                        // ArrangeOverride relies on to fill cells left to right.
                        if (childIndex >= InternalChildren.Count)
                        {
                            AddInternalChild(child);
                        }
                        else
                        {
                            InsertInternalChild(childIndex, child);
                        }

                        ItemContainerGenerator.PrepareItemContainer(child);
                    }

                    measureChild(child, childConstraint, ref maxChildDesiredWidth, ref maxChildDesiredHeight);
                }
            }

            // Containers of other pages are released only after the current page is realized, so
            // its reused containers are kept.
            cleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            sw.Stop();

            // Every cell is sized to the largest child. A largest child of 80 x 30 with 3 columns
            // and 2 rows asks for 240 x 60.
            return new Size(maxChildDesiredWidth * Columns, maxChildDesiredHeight * Rows);
        }
        #endregion // MeasureOverride

        #region ArrangeOverride
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var sw = new Stopwatch();
            sw.Start();

            var childRect = new Rect(0, 0, arrangeSize.Width / Columns, arrangeSize.Height / Rows);
            var width = childRect.Width;
            var maxPos = arrangeSize.Width - 1;
            // Cells fill left to right, starting at FirstColumn on the first row; later rows start
            // at column 0. Width 300 with 3 columns gives cells 100 wide. With FirstColumn 1,
            // children go to X 100 and 200, then X reaches 300, which is at least 299, so the next
            // row starts. Treating anything within 1 of the right edge as the end of the row
            // absorbs rounding in the summed cell widths. Collapsed children are arranged but take
            // no cell.
            childRect.X += childRect.Width * FirstColumn;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(childRect);
                if (child.Visibility != Visibility.Collapsed)
                {
                    childRect.X += width;
                    if (childRect.X >= maxPos)
                    {
                        childRect.Y += childRect.Height;
                        childRect.X = 0;
                    }
                }
            }
            sw.Stop();
            return arrangeSize;
        }
        #endregion // ArrangeOverride

        #region Helpers
        #region measureChild
        private void measureChild(UIElement child, Size childConstraint, ref double maxChildDesiredWidth, ref double maxChildDesiredHeight)
        {
            child.Measure(childConstraint);
            Size childSize = child.DesiredSize;
            if (maxChildDesiredWidth < childSize.Width)
                maxChildDesiredWidth = childSize.Width;

            if (maxChildDesiredHeight < childSize.Height)
                maxChildDesiredHeight = childSize.Height;
        }
        #endregion // measureChild

        #region updateComputedValues
        private void updateComputedValues()
        {
            // If the FirstColumn to display would be outside the scope 
            // of the columns -> check and change it.
            if (FirstColumn >= Columns)
            {
                FirstColumn = 0;
            }
        }
        #endregion //updateComputedValues

        #endregion // Helpers
    } // class VirtualizingUniformPageGrid
} // namespace EvbeZa.Paging
