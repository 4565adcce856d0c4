/*
 * Tests the Raise extension on EventHandler and Action<T> delegates. Raise runs every handler in
 * the order they were added, including one whose target is a DispatcherObject, and passes the
 * sender and arguments through unchanged. A null delegate raises nothing and throws nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using EvbeZa;
using Xunit;

namespace QuariVik.Tests
{
	/// <summary>
	/// Raising through EventExtensions on the handlers' own thread. (Mono's WindowsBase does not
	/// implement a cross-thread Dispatcher.Invoke, so the marshalled path is checked by reading.)
	/// </summary>
	public class ThreadSafeDelegateInvokationTests
	{
		/// <summary>
		/// A DispatcherObject takes the Dispatcher of the thread that creates it, so this receiver
		/// belongs to the test thread.
		/// </summary>
		private class Receiver : DispatcherObject
		{
			public List<object> Calls = new List<object>();

			public void OnEvent(object sender, EventArgs e)
			{
				Calls.Add(sender);
				Calls.Add(e);
			}

			public void OnAction(string value)
			{
				Calls.Add(value);
			}
		}

		[Fact]
		public void EveryHandlerGetsSenderAndArgsInOrder()
		{
			var receiver = new Receiver();
			var order = new List<string>();
			EventHandler handlers = (s, e) => order.Add("first");
			handlers += receiver.OnEvent;
			handlers += (s, e) => order.Add("last");
			var args = new EventArgs();

			handlers.Raise(this, args);

			Assert.Equal(new[] { "first", "last" }, order);
			// The receiver gets the same sender and args instances that were passed to Raise.
			Assert.Equal(new object[] { this, args }, receiver.Calls);
		}

		[Fact]
		public void ActionHandlersGetTheArgument()
		{
			var receiver = new Receiver();
			Action<string> action = receiver.OnAction;
			// The same method added twice runs twice.
			action += receiver.OnAction;

			action.Raise("value");

			Assert.Equal(new object[] { "value", "value" }, receiver.Calls);
		}

		[Fact]
		public void NullDelegatesAreIgnored()
		{
			EventHandler none = null;
			// The test passes only if these calls on null delegates do not throw.
			none.Raise(this, EventArgs.Empty);
			((Action<int>)null).Raise(1);
		}
	}
}
