/*
 * Gives callers an IRawFileClient over one RawFileServiceClientWrapper built from a server
 * address. Through it they can read and write raw-file data and spectra, create and delete files,
 * and commit or roll back transactions on the service. Command-style calls wrap a command object
 * in an XmlSerializationAdapter and unwrap the reply's DataObject; the other calls pass their
 * arguments straight to the service and use the transaction-aware variant when saveRead is true.
 * Calls that return file information share one rule: the integrity check is skipped if the caller
 * asks or the global verification policy disables it, and a missing file raises
 * InvalidRawDataException. A failed integrity check is handed to RawFileClientHelper. The MS,
 * temp-data, access-test and statistic members only raise DataAdapterException, naming the server
 * version they need.
 */
#region using
using System;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
#endregion

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// This class acts as a client for the RawFileService running on top of the DataVault.
    /// It creates and maintains a connection to the server and executes the request on the server.
    /// </summary>
    public class RawFileServerClient : IRawFileClient
    {
        /// <summary>
        /// The single connection object behind every call. ServiceInterface hands it out,
        /// ForceOpenAndInstall and the version-error helpers use it directly, and Dispose releases
        /// it and sets it to null.
        /// </summary>
        private RawFileServiceClientWrapper m_Wrapper;

        /// <summary>
        /// A null address and an empty address are both rejected with ArgumentNullException before
        /// any wrapper is built. serverVersion and installCommand go to the wrapper, and the
        /// wrapper's ServerVersion is what the version-error messages later report.
        /// </summary>
        public RawFileServerClient(string address, Version serverVersion, InstallDatasourceCommand installCommand)
        {
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentNullException(nameof(address));
            }

            m_Wrapper = new RawFileServiceClientWrapper(address, serverVersion, installCommand);
        }

        /// <summary>
        /// Gate for every service call made through this property: once Dispose has set Disposed,
        /// it throws ObjectDisposedException with the class's full type name instead of returning
        /// the released wrapper.
        /// </summary>
        internal IRawFileService ServiceInterface
        {
            get
            {
                if (Disposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                return m_Wrapper;
            }
        }

        //----------   Commands  ----------
        /// <summary>
        /// Gets the maximal amount of data that can be retrieved with one call.
        /// </summary>
        public int MaxDataChunkSize
        {
            // Fixed at 512 * 1024 = 524288 bytes, whatever the server version.
            get { return 512 * 1024; }
        }

        /// <inheritdoc />
        public void ForceOpenAndInstall()
        {
            // Opens the connection through the wrapper without a command; the overload below
            // passes its command to the wrapper instead.
            m_Wrapper.ForceOpen();
        }

        /// <inheritdoc />
        public void ForceOpenAndInstall(InstallDatasourceCommand command)
        {
            m_Wrapper.ForceOpen(command);
        }

        /// <inheritdoc />
        public AccessTestResult TestAccess(InstallDatasourceCommand installCommand)
        {
            ThrowNeedFutureVersion(new Version(7, 2, 1, 0));

            // can never reach this
            return null;
        }

        /// <summary>
        /// Install datasource.
        /// </summary>
        internal InstallDatasourceResult InstallDatasource(InstallDatasourceCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // Wraps the command in an XmlSerializationAdapter for the service call and takes the
            // result from the reply's DataObject. GetSignalInformation, CreateFile, DeleteFile,
            // GetDatasourceInformation, FinishTransaction and GetSpectraInformation below follow
            // the same pattern after the same null check.
            return ServiceInterface.InstallDatasource(new XmlSerializationAdapter<InstallDatasourceCommand>(command)).DataObject;
        }

        /// <summary>
        /// Executes the command GetSignalInformation.
        /// </summary>
        private GetSignalInformationResult GetSignalInformation(GetSignalInformationCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            return ServiceInterface.GetSignalInformation(new XmlSerializationAdapter<GetSignalInformationCommand>(command)).DataObject;
        }

        /// <summary>
        /// Executes the command CreateFile.
        /// </summary>
        private CreateFileResult CreateFile(CreateFileCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            return ServiceInterface.CreateFile(new XmlSerializationAdapter<CreateFileCommand>(command)).DataObject;
        }

        /// <summary>
        /// Executes the command DeleteFile.
        /// </summary>
        private DeleteFileResult DeleteFile(DeleteFileCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            return ServiceInterface.DeleteFile(new XmlSerializationAdapter<DeleteFileCommand>(command)).DataObject;
        }

        /// <summary>
        /// Executes the command GetDatasourceInformation.
        /// </summary>
        public GetDatasourceInformationResult GetDatasourceInformation(GetDatasourceInformationCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            return ServiceInterface.GetDatasourceInformation(new XmlSerializationAdapter<GetDatasourceInformationCommand>(command)).DataObject;
        }

        /// <summary>
        /// Executes the command FinishTransaction.
        /// </summary>
        private FinishTransactionResult FinishTransaction(FinishTransactionCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // The result is returned here, but the public Commit and Rollback discard it, so they
            // report failure only through exceptions from the service.
            return ServiceInterface.FinishTransaction(new XmlSerializationAdapter<FinishTransactionCommand>(command)).DataObject;
        }

        /// <summary>
        /// Executes the command GetSpectraInformation.
        /// </summary>
        internal GetSpectraInformationResult GetSpectraInformation(GetSpectraInformationCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            return ServiceInterface.GetSpectraInformation(new XmlSerializationAdapter<GetSpectraInformationCommand>(command)).DataObject;
        }

        /// <summary>
        /// Asks the server for a hash of the file's data and reports through neededVersion the hash
        /// method this client works with.
        /// </summary>
        public void GetDataHash(FileIdentification fileId, Mivotor.Chromeleon.Common.ItemHashAlgorithm algorithm,
                                Mivotor.Chromeleon.Common.ItemHashMethod method, Mivotor.Chromeleon.Common.ItemHashOptions options, Version submitServerVersion,
                                bool isVerifying, RawFileContentType rawFileContentType,
                                out byte[] hash, out Mivotor.Chromeleon.Common.ItemHashMethod neededVersion)
        {

            // Only methods up to DataBlocks in ItemHashMethod order are served; any later method
            // throws ServiceTooOldForHashException before the server is contacted.
            if (method > Mivotor.Chromeleon.Common.ItemHashMethod.DataBlocks)
            {
                throw new Client.ServiceTooOldForHashException();
            }

            //simplest, we don't take methods like OnlySize into account!
            var command = new GetDataHashCommand(fileId, algorithm, method, options, null, false, rawFileContentType);
            // The command carries fileId, algorithm, method, options and rawFileContentType. Its
            // fifth and sixth arguments are fixed as null and false rather than taken from
            // submitServerVersion and isVerifying.
            hash = ServiceInterface.GetDataHash(new XmlSerializationAdapter<GetDataHashCommand>(command)).DataObject.Hash;
            // neededVersion is always DataBlocks, whatever method was requested.
            neededVersion = Mivotor.Chromeleon.Common.ItemHashMethod.DataBlocks;
        }

        /// <inheritdoc />
        public byte[] GetRawFileHash(FileIdentification fileId)
        {
            try
            {
                // Starts as false, so the policy check turns it to true only when the global
                // policy disables raw-data verification, and leaves it false if the policy cannot
                // be read.
                var res = false;
                CheckRawDataVerificationPolicy(ref res);
                // With verification enabled, the hash is fetched through GetFileInfo with no
                // transaction and saveRead false. GetRawFileHash is set on the identification
                // around that call, and the hash is stored in fileId.RawFileHash and returned.
                // With verification disabled, no request is sent and null is returned.
                if (!res)
                {
                    fileId.GetRawFileHash = true;
                    fileId.RawFileHash = GetFileInfo(fileId, Guid.Empty, false).RawFileHash;
                    fileId.GetRawFileHash = false;
                    return fileId.RawFileHash;
                }
                else
                {
                    return null;
                }
            }
            // If the server is too old for this GetRawFileHash, RawDataQuery.ValidateRawData will catch the exception and skip this file.
            catch (Exception)
            {
                // Any failure, including the InvalidRawDataException that GetFileInfo throws for a
                // missing file, yields null instead of an exception.
                return null;
            }
        }

        /// <inheritdoc />
        public IFileInformation GetFileInfo(FileIdentification fileId, Guid transactionId,
                                                            bool saveRead, bool skipIntegrityCheck = false)
        {
            if (fileId == null)
            {
                throw new ArgumentNullException(nameof(fileId));
            }

            // May turn a false skipIntegrityCheck into true when the global policy disables
            // verification; a caller's true is never turned back to false.
            CheckRawDataVerificationPolicy(ref skipIntegrityCheck);
            

            // saveRead selects the transactional GetFileInfoT, the only path that sends
            // transactionId. The last argument asks the server to verify integrity, so it is the
            // inverse of the skip flag after the policy check.
            FileInformation result = (saveRead) ? ServiceInterface.GetFileInfoT(fileId, transactionId, !skipIntegrityCheck)
                                                : ServiceInterface.GetFileInfo(fileId, !skipIntegrityCheck);
           

            // Make sure the file exists
            if (!result.Exists)
            {
                // The message is built from ErrorMessages.RawFileNotFound and the file's FileId in
                // the current culture. The MissingRawFile detail is what FileExists uses to tell a
                // missing file from a damaged one.
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                           ErrorMessages.RawFileNotFound,
                                           fileId.FileId);
                throw new Chromeleon.RawData.InvalidRawDataException(msg, Chromeleon.RawData.InvalidRawDataDetail.MissingRawFile);
            }

            // check if "verity integrity" is skipped. If not, throw exception if integrity check failed.
            if (!skipIntegrityCheck && result.IntegrityCheckFailed) // need skipIntegrityCheck since it might be overwritten.
            {
                // Reached only when verification was in effect for this call and the server
                // flagged the file; what follows is up to
                // RawFileClientHelper.IntegrityCheckFailed.
                RawFileClientHelper.IntegrityCheckFailed(fileId);
            }

            // done
            return result;
        }//GetFileInfo

        /// <inheritdoc />
        public bool FileExists(FileIdentification fileId, bool saveRead)
        {
            try
            {
                // Integrity checking is skipped so a damaged file still counts as present. Since
                // GetFileInfo throws for a missing file, a normal return here always yields true.
                return GetFileInfo(fileId, Guid.Empty, saveRead, true).Exists;
            }
            // The file will not exist on specialized SharedCache adapters.
            catch (DataAdapterException)
            {
                return false;
            }
            // Corrupted raw data exceptions indicate that the file exists.
            catch (Chromeleon.RawData.InvalidRawDataException x)
            {
                // Example: a MissingRawFile detail gives false; any other detail, such as one for
                // damaged data, gives true.
                return (x.Detail != Chromeleon.RawData.InvalidRawDataDetail.MissingRawFile);
            }
        }//FileExists

        /// <inheritdoc />
        public long FileSize(FileIdentification fileId, Guid transactionId, bool saveRead)
        {
            try
            {
                // Skips the integrity check, so only existence and readability decide the outcome;
                // transactionId matters only when saveRead is true.
                var fileInfo = GetFileInfo(fileId, transactionId, saveRead, true);
                // -1 marks an absent or unreadable file and cannot be confused with a valid size
                // of 0 for an empty file.
                return (fileInfo.Exists) ? fileInfo.Size : -1;
            }
            // Return -1 for files that do not exist or cannot be read
            catch (DataAdapterException)
            {
                return -1;
            }
            catch (Chromeleon.RawData.InvalidRawDataException)
            {
                return -1;
            }
        }//FileSize

        /// <inheritdoc />
        public GetSignalInformationResult GetSignalInformation(FileIdentification fileId, bool forceOriginal, 
                                                               Chromeleon.RawData.SignalFormats knownFormats,
                                                               Guid transactionId, bool skipIntegrityCheck = false)
        {
            if (fileId == null)
            {
                throw new ArgumentNullException(nameof(fileId));
            }

            // Same policy rule as GetFileInfo: a false skip flag may become true before it is
            // inverted into the command's verify flag.
            CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

            // Unlike GetFileInfo there is no saveRead switch here: transactionId always travels in
            // the command, together with knownFormats, forceOriginal and the verify flag.
            GetSignalInformationCommand cmd = new GetSignalInformationCommand(fileId, knownFormats, forceOriginal, 
                                                                              transactionId, !skipIntegrityCheck);

            // Get the information about the signals
            var result = GetSignalInformation(cmd);

            // Make sure the file exists
            if (!result.FileInformation.Exists)
            {
                // Existence and integrity are judged from the FileInformation inside the signal
                // result, with the same exception and detail as GetFileInfo.
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                           ErrorMessages.RawFileNotFound,
                                           fileId.FileId);
                throw new Chromeleon.RawData.InvalidRawDataException(msg, Chromeleon.RawData.InvalidRawDataDetail.MissingRawFile);
            }

            // check if "verity integrity" is skipped. If not, throw exception if integrity check failed.
            if (!skipIntegrityCheck && result.FileInformation.IntegrityCheckFailed) // need skipIntegrityCheck since it might be overwritten.
            {
                RawFileClientHelper.IntegrityCheckFailed(fileId);
            }

            // done
            return result;
        }//GetSignalInformation

        /// <inheritdoc />
        public FileIdentification CreateFile(string datasourceName, ref Guid transactionId, 
                                             FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx)
        {
            // The caller's transactionId is sent and then overwritten with the one the server
            // returns, so later calls in the same transaction must use the updated value.
            var cmd = new CreateFileCommand(datasourceName, transactionId, fileType, fileTypeEx);
            var result = CreateFile(cmd);

            //comments: server may have created a new transactionId if the former one is empty.
            transactionId = result.TransactionId;
            return result.NewFile;
        }

        /// <summary>
        /// copiedId is accepted but not forwarded; the call behaves exactly like the four-argument
        /// overload, including the transactionId update.
        /// </summary>
        public FileIdentification CreateFile(string datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx, Guid copiedId)
        {
            //file copied, no further info.
            return CreateFile(datasourceName, ref transactionId, fileType, fileTypeEx);
        }

        /// <inheritdoc/>
        public FileIdentification ReserveFile(string dataSourceName, FileIdentification.FileType rawFile,
                               FileIdentification.FileTypeEx fileTypeEx, out string absolutePath)
        {
            // Not implemented outside the vault
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public int GetSpectraCount(FileIdentification fileId, Guid transactionId)
        {
            // Uses the command constructor without an index range. The two methods below use the
            // range constructor and each read a different field of the same result type.
            var cmd = new GetSpectraInformationCommand(fileId, transactionId);
            var result = GetSpectraInformation(cmd);
            return result.SpectraCount;
        }

        /// <inheritdoc />
        public double[] GetSpectraRetentionTimes(FileIdentification fileId, int spectrumIndexFrom, int spectrumIndexTo, Guid transactionId)
        {
            var cmd = new GetSpectraInformationCommand(fileId, spectrumIndexFrom, spectrumIndexTo, transactionId);
            var result = GetSpectraInformation(cmd);
            return result.RetentionTimes;
        }

        /// <inheritdoc />
        public int[] GetSpectraSizes(FileIdentification fileId, int spectrumIndexFrom, int spectrumIndexTo, Guid transactionId)
        {
            var cmd = new GetSpectraInformationCommand(fileId, spectrumIndexFrom, spectrumIndexTo, transactionId);
            var result = GetSpectraInformation(cmd);
            return result.SpectraSizes;
        }

        /// <inheritdoc />
        public void DeleteFile(FileIdentification file, ref Guid transactionId)
        {
            // The first command argument is always Guid.Empty, and the server's reply may replace
            // transactionId as in CreateFile.
            var cmd = new DeleteFileCommand(Guid.Empty, file, transactionId);
            var result = DeleteFile(cmd);

            //comments: server may have created a new transactionId if the former one is empty.
            transactionId = result.TransactionId;
        }

        public void DeleteFile(FileIdentification file, ref Guid transactionId, Guid copiedId)
        {
            // copiedId is ignored; this overload behaves exactly like the two-argument DeleteFile.
            DeleteFile(file, ref transactionId);
        }

        /// <inheritdoc />
        public void Commit(string datasource, Guid transactionId, bool rollbackOnError)
        {
            // Commit and Rollback build the same command type and differ in the third argument,
            // true here and false in Rollback. Commit forwards rollbackOnError, while Rollback
            // always passes true.
            var cmd = new FinishTransactionCommand(datasource, transactionId, true, rollbackOnError);
            FinishTransaction(cmd);
        }

        /// <inheritdoc />
        public void Rollback(string datasource, Guid transactionId)
        {
            var cmd = new FinishTransactionCommand(datasource, transactionId, false, true);
            FinishTransaction(cmd);
        }

        /// <inheritdoc />
        public byte[] GetFileData(FileIdentification file, long startPosition, long maxNumberOfBytes, Guid transactionId,
                                  bool saveRead)
        {
            // The three null checks run before ServiceInterface is touched, so bad input fails
            // with ArgumentNullException even on a disposed client. Nested member names are given
            // as plain strings.
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (file.Datasource == null)
            {
                throw new ArgumentNullException("file.Datasource");
            }

            if (file.FileId == null)
            {
                throw new ArgumentNullException("file.FileId");
            }

            // Only the transactional GetFileDataT receives transactionId. startPosition and
            // maxNumberOfBytes are forwarded unchecked, so range handling is left to the service.
            if (saveRead)
            {
                return ServiceInterface.GetFileDataT(file, startPosition, maxNumberOfBytes, transactionId);
            }
            else
            {
                return ServiceInterface.GetFileData(file, startPosition, maxNumberOfBytes);
            }

           
        }//GetFileData

        /// <inheritdoc />
        public void AddFileData(FileIdentification file, byte[] data, ref Guid transactionId)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (file.Datasource == null)
            {
                throw new ArgumentNullException("file.Datasource");
            }

            if (file.FileId == null)
            {
                throw new ArgumentNullException("file.FileId");
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // transactionId is passed on by reference, so any value the service writes back
            // reaches the caller.
            ServiceInterface.AddFileData(file, data, ref transactionId);
        }

        /// <inheritdoc />
        public FileSpectrumData[] GetSpectraByIndexRange(FileIdentification file, int indexFrom, int indexTo, Guid transactionId,
                                                         bool saveRead)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (file.Datasource == null)
            {
                throw new ArgumentNullException("file.Datasource");
            }

            if (file.FileId == null)
            {
                throw new ArgumentNullException("file.FileId");
            }

            // Spectra can only be read from SpectraField files; any other type is rejected before
            // the service is contacted.
            if (file.Type != FileIdentification.FileType.SpectraField)
            {
                throw new ArgumentNullException("Invalid file type.");
            }

            // As in GetFileData, only the transactional variant receives transactionId; the index
            // range goes to the service unchecked.
            if (saveRead)
            {
                return ServiceInterface.GetSpectraByIndexRangeT(file, indexFrom, indexTo, transactionId);
            }
            else
            {
                return ServiceInterface.GetSpectraByIndexRange(file, indexFrom, indexTo);
            }
        }

        /// <inheritdoc />
        public FileSpectrumData[] GetSpectraByRetentionTimeRange(FileIdentification file, double timeFrom, double timeTo, Guid transactionId,
                                                                 bool saveRead)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (file.Datasource == null)
            {
                throw new ArgumentNullException("file.Datasource");
            }

            if (file.FileId == null)
            {
                throw new ArgumentNullException("file.FileId");
            }

            if (file.Type != FileIdentification.FileType.SpectraField)
            {
                throw new ArgumentNullException("Invalid file type.");
            }

            // Same validation chain as GetSpectraByIndexRange; timeFrom and timeTo are forwarded
            // as given.
            if (saveRead)
            {
                return ServiceInterface.GetSpectraByRetentionTimeRangeT(file, timeFrom, timeTo, transactionId);
            }
            else
            {
                return ServiceInterface.GetSpectraByRetentionTimeRange(file, timeFrom, timeTo);
            }

        }

        /// <inheritdoc />
        public FileSpectrumData[] GetSpectraByIndexes(FileIdentification file, int[] indices, Guid transactionId, bool saveRead)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (file.Datasource == null)
            {
                throw new ArgumentNullException("file.Datasource");
            }

            if (file.FileId == null)
            {
                throw new ArgumentNullException("file.FileId");
            }

            if (file.Type != FileIdentification.FileType.SpectraField)
            {
                throw new ArgumentNullException("Invalid file type.");
            }

            // The transactional variant is used only when saveRead is true; the indices array is
            // forwarded as given.
            if (saveRead)
            {
                return ServiceInterface.GetSpectraByIndicesT(file, indices, transactionId);
            }
            else
            {
                return ServiceInterface.GetSpectraByIndices(file, indices);
            }

        }//GetSpectraByIndexes

        /// <inheritdoc />
        public void AddSpectra(FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (file.Datasource == null)
            {
                throw new ArgumentNullException("file.Datasource");
            }

            if (file.FileId == null)
            {
                throw new ArgumentNullException("file.FileId");
            }

            // Here a wrong file type raises ArgumentException. spectrumData is checked only after
            // the file checks, so a bad file is reported first.
            if (file.Type != FileIdentification.FileType.SpectraField)
            {
                throw new ArgumentException("Invalid file type.");
            }

            if (spectrumData == null)
            {
                throw new ArgumentNullException(nameof(spectrumData));
            }


            // transactionId travels by reference, as in AddFileData.
            ServiceInterface.AddSpectra(file, spectrumData, ref transactionId);
        }

        /// <inheritdoc />
        public MSFileInformationResult GetMSFileInformation(FileIdentification file, bool skipIntegrityCheck = false)
        {
            // Like the other MS-related members below, this always throws DataAdapterException
            // naming SchemaVersions.AssemblyVersionWithMSCommands and the connected server's
            // version.
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public MSSignal ExtractMSSignal(FileIdentification fileId, DeviceIdentification deviceId, 
                                        SignalSettings settings, CmMassOptions options)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public System.Collections.Generic.IEnumerable<MSSignal>
            ExtractMSSignals(FileIdentification fileId, DeviceIdentification deviceId,
                             System.Collections.Generic.IEnumerable<SignalSettings> settings, CmMassOptions options)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public CmScan ExtractAverageScan(FileIdentification fileId, DeviceIdentification deviceId, 
                                         Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange,
                                         string filter, CmMassOptions massOptions, double delayTime)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public CmScan ExtractAverageScan(FileIdentification fileId, DeviceIdentification deviceId, 
                                         System.Collections.Generic.IEnumerable<int> scanNumbers, double delayTime)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public System.Collections.Generic.List<CmScan> ExtractScans(FileIdentification fileId, DeviceIdentification deviceId,
                                                                    System.Collections.Generic.IEnumerable<int> scanNumber, ExtractScanOptions extractOption)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public System.Collections.Generic.List<CmScan> ExtractScans(FileIdentification fileId, DeviceIdentification deviceId,
                                                                    string scanFilter, ExtractScanOptions extractOption)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public CmScan ExtractNearestScan(FileIdentification fileId, DeviceIdentification deviceId, 
                                         string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public GetTuneDataResult GetTuneData(FileIdentification fileId, DeviceIdentification deviceId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public GetStatusLogResult GetStatusLog(FileIdentification fileId, DeviceIdentification deviceId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <summary>
        /// Raw-data statistics have their own minimum version, so this uses a separate helper
        /// naming SchemaVersions.AssemblyVersionWithRawDataStatistic.
        /// </summary>
        public GetStatisticResult GetStatistic(
            System.Collections.Generic.List<FileIdentificationExtended> whichFiles)
        {
            ThrowNeedFutureVersionForRawDataStatistic();
            return null;
        }

        private void ThrowNeedFutureVersionForRawDataStatistic()
        {
            // No culture is passed here, so string.Format uses the current culture, matching the
            // explicit CurrentCulture in ThrowNeedFutureVersion.
            throw new DataAdapterException(string.Format(
                ErrorMessages.OldDataVaultServer,
                SchemaVersions.AssemblyVersionWithRawDataStatistic, m_Wrapper.ServerVersion)); 
        }

        /// <inheritdoc />
        public System.Collections.Generic.List<string> GetInstrumentMethods(FileIdentification fileId, DeviceIdentification deviceId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public DeviceIdentification GetSlimMSFileInformation(FileIdentification fileId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public string[] GetSlimInstrumentInformation(FileIdentification fileId, DeviceIdentification deviceId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public CmScan ExtractLatestScan(FileIdentification fileId, DeviceIdentification deviceId, 
                                        string filter, double searchRange, ExtractScanOptions extractOption)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public System.Collections.Generic.List<CmScanStatistics> ExtractScanStatistics(FileIdentification fileId, DeviceIdentification deviceId, 
                                                               System.Collections.Generic.IEnumerable<int> scanNumbers)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        // Most of MS-related commands were introduced with the MSCommands...
        private void ThrowNeedFutureVersion()
        {
            // Supplies the MS-commands threshold for every caller that does not name a version of
            // its own.
            ThrowNeedFutureVersion(SchemaVersions.AssemblyVersionWithMSCommands);
        }

        private void ThrowNeedFutureVersion(Version requiredServerVersion)
        {
            // Pairs the required version with m_Wrapper.ServerVersion, so the wrapper is read even
            // though no request goes to the server.
            throw new DataAdapterException(String.Format(System.Globalization.CultureInfo.CurrentCulture,
                ErrorMessages.OldDataVaultServer, requiredServerVersion, m_Wrapper.ServerVersion));
        }

        /// <inheritdoc />
        public FileSpectrumData[] GetTempSpectra(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId,
                                                 int startIndex, int numberOfSpectra)
        {
            // Temp-data members use the same MS-commands threshold; the void ones among them
            // simply end after the throw.
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public void AddTempSpectra(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId,
                                   int startIndex, FileSpectrumData[] data)
        {
            ThrowNeedFutureVersion();
        }

        /// <inheritdoc />
        public void AddTempFileData(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId,
                                    long offset, byte[] data)
        {
            ThrowNeedFutureVersion();
        }

        /// <inheritdoc />
        public byte[] GetTempFileData(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId,
                                      long startPosition, long maxNumberOfBytes)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public TempFileInformation GetTempFileInformation(string dataSourceName, Guid itemId, Guid transactionPackageId,
                                                          Guid rawFileId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public TempSpectraInformation GetTempSpectraInformation(string dataSourceName, Guid itemId, Guid transactionPackageId,
                                                                Guid rawFileId)
        {
            ThrowNeedFutureVersion();

            // can never reach this
            return null;
        }

        /// <inheritdoc />
        public void RemoveTempData(string dataSourceName, Guid itemId)
        {
            ThrowNeedFutureVersion();
        }

        /// <inheritdoc />
        public void RemoveTempData(string dataSourceName, Guid itemId, Guid transactionPackageId)
        {
            ThrowNeedFutureVersion();
        }

        /// <inheritdoc />
        public void SaveReplicationTempData(string datasourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, byte[] data)
        {
            // Replication temp data is gated by the same MS-commands threshold.
            ThrowNeedFutureVersion();
        }


        //---------------------------------------------
        // IDisposable
        //---------------------------------------------
        /// <summary>
        /// Gets whether an object has been disposed of.
        /// </summary>
        protected bool Disposed
        {
            // Set only by Dispose(bool); ServiceInterface reads it to refuse use after disposal.
            get;
            set;
        }
        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <remarks>
        /// This method is called by the public Dispose() method and the Finalize() method from IDisposable. Dispose() is invoked by the user.
        /// </remarks>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // After the first call, further Dispose calls do nothing.
            if (!Disposed)
            {
                // With disposing false only the flag is set, and the wrapper is left as it is.
                if (disposing)
                {
                    if (m_Wrapper != null)
                    {
                        m_Wrapper.Dispose();
                        m_Wrapper = null;
                    }
                }

                Disposed = true;
            }
        }
        /// <summary>
        /// Releases the resources used by the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector that no finalization is needed for this object.
            GC.SuppressFinalize(this);
        }

        private void CheckRawDataVerificationPolicy(ref bool skipIntegrityCheck)
        {
            // Only a false flag is re-evaluated; a caller's request to skip stays in force.
            if (!skipIntegrityCheck)
            {
                // Example: RawDataEnableVerification false gives skip true, and true gives skip
                // false. If reading the policy throws, the catch leaves skip false, so
                // verification still happens.
                try
                {
                    //need to read the global policy. If can't, verify.
                    skipIntegrityCheck = !Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.GlobalPoliciesOfCommonOrgUnit.RawDataEnableVerification;
                }
                catch (System.Exception)
                {
                    skipIntegrityCheck = false;  //to be safe.
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException carrying the given name when o is null; otherwise returns
        /// with no effect.
        /// </summary>
        internal static void CheckNotNull(Object o, string name)
        {
            if (o == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Reads or replaces the wrapper directly, bypassing the disposed check. A replacement
        /// becomes the target of every later service call and the source of ServerVersion in error
        /// messages.
        /// </summary>
        internal RawFileServiceClientWrapper Unittest_Wrapper
        {
            get
            {
                return m_Wrapper;
            }
            set
            {
                m_Wrapper = value;
            }
        }
    }
}
