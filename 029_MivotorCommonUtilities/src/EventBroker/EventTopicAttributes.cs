using System;

namespace Mivotor.Common.EventBroker
{
    /// <summary>
    /// Names the topic an event is published under: an event broker with which the publishing object
    /// is registered passes each raise of the event on to the methods subscribed to the topic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public sealed class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic)
        {
            Topic = topic;
        }

        /// <summary>The name of the topic, e.g. "ComponentListBulkChanged".</summary>
        public string Topic { get; private set; }
    }

    /// <summary>
    /// Names the topic a method handles: an event broker with which the object is registered calls the
    /// method (sender, event args) whenever an event of that topic is raised.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            Topic = topic;
        }

        /// <summary>The name of the topic, e.g. "ComponentListBulkChanged".</summary>
        public string Topic { get; private set; }

        /// <summary>The thread the subscription is called on (011 names it; this broker calls every subscription on the raising thread).</summary>
        public ThreadOption Thread { get; set; }
    }
}
