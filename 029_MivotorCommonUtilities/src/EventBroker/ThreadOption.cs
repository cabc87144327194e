namespace Mivotor.Common.EventBroker
{
    /// <summary>The thread on which a subscription (<c>EventSubscriptionAttribute.Thread</c>) is called.</summary>
    public enum ThreadOption
    {
        /// <summary>The thread that raised the event.</summary>
        Publisher,

        /// <summary>The thread of the user interface.</summary>
        UserInterface,

        /// <summary>Later, after the raising thread has gone on (queued).</summary>
        Poster,

        /// <summary>A thread of the pool.</summary>
        Background
    }
}
