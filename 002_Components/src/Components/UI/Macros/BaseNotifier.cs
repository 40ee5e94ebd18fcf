/*
 * Raises property change notifications on the dispatcher of the thread that built the object, and
 * records every handler subscribed through the interface so all of them can be detached together.
 * NotifyPropertyChanged runs handlers directly on that dispatcher's thread and otherwise queues
 * them with BeginInvoke.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;

namespace Components.UI.Macros
{
    public abstract class BaseNotifier : INotifyPropertyChanged
    {
        protected object SyncObject;
        protected Dispatcher NotifierDispatcher;

        private List<PropertyChangedEventHandler> Handlers;

        private event PropertyChangedEventHandler PropertyChanged;

        public bool IgnoreRemoveHandlers { get; set; }

        public bool ForceNotification { get; set; }

        /// <summary>
        /// This is an explicit implementation, so subscribing needs an INotifyPropertyChanged
        /// reference. Each add is mirrored into Handlers, which RemoveNotificationHandler walks
        /// later.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
                Handlers.Add(value);
            }
            remove
            {
                PropertyChanged -= value;
                Handlers.Remove(value);
            }
        }

        protected BaseNotifier()
        {
            SyncObject = new object();
            ForceNotification = false;
            // Dispatcher.CurrentDispatcher belongs to the constructing thread and is created for
            // it if none exists yet, so build the object on the thread whose handlers should run.
            NotifierDispatcher = Dispatcher.CurrentDispatcher;
            Handlers = new List<PropertyChangedEventHandler>();
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(propertyName) && NotifierDispatcher != null && PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                // On the dispatcher's own thread the handlers finish before this returns. From any
                // other thread the call is queued and returns at once.
                if (NotifierDispatcher.CheckAccess())
                {
                    PropertyChanged(this, args);
                    return;
                }

                // The delegate value is taken now, so handlers removed before the queued call runs
                // still receive it.
                NotifierDispatcher.BeginInvoke(PropertyChanged, this, args);
            }
        }

        public void RemoveNotificationHandler()
        {
            if (IgnoreRemoveHandlers)
            {
                return;
            }

            // This detaches every handler recorded by the add accessor, unless
            // IgnoreRemoveHandlers is set.
            foreach (PropertyChangedEventHandler handler in Handlers)
            {
                PropertyChanged -= handler;
            }
        }
    }
}
