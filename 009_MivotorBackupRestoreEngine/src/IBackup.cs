using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// A backup engine: writes data items to an archive on a worker thread and reports its
    /// progress through events.
    /// </summary>
    public interface IBackup : IDisposable
    {
        event EventHandler<BackupStartedEventArgs> BackupStarted;

        event EventHandler<BackupFinishedEventArgs> BackupFinished;

        event EventHandler<BackupCancelledEventArgs> BackupCancelled;

        event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        event EventHandler<ItemProcessingEventArgs> ItemProcessing;

        event EventHandler<ItemProcessedEventArgs> ItemProcessed;

        /// <summary>Backs the items up into the stream, on a worker thread.</summary>
        void Start(IEnumerable<Uri> backupItems, string backupFileName, Stream stream,
            BackupOptions options = BackupOptions.IncludeAllData);

        /// <summary>Backs the items up into the file, on a worker thread unless <paramref name="async"/> is false.</summary>
        void Start(IEnumerable<Uri> backupItems, string backupFileName, string userComment = null,
            string description = null, BackupOptions options = BackupOptions.IncludeAllData, bool async = true,
            IEnumerable<Uri> itemsToExclude = null);

        /// <summary>Asks the running backup to stop; it raises BackupCancelled when it has.</summary>
        void Cancel();
    }
}
