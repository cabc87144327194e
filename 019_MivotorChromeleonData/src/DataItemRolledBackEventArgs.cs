using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides information about the event <see cref="IObjectContainer.DataItemRolledBack"/>. 
    /// </summary>
    public class DataItemRolledBackEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new <see cref="DataItemCommittingEventArgs"/> instance.
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        public DataItemRolledBackEventArgs()
        { }
    }
}
