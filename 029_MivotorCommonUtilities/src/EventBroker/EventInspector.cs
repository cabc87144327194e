using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mivotor.Common.EventBroker
{
    /// <summary>
    /// The event broker: an object registered here has its events marked with
    /// <see cref="EventPublicationAttribute"/> passed on to the methods marked with
    /// <see cref="EventSubscriptionAttribute"/> of the same topic of every registered object. Objects
    /// are held weakly: an object no longer used elsewhere drops out of the broker.
    /// </summary>
    public static class EventInspector
    {
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly object s_SyncRoot = new object();

        /// <summary>The registered objects with the handlers added to their published events.</summary>
        private static readonly List<Registration> s_Registrations = new List<Registration>();

        /// <summary>Registers the object with its publications and subscriptions; a second registration does nothing.</summary>
        public static void Register(object item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            lock (s_SyncRoot)
            {
                s_Registrations.RemoveAll(r => !r.Item.IsAlive);
                if (s_Registrations.Any(r => ReferenceEquals(r.Item.Target, item)))
                {
                    return;
                }

                var registration = new Registration(item);
                foreach (EventInfo eventInfo in item.GetType().GetEvents(MemberFlags))
                {
                    foreach (EventPublicationAttribute publication in eventInfo.GetCustomAttributes(typeof(EventPublicationAttribute), true))
                    {
                        var publisher = new Publisher(publication.Topic);
                        Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, publisher,
                            typeof(Publisher).GetMethod(nameof(Publisher.Publish)));
                        eventInfo.GetAddMethod(true).Invoke(item, new object[] { handler });
                        registration.Handlers.Add(Tuple.Create(eventInfo, handler));
                    }
                }

                s_Registrations.Add(registration);
            }
        }

        /// <summary>Removes the object's publications and subscriptions from the broker.</summary>
        public static void Unregister(object item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            lock (s_SyncRoot)
            {
                foreach (var registration in s_Registrations.Where(r => ReferenceEquals(r.Item.Target, item)).ToList())
                {
                    foreach (var handler in registration.Handlers)
                    {
                        handler.Item1.GetRemoveMethod(true).Invoke(item, new object[] { handler.Item2 });
                    }
                    s_Registrations.Remove(registration);
                }
            }
        }

        /// <summary>Calls every subscription of the topic whose parameters take the sender and the event arguments.</summary>
        private static void Publish(string topic, object sender, EventArgs e)
        {
            var calls = new List<Tuple<object, MethodInfo>>();
            lock (s_SyncRoot)
            {
                foreach (var registration in s_Registrations)
                {
                    object subscriber = registration.Item.Target;
                    if (subscriber == null)
                    {
                        continue;
                    }

                    foreach (MethodInfo method in subscriber.GetType().GetMethods(MemberFlags))
                    {
                        bool subscribed = method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true)
                            .Cast<EventSubscriptionAttribute>().Any(s => string.Equals(s.Topic, topic, StringComparison.Ordinal));
                        ParameterInfo[] parameters = method.GetParameters();
                        if (subscribed && parameters.Length == 2 && parameters[1].ParameterType.IsInstanceOfType(e))
                        {
                            calls.Add(Tuple.Create(subscriber, method));
                        }
                    }
                }
            }

            // The subscriptions run outside the lock: they may register or unregister objects.
            foreach (var call in calls)
            {
                call.Item2.Invoke(call.Item1, new[] { sender, e });
            }
        }

        private sealed class Registration
        {
            public Registration(object item)
            {
                Item = new WeakReference(item);
                Handlers = new List<Tuple<EventInfo, Delegate>>();
            }

            public WeakReference Item { get; private set; }

            public List<Tuple<EventInfo, Delegate>> Handlers { get; private set; }
        }

        /// <summary>The handler the broker adds to a published event.</summary>
        private sealed class Publisher
        {
            private readonly string m_Topic;

            public Publisher(string topic)
            {
                m_Topic = topic;
            }

            public void Publish(object sender, EventArgs e)
            {
                EventInspector.Publish(m_Topic, sender, e);
            }
        }
    }
}
