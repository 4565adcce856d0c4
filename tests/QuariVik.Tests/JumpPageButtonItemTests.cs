/*
 * Tests JumpPageButtonItem's PropertyChanged: each setter announces only a real change, and Page
 * also announces the derived PageNumber.
 */
using System.Collections.Generic;
using EvbeZa.Paging;
using Xunit;

namespace QuariVik.Tests
{
	public class JumpPageButtonItemTests
	{
		[Fact]
		public void ChangesInPlaceAreAnnounced()
		{
			var item = new JumpPageButtonItem();
			var changed = new List<string>();
			item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

			item.Page = 4;
			item.IsCurrent = true;
			item.IsThreeDotPageButton = true;

			// Setting Page raises Page first and PageNumber after it.
			Assert.Equal(new[] { "Page", "PageNumber", "IsCurrent", "IsThreeDotPageButton" }, changed);
			// PageNumber is Page + 1, so page 4 is shown as 5.
			Assert.Equal(5, item.PageNumber);
		}

		[Fact]
		public void SettingTheSameValueAnnouncesNothing()
		{
			// These values are set before the subscription, and false is IsThreeDotPageButton's
			// default, so none of the later sets is a change.
			var item = new JumpPageButtonItem { Page = 2, IsCurrent = true };
			var changed = new List<string>();
			item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

			item.Page = 2;
			item.IsCurrent = true;
			item.IsThreeDotPageButton = false;

			Assert.Empty(changed);
		}
	}
}
