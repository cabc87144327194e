#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Caching;
using Mivotor.Chromeleon.Data.Common.Caching.Keys;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.CmLzma;
using Mivotor.Common.Serialization;
using log4net;
using RawDataResources = Mivotor.Chromeleon.RawData.Properties.Resources;

#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Maps between Signals and the Database.
    /// </summary>
    internal class SignalMapper : CacheItemMapper
    {
        private static readonly ILog s_PerfLog = LogManager.GetLogger(LogNames.PerformanceName<SignalMapper>());

        /// <summary>
        /// The name of the XML id of the additional data.
        /// </summary>
        private const string AdditionalDataId = "AdditionalData";

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalMapper"/> class.
        /// Create a new mapper.
        /// </summary>
        /// <param name="connectionAdapter">Adapter providing the connection.
        /// </param>
        public SignalMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof (ISignal))
        {
            ColumnBindings.
                Add(
                    new SimpleColumnBinding(DatabaseSchema.SignalDataPointCountColumn,
                                            "DataPointCount"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalTimeAxisMinColumn,
                                            "TimeAxis.Min"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalTimeAxisMaxColumn,
                                            "TimeAxis.Max"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalTimeAxisUnitColumn,
                                            "TimeAxis.Unit"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisMinColumn,
                                            "SignalAxis.Min"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisMaxColumn,
                                            "SignalAxis.Max"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisUnitColumn,
                                            "SignalAxis.Unit"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisQuantityColumn,
                                            "SignalAxis.Quantity"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalLabelColumn,
                                            "Label"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalIsEvaluatedColumn,
                                            "IsEvaluated"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalIsContinuousColumn,
                                            "IsContinuous"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalIsFinishedColumn,
                                            "IsFinished"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalDetectorDeviceColumn,
                                            "DetectorDevice"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalDriverIdColumn,
                                            "DriverId"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalCreatorColumn,
                                            "User"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalLegacyDetectorRangeMaxColumn,
                                            "LegacyDetectorRangeMax"));

            ColumnBindings.
                Add(new SimpleColumnBinding(DatabaseSchema.SignalLegacyFactorColumn,
                                            "LegacyFactor"));
        }

        /// <summary>
        /// Gets a value indicating whether server supports getsignalinfo or not
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private static bool ServerSupportsGetSignalInfo(IDataItem item)
        {
            Version serverVersion = GetServerVersion(item);

            // Servers of the 7.1 line below 7.2.0.0 as well as servers from the version
            // introducing the command onwards support it.
            return ((serverVersion >= SchemaVersions.AssemblyVersionWithGetSignalInfoCommand_7_1) &&
                    (serverVersion < new Version(7, 2, 0, 0)))
                   || (serverVersion >= SchemaVersions.AssemblyVersionWithGetSignalInfoCommand);
        }

        /// <summary>
        /// Loads raw data for an uncommitted and/or unreleased signal instance.
        /// </summary>
        /// <param name="isignal">The signal.</param>
        /// <param name="deserialize">True, if the data should be converted into a .NET object.</param>
        public void LoadSignalData(ISignal isignal, bool deserialize)
        {
            if (isignal == null)
            {
                throw new ArgumentNullException(nameof(isignal));
            }

            Signal signal = isignal as Signal;
            Debug.Assert(signal != null, nameof(signal) + " != null");

            SignalData signalData = signal.Data;
            Debug.Assert(signalData != null, nameof(signalData) + " != null");

            // When raw bytes are already present and deserializing is requested, the data is
            // fetched again in a negotiated format rather than parsed from RawData.
            if (signalData.RawData != null)
            {
                // If this call only loads RAW data, the data is already present.
                if (deserialize == false)
                {
                    return;
                }

                // Load the data in a compatible format and create a reader on it.
                if (ServerSupportsGetSignalInfo(signal))
                {
                    FormatNegotiationResult negotiationResult;
                    byte[] fileData = this.LoadCompatibleFileData(signal, out negotiationResult);
                    signalData.SignalReader = NativeSignalReader.Create(new MemoryStream(fileData), signalData.MetaData,
                                                                      false);
                }
                else
                {
                    // Without signal-info support, the present raw data is in the original format.
                    signalData.SignalReader = NativeSignalReader.Create(new MemoryStream(signalData.RawData),
                                                                      signalData.MetaData, false);
                }
            }

            // The second block deliberately checks RawData again. When the first block ran,
            // RawData was not null, so neither branch here executes.
            if (signalData.RawData == null && deserialize)
            {
                // Load data from the file service in a format negotiated with the file service.
                FormatNegotiationResult negotiationResult;
                byte[] fileData = this.LoadCompatibleFileData(signal, out negotiationResult);
                signalData.SignalReader = NativeSignalReader.Create(new MemoryStream(fileData), signalData.MetaData, false);
            }
            else if (signalData.RawData == null && deserialize == false)
            {
                // Load data from the file service. Always get the original .iarw format for replication / save as / backup.
                byte[] fileData = this.LoadOriginalFileData(signal);
                // The loaded file counts as fully committed and written for both the direct and
                // the redirected destination. Because of this, a later save sends nothing that was
                // already stored.
                signalData.RawData = fileData;
                signalData.CommittedLength = fileData.Length;
                signalData.WrittenLength = fileData.Length;
                signalData.WrittenLengthRedirected = fileData.Length;
            }
        }

        /// <summary>
        /// Loads the children. If there are none, the signal views are loaded and the one
        /// matching the version of the parent is returned.
        /// </summary>
        /// <param name="parent">The parent object.</param>
        /// <returns></returns>
        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem parent)
        {
            DataItemInfo[] children = base.LoadChildren(parent).ToArray();
            if (children.Length == 0)
            {
                //since we retrieving item info we don't need to include large data fields.
                int statementCounter = 0;
                IList<QueryExpression> queryParameters = new List<QueryExpression>();
                string sql = String.Empty;
                this.AppendLoadChildrenUnionStatement(parent.Id, parent.VersionTransactionNumber
                                                      , new[] { ItemTypeId.SignalView },
                                                      false, false, queryParameters, ref sql,
                                                      ref statementCounter);

                var signalView = (from dataItemInfo in this.GetItemInfosFromQuery(sql, queryParameters)
                                  orderby dataItemInfo.VersionCreateTransactionNumber
                                  select dataItemInfo).ToList();

                if (signalView.Count > 0)
                {
                    // If the parent version is not newer than the oldest view, the oldest view is
                    // used; otherwise the newest. The list is ordered ascending by creation
                    // transaction number.
                    DataItemInfo signalToShow = (parent.VersionTransactionNumber <= signalView[0].VersionCreateTransactionNumber
                                                     ? signalView[0]
                                                     : signalView.Last());
                    return new List<DataItemInfo> { signalToShow };
                }
            }

            return children;
        }

        /// <summary>
        /// Load the original raw file data. For Chromeleon more than 7.2 SP1 the negotiation result should always agree on ".iarw" format
        /// because this is necessary for Save as, Replication and Backup scenarios.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <returns>
        /// Byte array containing the file data in the original .iarw file format.
        /// </returns>
        /// <exception cref="ArgumentException">If the fileId was empty.</exception>
        /// <exception cref="RawDataException">Thrown if the native signal reader could not be initialized, since the checksum is corrupt.</exception>
        private byte[] LoadOriginalFileData(Signal signal)
        {
            if (string.IsNullOrEmpty(signal.FileId))
            {
                throw new ArgumentException("fileId was empty");
            }

            // The file service only supports DAD files.
            FileIdentification fileIdentification = new FileIdentification(this.ConnectionAdapter.DataSourceInfo.Name,
                                                                           signal.FileId, signal.RawFileHash,
                                                                           FileIdentification.FileTypeEx.DAD);

            // If the signal is not finished, the last committed transaction number
            // has to be in use. This ensures, that the RAW data is loaded regardless
            // of whether data saving is in progress or not.
            Guid transactionId = signal.FileTransactionId;

            byte[] returnValue;
            if (ServerSupportsGetSignalInfo(signal))
            {
                using (RawFileOperationScope operationScope = new RawFileOperationScope())
                {
                    IRawFileClient client = this.ConnectionAdapter.RawFileServerClient;

                    // Get the signal information in the original format.
                    GetSignalInformationResult info
                        = client.GetSignalInformation(fileIdentification, true, null, transactionId,
                                                      signal.SkipIntegrityCheck);
                    // NonePossible produces an empty array instead of an error, so the caller
                    // receives zero bytes.
                    returnValue = info.Result == FormatNegotiationResult.NonePossible
                                      ? new byte[0]
                                      : this.LoadSignalBlob(fileIdentification, transactionId, true, info.FileInformation,
                                                            signal);
                }
            }
            else // If there is no getsignalinfo available
            {
                returnValue = this.LoadFileDataLegacy(signal);
            }

            return returnValue;
        }

        /// <summary>
        /// Load file data. For Chromeleon <IntelliTag name="ClientServer"/> more than 7.2 SP1 the negotiation
        /// result is <see cref="FormatNegotiationResult.OriginalFormat"/> if the file that has been written is requested.
        /// This is necessary for Save as, Replication and Backup scenarios. If a file format
        /// is requested the negotiation results can be <see cref="FormatNegotiationResult.AgreedFormat"/>
        /// <see cref="FormatNegotiationResult.OriginalFormat"/>.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <param name="negotiationResult">On return, indicates the result of file format negotiation.</param>
        /// <returns>
        /// Byte array containing the file data.
        /// </returns>
        /// <exception cref="ArgumentException">If the FileId was empty.</exception>
        /// <exception cref="RawDataException">Thrown if no common data format could be found.</exception>
        private byte[] LoadCompatibleFileData(Signal signal, out FormatNegotiationResult negotiationResult)
        {
            if (string.IsNullOrEmpty(signal.FileId))
            {
                throw new ArgumentException("fileId was empty");
            }

            using (RawFileOperationScope operationScope = new RawFileOperationScope())
            {
                IRawFileClient client = this.ConnectionAdapter.RawFileServerClient;

                // The file service only supports DAD files.
                FileIdentification fileIdentification = new FileIdentification(this.ConnectionAdapter.DataSourceInfo.Name,
                                                                               signal.FileId, signal.RawFileHash,
                                                                               FileIdentification.FileTypeEx.DAD);

                // If the signal is not finished, the last committed transaction number
                // has to be in use. This ensures, that the RAW data is loaded regardless
                // of whether data saving is in progress or not.
                Guid transactionId = signal.FileTransactionId;
                byte[] fileData;

                if (ServerSupportsGetSignalInfo(signal))
                {
                    SignalFormats supportedFormats = NativeSignalReader.SupportedFormats;

                    // Negotiate the file format with the file service.
                    GetSignalInformationResult info
                        = client.GetSignalInformation(fileIdentification, false, supportedFormats, transactionId,
                                                      signal.SkipIntegrityCheck);
                    negotiationResult = info.Result;

                    // No data format was possible.
                    if (negotiationResult == FormatNegotiationResult.NonePossible)
                    {
                        fileData = new byte[0];
                    }
                        // File format negotiation was performed, but no common file format could be found.
                    else if ((negotiationResult == FormatNegotiationResult.FormatNotSupported &&
                              !supportedFormats.Comprehend(info.OriginalFormat)) ||
                             info.AgreedSignalFormat == null || !supportedFormats.Comprehend(info.AgreedSignalFormat))
                    {
                        string message;
                        // An encoding of -3 gets the "decode failed" message with the file id. Any
                        // other encoding is reported by its number.
                        if (info.OriginalFormat.Encoding == -3)
                        {
                            message = string.Format(CultureInfo.CurrentCulture,
                                                    RawDataResources.ErrorDecodeSignalFailedFormat,
                                                    signal.FileId);
                        }
                        else
                        {
                            message = String.Format(CultureInfo.CurrentCulture,
                                                    RawDataResources.ErrorUnknownDataPointEncodingFormat,
                                                    info.OriginalFormat.Encoding);
                        }
                        throw new RawDataException(message);
                    }
                    else
                    {
                        fileData = this.LoadSignalBlob(fileIdentification, transactionId, true, info.FileInformation,
                                                       signal);
                    }
                }
                else // If there is no getsignalinfo available
                {
                    fileData = this.LoadFileDataLegacy(signal);
                    // The legacy path performs no negotiation and always returns the stored
                    // format.
                    negotiationResult = FormatNegotiationResult.OriginalFormat;
                }
                return fileData;
            }
        }

        /// <summary>
        /// Inserts a new raw data file
        /// </summary>
        /// <param name="item">Item to be saved</param>
        /// <param name="fileId">the generate file Id</param>
        /// <returns>
        /// The raw data range
        /// </returns>
        public override RawDataRange InsertFileData(IRawDataItem item, string fileId)
        {
            Signal signal = item as Signal;
            Guid txnId = signal.FileTransactionId;
            // Without a file transaction id, nothing is written and an unspecified range is
            // returned.
            if (txnId != Guid.Empty)
            {
                SignalData signalData = signal.Data;
                RawFileClientIdent client = new RawFileClientIdent(this.ConnectionAdapter.RawFileServerClient,
                                                                   this.ConnectionAdapter.DataSourceInfo.Name, false);
                WriteUnsavedFileData(client, signal, fileId);
                // The range starts at the committed length and covers what was written beyond it.
                // For example, committed 100 and written 250 give offset 100 and length 150.
                return new RawDataRange(signalData.CommittedLength,
                                               signalData.WrittenLength - signalData.CommittedLength);
            }

            return RawDataRange.Unspecified;
        }

        /// <summary>
        /// Saves raw data to temporary storage.
        /// </summary>
        /// <param name="rawFileClients">The client which handles the raw file access.</param>
        /// <param name="item">Item containing raw data to save.</param>
        /// <param name="seqId">ID of the parent sequence.</param>
        /// <param name="txnId">Transaction number of old version</param>
        /// <returns>
        /// Range of saved raw data, i.e. committed or released during operation.
        /// </returns>
        public override RawDataRange InsertTempFileData(IEnumerable<RawFileClientIdent> rawFileClients,
                               IRawDataItem item, Guid seqId, Guid txnId)
        {
            Signal signal = item as Signal;
            SignalData signalData = signal.Data;
            WriteUnsavedTempFileData(rawFileClients, item, seqId, txnId);
            return new RawDataRange(signalData.CommittedLength,
                                           signalData.WrittenLength - signalData.CommittedLength);
        }

        /// <summary>
        /// Updates raw data file
        /// </summary>
        /// <param name="item">data to updated</param>
        /// <param name="fileId">the file Id</param>
        /// <returns>
        /// Range of updated RAW data.
        /// </returns>
        public override RawDataRange UpdateFileData(IRawDataItem item, string fileId)
        {
            Signal signal = item as Signal;
            SignalData signalData = signal.Data;
            RawFileClientIdent client = new RawFileClientIdent(this.ConnectionAdapter.RawFileServerClient,
                                                               this.ConnectionAdapter.DataSourceInfo.Name, false);
            WriteUnsavedFileData(client, signal, fileId);
            return new RawDataRange(signalData.CommittedLength,
                                           signalData.WrittenLength - signalData.CommittedLength);
        }

        /// <summary>
        /// The file type authorized to be accessed by the file service.
        /// </summary>
        /// <value>The raw file type.</value>
        protected override FileIdentification.FileType RawFileType
        {
            get { return FileIdentification.FileType.DAD; }
        }

        /// <summary>
        /// The file types returned by the client
        /// </summary>
        /// <value>The extended file type.</value>
        protected override FileIdentification.FileTypeEx RawFileTypeEx
        {
            get { return FileIdentification.FileTypeEx.DAD; }
        }

        /// <summary>
        /// Sets the signal data with the provided metadata and tag
        /// </summary>
        /// <param name="data">metadata map</param>
        /// <param name="resultRow">result map</param>
        protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
        {
            SignalData signalData = (SignalData)data;

            SignalMetadata metaData = new SignalMetadata();
            metaData.TimeAxis
                = new Axis(string.Empty, RawDataResources.TimeAxisQuantity);
            metaData.SignalAxis = new Axis();

            // Load all the "simple" metadata items first.
            base.SetItemData(metaData, resultRow);

             // "deserialize" the hold periods
            string holdperiods = (string)resultRow[DatabaseSchema.SignalMetaDataColumn];
            XmlDocument doc = new XmlDocument();
            // Load the XML document
            doc.LoadXml(holdperiods);
            Type[] types = { typeof(HoldPeriod) };
            CmDataReader reader = new CmDataReader(doc, types);
            //read the list again
            List<HoldPeriod> holdPeriods = reader.Source.ReadKnownObject<List<HoldPeriod>>("HoldPeriods", true);
            double stepMin = reader.Source.ReadKnownObject<double>("StepMin", true);
            double stepMax = reader.Source.ReadKnownObject<double>("StepMax", true);

            foreach (HoldPeriod hP in holdPeriods)
            {
                metaData.AddHoldPeriod(hP);
            }
            metaData.StepMin = stepMin;
            metaData.StepMax = stepMax;
            // The channel name is taken from the signal's own name.
            metaData.ChannelName
                = signalData.Signal.Name; // Give better name for the channel, not empty like in signalInfo xml

            signalData.MetaData = metaData;

            signalData.FileId = resultRow[DatabaseSchema.SignalRawFileIdColumn] as string;
            if (this.SchemaSupportsRawFileHashing)
            {
                signalData.RawFileHash = resultRow[DatabaseSchema.SignalRawFileHashColumn] as byte[];
            }

            // Additional data is read only when both the database schema and the stored item are
            // at least at the version that introduced it. Otherwise an empty instance is used.
            if ((PresentSchemaVersion >= SchemaVersions.VersionWithSignalAdditionalData) &&
                (signalData.StoredTypeVersion >= SchemaVersions.VersionWithSignalAdditionalData))
            {
                byte[] additionalDataBlob =
                    (byte[])resultRow[DatabaseSchema.SignalAdditionalDataColumn];
                SignalAdditionalData additionalData = ExtractAdditionalData(additionalDataBlob);
                signalData.AdditionalData = additionalData;

                AssignMetadataFromAdditionalData(signalData.MetaData, additionalData);
            }
            else
            {
                signalData.AdditionalData = new SignalAdditionalData();
            }
        }

        /// <summary>
        /// returns the list of data columns that will be retrieved when loading a signal item
        /// </summary>
        protected override IEnumerable<DataColumn> DataColumns
        {
            get
            {
                IList<DataColumn> dataColumns = new List<DataColumn>(base.DataColumns);
                dataColumns.Add(DatabaseSchema.SignalMetaDataColumn);
                dataColumns.Add(DatabaseSchema.SignalRawFileIdColumn);
                if (PresentSchemaVersion >= SchemaVersions.VersionWithSignalAdditionalData)
                {
                    dataColumns.Add(DatabaseSchema.SignalAdditionalDataColumn);
                }
                if (this.SchemaSupportsRawFileHashing)
                {
                    dataColumns.Add(DatabaseSchema.SignalRawFileHashColumn);
                }
                return dataColumns;
            }
        }

        /// <summary>
        /// return the column respresenting the signal file id
        /// </summary>
        protected override DataColumn FileIdColumn
        {
            get { return DatabaseSchema.SignalRawFileIdColumn; }
        }

        /// <summary>
        /// Checks for the existence of RAW data
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns><c>true</c> if has rae data, <c>false</c> otherwise</returns>
        public override bool HasRawData(IRawDataItem item)
        {
            Signal signal = item as Signal;

            // Any of these counts as having raw data: a file id, loaded bytes, an active writer,
            // or an active reader.
            return !string.IsNullOrEmpty(signal.Data.FileId) || signal.Data.RawData != null ||
                   signal.Data.SignalWriter != null || signal.Data.SignalReader != null;
        }

        /// <summary>
        /// Gets the signals BLOB from the client, file cache, or signal writer, 
        /// depending on which is available. The first blob found is returned.
        /// </summary>
        /// <param name="signalData">The meta/RAW data of the signal.</param>
        /// <returns>The byte array containing the signal data</returns>
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity",
            Justification = "Complexity is ok")]
        private static byte[] GetSignalBlob(SignalData signalData)
        {
            byte[] returnBlob = null;

            // Sources are tried in a fixed order. Loaded raw bytes win over the writer, and the
            // writer wins over re-encoding from the reader.
            if (signalData.RawData != null)
            {
                // Take the raw data file if the file has been replicated and the calling
                // function forces saving.
                returnBlob = signalData.RawData;
            }
            else if (signalData.SignalWriter != null)
            {
                // Take data from the signal writer of data has been saved during this client
                // session and the writer is still in use to buffer trace data.
                returnBlob = signalData.SignalWriter.DataPointStreamByteArray();
            }
            else if (signalData.SignalReader != null && !signalData.OriginalStreamAvailable)
            {
                // Take signal writer data if the data was loaded directly from the file cache and
                // should be saved, as of due to data manager operations. If the original stream 
                // is available, e.g. after a data manager load operation, use the old stream.
                SignalWriterForDataAccess writer = new SignalWriterForDataAccess(signalData.SignalReader,
                                                                                 signalData.Signal.Parent.Id,
                                                                                 signalData.EncodingForReader);
                writer.WriteEntireSignal();
                returnBlob = writer.DataPointStreamByteArray();
                writer.Close();
            }

            // Null means no source is available, and callers then skip writing.
            return returnBlob;
        }

        /// <summary>
        /// Method to make use of getfileinfo and getfiledata calls.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <returns></returns>
        private byte[] LoadFileDataLegacy(Signal signal)
        {
            byte[] fileData;
            using (RawFileOperationScope operationScope = new RawFileOperationScope())
            {
                IRawFileClient client = this.ConnectionAdapter.RawFileServerClient;

                // The file service only supports DAD files.
                FileIdentification fileIdentification = new FileIdentification(this.ConnectionAdapter.DataSourceInfo.Name,
                                                                               signal.FileId, signal.RawFileHash,
                                                                               FileIdentification.FileTypeEx.DAD);

                // Determine whether to perform safe reads access the raw file service or not.
                Version fileServerVersion;
                // Legacy reads decide safe-read mode from the server version. The negotiated paths
                // always pass true.
                bool safeRead = ServerSupportsSafeReads(signal, out fileServerVersion);

                // If the signal is not finished, the last committed transaction number
                // has to be in use. This ensures, that the RAW data is loaded regardless
                // of whether data saving is in progress or not.
                Guid transactionId = signal.FileTransactionId;

                IFileInformation fileInfo = client.GetFileInfo(fileIdentification, transactionId, safeRead,
                                                               signal.SkipIntegrityCheck);
                fileData = this.LoadSignalBlob(fileIdentification, transactionId, safeRead, fileInfo, signal);
            }
            return fileData;
        }

        /// <summary>
        /// Method to load 2d Signal Data from the file service
        /// </summary>
        /// <param name="fileIdentification">The file identification.</param>
        /// <param name="transactionId">The transaction id.</param>
        /// <param name="saveRead">if set to <c>true</c> [save read].</param>
        /// <param name="fileInfo">The file info.</param>
        /// <returns></returns>
        private byte[] Load2DSignalDataHelper(FileIdentification fileIdentification, Guid transactionId, bool saveRead, IFileInformation fileInfo)
        {
            IRawFileClient client = this.ConnectionAdapter.RawFileServerClient;
            // The file size is cast to int. The whole file is held in one array, so files must
            // stay below int.MaxValue bytes.
            int fileSize = (int)fileInfo.Size;
            byte[] fileData = new byte[fileSize];

            using (new PerformanceTimer("Load2DSignalDataHelper", fileIdentification.FileId, s_PerfLog))
            {
                // Read data in chunks of the maximum chunk size of the client.
                int offset = 0;

                do
                {
                    byte[] bytesRead = client.GetFileData(fileIdentification, offset, client.MaxDataChunkSize,
                                                          transactionId, saveRead);
                    if (bytesRead != null)
                    {
                        int chunkSize = bytesRead.Length;

                        // In the case of one chunk nothing more has to be done
                        if (fileSize <= client.MaxDataChunkSize)
                        {
                            fileData = bytesRead;
                        }
                        else
                        {
                            Array.Copy(bytesRead, 0, fileData, offset, chunkSize);
                        }
                        offset += chunkSize;
                    }
                } while (offset < fileSize);
            }

            return fileData;
        }


        /// <summary>
        /// Raw data loader that caches all 2D files on the database server.
        /// </summary>
        /// <param name="fileIdentification">The file identification.</param>
        /// <param name="transactionId">The transaction id.</param>
        /// <param name="saveRead">if set to <c>true</c> [save read].</param>
        /// <param name="fileInfo">The file info.</param>
        /// <param name="signal">The signal.</param>
        /// <returns></returns>
        private byte[] LoadSignalBlob(FileIdentification fileIdentification, Guid transactionId,
                                                bool saveRead, IFileInformation fileInfo, Signal signal)
        {
            using (new PerformanceTimer("LoadSignalBlob", signal.Url.ToString(), s_PerfLog))
            {
                // RAW data is only cached for networked clients.
                bool shouldUseSignalCache = !signal.DataSource.Host.IsLocalHost &&
                                            (signal.Chromatogram.Injection.Status.Value == 3.0);

                // AppSetting name: UseSharedRawDataCache, true or false if set. Default: true
                bool shouldCache = true;
                var setting = ConfigurationManager.AppSettings["UseSharedRawDataCache"];
                if (setting != null)
                {
                    shouldCache = setting.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                }
                if (shouldUseSignalCache && shouldCache != false)
                {
                    // The cache key is the file id plus the data source. The loader delegate runs
                    // only on a cache miss.
                    return SignalCache.GetOrAdd2DData(new SignalCacheKey(fileIdentification.FileId, signal.DataSource.ToString()),
                            () => this.Load2DSignalDataHelper(fileIdentification, transactionId, saveRead, fileInfo));
                }

                return this.Load2DSignalDataHelper(fileIdentification, transactionId, saveRead,
                                                   fileInfo);
            }
        }
        /// <summary>
        /// Gets signal data and writes it to the file service
        /// </summary>
        /// <param name="fileClientIdent">The file client ident.</param>
        /// <param name="signal">The signal</param>
        /// <param name="fileId">the file id</param>
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity",
            Justification = "Needs to be refactored")]
        private static void WriteUnsavedFileData(RawFileClientIdent fileClientIdent, Signal signal, string fileId)
        {
            SignalData signalData = signal.Data;
            byte[] blob = GetSignalBlob(signal.Data);
            if (blob != null)
            {
                // A file id is required only when there is data to write.
                if (string.IsNullOrEmpty(fileId))
                {
                    throw new DataAdapterException();
                }

                using (RawFileOperationScope operationScope = new RawFileOperationScope())
                {
                    // Preserve the file transaction id. This enables multiple SaveAsNew operations.
                    Guid transactionId = signal.FileTransactionId;
                    // The new file id is assigned before the transaction id is used, so SaveAsNew
                    // writes to the new file under the existing transaction.
                    signal.FileId = fileId;

                    // The file service only supports DAD files.
                    FileIdentification fileIdentification = new FileIdentification(
                        fileClientIdent.DataVaultName, signal.FileId,
                        signal.RawFileHash, FileIdentification.FileTypeEx.DAD);

                    // Write the data not yet written in chunks to the service.
                    int written = fileClientIdent.Redirected
                                      ? signalData.WrittenLengthRedirected
                                      : signalData.WrittenLength;
                    int length = blob.Length - written;
                    int chunkCount = 0;
                    if (length > 0)
                    {
                        // Ceiling division without overflow. For example, 25 remaining bytes with
                        // a chunk size of 10 gives (24 / 10) + 1 = 3 chunks, of 10, 10 and 5
                        // bytes. With nothing left to write the count stays 0 and no call is made.
                        chunkCount = (length - 1) / fileClientIdent.Client.MaxDataChunkSize + 1;
                    }
                    int prevLength = -1;
                    byte[] chunk = null;
                    for (int i = 0; i < chunkCount; i++)
                    {
                        // Chunks start after the bytes already written, so only the unsent tail
                        // goes to the service. For example, with 40 bytes written and a chunk size
                        // of 10, chunk 1 covers bytes 50..60.
                        int start = fileClientIdent.Client.MaxDataChunkSize * i + written;
                        int end = start + fileClientIdent.Client.MaxDataChunkSize;
                        if (end > blob.Length)
                        {
                            end = blob.Length;
                        }

                        // The blob can be passed unchanged only when it is a single chunk starting
                        // at offset 0. Any other chunk has to be a copy of the slice.
                        if (chunkCount == 1 && written == 0)
                        {
                            // Avoid copying one chunk of data.
                            chunk = blob;
                        }
                        else
                        {
                            // Avoid allocating the buffer twice.
                            if (end - start != prevLength)
                            {
                                chunk = new byte[end - start];
                            }
                            Array.Copy(blob, start, chunk, 0, end - start);
                        }
                        // The service may replace the transaction id. The returned id is stored on
                        // the signal after every chunk so that later chunks and later saves
                        // continue the same file transaction.
                        fileClientIdent.Client.AddFileData(fileIdentification, chunk, ref transactionId);
                        // Redirected and direct clients keep separate write positions. The
                        // position advances after each successful chunk, so a failed write resumes
                        // from the last chunk that was sent.
                        if (fileClientIdent.Redirected)
                        {
                            signalData.WrittenLengthRedirected = end;
                        }
                        else
                        {
                            signalData.WrittenLength = end;
                        }
                        signal.FileTransactionId = transactionId;
                        prevLength = end - start;
                    }

                    // If the signal is finished retrieve the file hash and persist it.
                    if (signal.Metadata.IsFinished)
                    {
                        signal.RawFileHash = fileClientIdent.Client.GetRawFileHash(fileIdentification);
                    }
                }
            }
        }

        /// <summary>
        /// Saves signal data to temporary storage.
        /// </summary>
        /// <param name="rawFileClients">The client which handles the raw file access.</param>
        /// <param name="item">The signal item to save.</param>
        /// <param name="seqId">ID of the parent sequence.</param>
        /// <param name="txnId">Transaction number of old version.</param>
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity",
            Justification = "Needs to be refactored")]
        private static void WriteUnsavedTempFileData(IEnumerable<RawFileClientIdent> rawFileClients, IDataItem item,
                                                     Guid seqId, Guid txnId)
        {
            Signal signal = item as Signal;
            SignalData signalData = signal.Data;
            byte[] blob = GetSignalBlob(signal.Data);
            if (blob != null)
            {
                using (RawFileOperationScope operationScope = new RawFileOperationScope())
                {
                    // Preserve the file transaction id. This enables multiple file save operations.
                    Guid fileTxnId = signal.FileTransactionId;

                    foreach (RawFileClientIdent client in rawFileClients)
                    {
                        // Write chunks of data to the service. Take previous committed 
                        // file transaction numbers for prior file versions.
                        int transferred = (client.Redirected ? signalData.WrittenLengthRedirected
                            : signalData.WrittenLength);
                        int length = blob.Length - transferred;
                        int chunkCount = 0;
                        if (length > 0)
                        {
                            chunkCount = (length - 1) / client.Client.MaxDataChunkSize + 1;
                        }
                        int prevLength = -1;
                        byte[] chunk = null;
                        for (int i = 0; i < chunkCount; i++)
                        {
                            int start = client.Client.MaxDataChunkSize * i + transferred;
                            int end = start + client.Client.MaxDataChunkSize;
                            if (end > blob.Length)
                            {
                                end = blob.Length;
                            }

                            // Same chunking scheme as in WriteUnsavedFileData. The temp call
                            // passes the start offset explicitly instead of a transaction id.
                            if (chunkCount == 1 && transferred == 0)
                            {
                                // Avoid copying one chunk of data.
                                chunk = blob;
                            }
                            else
                            {
                                // Avoid allocating the buffer twice.
                                if (end - start != prevLength)
                                {
                                    chunk = new byte[end - start];
                                }
                                Array.Copy(blob, start, chunk, 0, end - start);
                            }

                            // The data is not committed here, since the new version could still be abandoned.
                            client.Client.AddTempFileData(client.DataVaultName, seqId, txnId, item.Id, start, chunk);
                            if (client.Redirected)
                            {
                                signalData.WrittenLengthRedirected = end;
                            }
                            else
                            {
                                signalData.WrittenLength = end;
                            }
                            // The temporary write does not change the file transaction. The id
                            // saved before the loop is kept.
                            signal.FileTransactionId = fileTxnId;
                            prevLength = end - start;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Extracts the signal additional data from the database.
        /// </summary>
        /// <param name="blob">The signal additional data blob.</param>
        /// <returns>The extracted signal addtional data.</returns>
        private static SignalAdditionalData ExtractAdditionalData(byte[] blob)
        {
            SignalAdditionalData result;
            if (blob == null)
            {
                // Signals created with older versions do not have any additional data.
                result = new SignalAdditionalData();
            }
            else
            {
                int versionNumber;
                int uncompressedLength;
                short startIndex;
                AdditionalDataCompressionMethod compressionMethod;
                SignalAdditionalDataCompression.ReadHeader(blob, out versionNumber,
                                                           out uncompressedLength,
                                                           out startIndex, out compressionMethod);

                // Only LZMA-compressed additional data is supported. Any other method throws.
                if (compressionMethod == AdditionalDataCompressionMethod.Lzma)
                {
                    // Decompression starts at the header's start index, which skips the header
                    // bytes.
                    MemoryStream compressedData = new MemoryStream(blob) { Position = startIndex };
                    MemoryStream xmlData = new MemoryStream();
                    LzmaDecompressor decompressor = new LzmaDecompressor();
                    decompressor.Uncompress(compressedData, xmlData);
                    xmlData.Seek(0, SeekOrigin.Begin);

                    XmlReaderSettings fragmentSettings = new XmlReaderSettings
                    {
                        ConformanceLevel = ConformanceLevel.Fragment,
                        CheckCharacters = false
                    };
                    XmlReader fragmentXmlReader = XmlReader.Create(xmlData, fragmentSettings);

                    fragmentXmlReader.MoveToContent();
                    // Empty content or a first node that is not an element is rejected as invalid
                    // data.
                    if (fragmentXmlReader.EOF)
                    {
                        throw new InvalidDataException();
                    }

                    if (fragmentXmlReader.NodeType != XmlNodeType.Element)
                    {
                        throw new InvalidDataException();
                    }

                    XmlReader subTreeReader = fragmentXmlReader.ReadSubtree();
                    XmlDocument document = new XmlDocument();
                    document.Load(subTreeReader);

                    CmDataReader reader = new CmDataReader(document, Enumerable.Empty<Type>());

                    SignalAdditionalData defaultValue = new SignalAdditionalData();
                    SignalAdditionalData addDataResult;

                    // When the element is absent, a default instance is returned.
                    reader.Source.ReadObject(AdditionalDataId, defaultValue, true, out addDataResult);
                    result = addDataResult;
                }
                else
                {
                    throw new InvalidDataException(Resources.ErrorInvalidSignalCompressedAdditionalData);
                }
            }

            return result;
        }

        /// <summary>
        /// Assigns the metadata from the additional data blobs.
        /// </summary>
        /// <param name="metadata">The metadata blob.</param>
        /// <param name="additionalData">The deserialized additional data blob.</param>
        private static void AssignMetadataFromAdditionalData(SignalMetadata metadata,
                                                             SignalAdditionalData additionalData)
        {
            // Sets the smoothing parameters.
            metadata.WritableSmoothingParameters = additionalData.SmoothingParameters;

            // Set the additional data for the signal
            metadata.ComponentCopiedId = additionalData.ComponentCopiedId;
            metadata.TraceId = additionalData.TraceId;

            // Needed to set parameters for MS signal extraction
            metadata.WriteableMSSignalExtractionParameters = additionalData.MsSignalExtractionParameters;

            // Assign the metadata items stored as key/value pairs to the signal.
            metadata.InitMetadataItems(additionalData.MetadataItems);

            // Assign the signal events.
            metadata.InitSignalEvents(additionalData.SignalEvents);
        }
    }
}
