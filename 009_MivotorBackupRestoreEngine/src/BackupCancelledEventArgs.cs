using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Backup cancelled event arguments.
    /// </summary>
    public class BackupCancelledEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data; raising the event is itself the signal that the backup was cancelled.
        /// </summary>
        public BackupCancelledEventArgs()
        {
        }
    }
}
