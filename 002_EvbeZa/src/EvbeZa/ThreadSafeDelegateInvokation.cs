using System;
using System.Windows.Threading;

namespace QuariVik.Events
{
    /// <summary>
    /// Raises events and actions so that each handler runs on the thread its target belongs to:
    /// a handler whose target is a DispatcherObject is invoked through that object's Dispatcher
    /// when the caller is on another thread, every other handler is called directly.
    /// </summary>
    public static class ThreadSafeDelegateInvokation
    {
        /// <summary>
        /// Calls every handler of the event with (sender, args). A null event does nothing.
        /// </summary>
        public static void Raise(MulticastDelegate multicast, object sender, object args)
        {
            if (multicast == null)
            {
                return;
            }

            foreach (Delegate handler in multicast.GetInvocationList())
            {
                Invoke(handler, sender, args);
            }
        }

        /// <summary>
        /// Calls every handler of the action with args. A null action does nothing.
        /// </summary>
        public static void Raise<T>(Action<T> action, T args)
        {
            if (action == null)
            {
                return;
            }

            foreach (Delegate handler in action.GetInvocationList())
            {
                Invoke(handler, args);
            }
        }

        private static void Invoke(Delegate handler, params object[] parameters)
        {
            DispatcherObject target = handler.Target as DispatcherObject;

            if (target != null && target.Dispatcher != null && !target.CheckAccess())
            {
                target.Dispatcher.Invoke(handler, parameters);
            }
            else
            {
                handler.DynamicInvoke(parameters);
            }
        }
    }
}
