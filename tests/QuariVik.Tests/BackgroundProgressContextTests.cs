/*
 * Tests BackgroundProgressContext as a worker drives it. Each setter raises Update_Event, and the
 * percentage is derived from progress and maximum. Abort raises one update, no update is raised
 * while the context is inactive or auto-raise is off, and the display option flags are set and
 * cleared one at a time.
 */
using System;
using EvbeZa;
using Xunit;

namespace QuariVik.Tests
{
	public class BackgroundProgressContextTests
	{
		[Fact]
		public void WorkerDrivesProgressMessagesAndUpdates()
		{
			var ctx = new BackgroundProgressContext();
			int updates = 0;
			ctx.Update_Event += (s, e) => updates++;

			ctx.SetHeader("Copying");
			ctx.SetMessage("file 1");
			ctx.SetSubMessage("a.txt");
			ctx.SetInProgress(true);
			ctx.SetMaxProgress(50);
			for (int i = 0; i < 37; i++) ctx.IncProgress();

			// 42 = 5 setter calls plus 37 increments, with one event each.
			Assert.Equal(42, updates);
			Assert.Equal("Copying", ctx.GetHeader());
			Assert.Equal("file 1", ctx.GetMessage());
			Assert.Equal("a.txt", ctx.GetSubMessage());
			// 37 of 50 is 74 percent.
			Assert.Equal(74, ctx.GetPercentage());
			Assert.False(ctx.GetIsIndeterminate());
			ctx.SetIsIndeterminate(true);
			Assert.True(ctx.GetIsIndeterminate());
		}

		/// <summary>
		/// 120 of 100 is capped at 100, a maximum of 0 gives 0 instead of a division by zero, and 1
		/// of 3 (33.3) is floored to 33.
		/// </summary>
		[Theory]
		[InlineData(120, 100, 100)]
		[InlineData(5, 0, 0)]
		[InlineData(1, 3, 33)]
		public void PercentageIsCappedFlooredAndSafeForZeroMax(int progress, int max, int expected)
		{
			var ctx = new BackgroundProgressContext();
			ctx.SetMaxProgress(max);
			ctx.SetProgress(progress);
			Assert.Equal(expected, ctx.GetPercentage());
		}

		[Fact]
		public void AbortRaisesOneUpdateAndStopsTheJob()
		{
			var ctx = new BackgroundProgressContext();
			ctx.SetInProgress(true);
			int updates = 0;
			ctx.Update_Event += (s, e) => updates++;

			((IProgressContext)ctx).Abort();

			// Abort marks the context aborted and stops the job, yet raises only one update.
			Assert.Equal(1, updates);
			Assert.True(ctx.WasAborted());
			Assert.False(ctx.GetInProgress());
		}

		[Fact]
		public void NoUpdateWhenInactiveOrAutoRaiseOff()
		{
			var ctx = new BackgroundProgressContext();
			int updates = 0;
			ctx.Update_Event += (s, e) => updates++;

			// Inactive: neither a setter nor an explicit InvokeUpdate_ThreadSafe raises anything.
			ctx.SetActive(false);
			ctx.SetProgress(1);
			ctx.InvokeUpdate_ThreadSafe();
			ctx.SetActive(true);
			// With auto-raise off, setters stay silent, but an explicit InvokeUpdate_ThreadSafe
			// still raises once.
			ctx.AutoRaiseUpdateEvent = false;
			ctx.SetProgress(2);
			Assert.Equal(0, updates);

			ctx.InvokeUpdate_ThreadSafe();
			Assert.Equal(1, updates);
		}

		[Fact]
		public void DisplayFlagsAreSetAndUnsetWithoutTouchingOthers()
		{
			var ctx = new BackgroundProgressContext();
			ctx.SetDisplayOptionFlag(BackgroundProgressContext.EDisplayOptions.ShowCollapsed);
			ctx.SetDisplayOptionFlag(BackgroundProgressContext.EDisplayOptions.Hidden);
			ctx.UnsetDisplayOptionFlag(BackgroundProgressContext.EDisplayOptions.ShowCollapsed);

			// PreventClosing is never set here, so a new context starts with it; clearing
			// ShowCollapsed leaves Hidden and PreventClosing as they were.
			Assert.Equal(BackgroundProgressContext.EDisplayOptions.PreventClosing | BackgroundProgressContext.EDisplayOptions.Hidden, ctx.GetDisplayOptions());
		}
	}
}
