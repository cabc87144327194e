using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides information about the event <see cref="IObjectContainer.Disposing"/>.
    /// </summary>
    public class DisposeEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new <see cref="T:DisposeEventArgs"/> instance.
        /// </summary>
        /// <param name="reason">The destruction reason.</param>
        public DisposeEventArgs(DisposeReason reason)
        {
            // The reason is fixed at construction and cannot be changed by event handlers.
            Reason = reason;
        }

        /// <summary>
        /// The destruction reason.
        /// </summary>
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public DisposeReason Reason { get; private set; }
    }
}
