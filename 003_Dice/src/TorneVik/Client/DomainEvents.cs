using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// Delivers domain events to the handlers registered for their exact type, in registration
    /// order, on the caller's thread.
    /// </summary>
    public static class DomainEvents
    {
        static readonly Dictionary<Type, List<object>> _handlers = new Dictionary<Type, List<object>>();

        class ActionHandler<T> : IDomainEventHandler<T>
        {
            readonly Action<T> _action;

            public ActionHandler(Action<T> action)
            {
                _action = action;
            }

            public void Handle(T domainEvent)
            {
                _action(domainEvent);
            }
        }

        public static IDomainEventHandler<T> RegisterDomainEventHandler<T>(Action<T> handler)
        {
            var wrapped = new ActionHandler<T>(handler);
            Add(typeof(T), wrapped);
            return wrapped;
        }

        public static void UnregisterDomainEventHandler<T>(IDomainEventHandler<T> handler)
        {
            if (handler == null)
                return;
            lock (_handlers)
            {
                List<object> list;
                if (_handlers.TryGetValue(typeof(T), out list))
                    list.Remove(handler);
            }
        }

        /// <summary>
        /// Creates one instance of every concrete class of the assembly that implements
        /// IDomainEventHandler&lt;T&gt; and registers it for each T it handles.
        /// </summary>
        public static void RegisterDomainEventHandlers(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var eventTypes = type.GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDomainEventHandler<>))
                    .Select(i => i.GetGenericArguments()[0])
                    .ToList();
                if (eventTypes.Count == 0)
                    continue;
                var instance = Activator.CreateInstance(type);
                foreach (var eventType in eventTypes)
                    Add(eventType, instance);
            }
        }

        public static void Raise<T>(T domainEvent)
        {
            object[] handlers;
            lock (_handlers)
            {
                List<object> list;
                if (domainEvent == null || !_handlers.TryGetValue(domainEvent.GetType(), out list) || list.Count == 0)
                    return;
                handlers = list.ToArray();
            }
            // Handlers are kept by the event's own type; only an event raised as a base type needs
            // Handle looked up by reflection.
            var handleMethod = domainEvent.GetType() == typeof(T) ? null
                : typeof(IDomainEventHandler<>).MakeGenericType(domainEvent.GetType()).GetMethod("Handle");
            foreach (var handler in handlers)
            {
                // A handler may unregister itself or others while the event is delivered; the
                // copy keeps this delivery to the handlers registered when it started.
                try
                {
                    var typed = handler as IDomainEventHandler<T>;
                    if (typed != null)
                        typed.Handle(domainEvent);
                    else
                        handleMethod.Invoke(handler, new object[] { domainEvent });
                }
                catch (Exception e)
                {
                    var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    UnityEngine.Debug.LogError("Domain event handler for " + domainEvent.GetType().Name + " failed: " + inner);
                }
            }
        }

        static void Add(Type eventType, object handler)
        {
            lock (_handlers)
            {
                List<object> list;
                if (!_handlers.TryGetValue(eventType, out list))
                {
                    list = new List<object>();
                    _handlers[eventType] = list;
                }
                list.Add(handler);
            }
        }
    }
}
