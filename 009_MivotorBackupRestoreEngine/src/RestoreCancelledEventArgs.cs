using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Restore cancelled event arguments.
    /// </summary>
    public class RestoreCancelledEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data; only signals that the restore was cancelled.
        /// </summary>
        public RestoreCancelledEventArgs()
        {
        }
    }
}
