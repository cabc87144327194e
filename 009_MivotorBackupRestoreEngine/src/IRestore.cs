using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// A restore engine: restores the items of an archive and reports its progress, and asks its
    /// questions, through events.
    /// </summary>
    public interface IRestore : IDisposable
    {
        event EventHandler<RestoreStartedEventArgs> RestoreStarted;

        event EventHandler<RestoreFinishedEventArgs> RestoreFinished;

        event EventHandler<RestoreCancelledEventArgs> RestoreCancelled;

        event EventHandler<ItemRestoredEventArgs> ItemRestored;

        event EventHandler<ItemImportErrorEventArgs> ItemImportError;

        event EventHandler<ItemOverwritingEventArgs> ItemOverWriting;

        event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        event EventHandler<DisplayMissingPrivilegeExceptionEventArgs> MissingPrivilege;

        event EventHandler<Chromeleon6SignatureVerificationFailedEventArgs> Chromeleon6SignatureVerificationFailed;

        event EventHandler<NotificationEventArgs> Notification;

        /// <summary>
        /// Restores all items of the archive into the folder, on a worker thread unless
        /// <paramref name="async"/> is false; errors are handled as <paramref name="errorOptions"/>
        /// say (without them, an error stops the restore).
        /// </summary>
        void Start(Uri destinationFolderUri, OverwriteOptions overwriteOptions, bool async = true,
            ErrorOptions errorOptions = null);

        /// <summary>Asks the running restore to stop; it raises RestoreCancelled when it has.</summary>
        void Cancel();
    }
}
