using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Status update event arguments.
    /// </summary>
    public class StatusUpdatingEventArgs : EventArgs
    {
        /// <summary>
        /// Starts with an empty message rather than null; the setter stays public, so a handler can
        /// change it.
        /// </summary>
        public StatusUpdatingEventArgs()
        {
            StatusMessage = string.Empty;
        }

        public StatusUpdatingEventArgs(string status)
        {
            StatusMessage = status;
        }

        /// <summary>
        /// The message that describes the current backup / restore progress
        /// </summary>
        public string StatusMessage { get; set; }
    }
}
