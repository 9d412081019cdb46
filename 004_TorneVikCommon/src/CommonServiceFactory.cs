using System;
using System.Collections.Generic;

namespace TorneVik.Common
{
    /// <summary>
    /// Process-wide registry of service instances, keyed by the type they were registered as.
    /// A lookup by a type nobody registered as falls back to the first registered instance of
    /// that type (a base class or interface of it), and gives null when there is none.
    /// </summary>
    public static class CommonServiceFactory
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
        private static readonly object Lock = new object();

        /// <summary>
        /// Registering again under the same type replaces the earlier instance.
        /// </summary>
        public static T Register<T>(T service)
        {
            lock (Lock)
            {
                Services[typeof(T)] = service;
            }
            return service;
        }

        /// <summary>
        /// Removes the instance registered as T and returns it, or default when there was none.
        /// </summary>
        public static T Unregister<T>()
        {
            lock (Lock)
            {
                object service;
                if (!Services.TryGetValue(typeof(T), out service))
                {
                    return default(T);
                }
                Services.Remove(typeof(T));
                return (T)service;
            }
        }

        public static T GetService<T>()
        {
            lock (Lock)
            {
                object service;
                if (Services.TryGetValue(typeof(T), out service))
                {
                    return (T)service;
                }
                foreach (var registered in Services.Values)
                {
                    if (registered is T)
                    {
                        return (T)registered;
                    }
                }
                return default(T);
            }
        }

        public static bool ServiceExists<T>()
        {
            return GetService<T>() != null;
        }
    }
}
