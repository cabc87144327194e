using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.SharedStreams;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using log4net;
using BrimerelFisher.CommonCore.Data;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
    /// <summary>
    /// Represents a given data file, kept internally in the service backing store (and pass-thru
    /// copies in the user's Data folder when performing tasks).
    /// </summary>
    /// <remarks>
    /// There will be a base underlying RAW file, then overlaid with changes made locally since the last commit.
    /// </remarks>
    public abstract class FileEntity
    {
        protected readonly InstalledDatasource m_Datasource;

        protected bool RawFileHashNeedsUpdate { get; set; }
        protected bool RawFileHashHasChanged { get; set; }

        /// <summary>
        /// Gets the original RAW file that was opened (this is the original data file as
        /// captured from the instrument.  This file is not updated except to open, close, read or write data.
        /// </summary>
        protected internal CurrentlyOpenFile MainFile
        {
            get
            {
                return m_MainFile;
            }
        }

        protected InstalledDatasource Datasource
        {
            get
            {
                return this.m_Datasource;
            }
        }

        /// <summary>
        /// Gets FileIdentification for this file.
        /// </summary>
        public FileIdentification FileId
        {
            get { return m_FileId; }
        }

        /// <summary>
        /// If the file is being copied, this <see cref="Guid"/> identifies
        /// the source RAW file to speed up copying. Although the <see cref="Guid"/> is
        /// not presumed to be unique or even to be passed by the client (in order
        /// to preserve integrity of DataVault), when it is set, the RAW files with
        /// that file Id is a highly-likely match.
        /// </summary>
        public Guid CopiedId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the underlying RAW file was created (for writing) during one of the current transactions.
        /// </summary>
        internal bool Created
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating if the underlying RAW file has been appended during one of the current transactions.
        /// </summary>
        internal bool Appended
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating of the underlying file has been deleted during one of the current transactions
        /// (marked for deletion on commit).
        /// </summary>
        internal bool Deleted
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the transaction containing active changes for the underlying file.
        /// </summary>
        internal DatasourceTransaction Transaction
        {
            get; set;
        }

        internal const Int32 MD5HashSize = 16;

        #region Members
        /// <summary>
        /// Time of the last access to the file.
        /// </summary>
        private DateTimeOffset m_LastAccessed;

        /// <summary>
        /// Identifies the file (combination of datasource, serial number and file name/ID/type.
        /// </summary>
        private readonly FileIdentification m_FileId;

        /// <summary>
        /// Tracks how many threads are currently using this file.
        /// </summary>
        public int AccessingThreads = 0;

        /// <summary>
        /// When the <see cref="Appended"/> flag is set to <c>true</c>, we store the length that the file was
        /// when we encountered an <see cref="AddRawData"/> call. In this way, when a <see cref="Rollback"/>
        /// is called, we will restore the file length to the value, as a proper implementation of rollback
        /// for append.
        /// </summary>
        protected internal Int64? m_CommittedLength;

        /// <summary>
        /// The currently open main file.
        /// </summary>
        private readonly CurrentlyOpenFile m_MainFile;

        /// <summary>
        /// Hash of the currently open RAW file.
        /// </summary>
        private byte[] m_InternalRawFileHash;


        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntity"/> class.
        /// </summary>
        /// <param name="datasource">The datasource.</param>
        /// <param name="file">The file.</param>
        /// <param name="fullName">The full file name (incl. path) of the file in the datasource backing store.</param>
        /// <param name="stream">The stream.</param>
        protected FileEntity(InstalledDatasource datasource, FileIdentification file, string fullName, FileStream stream = null)
        {
            Deleted = false;
            Appended = false;
            Created = false;
            m_Datasource = datasource;
            m_FileId = file;
            // A new entity has no hash yet, so the first GetRawFileHash call always computes one.
            RawFileHashNeedsUpdate = true;

            m_MainFile = new CurrentlyOpenFile(fullName);
            if (stream != null)
            {
                // Already opened, since it's a copy.
                MainFile.SetStream(stream);
            }
        }

        /// <summary>
        /// Guards the main file stream and the transaction fields; reads, appends, hashing and
        /// Close all lock on it.
        /// </summary>
        internal object SyncObject = new object();

        internal void Touch()
        {
            var sopCtx = ServerOperationContext.Current;
            // Inside a server operation the operation time is used, so all files touched by one
            // operation share one timestamp.
            m_LastAccessed = sopCtx != null ? sopCtx.OperationTime : DateTimeOffset.Now;
        }

        /// <summary>
        /// Checks to determine if the file hasn't been used in some time and can be swapped out.
        /// </summary>
        /// <param name="now"></param>
        /// <returns></returns>
        internal bool IsExpired(DateTimeOffset now)
        {
            // Files in transaction are always alive until it's committed or rolled back.
            if (Transaction != null)
                return false;

            // Note that this might not be the max duration of inactivity in the current operation, but
            // time since last activity (which is what we want for the closing to account for intermittent activity).
            return (now - m_LastAccessed).TotalSeconds >= 90;
        }

        /// <summary>
        /// Gets the last time this file was accessed, for server management purposes.
        /// </summary>
        internal DateTimeOffset LastAccessed
        {
            get { return m_LastAccessed; }
        }

        /// <summary>
        /// Used for inter-computer replication (commit to store on server)
        /// </summary>
        public virtual void PrepareCommit()
        {
            // Commit is allowed only inside a transaction; the data is flushed first so the commit
            // sees every appended byte.
            if (Transaction == null)
            {
                throw new InvalidOperationException(Resources.ERR_FILE_NOT_IN_TRANSACTION);
            }

            MainFile.Flush();
            if (Deleted)
            {
                // A deleted file is closed here and physically removed only in FinalizeCommit.
                MainFile.Close();
            }
        }

        // Close the files, just for the shutdown.
        internal virtual void Close()
        {
            lock (this.SyncObject)
            {
                MainFile.Close();
            }
        }

        /// <summary>
        /// Used for server event notification
        /// </summary>
        /// <remarks>Notifications do not have a server commit action</remarks>
        public virtual void FinalizeCommit()
        {
            if (Deleted)
            {
                // Raw file deleted, check if we can move it to the cache, else just delete it
                if (m_Datasource.RawFileCache.UseRawFileCache && CopiedId != Guid.Empty)
                {
                    if (!m_Datasource.RawFileCache.MoveToCache(CopiedId, MainFile.FullName, null))
                    {
                        MainFile.Delete();
                    }
                }
                else
                {
                    MainFile.Delete();
                }
            }

            // A file created in this session is dropped from the LRU entry so the next request
            // treats it as new.
            if (Created && m_Datasource.RawFileCache.UseRawFileCache && CopiedId != Guid.Empty)
            {
                // Was created in this session, inorder to not mess up the LRU queue
                // remove it from the queue and treat it as a new file next time the raw file is requested
                m_Datasource.RawFileCache.UpdateCacheEntry(CopiedId, null);
            }

            Created = false;
            Appended = false;
            m_CommittedLength = null;
            Deleted = false;
        }

        /// <summary>
        /// Used for server rollback
        /// </summary>
        public virtual void Rollback()
        {
            // If the raw file was appended to then revert to the pre-append length
            if (Appended && !Created && m_CommittedLength != null)
            {
                if (MainFile.Length != m_CommittedLength)
                    MainFile.SetLength(m_CommittedLength.Value);
            }
            m_CommittedLength = null;

            // If the raw file was created then revert it to not existing
            if (Created)
            {
                MainFile.Delete();
            }
            Created = false;
            Appended = false;
            Deleted = false;
        }

        public virtual byte[] GetFileData(FileIdentification.FileTypeEx requestedFileTypeEx, long startPosition, long maxNumberOfBytes, Guid transactionId)
        {
            byte[] bytes;

            lock (this.SyncObject)
            {
                // If file is in transaction and the request is from the current transaction then we deliver the normal length
                // otherwise, the file data cannot go past the committed length
                var stream = this.ClipMainStream(transactionId);

                bytes = GetFileDataCore(stream, startPosition, maxNumberOfBytes);
            }

            return bytes;
        }

        /// <summary>
        /// Common code for clipped file reading.
        /// </summary>
        /// <returns></returns>
        protected static Byte[] GetFileDataCore(Stream stream, Int64 startPosition, Int64 maxNumberOfBytes)
        {
            Int64 streamSize = stream.Length;

            Byte[] bytes;
            Int64 numBytesAvailableInFile = streamSize - startPosition;
            // A start at or beyond the end gives an empty array, not an error.
            if (numBytesAvailableInFile <= 0)
            {
                bytes = new Byte[0];
            }
            else
            {
                // Example: a 100-byte stream read from 90 with a maximum of 50 gives 10 bytes.
                Int64 bytesToRead = Math.Min(numBytesAvailableInFile, maxNumberOfBytes);
                bytes = new byte[bytesToRead];

                stream.Seek(startPosition, SeekOrigin.Begin);
                // The read can return fewer bytes than requested, and that count is not checked;
                // any unread bytes stay zero. The int cast needs the chunk to be under 2 GB.
                stream.Read(bytes, 0, (int)bytesToRead);
            }
            return bytes;
        }

        protected System.IO.Stream ClipMainStream(Guid transactionId)
        {
            // Readers from other transactions only see the committed length, unless the current
            // operation forces dirty reads.
            if (!ServerOperationContext.Current.ForceDirty && Transaction != null && transactionId != Transaction.Id
                && this.Appended && this.m_CommittedLength != null)
            {
                var stream = this.MainFile.GetOrOpen();

                // Seek the beginning.
                stream.Position = 0;

                return new SubStream( stream, this.m_CommittedLength.Value );
        }

            return this.MainFile.GetOrOpen();
        }

        public virtual long GetSize(FileIdentification.FileTypeEx requestedFileTypeEx, Guid transactionId, out int itemCount)
        {
            itemCount = -1;

            lock (this.SyncObject)
            {
                // If file is in transaction and the request is from the current transaction then we deliver the normal length
                // otherwise, the file data cannot go past the committed length
                if (!ServerOperationContext.Current.ForceDirty && Transaction != null && transactionId != Transaction.Id
                    && this.Appended && this.m_CommittedLength != null)
                    return this.m_CommittedLength.Value;
                else
                    return this.MainFile.Length;
            }
        }

        /// <summary>
        /// Append a chunk of data at the end of this file.
        /// </summary>
        /// <param name="fileTypeEx">The extended type of the file being appended</param>
        /// <param name="dataStream">The complete data stream to append at the end of this file.</param>
        /// <remarks>This should only be called from the server.</remarks>
        public virtual void AddRawData(FileIdentification.FileTypeEx fileTypeEx, Stream dataStream)
        {
            lock (this.SyncObject)
            {
                RawFileHashNeedsUpdate = true;
                // Only the first append in a transaction records the committed length; later
                // appends keep it so rollback returns to the pre-transaction size.
                if (!Appended)
                {
                    m_CommittedLength = MainFile.Length;
                    Appended = true;
                }

                // Seek the stream at the end of the file
                var fileStream = MainFile.GetOrOpen();
                fileStream.Seek(0, SeekOrigin.End);
                // The whole data stream is always copied from its start, whatever its current
                // position.
                dataStream.Seek(0, SeekOrigin.Begin);
                dataStream.CopyTo(fileStream);
                fileStream.Flush();
            }
        }

        /// <summary>
        /// Compute the hash of the file in the data folder and return it
        /// </summary>
        /// <param name="size">Size of the hash (16 to generate MD5, and other to generate SHA-256) (default:16)</param>
        /// <returns>Byte hash contained by this <see cref="FileEntity"/>; otherwise, <see langword="null"/>.</returns>
        public byte[] GetRawFileHash(Int32 size = MD5HashSize)
        {
            lock (this.SyncObject)
            {
                // The hash is recomputed after a change or when a different algorithm size is
                // requested (16 means MD5, anything else SHA-256).
                if (RawFileHashNeedsUpdate || m_InternalRawFileHash != null && m_InternalRawFileHash.Length != size)
                {
                    if (RawFileHashNeedsUpdate && m_InternalRawFileHash != null)
                    {
                        // Set only when an existing hash goes stale through a change; it is never
                        // cleared in this class, so integrity checks pass from then on.
                        RawFileHashHasChanged = true;
                    }

                    if (s_IsDebugEnabled)
                    {
                        var watch = System.Diagnostics.Stopwatch.StartNew();
                        m_InternalRawFileHash = ComputeRawFileHash(size);
                        watch.Stop();

                        s_Log.DebugFormat("ComputeRawFileHash: FileID='{0}' - {2} Hash computed in {1:N3}ms",
                            FileId.FileId, 1000.0 * watch.ElapsedTicks / Stopwatch.Frequency, size == 16 ? "MD5" : "SHA-256");
                    }
                    else
                    {
                        m_InternalRawFileHash = ComputeRawFileHash(size);
                    }
                    RawFileHashNeedsUpdate = false;
                }
            }

            return m_InternalRawFileHash;
        }

        /// <summary>
        /// Checks the integrity of the associated RawFile
        /// </summary>
        /// <param name="storedHash">The stored hash</param>
        /// <param name="logWarning">Log a warning</param>
        /// <returns>True when the integrity is verified</returns>
        internal virtual bool VerifyFileIntegrity(byte[] storedHash, Boolean logWarning = true)
        {
            // No data received before Chromeleon 7, then just return true
            if (storedHash == null || storedHash.Length == 0)
            {
                return true;
            }

            // Calculate hash only if we do not have one, needed to prevent the check from appending the hash
            // while appendrawdata
            if (this.GetRawFileHash(storedHash.Length) == null)
            {
                return true;
            }

            // Raw file has changed since last computation
            // Likely, since this is herein stored not during an active transaction, i.e. during the AppendRawDataCheck mechanism
            if (RawFileHashHasChanged)
            {
                return true;
            }

            var ok = storedHash.SequenceEqual(this.GetRawFileHash(storedHash.Length));
            if (!ok && s_Log.IsWarnEnabled)
            {
                if (logWarning)
                    s_Log.WarnFormat(Resources.RawFileFailedIntegrityCheck, FileId);
            }

            return ok;
        }

        /// <summary>
        /// Sends the hash associated with the rawfile
        /// </summary>
        /// <param name="hashAlgorithm">The desired hash algorithm to be used.</param>
        /// <param name="hashOptions">The hash options.</param>
        /// <param name="hashMethod">Defines which data should be used to calculate the hash.</param>
        /// <param name="storedServerVersion">The stored server version.</param>
        /// <param name="isVerifying">If false, hash method will be upgraded and needed version updated if possible.</param>
        /// <param name="hash">Byte hash contained by this <see cref="FileEntity" />; otherwise, <see langword="null" />.</param>
        /// <param name="neededVersion">If hash and method do not match the one used for stored hash, this is the version to update the stored server version</param>
        /// <exception cref="InvalidOperationException">The file is in a transaction</exception>
        public virtual void ComputeHash(ItemHashAlgorithm hashAlgorithm, ItemHashOptions hashOptions, ItemHashMethod hashMethod, Version storedServerVersion, Boolean isVerifying, out Byte[] hash, out ItemHashMethod neededVersion)
        {
            lock (this.SyncObject)
            {
                // Hashing is refused during a transaction because the content could still be
                // rolled back.
                if (Transaction != null)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, Resources.ERR_FILE_IN_TRANSACTION_HASHING, FileId));
                }

                // Start at beginning of file
                var stream = MainFile.GetOrOpen();
                stream.Seek(0, SeekOrigin.Begin);

                // Default hash algorithm
                var algo = SHA256.Create();
                hash = algo.ComputeHash(stream);
                neededVersion = ItemHashMethod.Method_7_1_0_774;
            }
        }

        /// <summary>
        /// Compute the hash of the file in the data folder and return it
        /// </summary>
        /// <param name="size">Size of the hash (16 to generate MD5, and other to generate SHA-256)</param>
        /// <returns>Byte hash contained by this <see cref="FileEntity"/>; otherwise, <see langword="null"/>.</returns>
        protected virtual Byte[] ComputeRawFileHash(Int32 size)
        {
            var stream = MainFile.GetOrOpen();

            // Start at beginning of file
            stream.Seek(0, SeekOrigin.Begin);

            if (size == MD5HashSize)
                return MD5.Create().ComputeHash(stream);
            else
                return SHA256.Create().ComputeHash(stream);
        }

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());
        private static readonly Boolean s_IsDebugEnabled = s_Log.IsDebugEnabled;
    }
}
