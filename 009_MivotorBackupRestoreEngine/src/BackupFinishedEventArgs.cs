using System;
using System.IO;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Backup finished event arguments.
    /// </summary>
    public class BackupFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Used when no backup file exists, so BackupFileInfo stays null and handlers must check it
        /// before use.
        /// </summary>
        public BackupFinishedEventArgs(DateTime finishedDate)
        {
            FinishDateTime = finishedDate;
            BackupFileInfo = null;
        }

        public BackupFinishedEventArgs(string filePath, DateTime finishedDate)
        {
            FinishDateTime = finishedDate;
            // FileInfo only wraps the path and does not require the file to exist, but an invalid
            // or null path throws here.
            BackupFileInfo = new FileInfo(filePath);
        }

        /// <summary>
        /// The time when the backup process was finished.
        /// </summary>
        /// <remarks>
        /// In DateTime format
        /// </remarks>
        public DateTime FinishDateTime { get; private set; }

        /// <summary>
        /// The file information of the backup file.
        /// </summary>
        public FileInfo BackupFileInfo { get; private set; }
    }
}
