/*
 * Adds click-to-sort on GridView column headers to a ListView. One shared sorter is handed to the
 * PageControl when one is set, or else to the default ListCollectionView of ItemsSource. A header
 * click reaches SortByColumn, which takes the column's binding path and hands over the sorter. It
 * then moves the arrow header template to that column and publishes a SortInfo through
 * CurrentSortDescription and SortChanged. On load, a column flagged IsDefaultSortColumn is sorted
 * if no sort is set yet. _CurrColumn is the state every path shares, and it marks the column
 * showing the arrow.
 */
using System;
using System.Collections.Generic; 
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace EvbeZa
{

    public class SortingListView : ListView
    {
        public static readonly DependencyProperty CurrentSortDescriptionProperty = DependencyProperty.Register(
        "CurrentSortDescription", typeof(SortInfo), typeof(SortingListView), new PropertyMetadata(null));

        /// <summary>
        /// A single instance for the control's lifetime: every path hands over this same object, so
        /// its property and direction persist across clicks and ItemsSource changes.
        /// </summary>
        private ZZHelper.CustomSorter _customSorter = new ZZHelper.CustomSorter();

        public ZZHelper.CustomSorter getCustomSorter() => _customSorter; 

        public event System.EventHandler<SortInfo> SortChanged;
        /// <summary>
        /// When true, SortByColumn, Sort and SortByProperty return early without touching the
        /// sorter, the view or the header arrows.
        /// </summary>
        private bool _disableSorting = false;
        public SortInfo CurrentSortDescription {
            get => (SortInfo)GetValue(CurrentSortDescriptionProperty);
            set => SetValue(CurrentSortDescriptionProperty, value);
        }
        
        public bool DisableSorting {
            get => _disableSorting;
            set => _disableSorting = value;
        }

        /// <summary>
        /// The column whose header shows the sort arrow. It is null when none does, as after
        /// SortByProperty with a property that no column sorts by.
        /// </summary>
        private GridViewColumn _CurrColumn;

        public PaggingControl PageControl { get; set; }

        static SortingListView()
        {
            // Reuses ListView's default style key, so this control takes the ordinary ListView
            // template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SortingListView), new FrameworkPropertyMetadata(typeof(ListView)));
        }
        public SortingListView()
        {
            this.Loaded += SortingListView_Loaded;
            // Header clicks bubble up as ButtonBase.Click, so one handler covers every column.
            // Clicks from other buttons inside the list yield a null header and are ignored by
            // SortByColumn.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if (PageControl != null)
            {
                // Any upward wheel turn pages back and every other turn, including a zero delta,
                // pages forward; this runs in the preview phase, and handling it keeps the list's
                // ScrollViewer from turning the panel's page a second time.
                if (e.Delta > 0.5)
                    PageControl.Navigate(PageChanges.Previous);
                else
                    PageControl.Navigate(PageChanges.Next);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs after the visual tree exists, because the header lookup below needs realized
        /// GridViewColumnHeader elements.
        /// </summary>
        private void SortingListView_Loaded(object sender, RoutedEventArgs e)
        {
            var columns = (View as GridView)?.Columns;
            if (columns == null)
                return;

            // A sort already set, for example by SortByProperty before loading or by an earlier
            // Loaded, is kept, so the default applies only once.
            if (_customSorter?.SortPropertyName != null)
                return;

            var col   = columns.FirstOrDefault( x => x is SortingGridViewColumn c && c.IsDefaultSortColumn );
            if (col != null)
            {
                // The default column is sorted only if its header is found in the visual tree;
                // header.Column is then that same column.
                var header = ZZHelper.UIHelper.FindVisualChildrenOfType<GridViewColumnHeader>(this).FirstOrDefault(x => x.Column != null && x.Column.Equals(col));
                if (header != null)
                {
                    SortByColumn(header?.Column);
                }
            }
        }
        private void EnumVisual(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual.GetType() == typeof(GridViewColumn))
                {
                    EnumVisual(childVisual);
                }
            }
        }
        /// <summary>
        /// Syncs header icon and active column
        /// </summary>
        public bool SyncSortWithView(GridView view = null)
        {
            if (view == null) view = View as GridView;
            if (view == null)
                return false;

            bool found = false;
            foreach (var col in view.Columns)
            {
                if (found) break;   // already found, no need to continue looping

                // Same path choice as in sort: a SortingGridViewColumn's SortBinding first, then
                // DisplayMemberBinding; any binding that is not a Binding is skipped.
                Binding binding = (col as SortingGridViewColumn)?.SortBinding as Binding ??
                             col.DisplayMemberBinding as Binding;
                if (binding != null)
                {
                    // Exact string match against the sorter's path, and the first match wins: two
                    // columns bound to Name leave the arrow on the earlier one.
                    if (binding.Path?.Path == _customSorter.SortPropertyName)
                    {
                        refreshViewFromColumn(col);
                        found = true;   // stop looping
                    }
                }
            } 
            return found;
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // Null for clicks not raised by a column header.
            var header = e.OriginalSource as GridViewColumnHeader;
            SortByColumn(header?.Column);
        }

        public void SortByColumn(GridViewColumn column)
        {
            if (DisableSorting || column == null)
                return;

            // The arrow and SortInfo change only when the column yields a Binding; otherwise the
            // previous arrow stays where it was.
            if (sort(column))
            {
                refreshViewFromColumn(column);
            }
        }
        private void refreshViewFromColumn(GridViewColumn column)
        {
            var previousColumn = _CurrColumn;
            _CurrColumn = column;
            if (_CurrColumn != null)
            {
                // Descending picks the down template, while Ascending or no direction picks the up
                // one. Both templates must resolve from this control's resources, or FindResource
                // throws.
                if (_customSorter?.SortPropertyName != null)
                    _CurrColumn.HeaderTemplate = _customSorter.getCurrSortDir() == System.ComponentModel.ListSortDirection.Descending ? (DataTemplate)FindResource("HeaderTemplateArrowDown") : (DataTemplate)FindResource("HeaderTemplateArrowUp");
            }
            if (previousColumn != null && previousColumn != _CurrColumn)   // remove sort arrow from old column
                previousColumn.HeaderTemplate = null;

            // The header text names the sort; a null header makes refreshSortInfo fall back to the
            // sorter's property name.
            refreshSortInfo(column.Header?.ToString());
        }
        private bool sort(GridViewColumn column)
        {
            if (DisableSorting)
                return false;

            Binding binding = column is SortingGridViewColumn ? (column as  SortingGridViewColumn)?.SortBinding as Binding ?? column.DisplayMemberBinding as Binding : column.DisplayMemberBinding as Binding;
            if (binding != null)
            {
                // Only the property name is set here, and no direction is passed, unlike
                // SortByProperty.
                _customSorter.SortPropertyName = binding.Path.Path;
                var view = CollectionViewSource.GetDefaultView(this.ItemsSource) as ListCollectionView;
                // With paging, the comparer goes to the page control, and the view gets no
                // CustomSort at all.
                if (PageControl != null)
                    PageControl.SortComparer = _customSorter;
                else if (view != null)
                    view.CustomSort = _customSorter;

                // True whenever a Binding exists, whether or not a page control or
                // ListCollectionView took the sorter.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hands over the sorter as it stands, without changing its property or direction, then
        /// republishes SortInfo for the current arrow column.
        /// </summary>
        public void Sort()
        {
            if (DisableSorting)
                return;

            var view = CollectionViewSource.GetDefaultView(ItemsSource) as ListCollectionView;
            if (PageControl != null)
                PageControl.SortComparer = _customSorter;
            else if (view != null)
                    view.CustomSort = _customSorter;

            refreshSortInfo(_CurrColumn?.Header?.ToString());
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Each new source is sorted with the sorter's current state, so a sort survives
            // swapping ItemsSource; with no sort chosen the source keeps its own order.
            if (newValue != null && _customSorter.SortPropertyName != null)
                Sort();
        }
        private void refreshSortInfo(string sortName)
        {
            // The result is null when the sorter has no direction. Otherwise, for example, header
            // "Name" with Descending gives SortInfo("Name", Descending) with the down arrow key,
            // so PropertyName can hold a caption rather than a path.
            SortInfo sortInfo = _customSorter != null && _customSorter.getCurrSortDir().HasValue ? 
                new SortInfo(sortName == null ? _customSorter.SortPropertyName : sortName, _customSorter.getCurrSortDir().Value) : null;
            CurrentSortDescription = sortInfo;
            // The property is set before the event fires, so handlers see the new
            // CurrentSortDescription.
            SortChanged?.Invoke(this, sortInfo);
        }

        public void SortByProperty(string property, ListSortDirection dir)
        {
            if (DisableSorting)
                return;

            if (string.IsNullOrEmpty(property))
            {
                // Only with a debugger attached does an empty property throw; otherwise the
                // current description is republished unchanged and nothing is sorted.
                if (System.Diagnostics.Debugger.IsAttached)
                    throw new ArgumentNullException(nameof(property));
                refreshSortInfo(_CurrColumn?.Header?.ToString());
                return;
            }

            // Unlike a header click, this sets both the property and the direction on the sorter.
            _customSorter.SortBy(property, dir);
            var view = CollectionViewSource.GetDefaultView(ItemsSource) as ListCollectionView;
            if (PageControl != null)
                PageControl.SortComparer = _customSorter;
            else if (view != null)
                view.CustomSort = _customSorter;

            // The column that sorts by this property takes the arrow and names the sort; with no
            // such column the old column loses its arrow and the property names the sort.
            if (!SyncSortWithView())
            {
                if (_CurrColumn != null)
                    _CurrColumn.HeaderTemplate = null;
                _CurrColumn = null;
                refreshSortInfo(property);
            }
        }
    }
}
