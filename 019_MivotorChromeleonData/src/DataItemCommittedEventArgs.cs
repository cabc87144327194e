using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides information about the event <see cref="IObjectContainer.DataItemCommitted"/>.
    /// </summary>
    public class DataItemCommittedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new <see cref="DataItemCommittingEventArgs"/> instance.
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        public DataItemCommittedEventArgs()
        { }
    }
}
