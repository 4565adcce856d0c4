namespace EvbeZa
{
    /// <summary>
    /// Extension forms so an event or Action field can be raised directly as field.Raise(...). The
    /// actual invocation is left to QuariVik.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Thread safe helper for events with common event signature
        /// </summary>
        /// <param name="multicast"></param>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void Raise(this System.MulticastDelegate multicast, object sender, object args)
        {
            QuariVik.Events.ThreadSafeDelegateInvokation.Raise(multicast, sender, args);
        }

        public static void Raise<T>(this System.Action<T> action, T args)
        {
            QuariVik.Events.ThreadSafeDelegateInvokation.Raise(action, args);
        }
    }
}
