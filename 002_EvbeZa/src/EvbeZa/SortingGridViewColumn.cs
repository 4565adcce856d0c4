/*
 * A grid column that can carry its own binding to sort by, and a flag (default false) marking it
 * as the column to sort first when the list loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EvbeZa
{
    public class SortingGridViewColumn : GridViewColumn
    {
        public static readonly DependencyProperty IsDefaultSortColumnProperty =
            DependencyProperty.Register("IsDefaultSortColumn", typeof(bool), typeof(SortingGridViewColumn), new PropertyMetadata(false));
        

        /// <summary>
        /// Used before DisplayMemberBinding when the list picks the sort path, and only when it is
        /// a Binding.
        /// </summary>
        public BindingBase SortBinding { get; set; }
        public bool IsDefaultSortColumn {
            get => (bool)GetValue(IsDefaultSortColumnProperty);
            set => SetValue(IsDefaultSortColumnProperty, value);
        }
    }

}
