/*
 * Picks the engine for an archive file and holds what every engine shares while it restores.
 * GetRestoreEngine reads the header, from the zip's header entry or through RestoreCM6 for .cmb
 * files. It hands the header, with an open read stream, to RestoreV1 unless the header says
 * container version 0.6. Start turns the header's element tree into RestoreItems (each a
 * destination URL with its node) and checks the container version. It then runs the derived
 * engine's RestoreDataItems on a worker thread or on the caller's thread, inside an ItemCache
 * scope. During the run the engine uses RestoreFolder, the locking list and the Raise methods, and
 * KeepRunning is the only signal that cancels a run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml;
using log4net;
using Mivotor.BackupRestore.Engine.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// The base of the restore engines: the archive's header, the items to restore and where to,
    /// the options of a run, and the events.
    /// </summary>
    public abstract class Restore : IRestore
    {
        protected static readonly ILog s_Log = LogManager.GetLogger(typeof(Restore));

        /// <summary>The newest archive version the engines read.</summary>
        private static readonly Version s_SupportedContainerVersion = new Version(1, 0);

        /// <summary>
        /// Compared ignoring case, so "Data.CMB" also goes to the version 6 header reader.
        /// </summary>
        private const string Chromeleon6ArchiveExtension = ".cmb";

        /// <summary>
        /// The archive stream, which Dispose closes.
        /// </summary>
        internal Stream m_BackupStream;
        /// <summary>
        /// Named in the audit trail of each imported item; GetRestoreEngine passes the file name
        /// when no description is given.
        /// </summary>
        internal string m_SourceDescription;
        internal XmlDocument m_XmlHeader;
        internal bool m_IsUnitTest;
        internal ZipArchive m_ZipArchive;
        /// <summary>
        /// Destination URLs with their header nodes for the current run; Start replaces its content
        /// with the items it is given.
        /// </summary>
        internal readonly RestoreItems m_RestoreItems = new RestoreItems();
        internal HashSet<string> m_ItemsToExclude = new HashSet<string>();
        /// <summary>
        /// Collected while items are restored, then locked together by LockDataItems and cleared.
        /// </summary>
        internal readonly List<Uri> m_LockedDataItems = new List<Uri>();
        /// <summary>
        /// URLs of the parents that RestoreFolder added a folder to.
        /// </summary>
        internal readonly HashSet<Uri> m_ParentFoldersCollection = new HashSet<Uri>();
        internal readonly List<Uri> m_RestoredItemsUri = new List<Uri>();
        internal double m_CurrentProgress;
        internal double m_ProgressStep;
        /// <summary>
        /// Start falls back to these same two defaults when it is given null.
        /// </summary>
        internal OverwriteOptions m_OverwriteOptions = new OverwriteOptions(OverwriteActions.Ask, false);
        internal ErrorOptions m_ErrorOptions = new ErrorOptions(ErrorActions.Abort, true);
        internal string m_UserComment;
        protected bool m_Disposed;
        /// <summary>
        /// Volatile because Cancel and Dispose clear it from a different thread than the worker
        /// that reads it.
        /// </summary>
        private volatile bool m_KeepRunning;

        /// <summary>
        /// The engine for the archive: a version 6 archive (.cmb) is imported through the version 6
        /// data access, any other is read by the version 1 engine, which refuses newer versions
        /// when it starts.
        /// </summary>
        public static IRestore GetRestoreEngine(string backupFileName, bool isUnitTest = false, string sourceDescription = null)
        {
            // Only the exact text "0.6" selects the version 6 engine, and any other value goes to
            // RestoreV1.
            var header = ReadArchiveHeader(backupFileName);
            if (header.DocumentElement.GetAttribute("ContainerVersion") == "0.6")
            {
                return new RestoreCM6(backupFileName, isUnitTest);
            }

            // The stream is opened read-only, lets other readers open the file too, and is handed
            // to the new engine.
            var stream = new FileStream(backupFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            return new RestoreV1(stream, sourceDescription ?? backupFileName, header, isUnitTest);
        }

        /// <summary>The header of the archive: its versions, description and the index of its items.</summary>
        public static XmlDocument ReadArchiveHeader(string backupFileName)
        {
            // Throws ArgumentException for an empty name and FileNotFoundException for a missing
            // file before anything is opened.
            CheckBackupFile(backupFileName);
            if (string.Equals(Path.GetExtension(backupFileName), Chromeleon6ArchiveExtension, StringComparison.OrdinalIgnoreCase))
            {
                return RestoreCM6.ReadArchiveHeader(backupFileName);
            }

            // Any other extension is read as a zip archive whose header entry holds the XML.
            using (var archive = ZipFile.OpenRead(backupFileName))
            {
                var entry = archive.GetEntry(Backup.HeaderEntryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.BackupFileDoesNotHaveHeader, backupFileName));
                }

                var header = new XmlDocument();
                using (var stream = entry.Open())
                {
                    header.Load(stream);
                }

                // The XML must be well formed to load, and its root must be ChromeleonHeader; any
                // other root is refused.
                if (header.DocumentElement == null || header.DocumentElement.Name != "ChromeleonHeader")
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.HeaderFileDoesNotContain, backupFileName, "ChromeleonHeader"));
                }

                return header;
            }
        }

        /// <summary>The size of each entry of the archive, by entry name.</summary>
        public static Dictionary<string, long> GetItemsSize(string backupFileName)
        {
            if (string.IsNullOrEmpty(backupFileName))
            {
                throw new ArgumentException(Resource.Restore_GetFileSize_Backup_filename_can_t_be_null_or_empty_, "backupFileName");
            }

            CheckBackupFile(backupFileName);
            using (var archive = ZipFile.OpenRead(backupFileName))
            {
                // Length is the uncompressed size of each entry, and two entries with the same
                // full name make ToDictionary throw.
                return archive.Entries.ToDictionary(entry => entry.FullName, entry => entry.Length);
            }
        }

        private static void CheckBackupFile(string backupFileName)
        {
            if (string.IsNullOrEmpty(backupFileName))
            {
                throw new ArgumentException(Resource.BackupFileIsNotSpecified, "backupFileName");
            }

            if (!File.Exists(backupFileName))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.CurrentCulture, Resource.BackupFileDoesNotExists, backupFileName), backupFileName);
            }
        }

        public event EventHandler<RestoreStartedEventArgs> RestoreStarted;

        public event EventHandler<RestoreFinishedEventArgs> RestoreFinished;

        public event EventHandler<RestoreCancelledEventArgs> RestoreCancelled;

        public event EventHandler<ItemRestoredEventArgs> ItemRestored;

        public event EventHandler<ItemImportErrorEventArgs> ItemImportError;

        public event EventHandler<ItemOverwritingEventArgs> ItemOverWriting;

        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        public event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        public event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        public event EventHandler<DisplayMissingPrivilegeExceptionEventArgs> MissingPrivilege;

        public event EventHandler<Chromeleon6SignatureVerificationFailedEventArgs> Chromeleon6SignatureVerificationFailed;

        public event EventHandler<NotificationEventArgs> Notification;

        /// <summary>Raised for each restored procedure.</summary>
        public event EventHandler<ProcedureRestoredEventArgs> ProcedureRestored;

        /// <summary>Raised when the archive is of a newer minor version than the engine; cancelling it stops the restore.</summary>
        public event EventHandler<ContainerVersionWarningEventArgs> ContainerVersionWarning;

        /// <summary>True while a restore runs; false asks it to stop.</summary>
        public bool KeepRunning
        {
            get { return m_KeepRunning; }
            internal set { m_KeepRunning = value; }
        }

        /// <summary>
        /// Resets every collection a run fills and marks no run as active, so the engine can be
        /// prepared again.
        /// </summary>
        protected virtual void Initialize()
        {
            m_RestoreItems.Clear();
            m_ItemsToExclude.Clear();
            m_LockedDataItems.Clear();
            m_ParentFoldersCollection.Clear();
            m_RestoredItemsUri.Clear();
            KeepRunning = false;
        }

        public void Start(Uri destinationFolderUri, OverwriteOptions overwriteOptions, bool async = true,
            ErrorOptions errorOptions = null)
        {
            if (destinationFolderUri == null)
            {
                throw new ArgumentNullException("destinationFolderUri");
            }

            var restoreItems = new RestoreItems();
            // The whole header, from its root element down, is turned into items below the
            // destination. No comment is given and nothing is excluded.
            AddRestoreItems(m_XmlHeader.DocumentElement, destinationFolderUri, restoreItems);
            Start(restoreItems, overwriteOptions, null, async, null, errorOptions);
        }

        /// <summary>
        /// Restores the items to their destinations, on a worker thread (with an item cache of its
        /// own) or on the caller's, in its item cache.
        /// </summary>
        internal void Start(RestoreItems restoreItems, OverwriteOptions overwriteOptions, string comment, bool async,
            IEnumerable<string> itemsToExclude, ErrorOptions errorOptions)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (KeepRunning)
            {
                throw new InvalidOperationException(Resource.RestoringProcessHasAlreadyStarted);
            }
            if (restoreItems == null)
            {
                throw new ArgumentNullException("restoreItems");
            }
            // A refused version returns without starting: either the error event was already
            // raised, or a handler cancelled the warning.
            if (!CheckContainerVersion())
            {
                return;
            }

            // The given items are copied into the engine's own collection, so later changes to the
            // caller's collection do not reach the run.
            m_RestoreItems.Clear();
            m_RestoreItems.AddRange(restoreItems);
            m_OverwriteOptions = overwriteOptions ?? new OverwriteOptions(OverwriteActions.Ask, false);
            m_ErrorOptions = errorOptions ?? new ErrorOptions(ErrorActions.Abort, true);
            m_UserComment = comment;
            // Null exclusions give an empty set, and a copy is made either way.
            m_ItemsToExclude = new HashSet<string>(itemsToExclude ?? Enumerable.Empty<string>());
            // Set before the work starts, so a second Start during the run throws; RunRestore
            // clears it when the work ends.
            KeepRunning = true;

            if (async)
            {
                // The worker always gets an ItemCache of its own, whatever cache the caller has.
                var thread = new Thread(() => RunRestore(true)) { Name = "RestoreWorkerThread" };
                thread.Start();
            }
            else
            {
                // On the caller's thread, a new cache is made only when none is current; otherwise
                // the items go into the caller's cache.
                RunRestore(ItemCache.Current == null);
            }
        }

        private void RunRestore(bool ownCache)
        {
            try
            {
                if (ownCache)
                {
                    using (var cache = new ItemCache())
                    using (new CacheScope(cache))
                    {
                        ItemCache.IsUnitTest = m_IsUnitTest;
                        RestoreDataItems();
                    }
                }
                else
                {
                    RestoreDataItems();
                }
            }
            finally
            {
                // Cleared even when the restore throws, so the engine can be started again.
                KeepRunning = false;
            }
        }

        public void Cancel()
        {
            // Only clears the flag, and nothing waits for the run to end.
            KeepRunning = false;
        }

        /// <summary>
        /// Does the work of a run; RunRestore calls it inside the cache scope.
        /// </summary>
        internal abstract void RestoreDataItems();

        /// <summary>
        /// Builds the folder for a header node, and RestoreFolder adds the result to its parent.
        /// </summary>
        internal abstract ISubFolder LoadDirectory(XmlNode node);

        /// <summary>
        /// False (after the error event) when the archive is of a newer major version than the
        /// engine reads; a newer minor version asks through <see cref="ContainerVersionWarning"/>.
        /// </summary>
        internal virtual bool CheckContainerVersion()
        {
            var root = m_XmlHeader == null ? null : m_XmlHeader.DocumentElement;
            Version version;
            // No header, no root or a version that can't be parsed means there is nothing to
            // check, and the restore goes on.
            if (root == null || !Version.TryParse(root.GetAttribute("ContainerVersion"), out version))
            {
                return true;
            }

            var generator = root.GetAttribute("GeneratorVersion");
            // Worked example against 1.0: "2.0" has a newer major version and is refused. "1.2"
            // passes the major test but is newer than 1.0, so it raises the warning. "1.0" and
            // "0.6" pass.
            if (version.Major > s_SupportedContainerVersion.Major)
            {
                // The message names the generator version only when the header has one.
                var message = string.IsNullOrEmpty(generator)
                    ? string.Format(CultureInfo.CurrentCulture, Resource.ContainerVersionErrorWithoutChromel, version, s_SupportedContainerVersion)
                    : string.Format(CultureInfo.CurrentCulture, Resource.ContainerVersionError, version, generator, s_SupportedContainerVersion);
                RaiseEventErrorOccurred(message, new NotSupportedException(message), false);
                return false;
            }

            if (version > s_SupportedContainerVersion)
            {
                var warning = string.IsNullOrEmpty(generator)
                    ? string.Format(CultureInfo.CurrentCulture, Resource.ContainerVersionWarningWithoutChromel, version, s_SupportedContainerVersion)
                    : string.Format(CultureInfo.CurrentCulture, Resource.ContainerVersionWarning, version, generator, s_SupportedContainerVersion);
                var args = new ContainerVersionWarningEventArgs(warning);
                ContainerVersionWarning?.Invoke(this, args);
                // With no handler, the result follows the args' own Cancel value.
                return !args.Cancel;
            }

            return true;
        }

        /// <summary>The item type the node's type name stands for; null for a type no item has.</summary>
        protected virtual ItemType GetItemType(XmlNode node)
        {
            var typeName = node.GetItemType();
            // The comparison is an exact, case-sensitive match on the full class name.
            return ItemTypeCollection.KnownTypes.FirstOrDefault(type => type.ClassType.FullName == typeName);
        }

        /// <summary>Whether the items below the node are restored as items of their own (those of folders).</summary>
        protected virtual bool CheckForSubnodes(XmlNode node)
        {
            var itemType = GetItemType(node);
            // Only subfolders and data sources count, and an unknown type does not count as a
            // folder.
            return itemType != null && (itemType.ItemTypeId == ItemTypeId.SubFolder || itemType.ItemTypeId == ItemTypeId.DataSource);
        }

        /// <summary>Adds the items below the node, and those below its folders, with their destinations below the URL.</summary>
        internal void AddRestoreItems(XmlNode parentNode, Uri destinationUri)
        {
            AddRestoreItems(parentNode, destinationUri, m_RestoreItems);
        }

        private void AddRestoreItems(XmlNode parentNode, Uri destinationUri, RestoreItems restoreItems)
        {
            // Without a destination, the items go below the in-memory folder's URL.
            destinationUri = destinationUri ?? InMemoryFolderUri;
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                Uri url;
                // Skipped nodes are text and other non-element nodes, elements with another name,
                // and elements whose URL can't be read.
                if (node.NodeType != XmlNodeType.Element || node.Name != "ChromeleonElement" || !node.TryGetUri(out url))
                {
                    continue;
                }

                // The name comes from the item's URL in the archive, not from its place in the
                // header, and the child URL is built under the current destination.
                var destination = destinationUri.CreateChildUri(url.ItemNameWithExtension());
                // The folder is added before the recursion adds its contents.
                restoreItems.Add(destination, node);
                if (CheckForSubnodes(node))
                {
                    // The recursion passes the folder's own destination, so nested items get
                    // nested destinations.
                    AddRestoreItems(node, destination, restoreItems);
                }
            }
        }

        internal static bool IsKnownType(XmlNode node, Type type)
        {
            // False for a null node; otherwise the node's type name must equal the type's full
            // name exactly.
            return node != null && node.GetItemType() == type.FullName;
        }

        /// <summary>The destination without its last segment (the item's name): the parent's.</summary>
        internal static string ExtractParentItemDestinationUrl(string destination)
        {
            var trimmed = destination.TrimEnd('/');
            var position = trimmed.LastIndexOf('/');
            return position < 0 ? string.Empty : trimmed.Substring(0, position);
        }

        /// <summary>The destination of the items restored into a folder in memory, which has no URL.</summary>
        private static readonly Uri InMemoryFolderUri = new Uri("chrom://localhost/InMemory");

        /// <summary>
        /// The folder of the URL in the tree below <paramref name="folder"/> (itself included), found
        /// by the names of the URL's segments below the folder's (a folder in memory has none);
        /// null where there is none.
        /// </summary>
        internal static IParentItem GetParentFolder(IParentItem folder, Uri parentUri)
        {
            // Both URLs are compared without trailing slashes, and a folder without a URL stands
            // at the in-memory URL.
            var root = (folder.Url ?? InMemoryFolderUri).AbsoluteUri.TrimEnd('/');
            var path = parentUri.AbsoluteUri.TrimEnd('/');
            if (!string.Equals(path, root, StringComparison.OrdinalIgnoreCase) && !path.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var current = folder;
            foreach (var segment in path.Substring(root.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = Uri.UnescapeDataString(segment);
                // Child names are compared exactly, with case, unlike the root test, and the first
                // folder with the name wins.
                current = current.Children.OfType<IFolder>().FirstOrDefault(child => child.Name == name);
                if (current == null)
                {
                    return null;
                }
            }

            return current;
        }

        /// <summary>
        /// Restores the folder of the node at the destination, below its parent (made when
        /// missing); an existing folder is kept (null), the items restored later go into it.
        /// </summary>
        internal IDataItem RestoreFolder(XmlNode node, string dataItemUriString)
        {
            var uri = new Uri(dataItemUriString);
            if (ItemCache.TryExists(uri))
            {
                return null;
            }

            // GetOrCreateItem makes the parent when it is missing, and an item there that can't
            // hold children makes this throw.
            var parent = ItemCache.GetOrCreateItem(uri.ParentUri()) as IParentItem;
            if (parent == null)
            {
                throw new InvalidOperationException("Invalid parent");
            }

            var folder = LoadDirectory(node);
            parent.Children.Add(folder);
            // Each parent's URL is recorded once, since the collection is a set.
            m_ParentFoldersCollection.Add(parent.Url);
            AddAuditTrailCommentImportedFrom(folder);
            return folder;
        }

        /// <summary>Records in the item's audit trail where it was imported from.</summary>
        internal void AddAuditTrailCommentImportedFrom(IDataItem dataItem)
        {
            // The entry names m_SourceDescription; for an engine made by GetRestoreEngine, that is
            // the given description or the archive's file name.
            dataItem.AddAuditTrailEntry(ItemOperation.Import,
                string.Format(CultureInfo.CurrentCulture, Resource.ImportedFrom, m_SourceDescription));
        }

        internal void RegisterDataItemForLocking(Uri itemUri)
        {
            m_LockedDataItems.Add(itemUri);
        }

        /// <summary>Locks the restored items that were locked in the archive.</summary>
        internal void LockDataItems()
        {
            foreach (var uri in m_LockedDataItems)
            {
                ILockableItem item;
                // Items that are no longer found, or already locked, are left alone, and each lock
                // is set in a cache transaction of its own.
                if (ItemCache.TryGetItem(uri, out item) && !item.Locked)
                {
                    using (var scope = new CacheTransactionScope())
                    {
                        item.Locked = true;
                        scope.Complete();
                    }
                }
            }

            // Cleared so that a later call does not lock the same items again.
            m_LockedDataItems.Clear();
        }

        /// <summary>
        /// Whether the restore goes on after the item of the destination failed: the error options
        /// answer, or the user through <see cref="ItemImportError"/> unless they apply to all.
        /// </summary>
        internal bool CheckForErrorHandling(Uri destinationUri)
        {
            if (!m_ErrorOptions.ApplyForAll)
            {
                // The handler gets the engine's own ErrorOptions object, so the answer it gives
                // there is what the next line reads.
                ItemImportError?.Invoke(this, new ItemImportErrorEventArgs(Uri.UnescapeDataString(destinationUri.ToString()), m_ErrorOptions));
            }

            // Only Skip returns true; every other action returns false.
            return m_ErrorOptions.DefaultAction == ErrorActions.Skip;
        }

        internal void RaiseEventRestoreStarted()
        {
            RestoreStarted?.Invoke(this, new RestoreStartedEventArgs());
        }

        internal void RaiseEventRestoreFinished(RestoreFinishedEventArgs args)
        {
            RestoreFinished?.Invoke(this, args);
        }

        internal void RaiseEventRestoreCancelled()
        {
            RestoreCancelled?.Invoke(this, new RestoreCancelledEventArgs());
        }

        internal void RaiseEventItemRestored(ItemRestoredEventArgs args)
        {
            ItemRestored?.Invoke(this, args);
        }

        internal void RaiseEventProcedureRestored(IProcedure procedure)
        {
            ProcedureRestored?.Invoke(this, new ProcedureRestoredEventArgs(procedure));
        }

        internal void RaiseEventItemOverWriting(IDataItem dataItem)
        {
            // Handlers get the engine's OverwriteOptions object, so what they set there stays for
            // the rest of the run.
            ItemOverWriting?.Invoke(this, new ItemOverwritingEventArgs(dataItem, m_OverwriteOptions));
        }

        internal void RaiseEventErrorOccurred(string message, Exception exception, bool isAlreadyReportedToUser)
        {
            ErrorOccurred?.Invoke(this, new ErrorOccurredEventArgs(message, exception, isAlreadyReportedToUser));
        }

        internal void RaiseEventProgressUpdated(double progress)
        {
            ProgressUpdated?.Invoke(this, new ProgressUpdatedEventArgs(progress));
        }

        internal void RaiseEventStatusUpdating(string status)
        {
            StatusUpdating?.Invoke(this, new StatusUpdatingEventArgs(status));
        }

        internal void RaiseEventMissingPrivilege(MissingPrivilegeException exception)
        {
            MissingPrivilege?.Invoke(this, new DisplayMissingPrivilegeExceptionEventArgs(exception));
        }

        internal void RaiseChromeleon6SignatureVerificationFailed(Chromeleon6SignatureVerificationFailedEventArgs args)
        {
            Chromeleon6SignatureVerificationFailed?.Invoke(this, args);
        }

        internal void RaiseEventNotification(NotificationEventArgs args)
        {
            Notification?.Invoke(this, args);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (m_Disposed)
            {
                return;
            }

            // Disposing asks a running restore to stop but does not wait for it.
            KeepRunning = false;
            // The stream is closed only on the disposing path, and it is cleared so it can't be
            // closed twice.
            if (disposing && m_BackupStream != null)
            {
                m_BackupStream.Dispose();
                m_BackupStream = null;
            }
            m_Disposed = true;
        }
    }
}
