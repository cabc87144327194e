/*
 * Serves one installed raw-data store rooted at a folder. On construction it checks a lock file
 * under Management that ties the folder to this datasource id. It then answers file, spectrum,
 * signal-format, hash and mass-spectrometry requests by opening entities through the entity cache,
 * and it joins every write to a transaction under a fixed transaction-then-entity lock order.
 * Write paths first pass CheckDriveSpace, which reads a free-space figure that is cached briefly.
 * Temporary replication data lives in files located by the location manager; temp spectra are a
 * data file of serialized records plus an index of 12-byte entries. A background thread wakes on a
 * timer or on TriggerCleanUp and releases expired state until Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
using Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.Data.RawFileServer.Server.Replication;
using log4net;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization.ProtoBuf;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// installed datasource
    /// </summary>
    public class InstalledDatasource : IDisposable
    {
        #region static members

        /// <summary>
        /// Each temp spectrum index entry is the 8-byte data-file offset followed by the 4-byte
        /// record length, 12 bytes in all, so entry n starts at byte n * 12 of the index file; for
        /// example a 36-byte index holds three entries and the third starts at byte 24.
        /// </summary>
        internal const int TempIndexEntryPositionSize = sizeof(Int64);
        internal const int TempIndexEntryLengthSize = sizeof(int);
        internal const int TempIndexEntrySize = TempIndexEntryPositionSize + TempIndexEntryLengthSize;

        /// <summary>
        /// interval to execute background cleanup in
        /// milliseconds
        /// </summary>
        internal const int CLEANUP_INTERVAL_MilliSec = 25000;

        /// <summary>
        /// 100 MB
        /// </summary>
        internal const long MinimumDriveSpace = 104857600;

        /// <summary>
        /// retrieving drive space is a time consuming operation,
        /// so repeated drive space queries should be limited with this intervall
        /// </summary>
        private const int DriveSpaceCheckIntervalMs = 60;

        /// <summary>
        /// logging
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<InstalledDatasource>());

        #endregion

        #region data members

        /// <summary>
        /// These collaborators are built in the constructor and shared by all request methods; the
        /// location manager and entity cache receive this instance, and Dispose disposes the
        /// transactions, entity cache and raw file cache but not the location manager.
        /// </summary>
        private readonly NewFileLocationManager m_LocationManager;
        private readonly RawFileCache m_RawFileCache;
        private readonly EntityCache m_EntityCache;
        private readonly DatasourceTransactions m_Transactions;

        /// <summary>
        /// triggers the background cleanup
        /// </summary>
        private readonly AutoResetEvent m_CleanUpTrigger;
        /// <summary>
        /// Set by Dispose or by DeactivateCleanUpThreadForUnittests; the cleanup worker checks it
        /// after every wake-up and leaves its loop once it is true.
        /// </summary>
        private bool m_CleanUpStopped;
        /// <summary>
        /// Guards reads and writes of m_AvailableDriveSpace inside the AvailableDriveSpace
        /// accessors.
        /// </summary>
        private readonly object m_DataMemberLock;
        /// <summary>
        /// Last known free bytes on the drive; zero means nothing is known yet, which forces a disk
        /// query on the next read of AvailableDriveSpace.
        /// </summary>
        private long m_AvailableDriveSpace;   
        /// <summary>
        /// Environment.TickCount, in milliseconds, of the last disk query or explicit assignment;
        /// used to limit how often the disk is asked.
        /// </summary>
        private int m_LastDriveSpaceCheck;
        /// <summary>
        /// A 0/1 flag swapped with Interlocked in CleanUp_Unittest, so only one explicit cleanup
        /// runs at a time and overlapping calls return without doing anything.
        /// </summary>
        private int alreadyRunning = 0;

        #endregion

        #region properties

        public string Name { get; private set; }

        public Guid Id { get; private set; }

        public string FileSystemLocation { get; private set; }

        internal Version SchemaVersion { get; private set; }

        public string ManagementFolder
        {
            get
            {
                // The Management subfolder of the datasource root; it holds the lock file and is
                // created on demand when the lock file is first written.
                return Path.Combine(FileSystemLocation, "Management");
            }
        }

        /// <summary>
        /// file containing GUIDs used to distinguish datasource
        /// </summary>
        internal string LockFilePathName
        {
            get
            {
                // The first line of this file holds the datasource GUID as written by
                // WriteDataSourceIdToLockFile and read back by GetDataSourceIdFromFile.
                return Path.Combine(ManagementFolder, "datasource.lock");
            }
        }

        /// <summary>
        /// manages mapping between fileids and fullfilenames
        /// </summary>
        internal NewFileLocationManager LocationManager { get { return m_LocationManager; } }

        internal RawFileCache RawFileCache { get { return m_RawFileCache; } }

        /// <summary>
        /// maintains list of all open entity objects
        /// </summary>
        internal EntityCache OpenEntities { get { return m_EntityCache; } }

        public DatasourceDiscoveryInformation DiscoveryInformation
        {
            // A new object is built on each read from the current name, id, root folder and schema
            // version.
            get { return new DatasourceDiscoveryInformation(Name, Id, FileSystemLocation, SchemaVersion); }
        }

        /// <summary>
        /// maintains state of unfinished transactions
        /// </summary>
        internal DatasourceTransactions Transactions{ get { return m_Transactions; } }

        /// <summary>
        /// number of remaining bytes on the drive containing datasource root directory
        /// </summary>
        internal long AvailableDriveSpace
        {
            get
            {
                long ret;
                // Takes a snapshot of the cached figure under the lock so the decision below works
                // on one consistent value.
                lock (m_DataMemberLock)
                {
                    ret = m_AvailableDriveSpace;
                }

                // it is no error if this value cannot be retrieved, so we can work on underflow
                UInt64 freeBytesAvailable;
                UInt64 totalNumberOfBytes;
                UInt64 totalNumberOfFreeBytes;

                // The disk is queried only when nothing is cached or at least
                // DriveSpaceCheckIntervalMs milliseconds have passed since the last query or
                // assignment; subtracting the two int tick counts still yields the elapsed time
                // after TickCount wraps, as long as the arithmetic is unchecked.
                if ((ret == 0) || (Environment.TickCount - m_LastDriveSpaceCheck >= DriveSpaceCheckIntervalMs))
                {
                    // GetDiskFreeSpaceEx reports the bytes available to the calling user on the
                    // volume holding FileSystemLocation; when it fails, the snapshot taken above,
                    // possibly zero, is returned unchanged.
                    if (NativeMethods.GetDiskFreeSpaceEx(FileSystemLocation,
                                                             out freeBytesAvailable,
                                                             out totalNumberOfBytes,
                                                             out totalNumberOfFreeBytes))
                    {
                        ret = Convert.ToInt64(freeBytesAvailable);

                        lock (m_DataMemberLock)
                        {
                            m_AvailableDriveSpace = ret;
                        }
                    }

                    // The timestamp advances even when the query failed, so a failing drive is
                    // asked again only after the interval has passed.
                    m_LastDriveSpaceCheck = Environment.TickCount;
                }

                return ret;
            }

            set
            {
                // The setter lets callers store a known figure; it also restarts the interval, so
                // reads that follow within the interval return this value without touching the
                // disk.
                lock (m_DataMemberLock)
                {
                    m_AvailableDriveSpace = value;
                }
                m_LastDriveSpaceCheck = Environment.TickCount;
            }
        }

        #endregion
        
        /// <summary>
        /// Validates the discovery information, then checks or writes the lock file before anything
        /// else is built, so a refused or inaccessible store fails construction before the cleanup
        /// thread exists. The name and root folder must be non-empty; the schema version is stored
        /// as given. Afterwards the cleanup thread is started, and then the location manager,
        /// caches and transactions are created.
        /// </summary>
        public InstalledDatasource(DatasourceDiscoveryInformation discoveryInfo, Version schemaVersion)
        {
            CheckNotNull(discoveryInfo, "discoveryInfo");
            if (string.IsNullOrEmpty(discoveryInfo.DatasourceName))
            {
                throw new StringArgumentNullOrEmptyException("discoveryInfo.DatasourceName");
            }
            if (string.IsNullOrEmpty(discoveryInfo.FileSystemRoot))
            {
                throw new StringArgumentNullOrEmptyException("discoveryInfo.FileSystemRoot");
            }

            Name = discoveryInfo.DatasourceName;
            Id = discoveryInfo.DatasourceId;
            FileSystemLocation = discoveryInfo.FileSystemRoot;
            SchemaVersion = schemaVersion;

            CheckRawDataStoreAccess();
            
            // run cleanup thread at certain intervals, but as well on request
            m_CleanUpTrigger = new AutoResetEvent(false);

            // Runs as a background thread, so it does not keep the process alive; it loops in
            // CleanUpWorker until the stop flag is set or the wait handle is disposed.
            var thread = new Thread(CleanUpWorker) { Name = "RawFileServer.CleanUp", IsBackground = true };
            thread.Start();

            // initializes the file mapper
            m_LocationManager = new NewFileLocationManager(this);
            m_RawFileCache = new RawFileCache(FileSystemLocation, Id, Name);
            m_EntityCache = new EntityCache(this);
            m_Transactions = new DatasourceTransactions();
            m_DataMemberLock = new object();
        }

        /// <summary>
        /// creates the management subfolder and the LockFile
        /// </summary>
        internal void CheckRawDataStoreAccess()
        {
            // in unit tests Id==Guid.Empty because of arbitrary folder
            if (Id == Guid.Empty) return;

            // Reads the lock file to decide whether to do nothing, create it, or fill an existing
            // file that has no line, and then writes this datasource's id as the first line. Every
            // failure, including a refusal from GetLockFileAction, is rethrown as an IOException
            // that carries the datasource context, with the original exception kept as the inner
            // one.
            try
            {
                var lockFileAction = GetLockFileAction(Id);
                if (lockFileAction == LockFileActionResult.NothingToDo)
                {
                    return;
                }
                // Update opens the existing file in place; Create first makes the Management
                // folder if needed and then truncates or creates the file.
                using (var lockFileStream = GetLockFileStream(lockFileAction == LockFileActionResult.Update))
                {
                    WriteDataSourceIdToLockFile(lockFileStream);
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("[DataVault: '{0}'; Path: '{1}' Id: {3}; Schema:{4};] {2}",
                    Name, FileSystemLocation, Id, SchemaVersion, Resources.ERR_RAW_FILE_SERVICE_CANNOTGET_ACCESS);
                throw new IOException(error, ex);
            }
        }

        /// <summary>
        /// Only the first line of the file is read. A missing file means Create. A file without any
        /// line, where ReadLine returns null, means Update. A first line equal to the id in
        /// Guid.ToString() form (lowercase with hyphens) means NothingToDo. Any other text throws,
        /// and that includes an empty first line or an uppercase spelling of the same GUID, so a
        /// folder claimed under another id is refused.
        /// </summary>
        private LockFileActionResult GetLockFileAction(Guid currentDataSourceId)
        {
            // there is no lock file at all
            if (!File.Exists(LockFilePathName))
            {
                return LockFileActionResult.Create;
            }

            // lock file exists, check if the saved datasource id is valid
            string dataSourceIdFromFile = GetDataSourceIdFromFile();
            if (dataSourceIdFromFile == null)
            {
                return LockFileActionResult.Update;
            }

            // check if the saved datasource id matches the one we are using
            string currentId = currentDataSourceId.ToString();
            // Ordinal string comparison, so the stored text must match the default GUID formatting
            // character for character.
            if (dataSourceIdFromFile == currentId)
            {
                return LockFileActionResult.NothingToDo;
            }

            // id doesn't match -> refuse access
            throw new IOException(string.Format("[{0}] {1}", Name, Resources.ERR_RAW_FILE_SERVICE_REFUSED_ACCESS));
        }

        /// <summary>
        /// Any failure to open or create the stream is wrapped in an IOException with the
        /// datasource name and the access error text.
        /// </summary>
        private FileStream GetLockFileStream(bool updateLockFile)
        {
            try
            {
                return updateLockFile ? GetLockFileStreamForUpdate() : GetLockFileStreamToCreate();
            }
            catch (Exception ex)
            {
                var msg = string.Format("[{0}] {1}", Name, Resources.ERR_RAW_FILE_SERVICE_CANNOTGET_ACCESS);
                throw new IOException(msg, ex);
            }
        }

        private FileStream GetLockFileStreamForUpdate()
        {
            // Opens without truncating and writes from offset 0; this path is chosen only when
            // ReadLine found no line in the file.
            var fileStream = new FileStream(LockFilePathName, FileMode.Open, FileAccess.Write, FileShare.Read);
            return fileStream;
        }

        private FileStream GetLockFileStreamToCreate()
        {
            // Management is created on first use; a failure is logged at error level only when
            // debug logging is on, and is then rethrown unchanged for GetLockFileStream to wrap.
            if (!Directory.Exists(ManagementFolder))
            {
                try
                {
                    Directory.CreateDirectory(ManagementFolder);
                }
                catch (Exception)
                {
                    if (s_Log.IsDebugEnabled)
                    {
                        s_Log.Error(string.Format("Directory :'{0}' could not be created", ManagementFolder));
                    }
                    throw;
                }
            }

            // FileMode.Create truncates any file that appeared in the meantime; FileShare.Read
            // lets others read the file while the id is being written.
            var fileStream = new FileStream(LockFilePathName, FileMode.Create, FileAccess.Write, FileShare.Read);
            return fileStream;
        }

        private string GetDataSourceIdFromFile()
        {
            string id;
            // Opened with shared read access, so another reader may hold the file at the same
            // time.
            using (var fileStream = new FileStream(LockFilePathName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var reader = new StreamReader(fileStream))
                {
                    id = reader.ReadLine();
                }
            }
            return id;
        }

        private void WriteDataSourceIdToLockFile(FileStream lockFileStream)
        {
            // Closing the writer flushes the line and also closes the lock file stream; the
            // caller's using then disposes a stream that is already closed.
            var writer = new StreamWriter(lockFileStream);
            writer.WriteLine(Id.ToString());
            writer.Close();
        }

        /// <summary>
        /// thread worker to periodically cleanup
        /// </summary>
        private void CleanUpWorker()
        {
            // Both timestamps start at construction time, so the first memory check comes after
            // MinCleanUpIntervalSec and the first handle expiry after the 25-second interval.
            DateTimeOffset lastHandleCheck = DateTimeOffset.Now;
            DateTimeOffset lastMemoryCheck = DateTimeOffset.Now;
            while (true)
            {
                CleanUpOptions options;

                // The inner loop waits for a trigger or the timeout and builds the option set. It
                // repeats while neither interval has elapsed, so a TriggerCleanUp that comes soon
                // after a run wakes the thread but runs nothing. Example: a trigger 5 s after the
                // last run, with MinCleanUpIntervalSec set to 10, yields None and the thread waits
                // again.
                do
                {
                    try
                    {
                        // The AutoResetEvent resets itself when it releases the wait, so each Set
                        // wakes the worker at most once.
                        m_CleanUpTrigger.WaitOne(CLEANUP_INTERVAL_MilliSec);
                    }
                    catch (ObjectDisposedException)
                    {
                        // Dispose disposes the event after setting the stop flag; a wait that
                        // reaches the disposed handle ends the thread here instead of failing
                        // repeatedly.
                        s_Log.InfoFormat("stopping cleanup thread because waithandle disposed");
                        return;
                    }
                    catch (Exception exception)
                    {
                        // Other wait failures are logged and followed by a sleep of the same
                        // interval, so the loop cannot spin on a broken handle.
                        s_Log.Error("during wait on CleanUpTrigger", exception);
                        Thread.Sleep(CLEANUP_INTERVAL_MilliSec);
                    }

                    // Checked after every wake-up, so the Set issued by Dispose ends the thread
                    // before any further cleanup runs.
                    if (m_CleanUpStopped)
                    {
                        return;
                    }

                    options = CleanUpOptions.None;
                    var now = DateTimeOffset.Now;

                    // MinCleanUpIntervalSec comes from the module configuration in seconds and is
                    // converted to milliseconds here; because the thread wakes only on a trigger
                    // or a timeout, the memory check runs at the first wake-up after that
                    // interval.
                    if (now.Subtract(lastMemoryCheck).TotalMilliseconds >= RawFileServerCoreModule.Configuration.MinCleanUpIntervalSec * 1000)
                    {
                        options |= CleanUpOptions.CheckMemoryUsage;
                    }

                    // Handle expiry uses the fixed 25-second interval; after a plain timeout it is
                    // normally due, because the wait itself lasted that long.
                    if (now.Subtract(lastHandleCheck).TotalMilliseconds >= CLEANUP_INTERVAL_MilliSec)
                    {
                        options |= CleanUpOptions.CloseExpiredHandles;
                    }
                }
                while (options == CleanUpOptions.None);

                try
                {
                    s_Log.DebugFormat("starting cleanup {0}", options);

                    // PerformanceTimer measures the cleanup run under the datasource name and
                    // reports through this class's logger when it is disposed.
                    using (var timer = new Mivotor.Chromeleon.Data.Common.PerformanceTimer("CleanUp", Name, s_Log))
                    {
                        CleanUpInternal(options);
                    }
                }
                catch (Exception exception)
                {
                    // A failing cleanup is logged with the current stack trace and the loop
                    // continues, so one error does not stop later cleanups.
                    s_Log.Error(exception.ExtendedMessage(Environment.StackTrace));
                }
                finally
                {
                    // The timestamps advance in finally, so a cleanup that failed is not retried
                    // until its interval has passed again.
                    if ((options & CleanUpOptions.CloseExpiredHandles) != 0)
                    {
                        lastHandleCheck = DateTimeOffset.Now;
                    }
                    if ((options & CleanUpOptions.CheckMemoryUsage) != 0)
                    {
                        lastMemoryCheck = DateTimeOffset.Now;
                    }
                }
            }
        }

        private void CleanUpInternal(CleanUpOptions options)
        {
            // Expired transactions are cleaned only when handle expiry is due; the entity cache
            // runs on every pass and receives the full option set to decide what it releases.
            if ((options & CleanUpOptions.CloseExpiredHandles) != 0)
            {
                Transactions.CleanUp();
            }

            OpenEntities.CleanUp(options);
        }

        internal void TriggerCleanUp()
        {
            try
            {
                // Wakes the worker at most once; whether any work then runs depends on the
                // interval checks in CleanUpWorker. Errors such as a disposed handle after Dispose
                // are logged and swallowed, so the MS request methods that call this never fail
                // because of it.
                m_CleanUpTrigger.Set();
            }
            catch (Exception e)
            {
                s_Log.Error(string.Empty, e);
            }
        }

        /// <summary>
        /// Unknown file types are rejected and drive space is checked before anything is created.
        /// With ReserveOnly, the location manager only reserves an id and a path, which are
        /// returned without a stream or a transaction, so TransactionId is left unset. Otherwise
        /// the file is created, its stream is handed to a new entity, and the entity joins the
        /// transaction named by the command (or a new one), whose id is returned.
        /// </summary>
        public CreateFileResult CreateFile(CreateFileCommand command)
        {
            var ret = new CreateFileResult();

            CheckNotNull(command, "command");

            if (command.FileType == FileIdentification.FileType.Unknown)
            {
                throw new ArgumentException(Resources.ERR_UNKNOWN_FILE_TYPE);
            }

            CheckDriveSpace();

            if (command.ReserveOnly)
            {
                FileIdentification id;
                string location;
                LocationManager.ReserveNewFile(command.FileType, command.TypeEx, out id, out location);
                ret.NewFile = id;
                ret.Location = location;
            }
            else
            {
                FileIdentification id;
                FileStream stream;
                LocationManager.CreateNewFile(command.FileType, command.TypeEx, command.CopiedId, out id, out stream);
                DatasourceTransaction transaction = Transactions.GetOrCreateTransaction(command.TransactionId);
                using (var handle = OpenEntities.CreateEntity(id, stream))
                {
                    var entity = handle.Entity;
                    // Transaction first, then entity: this is the lock order AddFileData,
                    // AddSpectra and DeleteFile also keep.
                    lock (transaction.SyncObject)
                    {
                        lock (entity.SyncObject)
                        {
                            entity.CopiedId = command.CopiedId;
                            transaction.Add(handle);
                            ret.NewFile = id;
                            ret.TransactionId = transaction.Id;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens the per-item lock file, creating it if needed, read-only and with only
        /// FileShare.Delete, retrying as the command specifies. Other attempts to open the file for
        /// reading or writing fail until the returned ReplicationLock releases it. Ownership of the
        /// stream passes to the ReplicationLock. Any failure is logged and rethrown as
        /// ReplicationLockException naming the item.
        /// </summary>
        public ReplicationLock AcquireReplicationLock(AcquireReplicationLockCommand command)
        {
            CheckNotNull(command, "command");

            try
            {
                var tempName = LocationManager.GetOrCreateReplicationLockPath(command.ItemId);
                var stream = ReplicationHelper.WaitForFile(tempName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Delete, command.Retries, command.RetryWait);

                return new ReplicationLock(tempName, stream);
            }
            catch (Exception ex)
            {
                // Should normally not happen
                s_Log.Warn(String.Format("Failed to acquire replication lock for: '{0}'", command.ItemId), ex);
                throw new ReplicationLockException(String.Format(Resources.ErrorReplicationLockAcquire, command.ItemId), ex);
            }
        }

        private TempIndexEntry GetEntryInformation(byte[] entry)
        {
            // Decodes one 12-byte index entry in the machine's byte order through BitConverter:
            // bytes 0 to 7 give the position and bytes 8 to 11 the length; null input or any other
            // length is rejected.
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            if (entry.Length != TempIndexEntrySize)
            {
                throw new ArgumentException("entry");
            }
            var tempEntry = new TempIndexEntry
                {
                    Position = BitConverter.ToInt64(entry, 0),
                    Length = BitConverter.ToInt32(entry, TempIndexEntryPositionSize)
                };
            
            return tempEntry;
        }

        private byte[] GetEntryData(long position, int length)
        {
            // This is the reverse of GetEntryInformation: the position bytes go at offset 0 and
            // the length bytes at offset 8. For example, position 150 and length 50 produce an
            // entry that decodes back to 150 and 50.
            byte[] entry = new byte[TempIndexEntrySize];
            byte[] pos = BitConverter.GetBytes(position);
            byte[] len = BitConverter.GetBytes(length);

            Buffer.BlockCopy(pos, 0, entry, 0, pos.Length);
            Buffer.BlockCopy(len, 0, entry, pos.Length, len.Length);

            return entry;
        }

        public GetTempSpectraResult GetTempSpectra(GetTempSpectraCommand command)
        {
            // Returns up to NumberOfSpectra deserialized spectra from the temp data file, starting
            // at StartIndex and using the index to find each record. When the location manager
            // knows no temp spectra files for this item, package and raw file, Data keeps the
            // result's default. Both files are opened through WaitForFile with FileShare.None, so
            // no other stream can open them while they are read.
            CheckNotNull(command, "command");
            CheckDriveSpace();

            string tempFile;
            string tempIndexFile;
            var ret = new GetTempSpectraResult();

            if (LocationManager.TryGetTempSpectraFilePaths(command.ItemId, command.TransactionPackageId, command.RawFileId, out tempFile, out tempIndexFile))
            {
                // Read index file
                using (FileStream indexStream = ReplicationHelper.WaitForFile(tempIndexFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, System.IO.FileShare.None))
                {
                    // The entry count comes from the index size; a partial trailing entry is
                    // dropped by the integer division, so 40 bytes give 3 entries.
                    long indexLength = indexStream.Length / TempIndexEntrySize;

                    // Index length 0 would lead to an empty list
                    // index length smaller than start index is different to index length == start index!
                    if (indexLength < command.StartIndex)
                    {
                        s_Log.WarnFormat("Start index: {0} is larger than the current index length: {1}", command.StartIndex, indexLength);
                        throw new InvalidOperationException();
                    }
                    List<TempIndexEntry> tempEntries = new List<TempIndexEntry>();

                    // Reading stops at the end of the index or after NumberOfSpectra entries.
                    // Example: with 5 entries, StartIndex 1 and NumberOfSpectra 2 read entries 1
                    // and 2, while StartIndex 5 reads none and returns an empty array.
                    for (int entryCount = command.StartIndex; entryCount < indexLength; entryCount++)
                    { 
                        if (entryCount >= command.StartIndex + command.NumberOfSpectra)
                        {
                            break;
                        }
                        int entryPosition = entryCount * TempIndexEntrySize;
                        // Each entry is found by seeking to its slot, so a read does not depend on
                        // where the previous one left the stream.
                        indexStream.Position = entryPosition;
                        var buffer = new byte[TempIndexEntrySize];
                        var read = indexStream.Read(buffer, 0, buffer.Length);
                        if (read != buffer.Length)
                        {
                            throw new InvalidOperationException("Temp spectrum index file corrupt");
                        }
                        var entryInformation = GetEntryInformation(buffer);
                        tempEntries.Add(entryInformation);
                    }

                    List<FileSpectrumData> tempData = new List<FileSpectrumData>();
                    using (FileStream dataStream = ReplicationHelper.WaitForFile(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, System.IO.FileShare.None))
                    {
                        foreach (TempIndexEntry entry in tempEntries)
                        {
                            // A record that runs past the end of the data file means the two files
                            // disagree; the request fails instead of returning a cut-off spectrum.
                            if (dataStream.Length < entry.Position + entry.Length)
                            {
                                throw new InvalidOperationException("Temp spectrum data file corrupt");
                            }
                            dataStream.Position = entry.Position;
                            var dataEntry = new byte[entry.Length];
                            var read = dataStream.Read(dataEntry, 0, dataEntry.Length);
                            if (read != dataEntry.Length)
                            {
                                throw new InvalidOperationException("Temp spectrum data file corrupt");
                            }
                            // Each record is deserialized from its own buffer, so a short or long
                            // record cannot read into its neighbour.
                            using (var serializationStream = new MemoryStream(dataEntry))
                            {
                                serializationStream.Position = 0;
                                var deserialized = ProtoBufImpl.Deserialize<FileSpectrumData>(serializationStream);
                                tempData.Add(deserialized);
                            }
                        }
                    }
                    // Data is set only after every record has been read; corruption anywhere
                    // throws, and no partial list is returned.
                    ret.Data = tempData.ToArray();
                }
            }
            return ret;
        }

        public AddTempSpectraResult AddTempSpectra(AddTempSpectraCommand command)
        {
            // Writes the given spectra into the temp spectra files from StartIndex on, replacing
            // that entry and every later one, and truncates both files after the new end. The
            // location manager creates the paths if needed and WaitForFile creates the files, so
            // both files exist even when Data is empty. Returns the two paths.
            CheckNotNull(command, "command");
            CheckNotNull(command.Data, "command");
            CheckDriveSpace();
            
            // Create an empty temp file. This is required if no spectra are added otherwise some clients have nothing to download
            string tempFile;
            string tempIndexFile;
            LocationManager.GetOrCreateTempSpectraPaths(command.ItemId, command.TransactionPackageId, command.RawFileId, out tempFile, out tempIndexFile);

            using (FileStream indexStream = ReplicationHelper.WaitForFile(tempIndexFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, System.IO.FileShare.None))
            {
                long indexLength = indexStream.Length / TempIndexEntrySize;

                // Index length 0 would lead to an empty list
                // index length smaller than start index is different to index length == start index!
                if (indexLength < command.StartIndex)
                {
                    s_Log.WarnFormat("Start index: {0} is larger than the current index length: {1}", command.StartIndex, indexLength);
                    throw new InvalidOperationException();
                }

                // Get last position
                Int64 lastPosition = 0;
                // The data write position is the end of entry StartIndex - 1, or 0 when StartIndex
                // is 0 or the index is empty. Example: entries (0,100), (100,50), (150,70) with
                // StartIndex 2 give 150, so the third spectrum and everything after it is
                // overwritten.
                if (indexLength > 0)
                {
                    // Position/end in data file - length refers to last entry
                    if (command.StartIndex == 0)
                    {
                        lastPosition = 0;
                    }
                    else
                    {
                        int startIndex = command.StartIndex > 0 ? command.StartIndex - 1: 0;
                        // Reading entry StartIndex - 1 leaves the index stream at StartIndex * 12,
                        // which is exactly where the new entries are written below; for StartIndex
                        // 0 the stream stays at 0.
                        indexStream.Position = startIndex * TempIndexEntrySize;
                        byte[] buffer = new byte[TempIndexEntrySize];
                        var read = indexStream.Read(buffer, 0, TempIndexEntrySize);
                        if (read != TempIndexEntrySize)
                        {
                            throw new InvalidOperationException("index file corrupt");
                        }
                        var indexEntry = GetEntryInformation(buffer);
                        lastPosition = indexEntry.Position + indexEntry.Length;
                    }
                }

                List<byte[]> indexEntries = new List<byte[]>();
                using (var dataFileStream = ReplicationHelper.WaitForFile(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, System.IO.FileShare.None))
                {
                    dataFileStream.Position = lastPosition;
                    foreach (var item in command.Data)
                    {
                        // Serialize into binary stream and get bytes
                        using (var dataStream = new MemoryStream())
                        {
                            // Each spectrum is serialized with ProtoBuf into a buffer first, so
                            // its byte length is known before the index entry is built.
                            ProtoBufImpl.Serialize(dataStream, item);
                            var bytes = dataStream.ToArray();
                            var position = dataFileStream.Position;
                            var length = bytes.Length;
                            dataFileStream.Write(bytes, 0, bytes.Length);
                            var indexEntry = GetEntryData(position, length);
                            indexEntries.Add(indexEntry);
                        }
                    }

                    // Cuts off older records beyond the last one written, so stale bytes cannot be
                    // read as data.
                    dataFileStream.SetLength(dataFileStream.Position);
                }

                // Write out index
                foreach (var entry in indexEntries)
                {
                    // The index is written only after the data file is closed; when serializing or
                    // writing data throws, the index is left untouched.
                    indexStream.Write(entry, 0, TempIndexEntrySize);
                }

                // Drops index entries past the new last one. Continuing the example, three new
                // spectra written at StartIndex 2 leave five entries, a 60-byte index.
                indexStream.SetLength(indexStream.Position);
            }
            return new AddTempSpectraResult(tempFile, tempIndexFile);
        }

        public AddTempFileDataResult AddTempFileData(AddTempFileDataCommand command)
        {
            // Writes one chunk at StartPosition into the temp file and truncates the file right
            // after it, so a chunk sent again replaces everything from that position on.
            // StartPosition may equal the file length, which appends, but must not exceed it.
            // Example: a 1000-byte file with StartPosition 600 and 100 data bytes ends as a
            // 700-byte file.
            CheckNotNull(command, "command");
            CheckDriveSpace();

            string name = LocationManager.GetOrCreateTempFilePath(command.ItemId, command.TransactionPackageId, command.RawFileId);
            s_Log.DebugFormat("Write to: {0}", name);
            using (FileStream fileStream = ReplicationHelper.WaitForFile(name, FileMode.OpenOrCreate, FileAccess.ReadWrite, System.IO.FileShare.None))
            {
                if (fileStream.Length < command.StartPosition)
                {
                    s_Log.WarnFormat("Start position: {0} is larger than file length: {1}", command.StartPosition, fileStream.Length);
                    throw new InvalidOperationException();
                }
                fileStream.Position = command.StartPosition;
                fileStream.Write(command.Data, 0, command.Data.Length);
                fileStream.SetLength(fileStream.Position);
            }

            return new AddTempFileDataResult(name);
        }

        public GetTempFileDataResult GetTempFileData(GetTempFileDataCommand command)
        {
            // Reads at most MaxNumberOfBytes from StartPosition. A position beyond the end throws;
            // a position at the end yields an empty array. Example: a 1000-byte file,
            // StartPosition 900 and MaxNumberOfBytes 500 give 100 bytes. When no temp file is
            // known, Data keeps its default. There is no drive-space check, because nothing is
            // written.
            CheckNotNull(command, "command");
            var ret = new GetTempFileDataResult();

            string location;
            if (LocationManager.TryGetTempFilePath(command.ItemId, command.TransactionPackageId, command.RawFileId, out location))
            {
                byte[] buffer;
                long bytesRead;
                using (FileStream fileStream = ReplicationHelper.WaitForFile(location, FileMode.Open, FileAccess.Read, System.IO.FileShare.None))
                {
                    if (fileStream.Length < command.StartPosition)
                    {
                        s_Log.WarnFormat("Start position: {0} is larger than file length: {1}", command.StartPosition, fileStream.Length);
                        throw new InvalidOperationException();
                    }
                    fileStream.Position = command.StartPosition;
                    long remainingBytes = fileStream.Length - fileStream.Position;
                    buffer = new byte[Math.Min(command.MaxNumberOfBytes, remainingBytes)];
                    bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                }
                // Copies into an array sized to the bytes actually read, since Read may return
                // fewer bytes than requested.
                var resized = new byte[bytesRead];
                Array.Copy(buffer, resized, bytesRead);
                ret.Data = resized;
                
            }
            return ret;
        }

        public GetTempFileInformationResult GetTempFileInformation(GetTempFileInformationCommand command)
        {
            // Exists and FileLength come from opening the file itself; FileLocation is the path
            // produced by TryGetTempFilePath and is set even when that call reports false.
            CheckNotNull(command, "command");

            var result = new GetTempFileInformationResult();

            string location;
            if (LocationManager.TryGetTempFilePath(command.ItemId, command.TransactionPackageId, command.RawFileId, out location))
            {
                long fileLength;
                using (FileStream fileStream = ReplicationHelper.WaitForFile(location, FileMode.Open, FileAccess.Read, System.IO.FileShare.None))
                {
                    fileLength = fileStream.Length;
                }
                result.Information.Exists = true;
                result.Information.FileLength = fileLength;
            }
            else
            {
                result.Information.Exists = false;
            }
            result.Information.FileLocation = location;
            return result;
        }

        public GetTempSpectraInformationResult GetTempSpectraInformation(GetTempSpectraInformationCommand command)
        {
            // Reports the spectrum count, each spectrum's byte length taken from the index, and
            // the lengths of both files. The two locations are copied from the Try call even when
            // it reports false.
            CheckNotNull(command, "command");

            var result = new GetTempSpectraInformationResult();
            
            string tempFile;
            string tempIndexFile;
            if (LocationManager.TryGetTempSpectraFilePaths(command.ItemId, command.TransactionPackageId, command.RawFileId, out tempFile, out tempIndexFile))
            {
                result.Information.FilesExist = true;
                using (FileStream indexStream = ReplicationHelper.WaitForFile(tempIndexFile, FileMode.Open, FileAccess.Read, System.IO.FileShare.None))
                {
                    result.Information.IndexFileLength = indexStream.Length;
                    // The cast applies to Length before the division; a 36-byte index gives 3
                    // spectra.
                    result.Information.SpectrumCount = (int)indexStream.Length / TempIndexEntrySize;
                    
                    List<int> sizes = new List<int>();
                    for (int entryCount = 0; entryCount < result.Information.SpectrumCount; entryCount++)
                    {
                        int entryPosition = entryCount * InstalledDatasource.TempIndexEntrySize;
                        indexStream.Position = entryPosition;
                        byte[] buffer = new byte[InstalledDatasource.TempIndexEntrySize];
                        int read = indexStream.Read(buffer, 0, buffer.Length);
                        if (read != buffer.Length)
                        {
                            throw new InvalidOperationException("Temp spectra index file corrupt");
                        }
                        var entryInformation = GetEntryInformation(buffer);
                        sizes.Add(entryInformation.Length);
                    }
                    result.Information.SpectraSizes = sizes.ToArray();

                    // getting position of the end of the data file is not sufficient
                    // if a spectrum has been written, read, then deleted again and rewritten
                    // so we explicitely access the file and its size
                    using (FileStream dataStream = ReplicationHelper.WaitForFile(tempFile, FileMode.Open, FileAccess.Read, System.IO.FileShare.None))
                    {
                        result.Information.DataFileLength = dataStream.Length;
                    }
                }
            }
            else
            {
                result.Information.FilesExist = false;
            }
            result.Information.DataFileLocation = tempFile;
            result.Information.IndexFileLocation = tempIndexFile;
            return result;
        }

        public RemoveTempDataResult RemoveTempData(RemoveTempDataCommand command)
        {
            // An empty TransactionPackageId removes the whole temp folder of the item; otherwise
            // only that package's folder is removed. Directory.Delete is recursive and its errors
            // propagate. Successful stays false when no folder is known.
            CheckNotNull(command, "command");

            var result = new RemoveTempDataResult();

            String tempFolder;
            Boolean isRootFolder;
            if (command.TransactionPackageId == Guid.Empty)
            {
                isRootFolder = LocationManager.TryGetTempFolderPath(command.ItemId, out tempFolder);
            }
            else
            {
                isRootFolder = LocationManager.TryGetTempFolderPath(command.ItemId, command.TransactionPackageId, out tempFolder);
            }

            if (isRootFolder)
            {
                Directory.Delete(tempFolder, true);
                result.Successful = true;
                s_Log.InfoFormat("Temp raw file directory deleted: {0}", tempFolder);
            }
            return result;
        }
        
        /// <summary>
        /// (used by RawFileServerService)
        /// </summary>
        public FileInformation GetFileInfo(FileIdentification fileId, Guid transactionId, bool performRawFileVerification = true)
        {
            // Returns early, with only Exists set, when the file is missing. When the caller asks
            // for the stored hash, only RawFileHash is filled. Otherwise integrity is checked
            // against fileId.RawFileHash if requested, and size and item count are computed for
            // fileId.TypeEx as seen by the transaction.
            CheckNotNull(fileId, "fileId");

            var ret = new FileInformation();

            // check if the file exists
            ret.Exists = LocationManager.FileExists(fileId);

            s_Log.DebugFormat("GetFileInfo {0}, exists={1}", fileId.FileId, ret.Exists);

            // if the file doesnt exist return now
            if (!ret.Exists)
            {
                return ret;
            }

            // get the file and fetch all properties needed
            using (var handle = OpenEntities.GetOrOpenEntity(fileId))
            {
                var entity = handle.Entity;

                if (fileId.GetRawFileHash)
                {
                    ret.RawFileHash = entity.GetRawFileHash(IOBufferInformation.MD5HashSizeInBytes);
                }
                else
                {
                    // if we don't know the hash, check it now
                    ret.IntegrityCheckFailed = performRawFileVerification && !entity.VerifyFileIntegrity(fileId.RawFileHash, true);

                    int itemCount;
                    ret.Size = entity.GetSize(fileId.TypeEx, transactionId, out itemCount);
                    ret.ItemCount = itemCount;
                }
            }

            return ret;
        }

        public GetFileInformationResult GetFileInformation(GetFileInformationCommand command)
        {
            FileIdentification fileId = command.WhichFile;
            // Without a transaction id, Guid.Empty is passed on to the size query.
            Guid transactionId = command.TransactionId ?? Guid.Empty;

            var ret = new GetFileInformationResult();
            ret.WhichFile = fileId;

            // get file info
            ret.Location = LocationManager.GetFullFileName(fileId);
            // Location is resolved even for a missing file, so callers learn where the file was
            // expected.
            ret.FileExists = LocationManager.FileExists(fileId);

            // get the file and fetch all properties needed
            if (ret.FileExists)
            {
                using (var handle = OpenEntities.GetOrOpenEntity(fileId))
                {
                    var entity = handle.Entity;

                    if (fileId.GetRawFileHash)
                    {
                        ret.RawFileHash = entity.GetRawFileHash(IOBufferInformation.MD5HashSizeInBytes);
                    }
                    else
                    {

                        // if we don't know the hash, check it now
                        ret.FileIntegrityCheckFailed = command.PerformRawFileVerification &&
                                                       !entity.VerifyFileIntegrity(fileId.RawFileHash, true);

                        int itemCount;
                        ret.FileSize = entity.GetSize(fileId.TypeEx, transactionId, out itemCount);
                        ret.ItemCount = itemCount;
                    }
                }
            }

            return ret;
        }

        public GetSignalInformationResult GetSignalInformation(FileIdentification fileId,
                                                               Guid transactionId,
                                                               SignalFormats supportedFormats,
                                                               bool forceOriginal,
                                                               bool performRawFileVerification)
        {
            // Negotiates the signal format a client will read and records the outcome in the
            // current operation context. The agreement for the file is removed whenever the
            // original is delivered or nothing fits, and it is stored only when a transformation
            // is agreed. Unknown files get a fixed original format and NoTransformationAvailable.
            // Non-signal or formatless files report FileEmpty with size 0 and item count -1.
            // forceOriginal returns the stored format unchanged.
            CheckNotNull(fileId, "fileId");

            var result = new GetSignalInformationResult();

            // get the file and fetch all properties needed
            result.FileInformation = new FileInformation();

            result.FileInformation.Exists = LocationManager.FileExists(fileId);

            // if the file doesnt exist return now
            if (!result.FileInformation.Exists)
            {
                return result;
            }

            // remove all negotiations for this file which are invalid now (if server version
            // is not able to check if a dataformat is valid, we need to ask the client directly
            var currentFilesysAgreements = ServerOperationContext.Current.AgreedSignalTransformations;
            using (var handle = OpenEntities.GetOrOpenEntity(fileId))
            {
                var entity = handle.Entity;

                result.FileInformation.IntegrityCheckFailed = performRawFileVerification && !entity.VerifyFileIntegrity(fileId.RawFileHash, true);

                if (entity is UnknownFile)
                {
                    result.AgreedSignalFormat = null;
                    result.OriginalFormat = new SignalFormat(1, -3);
                    result.Result = FormatNegotiationResult.NoTransformationAvailable;

                    currentFilesysAgreements.Remove(fileId);

                    int itemCount;
                    result.FileInformation.Size = entity.GetSize(fileId.TypeEx, transactionId, out itemCount);
                    result.FileInformation.ItemCount = itemCount;

                    return result;
                }

                var file = entity as SignalFile;
                if (file == null || file.Format == null)
                {
                    // if the file is not a signal file or valid image signal there is no signal format
                    // needed to read and return the information we need
                    result.AgreedSignalFormat = null;
                    result.OriginalFormat = null;
                    result.FileInformation.Size = 0L;
                    result.FileInformation.ItemCount = -1;
                    result.Result = FormatNegotiationResult.FileEmpty;

                    currentFilesysAgreements.Remove(fileId);

                    return result;
                }

                // get information from file
                SignalFormat srcFormat = file.Format;
                result.OriginalFormat = srcFormat;

                // set target format = src format
                // and return if forceOriginal is set
                if (forceOriginal)
                {
                    result.AgreedSignalFormat = srcFormat;
                    result.Result = FormatNegotiationResult.OriginalRequested;

                    currentFilesysAgreements.Remove(fileId);

                    int itemCount;
                    result.FileInformation.Size = file.GetSize(fileId.TypeEx, transactionId, out itemCount);
                    result.FileInformation.ItemCount = itemCount;

                    return result;
                }

                // find a target format, we use the following rules:
                // - if original format uses DiffToTime, use ContentBinary instead
                // - if original format uses any other encoding, use the firstmatching valid transformation
                SignalFormat targetFormat;
                if (srcFormat.Encoding == -1
                    && supportedFormats.Encodings.Contains(1))
                {
                    targetFormat = new SignalFormat(srcFormat.HeaderMainVersion, 1, 0);
                }
                else
                {
                    // SelectTargetEncoding chooses from the client's supported encodings; a null
                    // result means nothing usable was found.
                    targetFormat = SignalStreamConverter.SelectTargetEncoding(supportedFormats, srcFormat);
                }

                // check whether a target format was found
                if (targetFormat != null)
                {
                    result.AgreedSignalFormat = targetFormat;
                    // A target equal to the source needs no conversion, so any earlier agreement
                    // is dropped instead of being stored.
                    if (result.OriginalFormat.Equals(result.AgreedSignalFormat))
                    {
                        result.Result = FormatNegotiationResult.Original;

                        // is there an agreement for this file id?
                        currentFilesysAgreements.Remove(fileId);
                    }
                    else
                    {
                        // The agreement is stored under the file id and replaces any earlier one
                        // for that file.
                        result.Result = FormatNegotiationResult.Transformed;

                        // is there an agreement change for this file id?
                        currentFilesysAgreements[fileId] = targetFormat;
                    }
                }
                else
                {
                    result.AgreedSignalFormat = null;
                    result.Result = FormatNegotiationResult.NoTransformationAvailable;

                    // is there an agreement for this file id?
                    currentFilesysAgreements.Remove(fileId);
                }

                int itemCount1;
                // get filesize/itemcount for this datafile
                result.FileInformation.Size = file.GetSize(fileId.TypeEx, transactionId, out itemCount1);
                result.FileInformation.ItemCount = itemCount1;
            }

            return result;
        }        

        /// <summary>
        /// reads data in the native format
        /// </summary>
        public byte[] GetFileData(FileIdentification fileId, long startPosition, long maxNumberOfBytes, Guid transactionId)
        {
            // Reads up to maxNumberOfBytes from startPosition of the stored bytes for
            // fileId.TypeEx, as seen by the given transaction; the entity's own lock is not taken.
            CheckNotNull(fileId, "fileId");

            // MSRawFile not locked as this is causing problems with concurrent access
            using (var handle = OpenEntities.GetOrOpenEntity(fileId))
            {
                var entity = handle.Entity;
                return entity.GetFileData(fileId.TypeEx, startPosition, maxNumberOfBytes, transactionId);
            }
        }

        /// <summary>
        /// write data in the native format
        /// </summary>
        public virtual void AddFileData(FileIdentification fileId, byte[] data, ref Guid transactionId)
        {
            // Wraps the array in a MemoryStream and calls the stream overload, so both entry
            // points share the same transaction and locking logic.
            var ms = new MemoryStream(data);
            AddFileData(fileId, ms, ref transactionId);
        }

        /// <summary>
        /// Checks drive space, joins the file's entity to the transaction named by transactionId
        /// (or a new one), and appends dataStream to the part selected by TypeEx. Raw files are
        /// opened by passing the stream to the entity cache; other types use the plain lookup. On
        /// return, transactionId holds the id of the transaction that was used.
        /// </summary>
        public virtual void AddFileData(FileIdentification fileId, Stream dataStream, ref Guid transactionId)
        {
            CheckNotNull(fileId, "fileId");

            CheckDriveSpace();

            var transaction = Transactions.GetOrCreateTransaction(transactionId);
            EntityHandle posRef;
            if (fileId.Type == FileIdentification.FileType.RawFile)
            {
                posRef = OpenEntities.GetOrOpenRawFileEntity(fileId, dataStream);
            }
            else
            {
                posRef = OpenEntities.GetOrOpenEntity(fileId);
            }
            FileEntity file = posRef.Entity;

            // get the file and add the data
            // use use the transaction as outer lock to avoid lock order violation because of alternating
            // lock ()
            // {
            //   lock(entity)
            // }
            // and
            // lock (entity)
            // {
            //   lock (transaction)
            //
            // }
            using (posRef)
            {
                lock (transaction.SyncObject)
                {
                    lock (file.SyncObject)
                    {
                        transaction.Add(posRef);
                        file.AddRawData(fileId.TypeEx, dataStream);
                    }
                }
                // Written back through ref after both locks are released.
                transactionId = transaction.Id;
            }
        }

        /// <summary>
        /// reads spectra data for a specific index range (including indexTo)
        /// </summary>
        public FileSpectrumData[] GetSpectraByIndexRange(FileIdentification fileId, int indexFrom, int indexTo, Guid transactionId)
        {
            // The entity is cast to SpectraFieldFile, so requesting a file of another type throws
            // InvalidCastException; the three spectrum readers below share this pattern.
            CheckNotNull(fileId, "fileId");

            using (var handle = OpenEntities.GetOrOpenEntity(fileId))
            {
                var spectrumFile = (SpectraFieldFile)handle.Entity;
                FileSpectrumData[] ret = spectrumFile.GetSpectraByIndexRange(indexFrom, indexTo, transactionId);
                return ret;
            }
        }

        /// <summary>
        /// reads spectra data for a specific range of retention times (including timeTo)
        /// </summary>
        public FileSpectrumData[] GetSpectraByRetentionTimeRange(FileIdentification fileId, double timeFrom, double timeTo, Guid transactionId)
        {
            CheckNotNull(fileId, "fileId");

            using (var handle = OpenEntities.GetOrOpenEntity(fileId))
            {
                var spectrumFile = (SpectraFieldFile)handle.Entity;
                FileSpectrumData[] ret = spectrumFile.GetSpectraByRetentionTimeRange(timeFrom, timeTo, transactionId);
                return ret;
            }
        }

        /// <summary>
        /// reads spectra data for a specific list of indexes
        /// </summary>
        public FileSpectrumData[] GetSpectraByIndexes(FileIdentification fileId, int[] indices, Guid transactionId)
        {
            CheckNotNull(fileId, "fileId");

            using (var handle = OpenEntities.GetOrOpenEntity(fileId))
            {
                var spectrumFile = (SpectraFieldFile)handle.Entity;
                FileSpectrumData[] ret = spectrumFile.GetSpectraByIndexes(indices, transactionId);
                return ret;
            }
        }

        /// <summary>
        /// write data: spectras comming from MSFileReader class for the moment
        /// </summary>
        public void AddSpectra(FileIdentification fileId, FileSpectrumData[] spectrumData, ref Guid transactionId)
        {
            CheckNotNull(fileId, "fileId");

            // Drive space is checked before the file is opened; the spectra are appended through
            // the entity, and the transaction id flows back through ref as in AddFileData.
            CheckDriveSpace();

            var transaction = Transactions.GetOrCreateTransaction(transactionId);

            using (var posRef = OpenEntities.GetOrOpenEntity(fileId))
            {
                var file = (SpectraFieldFile)posRef.Entity;
                // use use the transaction as outer lock to avoid lock order violation because of alternating
                // lock ()
                // {
                //   lock(entity)
                // }
                // and
                // lock (entity)
                // {
                //   lock (transaction)
                //
                // }
                lock (transaction.SyncObject)
                {
                    lock (file.SyncObject)
                    {
                        transaction.Add(posRef);
                        file.AppendSpectraToFile(spectrumData);
                    }
                }

                transactionId = transaction.Id;
            }
        }

        /// <summary>
        /// get Spectra Information
        /// </summary>
        public GetSpectraInformationResult GetSpectraInformation(GetSpectraInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");

            var ret = new GetSpectraInformationResult();
            ret.WhichFile = command.WhichFile;

            Guid transactionId = command.TransactionId ?? Guid.Empty;

            // always hit file for the uncommitted data !
            bool forceDirty = !command.TransactionId.HasValue;
            // The flag lives on the per-operation context and affects the reads below in this same
            // operation; with a transaction id it is set to false.
            ServerOperationContext.Current.ForceDirty = forceDirty;

            // open entity
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var spectrumFile = (SpectraFieldFile)handle.Entity;

                // Count, retention times and sizes are read under one entity lock, so they
                // describe the same state of the file.
                lock (spectrumFile.SyncObject)
                {
                    ret.SpectraCount = spectrumFile.GetSpectraCount(transactionId);

                    // read retention times
                    if (command.GetRetentionTimes)
                    {
                        ret.RetentionTimes = spectrumFile.GetSpectraRetentionTimes(command.SpectrumIndexFrom,
                                                                                   command.SpectrumIndexTo,
                                                                                   transactionId);
                    }

                    // the indexfrom,indexto specification will be ignored if getting spectra sizes
                    // for raw Files
                    if (command.GetSpectraSizes)
                    {
                        ret.SpectraSizes = spectrumFile.GetSpectraSizes(command.SpectrumIndexFrom,
                                                                        command.SpectrumIndexTo,
                                                                        transactionId);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// delete an existing file
        /// </summary>
        public DeleteFileResult DeleteFile(DeleteFileCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");

            // A missing file is reported with its full path. The file is not removed here: the
            // entity is flagged Deleted and gets the command's CopiedId inside the transaction,
            // and the returned transaction id lets the caller finish it.
            if (!LocationManager.FileExists(command.WhichFile))
            {
                string path = LocationManager.GetFullFileName(command.WhichFile);
                var message = string.Format(CultureInfo.CurrentCulture, Resources.ERR_FILE_NOT_FOUND_1, path);
                throw new FileNotFoundException(message, path);
            }

            // add the new (deleted) file to the transaction object
            var transaction = Transactions.GetOrCreateTransaction(command.TransactionId);

            // open fileentity for the file, if it is already open (as it should be) we then use the already
            // opened instance, if not we open the file
            FileEntity entity;
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                entity = handle.Entity;
                // use use the transaction as outer lock to avoid lock order violation because of alternating
                // lock ()
                // {
                //   lock(entity)
                // }
                // and
                // lock (entity)
                // {
                //   lock (transaction)
                //
                // }
                lock (transaction.SyncObject)
                {
                    lock (entity.SyncObject)
                    {
                        entity.CopiedId = command.CopiedId;
                        transaction.Add(handle);
                        // set the deleted flag
                        entity.Deleted = true;
                    }
                }
            }
            
            return new DeleteFileResult { WhichFile = command.WhichFile, TransactionId = transaction.Id };
        }

        public GetDatasourceInformationResult GetDatasourceInformation(GetDatasourceInformationCommand command)
        {
            var ret = new GetDatasourceInformationResult();
            ret.Datasource = Name;
            ret.DatasourceIsInstalled = true;
            ret.DiscoveryInformation = DiscoveryInformation;
            // Drive space is read only when requested, because reading the property may query the
            // disk.
            if (command.IncludeDriveSpace)
            {
                ret.AvailableDriveSpace = AvailableDriveSpace;
            }
            return ret;
        }

        public FinishTransactionResult FinishTransaction(FinishTransactionCommand command)
        {
            var ret = new FinishTransactionResult();

            ret.TransactionId = command.TransactionId;
            // Commit takes precedence when both flags are set, and the Rollback flag is handed to
            // Commit; with neither flag nothing happens and both result flags stay false.
            if (command.Commit)
            {
                Transactions.Commit(command.TransactionId, command.Rollback);
                ret.Committed = true;
            }
            else if (command.Rollback)
            {
                Transactions.Rollback(command.TransactionId);
                ret.RolledBack = true;
            }

            return ret;
        }

        public GetDataHashResult GetDataHash(GetDataHashCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (command.WhichFile == null)
            {
                throw new ArgumentException();
            }

            if (command.HashAlgorithm == ItemHashAlgorithm.UnknownEnumValue && ServerOperationContext.Current.SessionData.ClientVersion >= new Version(7, 2, 5, 0))
            {
                throw new SignatureException(string.Format(CultureInfo.CurrentCulture, Resources.ERR_HASH_ALGORITHM_NOT_SUPPORTED, command.WhichFile, command.SubmitServerVersion));
            }
            if (command.HashOptions == ItemHashOptions.UnknownEnumValue)
            {
                throw new SignatureException(string.Format(CultureInfo.CurrentCulture, Resources.ERR_HASH_OPTION_NOT_SUPPORTED, command.WhichFile, command.SubmitServerVersion));
            }
            if (command.HashMethod == ItemHashMethod.UnknownEnumValue)
            {
                throw new SignatureException(string.Format(CultureInfo.CurrentCulture, Resources.ERR_HASH_METHOD_NOT_SUPPORTED, command.WhichFile, command.SubmitServerVersion));
            }
            if (command.WhichFile.Type == FileIdentification.FileType.RawFile && command.FileContentType == RawFileContentType.AuditTrail)
            {
                throw new SignatureException(string.Format(CultureInfo.CurrentCulture, Resources.ERR_HASH_CONTENT_TYPE_NOT_SUPPORTED, command.WhichFile, command.SubmitServerVersion));
            }

            byte[] hash;
            ItemHashMethod method;

            // calculate hash
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))            
            {
                var entity = handle.Entity;
                // The entity computes the hash and also reports the hash method it actually
                // needed, which is returned as NeededMethod.
                entity.ComputeHash(command.HashAlgorithm, command.HashOptions, command.HashMethod, command.SubmitServerVersion, command.IsVerifying, out hash, out method);
            }

            var ret = new GetDataHashResult
            {
                WhichFile = command.WhichFile,
                Hash = hash,
                NeededMethod = method
            };
            return ret;
        }

        /// <summary>
        /// the datavault only accepts filestreams, but the raw interpreter returns chunks of memory and we have
        /// to write it into a endless stream first, the preceeding method calls an overload to read the data
        /// from an filestream
        /// </summary>
        public virtual MSSignal ExtractSignal(ExtractSignalCommand command)
        {
            // Each MS request from here on opens the entity, casts it to MSRawFile, runs the
            // request and signals the cleanup thread while the handle is still held; a file of
            // another type throws InvalidCastException.
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractSignal(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public virtual IEnumerable<MSSignal> ExtractSignals(ExtractSignalsCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractSignals(command);
                TriggerCleanUp();
                return ret;
            }
        }

        /// <summary>
        /// command to extract average scan from a msrawfile
        /// </summary>
        public ExtractAverageScanResult ExtractAverageScan(ExtractAverageScanCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractAverageScan(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public ExtractScanResult ExtractScans(ExtractScanCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractScans(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public ExtractScanResult ExtractScansByFilter(ExtractScansByFilterCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractScansByFilter(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public NearestScanResult ExtractNearestScan(NearestScanCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractNearestScan(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public MSFileInformationResult GetMSFileInformation(MSFileInformationCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetFileInformation(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public GetTuneDataResult GetTuneData(GetTuneDataCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetTuneData(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public GetInstrumentMethodResult GetInstrumentMethod(GetInstrumentMethodCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetInstrumentMethod(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public GetInstrumentInformationResult GetInstrumentInformation(GetInstrumentInformationCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetInstrumentInformation(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public GetStatusLogResult GetStatusLog(GetStatusLogCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetStatusLog(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public SlimFileInformationResult GetSlimFileInformation(SlimFileInformationCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetSlimFileInformation(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public SlimInstrumentInformationResult GetSlimInstrumentInformation(SlimInstrumentInformationCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.GetSlimInstrumentInformation(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public LatestScanResult ExtractLatestScan(LatestScanCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;
                var ret = file.ExtractLatestScan(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public ExtractScanStatisticsResult ExtractScanStatistics(ExtractScanStatisticsCommand command)
        {
            using (var handle = OpenEntities.GetOrOpenEntity(command.WhichFile))
            {
                var file = (MSRawFile)handle.Entity;

                var ret = file.ExtractScanStatistics(command);
                TriggerCleanUp();
                return ret;
            }
        }

        public IEnumerable<RawFileInformation> GetRawFileInformationList(List<FileIdentificationExtended> whichFiles)
        {
            // ToList examines every file now; entries for another datasource stay in the list with
            // InvalidFileIdentification instead of being skipped.
            return whichFiles.Select(GetRawFileInformation).ToList();
        }

        RawFileInformation GetRawFileInformation(FileIdentificationExtended whichFile)
        {
            var ret = new RawFileInformation(whichFile);
            // Ordinal, case-sensitive comparison of the datasource names.
            if (string.Compare(whichFile.Datasource, Name, StringComparison.Ordinal) == 0)
            {
                if (string.IsNullOrEmpty(FileSystemLocation))
                {
                    ret.ErrorCode = RawFileStatisticErrorCode.InvalidFileSystemLocation;
                }
                else
                {
                    // Uses the file system directly rather than the entity cache, so no entity is
                    // opened to gather these statistics.
                    var file = new FileInfo(LocationManager.GetFullFileName(whichFile.WhichFile));

                    if (!file.Exists)
                    {
                        ret.ErrorCode = RawFileStatisticErrorCode.FileNotExist;
                    }
                    else
                    {
                        ret.Exists = true;
                        ret.Size = file.Length;
                        ret.ErrorCode = RawFileStatisticErrorCode.None;
                        IncludeIndexFile(whichFile, ret, file);
                    }
                }
            }
            else
            {
                ret.ErrorCode = RawFileStatisticErrorCode.InvalidFileIdentification;
            }
            return ret;
        }

        private static void IncludeIndexFile(
            FileIdentificationExtended whichFile,
            RawFileInformation fileInformation,
            FileInfo mainFile)
        {
            // For spectra field files, the index file's length is added to the size. When the
            // index is missing, the entry still reports Exists, but with Size -1 and FileNotExist.
            // Example: a 1000-byte data file with a 120-byte index gives Size 1120.
            if (whichFile.Type == FileIdentification.FileType.SpectraField)
            {
                var indexFile = new FileInfo(SpectraFieldFile.FullIndexFileName(mainFile.FullName));
                if (indexFile.Exists)
                {
                    fileInformation.Size += indexFile.Length;
                }
                else
                {
                    fileInformation.Exists = true;
                    fileInformation.Size = -1;
                    fileInformation.ErrorCode = RawFileStatisticErrorCode.FileNotExist;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// free the thread and the wait handle
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Sets the stop flag and wakes the worker before disposing the event, so a waiting
            // worker normally leaves through the flag, while a worker that reaches the wait after
            // disposal leaves through ObjectDisposedException. Then transactions, entities and the
            // raw file cache are disposed, in that order.
            if (disposing)
            {
                m_CleanUpStopped = true;
                m_CleanUpTrigger.Set();

                // this causes sometimes ObjectDisposed exceptions in the cleanup thread
                m_CleanUpTrigger.Dispose();
                m_Transactions.Dispose();
                m_EntityCache.Dispose();
                m_RawFileCache.Dispose();
            }
        }

        #endregion

        #region helpers

        private static void CheckNotNull(object o, string name)
        {
            if (o == null)
            {
                throw new ArgumentNullException(name);
            }
        }
        private void CheckDriveSpace()
        {
            // Throws RawFileServerException with DiskFull below MinimumDriveSpace. If the disk
            // query has never succeeded, the cached value is 0 and every write is refused. The
            // message shows millions of bytes, so 50,000,000 free bytes appear as 50; the property
            // is read again for the message.
            if (AvailableDriveSpace < MinimumDriveSpace)
            {
                string message =
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ERR_LOW_DRIVE_SPACE,
                        AvailableDriveSpace / 1000000d); // mega bytes
                throw new RawFileServerException(message, RawFileServerException.DiskFull);
            }
        }

        #endregion

        /// <summary>
        /// NOTE: Only to be used in unit tests
        /// Use this method to execute cleanup explicitly, not from within a thread
        /// NOTE 2: Do not use, causes in some ci/unit tests race conditions during 
        /// destructions of threads and mutexes due to m_CleanUpTrigger.Dispose();
        /// </summary>
        internal void CleanUp_Unittest()
        {
            // Only the caller that swaps 0 to 1 runs the cleanup; a concurrent caller sees 1 and
            // returns at once. Both options are passed, so transactions and entities are cleaned
            // regardless of the worker's intervals.
            var previousState = Interlocked.Exchange(ref alreadyRunning, 1);
            if (previousState == 0)
            {
                try
                {
                    CleanUpInternal(CleanUpOptions.CheckMemoryUsage | CleanUpOptions.CloseExpiredHandles);
                }
                finally
                {
                    // Reset in finally, so a failing cleanup does not block later calls.
                    previousState = Interlocked.Exchange(ref alreadyRunning, 0);

                }
            }
        }

        /// <summary>
        /// Deactivate all references to the background thread
        /// </summary>
        internal void DeactivateCleanUpThreadForUnittests()
        {
            // Only sets the flag; the worker notices it at its next wake-up, up to the 25-second
            // wait later, and then exits.
            m_CleanUpStopped = true;
        }
    }
}
