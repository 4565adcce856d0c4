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

			Assert.Equal(42, updates);
			Assert.Equal("Copying", ctx.GetHeader());
			Assert.Equal("file 1", ctx.GetMessage());
			Assert.Equal("a.txt", ctx.GetSubMessage());
			Assert.Equal(74, ctx.GetPercentage());
			Assert.False(ctx.GetIsIndeterminate());
			ctx.SetIsIndeterminate(true);
			Assert.True(ctx.GetIsIndeterminate());
		}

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

			ctx.SetActive(false);
			ctx.SetProgress(1);
			ctx.InvokeUpdate_ThreadSafe();
			ctx.SetActive(true);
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

			Assert.Equal(BackgroundProgressContext.EDisplayOptions.PreventClosing | BackgroundProgressContext.EDisplayOptions.Hidden, ctx.GetDisplayOptions());
		}

		[Fact]
		public void PushAndRemoveNotification()
		{
			var ctx = new BackgroundProgressContext();
			var notif = new Notification("Disk full", "Retry?");
			Assert.False(ctx.PushNotification(notif, false));

			Notification pushed = null;
			ctx.PushNotification_Event += (s, n) => pushed = n;
			int dismissed = 0;
			notif.RequestDismiss += (s, e) => dismissed++;
			Assert.True(ctx.PushNotification(notif, false));

			Assert.Same(notif, pushed);
			Assert.Same(notif, ctx.GetCurrentNotification());
			Assert.True(ctx.GetDisplayOptions().HasFlag(BackgroundProgressContext.EDisplayOptions.HasNotif));

			ctx.RemoveNotification();
			Assert.Equal(1, dismissed);
			Assert.Null(ctx.GetCurrentNotification());
			Assert.False(ctx.GetDisplayOptions().HasFlag(BackgroundProgressContext.EDisplayOptions.HasNotif));
		}

		[Fact]
		public void PushWithAutoExpandClearsShowCollapsed()
		{
			var ctx = new BackgroundProgressContext();
			ctx.SetDisplayOption(BackgroundProgressContext.EDisplayOptions.ShowCollapsed);
			ctx.PushNotification(new Notification("t", "s"), true);
			Assert.Equal((BackgroundProgressContext.EDisplayOptions)0, ctx.GetDisplayOptions());
		}
	}
}
