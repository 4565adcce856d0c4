using System.Threading;
using EvbeZa;
using Xunit;

namespace QuariVik.Tests
{
	public class NotificationTests
	{
		[Fact]
		public void WorkerWaitsUntilTheUserAnswersThroughAButton()
		{
			var ctx = new BackgroundProgressContext();
			var retry = ButtonContext.CreateRetryButtonNoText(null);
			var cancel = ButtonContext.CreateCancelButtonNoText(null);
			var notif = new Notification("Disk full", "Retry?", retry, cancel);
			int answer = -2;
			var worker = new Thread(() =>
			{
				ctx.PushNotification(notif, true);
				while (ctx.WaitForNotificationResult(notif, 10)) { }
				answer = notif.Result;
			});
			worker.Start();
			Thread.Sleep(50);
			Assert.True(worker.IsAlive);

			cancel.Owner.ButtonClicked(cancel);

			Assert.True(worker.Join(5000));
			Assert.Equal(1, answer);
			Assert.False(ctx.WaitForNotificationResult(notif, 0));
		}

		[Fact]
		public void DefaultAcceptButtonReportsAndDismisses()
		{
			var notif = new Notification("Done", "All files copied");
			int dismissed = 0;
			notif.RequestDismiss += (s, e) => dismissed++;

			var accept = Assert.Single(notif.Buttons);
			Assert.Same(notif, accept.Owner);
			accept.Owner.ButtonClicked(accept);
			accept.OnClick();

			Assert.Equal(0, notif.Result);
			Assert.Equal(1, dismissed);
		}

		[Fact]
		public void CustomResultWinsAndForeignButtonGivesMinusOne()
		{
			var ok = ButtonContext.CreateApplyButtonNoText(null);
			ok.CustomResult = 7;
			var notif = new Notification("t", "s", ok);

			notif.ButtonClicked(ok);
			Assert.Equal(7, notif.Result);

			notif.ButtonClicked(ButtonContext.CreateApplyButtonNoText(null));
			Assert.Equal(-1, notif.Result);
		}
	}
}
