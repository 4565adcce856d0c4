/*
 * Tests that SortInfo keeps the property name and direction and picks the arrow icon key from the
 * direction: the up key for ascending, the down key for descending.
 */
using System.ComponentModel;
using EvbeZa;
using Xunit;

namespace QuariVik.Tests
{
	public class SortInfoTests
	{
		[Theory]
		[InlineData(ListSortDirection.Ascending, "ArrowUpPathKey")]
		[InlineData(ListSortDirection.Descending, "ArrowDownPathKey")]
		public void IconKeyFollowsTheDirection(ListSortDirection dir, string key)
		{
			var info = new SortInfo("Name", dir);

			Assert.Equal("Name", info.PropertyName);
			Assert.Equal(dir, info.SortDirection);
			Assert.Equal(key, info.IconTemplateKey);
		}
	}
}
