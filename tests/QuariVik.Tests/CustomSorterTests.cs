/*
 * Tests CustomSorter as a comparer over objects, sorting by a property named at run time.
 * Assigning a name sorts ascending, assigning the same name again toggles the direction, a new
 * name restarts ascending, and SortBy sets the name and direction together.
 */
using System.ComponentModel;
using System.Linq;
using Xunit;
using ZZHelper;

namespace QuariVik.Tests
{
    public class CustomSorterTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int? Age { get; set; }
        }

        private static string Sorted(CustomSorter sorter)
        {
            // Unsorted input, with one null Age to show where nulls land.
            var items = new[] { new Item { Name = "b", Age = 30 }, new Item { Name = "c", Age = null }, new Item { Name = "a", Age = 20 } };
            System.Array.Sort(items, sorter);
            return string.Concat(items.Select(i => i.Name));
        }

        [Fact]
        public void SortPropertyName_SortsAscendingThenTogglesAndRestartsOnANewName()
        {
            var sorter = new CustomSorter();
            Assert.Null(sorter.getCurrSortDir());

            sorter.SortPropertyName = "Age";
            // Ascending by Age: null (c), then 20 (a), then 30 (b).
            Assert.Equal("cab", Sorted(sorter));
            sorter.SortPropertyName = "Age";
            Assert.Equal(ListSortDirection.Descending, sorter.getCurrSortDir());
            // Descending reverses this, so the null Age ends up last.
            Assert.Equal("bac", Sorted(sorter));

            sorter.SortPropertyName = "Name";
            Assert.Equal(ListSortDirection.Ascending, sorter.getCurrSortDir());
            Assert.Equal("abc", Sorted(sorter));

            sorter.SortBy("Name", ListSortDirection.Descending);
            Assert.Equal("cba", Sorted(sorter));
        }
    }
}
