using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Backup started event arguments.
    /// </summary>
    public class BackupStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves FileName empty rather than null, so handlers can read it without a null check.
        /// </summary>
        public BackupStartedEventArgs(DateTime startedDate)
        {
            StartDateTime = startedDate;
            FileName = String.Empty;
        }

        /// <summary>
        /// backupFileName is stored as given, with no check for null or empty.
        /// </summary>
        public BackupStartedEventArgs(DateTime startedDate, string backupFileName)
        {
            StartDateTime = startedDate;
            FileName = backupFileName;
        }

        /// <summary>
        /// The time when the backup process was started.
        /// In DateTime format.
        /// </summary>
        public DateTime StartDateTime { get; private set; }

        /// <summary>
        /// The file name of the backup file
        /// </summary>
        public string FileName { get; private set; }
    }
}
