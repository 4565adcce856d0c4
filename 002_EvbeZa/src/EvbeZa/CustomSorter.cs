using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace ZZHelper
{
    /// <summary>
    /// Comparer for ListCollectionView.CustomSort (and the pager) of a SortingListView: orders the items by the
    /// value of the property named <see cref="SortPropertyName"/> (a binding path, read by reflection), compared
    /// as IComparable with null first, in the current direction.
    /// </summary>
    public class CustomSorter : IComparer
    {
        private string _sortPropertyName;
        private ListSortDirection? _sortDir;

        /// <summary>
        /// Setting the name already sorted by toggles the direction; a new name starts ascending, null stops sorting.
        /// </summary>
        public string SortPropertyName
        {
            get { return _sortPropertyName; }
            set
            {
                if (value == null)
                    _sortDir = null;
                else if (value == _sortPropertyName && _sortDir == ListSortDirection.Ascending)
                    _sortDir = ListSortDirection.Descending;
                else
                    _sortDir = ListSortDirection.Ascending;
                _sortPropertyName = value;
            }
        }

        /// <summary>
        /// null while no property is sorted by
        /// </summary>
        public ListSortDirection? getCurrSortDir()
        {
            return _sortDir;
        }

        public void SortBy(string propertyName, ListSortDirection direction)
        {
            _sortPropertyName = propertyName;
            _sortDir = direction;
        }

        public int Compare(object x, object y)
        {
            if (_sortPropertyName == null)
                return 0;
            int result = Comparer.Default.Compare(getValue(x), getValue(y));
            return _sortDir == ListSortDirection.Descending ? -result : result;
        }

        /// <summary>
        /// follows a dotted path such as "Patient.Name"; a missing property or a null on the way gives null
        /// </summary>
        private object getValue(object item)
        {
            object value = item;
            foreach (string name in _sortPropertyName.Split('.'))
            {
                PropertyInfo property = value?.GetType().GetProperty(name);
                if (property == null)
                    return null;
                value = property.GetValue(value, null);
            }
            return value;
        }
    }
}
