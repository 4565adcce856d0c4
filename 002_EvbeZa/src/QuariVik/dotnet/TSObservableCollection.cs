using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace QuariVik.dotnet
{
    /// <summary>
    /// Thread safe collection, which notifies via sender object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TSObservableCollection<T> : ObservableCollection<T>
    {
        public TSObservableCollection(IEnumerable<T> collection) : base(collection)
        {

        }

        public TSObservableCollection(List<T> list) : base(list)
        {

        }

        /// <summary>
        /// Replaces the base event so this override can inspect each subscriber's target and find a
        /// dispatcher before raising.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler threadSafeHandler = CollectionChanged;
            if (threadSafeHandler != null)
            {
                // Uses the dispatcher of the first subscriber whose target is a DispatcherObject;
                // subscribers on other dispatchers are still called from that one thread.
                var dispatcher = threadSafeHandler.GetInvocationList()
                    .Cast<NotifyCollectionChangedEventHandler>()
                    .Select(nh => new
                    {
                        handler = nh,
                        dpo = nh.Target as DispatcherObject
                    }).Where(a => a.dpo != null)
                    .Select(a => a.dpo.Dispatcher)
                    .FirstOrDefault();

                if (dispatcher != null
                    && !dispatcher.CheckAccess())
                {
                    // Marshal the call to the thread that owns dispatcher
                    dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e))); //priority is changed to DataBind to avoid Change of listview and recieve IndexOutOfBoundException
                    return;
                }
                // Reached on the owning thread, or when no subscriber is a DispatcherObject;
                // handlers then run synchronously on the caller's thread.
                foreach (NotifyCollectionChangedEventHandler nh
                    in threadSafeHandler.GetInvocationList())
                {
                    // Do into this loop only if dispatcher threads are to be avoided.

                    nh(this, e);
                } // Raise the event on the same threads the objects subscribed
            }
        }
    }
}
