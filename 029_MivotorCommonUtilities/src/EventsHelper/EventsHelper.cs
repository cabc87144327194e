using System;

namespace Mivotor.EventsHelper
{
    /// <summary>
    /// Raises events without the check for subscribers at every place that raises one.
    /// </summary>
    public static class EventsHelper
    {
        /// <summary>Raises the event, when it has subscribers.</summary>
        public static void Fire<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            handler?.Invoke(sender, e);
        }

        /// <summary>Raises the event, when it has subscribers.</summary>
        public static void Fire(this EventHandler handler, object sender, EventArgs e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
