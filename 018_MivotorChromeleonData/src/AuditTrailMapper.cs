/*
 * Maps audit-trail items between database rows and the raw-file server: it adds the file-id column
 * and, when the schema supports raw-file hashing, the file-hash column, loads the message blob
 * from the raw file when messages are requested, writes unsaved messages back in chunks, and asks
 * the file server for a data hash when signing or verifying. Loading and saving each pick a legacy
 * or a current path depending on ServerSupportsSafeReads. Every save goes through
 * SaveUnsavedMessagesToFile, which first appends newly serialized messages to data.MessageBlob and
 * then has SaveBlobTo write the blob from the first unwritten message onward. The AuditTrailData
 * carries the shared progress state: first/last written file positions, which become the returned
 * RawDataRange, and unwritten-message and unwritten-blob cursors, kept twice, once for normal
 * writes and once for redirected (replication) writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Globalization;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.CmLzma;

namespace Mivotor.Chromeleon.Data
{
    // ==========================================================================

    internal class AuditTrailMapper : CacheItemMapper
    {
        /// <summary>
        /// Performance logger handed to the PerformanceTimer that wraps LoadMessagesFromFile; the
        /// legacy loader is not timed.
        /// </summary>
        private static readonly log4net.ILog s_PerfLog = log4net.LogManager.GetLogger(LogNames.PerformanceName<AuditTrailMapper>());

        // ----------------------------------------------------------------------
        public AuditTrailMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IAuditTrail))
        {
            // Each binding ties a database column to the item property named by the string.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AuditTrailInstrumentColumn, "Instrument"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AuditTrailHighestSeverityColumn, "HighestSeverity"));
            // One property is built from three columns: the start time, its local value and the
            // time zone offset together give StartDateTime.
            ColumnBindings.Add(new DateTimeOffsetBinding(DatabaseSchema.AuditTrailStartTimeColumn, DatabaseSchema.AuditTrailStartTimeLocalColumn, DatabaseSchema.AuditTrailTimeZoneOffsetColumn, "StartDateTime"));
        }
        // ----------------------------------------------------------------------
        protected override IEnumerable<DataColumn> DataColumns
        {
            get
            {
                // Starts from the base columns and appends the file id; the hash column is
                // requested only under the same schema test that SetItemData uses to read it back.
                List<DataColumn> columns = new List<DataColumn>(base.DataColumns);
                columns.Add(DatabaseSchema.AuditTrailFileIdColumn);
                if (SchemaSupportsRawFileHashing)
                {
                    columns.Add(DatabaseSchema.AuditTrailFileHashColumn);
                }

                return columns;
            }
        }
        // ----------------------------------------------------------------------
        public override void LoadData(IDataItem item, string category)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (category == null) throw new ArgumentNullException("category");

            // Only the "Messages" category loads anything; any other category returns without
            // doing work.
            switch (category)
            {
                case "Messages":
                    LoadMessages(item);
                    break;
            }
        }
        // ----------------------------------------------------------------------
        protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
        {
            base.SetItemData(data, resultRow);

            AuditTrailData auTrailData = data as AuditTrailData;
            // A DBNull or other non-string value in the row becomes a null FileId, which later
            // makes WriteRawDataHashToHashStream look the id up again.
            auTrailData.FileId = resultRow[DatabaseSchema.AuditTrailFileIdColumn] as string;

            if (SchemaSupportsRawFileHashing)
            {
                // Read only when the schema supports hashing, because only then was the column
                // part of the query and present in resultRow.
                auTrailData.RawFileHash = resultRow[DatabaseSchema.AuditTrailFileHashColumn] as byte[];
            }
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// writes data to the hash stream using the given IHashWriter
        /// </summary>
        /// <param name="item">item to write to the hash stream</param>
        /// <param name="writer">IHashWriter instance to be used for writing to the hash stream</param>
        public override void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (writer == null)
                throw new ArgumentNullException("writer");

            AuditTrail auTrail = item as AuditTrail;
            AuditTrailData auTrailData = auTrail.Data;

            // Clients got to be able to hash if we're writing a new AuditTrail
            string fileId = auTrailData.FileId;
            // A null id is looked up once and cached on the data, so the hash and any later save
            // use the same file; an empty id cannot be hashed and ends in NotSupportedException.
            if (fileId == null)
            {
                fileId = this.GetRawFileId(item);
                auTrailData.FileId = fileId;
            }

            if (fileId.Length == 0)
            {
                throw new NotSupportedException();
            }

            byte[] hash;
            ItemHashMethod method;

            // Kept apart from method, which may later be downgraded or replaced by the method the
            // server reports back.
            ItemHashMethod requestedMethod = writer.Method;

            Version serverVersion = CacheItemMapper.GetServerVersion(item);

            // The messages check runs first; the type version read afterwards is the one used for
            // the compatibility lookup.
            auTrailData.CheckMessagesTypeVersion(auTrail.Messages);
            Version typeVersion = item.CurrentTypeVersion;

            VersionCompatibilityManager compatibilityManager =
                ConnectionAdapter.ApplicationCompatibilityManager;

            VersionCompatibilityOperations rawOps =
                compatibilityManager.GetCompatibility(ItemTypeId.AuditTrail, typeVersion, serverVersion);

            // When the compatibility flags lack HashClientRawData, the minimum reference version
            // that would allow it is looked up and named in the SignatureException.
            if ((rawOps & VersionCompatibilityOperations.HashClientRawData) == 0)
            {
                Version neededVersion = compatibilityManager.GetRequiredReferenceVersion(
                    ItemTypeId.AuditTrail, typeVersion, serverVersion,
                    VersionCompatibilityOperations.HashClientRawData);

                throw new SignatureException(
                    String.Format(CultureInfo.CurrentCulture,
                                  ErrorMessages.CannotHashRawDataServiceTooOld,
                                  item.Url,
                                  neededVersion));
            }

            // Verifying: a deflate-or-later method (by enum order) needs at least the 7.2 SR3 base
            // server and SqliteBase64 needs at least the 7.2 base server. Writing: an item still
            // at the common minimum type version cannot be signed on a server below 7.2 SR3.
            if (writer.IsVerifying)
            {
                if (requestedMethod >= ItemHashMethod.SqliteDeflate && serverVersion < SchemaVersions.Version72SR3Base)
                {
                    throw new SignatureException(
                        String.Format(CultureInfo.CurrentCulture,
                                      ErrorMessages.CannotHashRawDataServiceTooOld,
                                      item.Url,
                                      "7.2 SR3"));
                }
                else if (requestedMethod == ItemHashMethod.SqliteBase64 && serverVersion < SchemaVersions.Version72Base)
                {
                    throw new SignatureException(
                        String.Format(CultureInfo.CurrentCulture,
                                      ErrorMessages.CannotHashRawDataServiceTooOld,
                                      item.Url,
                                      "7.2"));
                }
            }
            else
            {
                if (typeVersion == DataItem.CommonMinimumTypeVersion && serverVersion < SchemaVersions.Version72SR3Base)
                {
                    throw new SignatureException(
                        String.Format(CultureInfo.CurrentCulture,
                                      ErrorMessages.CannotHashRawDataServiceTooOld,
                                      item.Url,
                                      "7.2 SR3"));
                }
            }

            // Below 7.2 SR3 the method falls back to SqliteBase64 whatever was requested; for
            // example, a deflate request while writing on a 7.2 server passes the checks above and
            // is then hashed as SqliteBase64.
            if (serverVersion < SchemaVersions.Version72SR3Base)
            {
                // Data hash not supported by older servers.
                method = ItemHashMethod.SqliteBase64;
            }
            else
            {
                method = requestedMethod;
            }

            // The file server computes the hash and overwrites method with the method the hash
            // actually needed.
            GetRawDataHashFromFile(fileId, method, writer.Algorithm, writer.Options, writer.SubmitServerVersion, writer.IsVerifying, out hash, out method);

            // Only the hash bytes go into the writer's stream; the method travels separately
            // through NeedAtLeast.
            writer.WriteBytes(hash);

            // When writing, the writer is told the least method the hash needed; when verifying,
            // the method reported by the server is not used.
            if (!writer.IsVerifying)
            {
                writer.NeedAtLeast(method);
            }
        }
        // ----------------------------------------------------------------------
        // protected properties
        // ----------------------------------------------------------------------
        protected override FileIdentification.FileType RawFileType
        {
            // A plain raw file, as the replication gives audit trails; the extended file type
            // tells its kind.
            get { return FileIdentification.FileType.RawFile; }
        }

        /// <summary>
        /// Used for the hash lookup; the legacy read and write paths pass AudittrailLegacy
        /// explicitly instead of this value.
        /// </summary>
        protected override FileIdentification.FileTypeEx RawFileTypeEx
        {
            get
            {
                return FileIdentification.FileTypeEx.Audittrail;
            }
        }
        // ----------------------------------------------------------------------
        public override RawDataRange InsertFileData(IRawDataItem item, string fileId)
        {
            // Insert and update behave identically: both write straight into the named file, not a
            // temp file and not redirected, with empty sequence and transaction ids.
            IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;
            string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;

            return SaveUnsavedMessagesToFile(
                    fileClient,
                    dataVaultName,
                    item,
                    fileId,
                    false,
                    false,
                    Guid.Empty,
                    Guid.Empty);
        }

        protected override RawDataRange InsertTempFileData(IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId)
        {
            // Temp-file writes get no file id and send chunks through AddTempFileData keyed by
            // seqId, txnId and item id; on a server without safe reads SaveBlobTo rejects this
            // with NotSupportedException.
            return SaveUnsavedMessagesToFile(
                fileClient,
                dataVaultName,
                item,
                string.Empty,
                true,
                redirected,
                seqId,
                txnId);
        }

        public override RawDataRange UpdateFileData(IRawDataItem item, string fileId)
        {
            IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;
            string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;

            return SaveUnsavedMessagesToFile(
                    fileClient,
                    dataVaultName,
                    item,
                    fileId,
                    false,
                    false,
                    Guid.Empty,
                    Guid.Empty);
        }
        // ----------------------------------------------------------------------
        // private methods
        // ----------------------------------------------------------------------
        private void LoadMessages(IDataItem item)
        {
            // Messages can only be loaded for an item that already has a file id; a null or empty
            // id raises DataAdapterException.
            IRawDataItem auditTrail = item as IRawDataItem;
            string fileId = auditTrail.FileId;

            if (string.IsNullOrEmpty(fileId))
            {
                throw new DataAdapterException();
            }

            LoadMessagesFrom((item as IAuditTrail), fileId);
        }
        // ----------------------------------------------------------------------
        private void LoadMessagesFrom(IAuditTrail auditTrail, string fileId)
        {
            AuditTrail data = auditTrail as AuditTrail;

            // The data is reset before the blob is loaded, so messages already in memory are
            // replaced rather than merged.
            data.Data.InitializeNew();

            Version serverSchemaVersion;
            // The out version is not used here; the test only chooses between the legacy reader
            // and the timed current reader.
            if (!ServerSupportsSafeReads(data, out serverSchemaVersion))
            {
                LoadMessagesFromFileLegacy(data, fileId);
            }
            else using (new PerformanceTimer("AuditTrailMapper.LoadMessagesFromFile",
                                             auditTrail.ToString(),
                                             s_PerfLog))
            {
                LoadMessagesFromFile(data, fileId);
            }
        }
        // ----------------------------------------------------------------------
        private void LoadMessagesFromFileLegacy(AuditTrail auditTrail, string fileId)
        {
            // Open the audittrail file.
            using (RawFileOperationScope fileScope = new RawFileOperationScope())
            {
                IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;
                // Identical to LoadMessagesFromFile except that the file is identified as
                // AudittrailLegacy and false is passed for the boolean argument of GetFileInfo and
                // GetFileData, where the current path passes true.
                FileIdentification fileIdentification =
                    new FileIdentification(
                        ConnectionAdapter.DataSourceInfo.Name,
                        fileId,
                        auditTrail.RawFileHash,
                        FileIdentification.FileTypeEx.AudittrailLegacy);

                Guid transactionId = auditTrail.FileTransactionId;

                IFileInformation fileInformation =
                    fileClient.GetFileInfo(fileIdentification, transactionId, false, auditTrail.SkipIntegrityCheck);

                int fileSize = (int)fileInformation.Size;
                int readPosition = 0;

                // The closure captures readPosition, so each pull fetches up to MaxDataChunkSize
                // bytes from where the last pull ended and advances by the bytes actually
                // returned; with a chunk size of 4 and a 10-byte file, pulls start at 0, 4 and 8
                // and return 4, 4 and 2 bytes.
                PullingStream.ProvideNextChunk nextChunk =
                    () => {
                            byte[] result =
                                fileClient.GetFileData(fileIdentification,
                                                       readPosition,
                                                       fileClient.MaxDataChunkSize,
                                                       transactionId, false);

                            readPosition += result.Length;

                            return result;
                          };

                PullingStream stream = new PullingStream(fileSize, nextChunk);
                var peek = stream.PeekHeader();
                byte[] blob;

                // An empty header means an empty file, which is loaded as an empty blob with no
                // format detection.
                if (peek.Length == 0)
                {
                    blob = new byte[] { };
                }
                else
                {
                    var fileType = RawFileUtilities.AnalyzeAudittrailFormat(new MemoryStream(peek));

                    // An uncompressed file is compressed while it is read, so SetBlobAfterLoad
                    // gets the compressed form; any other detected format is copied as it is.
                    if (fileType == FileIdentification.FileTypeEx.AudittrailUncompressed)
                    {
                        using (var newStream = new MemoryStream())
                        {
                            AuditTrailCompression.Compress(stream, newStream);
                            blob = newStream.ToArray();
                        }
                    }
                    else
                    {
                        using (var newStream = new MemoryStream())
                        {
                            stream.CopyTo(newStream);
                            blob = newStream.ToArray();
                        }
                    }
                }

                auditTrail.Data.SetBlobAfterLoad(blob);
            }
        }
        // ----------------------------------------------------------------------
        private void LoadMessagesFromFile(AuditTrail auditTrail, string fileId)
        {
            // Open the audittrail file.
            using (RawFileOperationScope fileScope = new RawFileOperationScope())
            {
                // Same read as the legacy path, with the file typed as Audittrail and true passed
                // for the boolean argument of GetFileInfo and GetFileData.
                IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;

                FileIdentification fileIdentification =
                    new FileIdentification(
                        ConnectionAdapter.DataSourceInfo.Name,
                        fileId,
                        auditTrail.RawFileHash,
                        FileIdentification.FileTypeEx.Audittrail);

                Guid transactionId = auditTrail.FileTransactionId;

                IFileInformation fileInformation =
                    fileClient.GetFileInfo(fileIdentification, transactionId, true, auditTrail.SkipIntegrityCheck);

                int fileSize = (int)fileInformation.Size;
                int readPosition = 0;

                PullingStream.ProvideNextChunk nextChunk =
                    () => {
                        byte[] result =
                            fileClient.GetFileData(fileIdentification,
                                                    readPosition,
                                                    fileClient.MaxDataChunkSize,
                                                    transactionId, true);

                        readPosition += result.Length;

                        return result;
                    };

                // Pulls are made on demand as the stream is read; fileSize tells the stream where
                // the file ends.
                PullingStream stream = new PullingStream(fileSize, nextChunk);
                var peek = stream.PeekHeader();
                byte[] blob;

                if (peek.Length == 0)
                {
                    blob = new byte[] { };
                }
                else
                {
                    var fileType = RawFileUtilities.AnalyzeAudittrailFormat(new MemoryStream(peek));

                    if (fileType == FileIdentification.FileTypeEx.AudittrailUncompressed)
                    {
                        using (var newStream = new MemoryStream())
                        {
                            AuditTrailCompression.Compress(stream, newStream);
                            blob = newStream.ToArray();
                        }
                    }
                    else
                    {
                        using (var newStream = new MemoryStream())
                        {
                            stream.CopyTo(newStream);
                            blob = newStream.ToArray();
                        }
                    }
                }

                auditTrail.Data.SetBlobAfterLoad(blob);
            }
        }
        // ----------------------------------------------------------------------
        private void GetRawDataHashFromFile(
            string fileId,
            ItemHashMethod method,
            ItemHashAlgorithm algorithm,
            ItemHashOptions options,
            Version serverVersion,
            bool isVerifying,
            out byte[] hash,
            out ItemHashMethod neededVersion)
        {
            using (RawFileOperationScope fileScope = new RawFileOperationScope())
            {
                IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;
                string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
                // The identification carries no stored hash; the server hashes the data together
                // with its extension, as RawFileContentType.DataWithExtension requests.
                var fileIdentification = new FileIdentification(dataVaultName, fileId, null, RawFileTypeEx);
                fileClient.GetDataHash(fileIdentification, algorithm, method, options, serverVersion, isVerifying, RawFileContentType.DataWithExtension, out hash, out neededVersion);
            }
        }
        // ----------------------------------------------------------------------
        private RawDataRange SaveUnsavedMessagesToFile(IRawFileClient fileClient,
                                  string dataVaultName,
                                  IRawDataItem item,
                                  string fileId,
                                  bool useTempFile,
                                  bool redirected,
                                  Guid seqId,
                                  Guid txnId)
        {
            // Three outcomes: a loaded but never deserialized blob is written whole from offset 0
            // when it has no committed messages; with FirstUncommittedMessage nonzero nothing is
            // written and the range is Unspecified; a deserialized trail serializes its new
            // messages and writes from the first unwritten one.
            AuditTrail auditTrail = item as AuditTrail;
            var data = auditTrail.Data;

            // If the audittrail may have new messages, serialize it.
            if (!data.IsDeserialized)
            {
                // It's (empty and contains some messages) or it has an uncommitted message.
                if (data.MessageBlob != null)
                {
                    // It's empty and contains some messages. Save the blob and treat it as empty.
                    if (data.FirstUncommittedMessage == 0)
                    {
                        SaveBlobTo(fileClient, dataVaultName, auditTrail, 0, fileId,
                            useTempFile, redirected, seqId, txnId);

                        // The range is start plus length; with FirstWrittenFilePosition 0 and
                        // LastWrittenFilePosition 500 it becomes (0, 500).
                        return new RawDataRange(
                            data.FirstWrittenFilePosition,
                            data.LastWrittenFilePosition - data.FirstWrittenFilePosition);
                    }
                    else
                    {
                        // It's an existing audittrail. It contains an uncommitted message.
                        return RawDataRange.Unspecified;
                    }
                }
                // It's a new audittrail.
                else
                {
                    // Nothing is written here; the range reports whatever positions earlier saves
                    // left on the data.
                    return new RawDataRange(
                        data.FirstWrittenFilePosition,
                        data.LastWrittenFilePosition - data.FirstWrittenFilePosition);
                }
            }
            else
            {
                // Serialize and compress the unserialized messages if there are some.
                if (data.FirstUnserializedMessage < data.InnerMessageList.Count)
                {
                    // Messages from FirstUnserializedMessage to the end become one new compressed
                    // chunk; with 10 messages and FirstUnserializedMessage 7, messages 7 to 9 are
                    // compressed and the count 10 is passed along with the bytes.
                    using (var compressedStream = new MemoryStream())
                    {
                        AuditTrailCompression.SerializeAndCompress(
                            data.InnerMessageList,
                            data.FirstUnserializedMessage,
                            data.InnerMessageList.Count - data.FirstUnserializedMessage,
                            compressedStream);

                        var newMessages = compressedStream.ToArray();

                        data.AppendToBlobAfterSerialization(
                            newMessages,
                            data.InnerMessageList.Count);
                    }
                }

                // Dump the blob to file.
                int firstMessage = redirected ? data.FirstUnwrittenMessageReplication : data.FirstUnwrittenMessage;

                // Converts the message index into the byte offset of the chunk holding that
                // message, which becomes the write start.
                int unwrittenPosition = AuditTrailCompression.FindChunkPosition(data.MessageBlob, firstMessage);
                SaveBlobTo(fileClient, dataVaultName, auditTrail, unwrittenPosition, fileId,
                    useTempFile, redirected, seqId, txnId);

                return new RawDataRange(
                        data.FirstWrittenFilePosition,
                        data.LastWrittenFilePosition - data.FirstWrittenFilePosition);
            }            
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// Save the blob to file using the specifed stream offset as a starting point.
        /// </summary>
        /// <param name="auditTrail"></param>
        /// <param name="offset">The starting position</param>
        private void SaveBlobTo(IRawFileClient fileClient,
                                string dataVaultName,
                                AuditTrail auditTrail,
                                int offset,
                                string fileId,
                                bool useTempFile,
                                bool redirected,
                                Guid seqId,
                                Guid txnId)
        {
            var data = auditTrail.Data;

            Version serverSchemaVersion;
            // The out version is not used here; only the legacy-or-current choice depends on this
            // test.
            if (!ServerSupportsSafeReads(auditTrail, out serverSchemaVersion))
            {
                // Tell the caller not to move on to the next
                // audit trail unless this one has completely
                // been saved.
                if (useTempFile)
                    throw new NotSupportedException();

                // Passes no client, vault or type; the legacy writer fetches the client and vault
                // itself and always uses AudittrailLegacy.
                SaveBlobToFileLegacy(auditTrail, offset, fileId);
            }
            else
            {
                SaveBlobToFile(fileClient, dataVaultName, auditTrail, data.MessageBlob, offset, fileId, FileIdentification.FileTypeEx.Audittrail, useTempFile, redirected, seqId, txnId);
            }

            // After the write, every message now in the blob counts as written, so the next save
            // starts after them; only the counter for this write mode is advanced.
            if (redirected)
                data.FirstUnwrittenMessageReplication = AuditTrailCompression.CountMessages(data.MessageBlob, 0);
            else
                data.FirstUnwrittenMessage = AuditTrailCompression.CountMessages(data.MessageBlob, 0);
        }
        // ----------------------------------------------------------------------
        private void SaveBlobToFileLegacy(AuditTrail auditTrail, int offset, string fileId)
        {
            var data = auditTrail.Data;
            Guid transactionId = auditTrail.FileTransactionId;

            // The legacy file receives the bytes read from an InflaterAudittrailStream over the
            // blob starting at offset, not the blob bytes themselves.
            InflaterAudittrailStream rawStream = new InflaterAudittrailStream(data.MessageBlob, offset);

            // Two lengths come from ComputeLength: headerLength for the part from offset onward,
            // which also bounds how much is read from rawStream, and blobLength for the part
            // before offset; their sum is the end position after this write.
            int headerLength = AuditTrailCompression.ComputeLength(data.MessageBlob, offset);
            int blobLength = AuditTrailCompression.ComputeLength(data.MessageBlob, 0, offset);
            int endPosition = blobLength + headerLength;

            // -1 means no write yet, so the first write fixes the start; the last position only
            // ever grows.
            if (data.FirstWrittenFilePosition == -1)
                data.FirstWrittenFilePosition = blobLength;

            if (data.LastWrittenFilePosition < endPosition)
                data.LastWrittenFilePosition = endPosition;

            using (RawFileOperationScope fileScope = new RawFileOperationScope())
            {
                IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;
                string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;

                FileIdentification fileIdentification =
                    new FileIdentification(dataVaultName,
                            fileId,
                            auditTrail.RawFileHash,
                            FileIdentification.FileTypeEx.AudittrailLegacy);

                // Set before any chunk is sent, so the data refers to this file even if a later
                // chunk fails.
                data.FileId = fileId;

                int readPosition;
                // A zero cursor means a fresh start at the stream's position; a nonzero cursor
                // resumes after a partly finished earlier write by seeking forward by that amount.
                if (data.FirstUnwrittenBlobPosition == 0)
                {
                    readPosition = (int)rawStream.Position;
                }
                else
                {
                    // Set the input stream pointer right after the last message written.
                    rawStream.Seek(data.FirstUnwrittenBlobPosition, SeekOrigin.Current);
                    readPosition = (int)rawStream.Position;
                }

                // Ceiling division gives the chunk count: 10 remaining bytes with a chunk size of
                // 4 give (9 / 4) + 1 = 3 chunks of 4, 4 and 2 bytes; 0 or fewer remaining bytes
                // give no chunks.
                int remaining = headerLength - readPosition;
                int totalAdditions = 0;

                if (remaining > 0)
                {
                    totalAdditions =
                        ((remaining - 1) / fileClient.MaxDataChunkSize) + 1;
                }

                int previousChunkSize = -1;
                byte[] chunk = null;

                for (int index = 0; index < totalAdditions; index++)
                {
                    int nextReadPosition = readPosition + fileClient.MaxDataChunkSize;

					//
					// Don't read beyond the buffer end
					//
					if (nextReadPosition > headerLength)
						nextReadPosition = headerLength;

                    // The buffer is reused while the chunk size stays the same; only a shorter
                    // last chunk gets a new array.
                    if (nextReadPosition - readPosition != previousChunkSize)
				        chunk = new byte[nextReadPosition - readPosition];

                    int filled = 0;
                    // Read may return fewer bytes than asked, so it loops until the chunk is full;
                    // a read of 0 or less means the stream ended early and raises
                    // EndOfStreamException.
                    while (filled < chunk.Length)
                    {
                        int read = rawStream.Read(chunk, filled, chunk.Length - filled);
                        if (read <= 0)
                            throw new EndOfStreamException();
                        filled += read;
                    }

                    // The transaction id goes by ref and is stored back on the audit trail after
                    // each chunk, so all chunks and later saves join the same file transaction.
                    fileClient.AddFileData(fileIdentification, chunk, ref transactionId);

                    // The cursor advances only after AddFileData returns, so if a chunk fails it
                    // still points just past the last chunk that was sent.
                    data.FirstUnwrittenBlobPosition = nextReadPosition;
                    auditTrail.FileTransactionId = transactionId;

                    previousChunkSize = nextReadPosition - readPosition;
                    readPosition = nextReadPosition;
                }

                // A complete write resets the cursor so the next save starts from its own offset,
                // and refreshes the stored file hash.
                data.FirstUnwrittenBlobPosition = 0;
                data.RawFileHash = fileClient.GetRawFileHash(fileIdentification);
            }
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// Save the blob to file using the specifed stream offset as a starting point.
        /// </summary>
        /// <param name="auditTrail"></param>
        /// <param name="offset">The starting position</param>
        private void SaveBlobToFile(IRawFileClient fileClient,
                                    string dataVaultName,
                                    AuditTrail auditTrail,
                                    byte[] blob,
                                    int offset,
                                    string fileId,
                                    FileIdentification.FileTypeEx contentType,
                                    bool useTempFile,
                                    bool redirected,
                                    Guid seqId,
                                    Guid txnId)
        {
            var data = auditTrail.Data;

            // Same rule as the legacy writer: the start is set once, and the end only grows, here
            // to the full blob length.
            if (data.FirstWrittenFilePosition == -1)
                data.FirstWrittenFilePosition = offset;

            if (data.LastWrittenFilePosition < data.MessageBlob.Length)
                data.LastWrittenFilePosition = data.MessageBlob.Length;

            Guid transactionId = auditTrail.FileTransactionId;

            using (RawFileOperationScope fileScope = new RawFileOperationScope())
            {
                FileIdentification fileIdentification = null;
                // Temp writes get no identification, leave FileId unchanged and skip the hash
                // refresh at the end.
                if (!useTempFile)
                {
                    data.FileId = fileId;
                    fileIdentification = new FileIdentification(dataVaultName, fileId, data.RawFileHash, contentType);
                }

                // Normal and redirected writes keep separate byte cursors over the same blob.
                int blobPosition = redirected ? data.FirstUnwrittenBlobPositionReplication : data.FirstUnwrittenBlobPosition;
                int readPosition;
                // The cursor holds an absolute byte index into the blob: with offset 100 and an
                // earlier partial write that reached byte 300, writing resumes at 300; a zero
                // cursor starts at offset.
                if (blobPosition == 0)
                {
                    readPosition = offset;
                }
                else
                {
                    readPosition = blobPosition;
                }

                int remaining = blob.Length - readPosition;
                int totalAdditions = 0;

                if (remaining > 0)
                {
                    // Same ceiling division as in the legacy writer; a blob already written up to
                    // its end gives no chunks.
                    totalAdditions =
                        ((remaining - 1) / fileClient.MaxDataChunkSize) + 1;
                }

                int previousChunkSize = -1;
                byte[] chunk = null;

                for (int index = 0; index < totalAdditions; index++)
                {
                    int nextReadPosition = readPosition + fileClient.MaxDataChunkSize;

                    //
                    // Don't read beyond the buffer end
                    //
                    if (nextReadPosition > blob.Length)
                        nextReadPosition = blob.Length;

                    // A single chunk that starts at byte 0 covers the whole blob, so the blob
                    // array is sent as it is without a copy.
                    if (totalAdditions == 1 && readPosition == 0)
                    {
                        chunk = blob;
                    }
                    else
                    {
                        if (nextReadPosition - readPosition != previousChunkSize)
                            chunk = new byte[nextReadPosition - readPosition];

                        // Otherwise a slice is copied into a buffer that is reused while its size
                        // stays the same.
                        Array.Copy(blob, readPosition, chunk, 0, nextReadPosition - readPosition);
                    }

                    if (useTempFile) {
                        // Temp chunks are placed by their blob offset rather than appended, and
                        // transactionId is not changed on this path.
                        fileClient.AddTempFileData(dataVaultName, seqId, txnId, auditTrail.Id, readPosition, chunk);
                    }
                    else {
                        fileClient.AddFileData(fileIdentification, chunk, ref transactionId);
                    }

                    if (redirected)
                    {
                        // Progress is stored after every chunk, so after a failure the next
                        // attempt resumes at the first chunk not sent.
                        data.FirstUnwrittenBlobPositionReplication = nextReadPosition;
                    }
                    else
                    {
                        data.FirstUnwrittenBlobPosition = nextReadPosition;
                    }

                    auditTrail.FileTransactionId = transactionId;

                    previousChunkSize = nextReadPosition - readPosition;
                    readPosition = nextReadPosition;
                }

                // A finished write resets the cursor of the mode that was used.
                if (redirected)
                {
                    data.FirstUnwrittenBlobPositionReplication = 0;
                }
                else
                {
                    data.FirstUnwrittenBlobPosition = 0;
                }

                if (!useTempFile)
                {
                    data.RawFileHash = fileClient.GetRawFileHash(fileIdentification);
                }
            }
        }
        // ----------------------------------------------------------------------
        protected override System.Data.DataColumn FileIdColumn
        {
            // Column holding the audit trail's raw file id.
            get { return DatabaseSchema.AuditTrailFileIdColumn; }
        }
        // ----------------------------------------------------------------------
        protected override void CheckWriteCompatibilityWithSchemaVersion(IDataItem item)
        {
            // On schemas at or past the compressed-audit-trail version, saving through a server
            // without safe reads is refused; the message names the item, the server's version, the
            // schema version and the assembly version that brought compressed audit trails.
            base.CheckWriteCompatibilityWithSchemaVersion(item);

            Version serverInstanceVersion;
            if (this.PresentSchemaVersion >= SchemaVersions.VersionWithCompressedAuditTrail
                && !ServerSupportsSafeReads(item, out serverInstanceVersion))
            {
                throw new DataCompatibilityException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotSaveAudiTrailOldServer, item.Name, serverInstanceVersion, PresentSchemaVersion, SchemaVersions.AssemblyVersionWithCompressedAuditTrail));
            }
        }
        // ----------------------------------------------------------------------
    }

    // ==========================================================================
}
