/*
 * Base class for backup engines. It holds one run's state: the items, the options, the id
 * counters, the zip archive and its XML header. It turns each step of the run into one of the
 * events of IBackup. The two Start overloads are abstract. The helpers here expect m_ZipArchive to
 * be open before AddHeaderToBackup, and m_XmlHeader to be built by CreateHeader before it is
 * saved. KeepRunning is the one flag shared between the caller and the running backup: Cancel,
 * Dispose and the finished and cancelled raisers all clear it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using log4net;
using Mivotor.BackupRestore.Engine.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// The base of the backup engines: the state of a run, the archive's header and the events.
    /// </summary>
    public abstract class Backup : IBackup
    {
        /// <summary>The archive entry that holds the header (the index of the archived items).</summary>
        internal const string HeaderEntryName = "ChromeleonHeader.xml";

        /// <summary>
        /// Shared by every engine instance; RaiseEventErrorOccurred writes each reported error
        /// here.
        /// </summary>
        protected static readonly ILog s_Log = LogManager.GetLogger(typeof(Backup));

        protected readonly bool m_IsUnitTest;
        protected bool m_Disposed;
        protected List<Uri> m_DataItemsToBackup;
        /// <summary>
        /// Starts empty, so lookups work when no items are excluded.
        /// </summary>
        protected HashSet<Uri> m_ItemsToExclude = new HashSet<Uri>();
        protected string m_BackupFileName;
        protected string m_Description;
        protected string m_UserComment;
        protected BackupOptions m_Options;
        /// <summary>
        /// Starts at 0 and is only ever incremented, so the first GetNextId returns "1".
        /// </summary>
        protected int m_Id;
        protected int m_FileId;
        protected int m_ItemCount;
        protected double m_CurrentProgress;
        protected double m_ProgressStep;
        protected ZipArchive m_ZipArchive;
        protected XmlDocument m_XmlHeader;
        /// <summary>
        /// Volatile because Cancel can run on another thread than the worker that polls the flag;
        /// the cleared value must become visible to it.
        /// </summary>
        private volatile bool m_KeepRunning;

        protected Backup(bool isUnitTest)
        {
            m_IsUnitTest = isUnitTest;
        }

        /// <summary>
        /// The engine that writes archives of the version; there is one, of version 1.0, which
        /// every restore engine reads.
        /// </summary>
        public static IBackup GetBackupEngine(bool isUnitTest = false, Version version = null)
        {
            return new BackupV1(isUnitTest);
        }

        public event EventHandler<BackupStartedEventArgs> BackupStarted;

        public event EventHandler<BackupFinishedEventArgs> BackupFinished;

        public event EventHandler<BackupCancelledEventArgs> BackupCancelled;

        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        public event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        public event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        public event EventHandler<ItemProcessingEventArgs> ItemProcessing;

        public event EventHandler<ItemProcessedEventArgs> ItemProcessed;

        /// <summary>True while a backup runs; false asks it to stop.</summary>
        public bool KeepRunning
        {
            get { return m_KeepRunning; }
            protected set { m_KeepRunning = value; }
        }

        public string BackupFileName
        {
            get { return m_BackupFileName; }
        }

        /// <summary>The file the archive is written to before it is moved to <see cref="BackupFileName"/>.</summary>
        protected string TemporaryBackupFileName
        {
            // For "data.cmbx" this gives "data.cmbx.tmp", next to the final file.
            get { return m_BackupFileName + ".tmp"; }
        }

        protected bool DeleteOriginals
        {
            // A bit test, so other flags don't matter: IncludeAllData | DeleteOriginal is 0x0F,
            // and 0x0F & 0x08 is 0x08, which gives true.
            get { return (m_Options & BackupOptions.DeleteOriginal) != 0; }
        }

        protected bool Include3DRawData
        {
            // The default IncludeAllData contains this bit, so the default options return true.
            get { return (m_Options & BackupOptions.BackupAssociatedObjects) != 0; }
        }

        public abstract void Start(IEnumerable<Uri> backupItems, string backupFileName, Stream stream,
            BackupOptions options = BackupOptions.IncludeAllData);

        public abstract void Start(IEnumerable<Uri> backupItems, string backupFileName, string userComment = null,
            string description = null, BackupOptions options = BackupOptions.IncludeAllData, bool async = true,
            IEnumerable<Uri> itemsToExclude = null);

        public void Cancel()
        {
            // Only clears the flag. The run has to notice it and raise BackupCancelled itself;
            // nothing is stopped here.
            KeepRunning = false;
        }

        protected string GetNextId()
        {
            // Pre-increment, formatted with the invariant culture, so ids are plain digits on any
            // locale.
            return (++m_Id).ToString(CultureInfo.InvariantCulture);
        }

        protected int GetNextFileId()
        {
            // Counts separately from GetNextId; the first call returns 1.
            return ++m_FileId;
        }

        /// <summary>
        /// The header of a new archive: its version, the program's version, the time, the
        /// description and comment, the code page of its entry names and the count of its items.
        /// The archived items are added below its root.
        /// </summary>
        protected XmlDocument CreateHeader(string containerVersion, string generatorVersion)
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, null));
            var root = document.CreateElement("ChromeleonHeader");
            document.AppendChild(root);

            var now = DateTime.Now;
            // The comment comes first, then the description, joined by a newline. Null or empty
            // parts are dropped, so if both are empty the attribute is "".
            var description = string.Join(Environment.NewLine,
                new[] { m_UserComment, m_Description }.Where(text => !string.IsNullOrEmpty(text)));
            root.SetAttribute("Description", description);
            // This one is formatted for people in the current culture. The next attribute stores
            // the same moment as FILETIME ticks in the invariant culture, so it can be parsed on
            // any machine.
            root.SetAttribute("DateCreated", now.ToString(CultureInfo.CurrentCulture));
            root.SetAttribute("CreationDate", now.ToFileTime().ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("GeneratorVersion", generatorVersion);
            root.SetAttribute("ContainerVersion", containerVersion);
            root.SetAttribute("UsedCodePage", Encoding.UTF8.CodePage.ToString(CultureInfo.InvariantCulture));
            // Read when the header is built, so m_ItemCount must hold the final count before
            // CreateHeader is called.
            root.SetAttribute("ItemCount", m_ItemCount.ToString(CultureInfo.InvariantCulture));
            return document;
        }

        /// <summary>Writes the header into the archive.</summary>
        protected void AddHeaderToBackup()
        {
            // The using block closes the entry stream before returning. A ZipArchive in create
            // mode allows only one open entry at a time, so a later CreateEntry depends on this.
            using (var stream = m_ZipArchive.CreateEntry(HeaderEntryName).Open())
            {
                m_XmlHeader.Save(stream);
            }
        }

        protected static void AddXmlAttribute(XmlElement element, string name, string value)
        {
            // The attribute is created by the element's own document; an element that belongs to
            // no document would have a null OwnerDocument here.
            var attribute = element.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            element.Attributes.Append(attribute);
        }

        /// <summary>Records in the item's audit trail that it was sent to the archive.</summary>
        protected void AddAuditTrail(IDataItem item)
        {
            // Complete is reached only when AddAuditTrailEntry returns without an exception;
            // otherwise the scope is disposed without it.
            using (var scope = new CacheTransactionScope())
            {
                item.AddAuditTrailEntry(ItemOperation.Exported, string.Format(CultureInfo.CurrentCulture,
                    Resource.SentToAuditTrailMessageFormat, m_BackupFileName));
                scope.Complete();
            }
        }

        /// <summary>
        /// Asks the user whether the backup goes on without the item of the kind that could not be
        /// read. A unit test is asked nothing: the backup stops.
        /// </summary>
        protected bool AllowExceptionMessage(string itemKind)
        {
            // Returns false here, so under test a read problem always ends the backup instead of
            // showing a dialog.
            if (m_IsUnitTest)
            {
                return false;
            }

            var message = string.Format(CultureInfo.CurrentCulture, Resource.FoundProblem, itemKind, Resource.DuringBackup)
                          + Environment.NewLine + Resource.ContinueExport;
            // Only an answer of Yes continues; closing the dialog counts as No.
            return MessageBox.Show(message, Resource.CorruptDataTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                   == DialogResult.Yes;
        }

        protected void RaiseEventBackupStarted(string backupFileName)
        {
            // With no file name (a stream backup), the arguments that have no name are used.
            BackupStarted?.Invoke(this, backupFileName == null
                ? new BackupStartedEventArgs(DateTime.Now)
                : new BackupStartedEventArgs(DateTime.Now, backupFileName));
        }

        protected void RaiseEventBackupFinished()
        {
            // Cleared before the handlers run, so they already see the backup as stopped.
            KeepRunning = false;
            // The file name goes into the arguments only if a file exists at that path. A null
            // name becomes "", and File.Exists("") is false, so the name-less arguments are used.
            BackupFinished?.Invoke(this, File.Exists(m_BackupFileName ?? string.Empty)
                ? new BackupFinishedEventArgs(m_BackupFileName, DateTime.Now)
                : new BackupFinishedEventArgs(DateTime.Now));
        }

        protected void RaiseEventBackupCancelled()
        {
            KeepRunning = false;
            BackupCancelled?.Invoke(this, new BackupCancelledEventArgs());
        }

        protected void RaiseEventErrorOccurred(string message, Exception exception)
        {
            // Logged before the event is raised, so the error is kept even when no one subscribes.
            s_Log.Error(message, exception);
            ErrorOccurred?.Invoke(this, new ErrorOccurredEventArgs(message, exception));
        }

        protected void RaiseEventProgressUpdated(double progress)
        {
            ProgressUpdated?.Invoke(this, new ProgressUpdatedEventArgs(progress));
        }

        protected void RaiseEventStatusUpdating(string status)
        {
            StatusUpdating?.Invoke(this, new StatusUpdatingEventArgs(status));
        }

        protected void RaiseEventItemProcessing(ItemProcessingEventArgs args)
        {
            ItemProcessing?.Invoke(this, args);
        }

        protected void RaiseEventItemProcessed(ItemProcessedEventArgs args)
        {
            ItemProcessed?.Invoke(this, args);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal virtual void Dispose(bool disposing)
        {
            // This base part only stops a running backup and marks the instance disposed;
            // overrides can add more.
            KeepRunning = false;
            m_Disposed = true;
        }
    }
}
