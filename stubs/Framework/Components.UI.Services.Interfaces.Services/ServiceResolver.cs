// Stand-in for the services library's service registry (outside code): services registered in the process.
using System;
using System.Collections.Generic;

namespace Components.UI.Services.Interfaces.Services
{
    public static class ServiceResolver
    {
        private static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, List<Delegate>> s_Notifiers = new Dictionary<Type, List<Delegate>>();

        /// <summary>Registers the service and tells everyone waiting for it.</summary>
        public static void Register<T>(T service) where T : class
        {
            List<Delegate> notifiers;
            lock (s_Services)
            {
                s_Services[typeof(T)] = service;
                s_Notifiers.TryGetValue(typeof(T), out notifiers);
                notifiers = notifiers == null ? new List<Delegate>() : new List<Delegate>(notifiers);
            }
            foreach (Action<T> notify in notifiers)
                notify(service);
        }

        /// <summary>Calls the action with the service now if it is registered, and whenever it is registered later.</summary>
        public static void AddServiceNotifier<T>(Action<T> notify) where T : class
        {
            object service;
            lock (s_Services)
            {
                if (!s_Notifiers.TryGetValue(typeof(T), out var list))
                    s_Notifiers[typeof(T)] = list = new List<Delegate>();
                list.Add(notify);
                s_Services.TryGetValue(typeof(T), out service);
            }
            if (service != null)
                notify((T)service);
        }
    }
}
