/*
 * Forwards each raw-file operation of an ILocalRawFileClient to the in-process
 * RawFileServerCoreModule.Instance, with no network hop between them. The constructor installs one
 * data source into that module. Every later operation builds the matching command object, runs it
 * through PerformRawFileAccess inside a ServerOperationContext bound to this instance's session
 * data, and copies the result or updated transaction id back out of the lambda. Writes follow a
 * transaction pattern: the first call yields a transaction id, later calls pass it on, and Commit
 * or Rollback finishes it. Reads that take an integrity flag first let the global verification
 * policy decide whether the check runs.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Brimerel.Chromeleon;
using log4net;
using Mivotor.Chromeleon.Data.RawFileServer.Server;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Data.Exceptions;
using System.IO;
using System.Globalization;


namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Local Raw File server client (for raw file access in replication)
    /// </summary>
    internal class LocalRawFileClient : ILocalRawFileClient
    {

        /// <summary>
        /// Shared log4net logger; PerformRawFileAccess writes every exception that escapes a
        /// core-module call here before rethrowing it.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(LocalRawFileClient));


        /// <summary>
        /// Session data created once per client from ProductInfo.DataLayerVersion and reused for
        /// every ServerOperationContext this instance opens, so all calls from one client share the
        /// same session identity.
        /// </summary>
        private readonly SessionData m_SessionData = new SessionData(ProductInfo.DataLayerVersion);


        public LocalRawFileClient(IDataBaseAccess localDatabaseAccess)
        {
            // Reads the vault properties once and installs the data source straight away, so the
            // client can serve calls as soon as construction returns. The install runs outside
            // PerformRawFileAccess: it has no session context, and a failure is not logged here
            // but reaches the caller as a constructor exception.
            DataVaultProperties dataVaultProperties = localDatabaseAccess.GetDataVaultProperties();

            // The data source name comes from the vault URI's item name. Id, file root path and
            // schema version are copied from the stored vault properties.
            DatasourceDiscoveryInformation installation = new DatasourceDiscoveryInformation(
                    localDatabaseAccess.DataVaultUri.ItemName(),
                    dataVaultProperties.Id,
                    dataVaultProperties.FileRootPath,
                    dataVaultProperties.SchemaVersion);

            InstallDatasourceCommand installCommand = new InstallDatasourceCommand(installation);

            // Installing in the constructor is why both ForceOpenAndInstall overloads below can do
            // nothing.
            RawFileServerCoreModule.Instance.InstallDatasource(installCommand);
        }

        // Test Purpose
        internal LocalRawFileClient(InstallDatasourceCommand command)
        {
            // Installs the given command as it stands, with no database lookup, so a caller can
            // supply any data source description.
            RawFileServerCoreModule.Instance.InstallDatasource(command);
        }


        /// <summary>
        /// Central wrapper for every core-module call. It opens a ServerOperationContext for the
        /// duration of the action and logs, then rethrows, any exception. Exceptions that the
        /// action catches itself, as in FileExists and FileSize, never reach this logger.
        /// </summary>
        private void PerformRawFileAccess(Action action)
        {
            try
            {
                // The using block disposes the context even when the action throws, so a failed
                // call does not leave the context open for the next one.
                using (new ServerOperationContext(m_SessionData))
                {
                    action();
                }
            }
            catch(Exception ex)
            {
                s_Log.Error(ex);
                // The bare throw rethrows the same exception with its original stack trace, so
                // callers see the core module's error type unchanged.
                throw;
            }
        }

        public void AddFileData(FileIdentification file, byte[] data, ref Guid transactionId)
        {
            // C# lambdas cannot capture ref parameters, so the transaction id is copied into a
            // local, updated by the core module through the lambda, and written back afterwards.
            // If the call throws, the write-back never runs and the caller keeps its old id.
            Guid localTransactionId = transactionId;

            PerformRawFileAccess(() => RawFileServerCoreModule.Instance.AddFileData(file, data, ref localTransactionId));

            transactionId = localTransactionId;
        }

        /// <summary>
        /// Same ref-copy pattern as AddFileData, but appends spectrum records instead of raw bytes.
        /// Callers pass the transaction id returned by the previous write so all parts land in one
        /// transaction.
        /// </summary>
        public void AddSpectra(FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId)
        {
            Guid localTransactionId = transactionId;

            PerformRawFileAccess(() => RawFileServerCoreModule.Instance.AddSpectra(file, spectrumData, ref localTransactionId));

            transactionId = localTransactionId;
        }

        /// <summary>
        /// Finishes a transaction opened by CreateFile, AddFileData, AddSpectra or DeleteFile. It
        /// uses the same FinishTransaction call as Rollback and differs only in the two boolean
        /// flags.
        /// </summary>
        public void Commit(String datasource, Guid transactionId, bool rollbackOnError)
        {
            PerformRawFileAccess(() =>
                                    {
                                        // Third argument true, fourth the caller's
                                        // rollbackOnError. Rollback passes false and true instead.
                                        FinishTransactionCommand command = new FinishTransactionCommand(
                                                datasource,
                                                transactionId,
                                                true,
                                                rollbackOnError);

                                        RawFileServerCoreModule.Instance.FinishTransaction(command);
                                    });
        }

        public FileIdentification CreateFile(String datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx)
        {
            // Guid.Empty as copiedId marks a plain creation rather than one tied to a copy.
            return CreateFile(datasourceName, ref transactionId, fileType, fileTypeEx, Guid.Empty);
        }

        public FileIdentification CreateFile(String datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx, Guid copiedId)
        {
            FileIdentification result = null;
            // The transaction id goes in through the command and comes back in the result. The
            // caller's id is replaced with commandResult.TransactionId, so later writes and the
            // Commit must use the updated value.
            Guid localTransactionId = transactionId;

            PerformRawFileAccess(() =>
                                    {
                                        CreateFileCommand command = new CreateFileCommand(datasourceName, localTransactionId, fileType, fileTypeEx, copiedId);

                                        CreateFileResult commandResult = RawFileServerCoreModule.Instance.CreateFile(command);
                                        localTransactionId = commandResult.TransactionId;
                                        result = commandResult.NewFile;
                                    });


            // Written back only after the action completed; on an exception PerformRawFileAccess
            // rethrows first and this line is never reached.
            transactionId = localTransactionId;

            return result;
        }

        public void DeleteFile(FileIdentification file, ref Guid transactionId)
        {
            // Delegates with Guid.Empty as copiedId, mirroring the CreateFile overload pair.
            DeleteFile(file, ref transactionId, Guid.Empty);
        }

        public void DeleteFile(FileIdentification file, ref Guid transactionId, Guid copiedId)
        {
            Guid localTransactionId = transactionId;

            PerformRawFileAccess(() =>
                                    {
                                        // The command takes copiedId first, then the file and the
                                        // transaction id, unlike the method's own parameter order.
                                        DeleteFileCommand command = new DeleteFileCommand(
                                                copiedId,
                                                file,
                                                localTransactionId);

                                        DeleteFileResult deleteResult = RawFileServerCoreModule.Instance.DeleteFile(command);

                                        // As with CreateFile, the transaction id returned by the
                                        // delete replaces the caller's, so a delete can join or
                                        // start the transaction that Commit later finishes.
                                        localTransactionId = deleteResult.TransactionId;
                                    });

            transactionId = localTransactionId;
        }

        /// <summary>
        /// Builds a LatestScanCommand from the file, device, filter, search range and options and
        /// returns only the Scan from the result. Any other result data is dropped.
        /// </summary>
        public CmScan ExtractLatestScan(FileIdentification fileId, DeviceIdentification deviceId, String filter, double searchRange, ExtractScanOptions extractOption)
        {
            CmScan result = null;

            PerformRawFileAccess(() =>
                                    {
                                        LatestScanCommand command = new LatestScanCommand(
                                                fileId,
                                                deviceId,
                                                filter,
                                                searchRange,
                                                extractOption);

                                        LatestScanResult commandResult = RawFileServerCoreModule.Instance.ExtractLatestScan(command);

                                        result = commandResult.Scan;
                                    });

            return result;
        }

        public MSSignal ExtractMSSignal(FileIdentification fileId, DeviceIdentification deviceId, SignalSettings settings, CmMassOptions options)
        {
            // Unlike most extract methods, the core module's return value is handed back as is,
            // not unwrapped from a result object.
            MSSignal result = null;

            PerformRawFileAccess(() =>
                                    {
                                        ExtractSignalCommand command = new ExtractSignalCommand(
                                                fileId,
                                                deviceId,
                                                settings,
                                                options);

                                        result = RawFileServerCoreModule.Instance.ExtractSignal(command);
                                    });
            return result;
        }

        public IEnumerable<MSSignal> ExtractMSSignals(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<SignalSettings> settings, CmMassOptions options)
        {
            // Returns the sequence exactly as the core module produced it; nothing here copies or
            // enumerates it.
            IEnumerable<MSSignal> result = null;

            PerformRawFileAccess(() =>
                                    {
                                        ExtractSignalsCommand command = new ExtractSignalsCommand(
                                                fileId,
                                                deviceId,
                                                settings,
                                                options);

                                        result = RawFileServerCoreModule.Instance.ExtractSignals(command);
                                    });

            return result;
        }

        /// <summary>
        /// The scan nearest the given time is searched for by the core module within lowerLimit and
        /// upperLimit. This method only packs the seven arguments into a NearestScanCommand and
        /// unwraps Scan.
        /// </summary>
        public CmScan ExtractNearestScan(FileIdentification fileId, DeviceIdentification deviceId, String scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
        {
            CmScan result = null;

            PerformRawFileAccess(() =>
                                    {
                                        NearestScanCommand command = new NearestScanCommand(
                                                fileId,
                                                deviceId,
                                                scanFilter,
                                                time,
                                                lowerLimit,
                                                upperLimit,
                                                options);

                                        NearestScanResult commandResult = RawFileServerCoreModule.Instance.ExtractNearestScan(command);

                                        result = commandResult.Scan;
                                    });

            return result;
        }

        /// <summary>
        /// Returns ExtractedScanStatistics for the listed scan numbers; no ordering or
        /// de-duplication of scanNumbers happens here.
        /// </summary>
        public List<CmScanStatistics> ExtractScanStatistics(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers)
        {
            List<CmScanStatistics> result = null;

            PerformRawFileAccess(() =>
            {
                ExtractScanStatisticsCommand command = new ExtractScanStatisticsCommand(
                        fileId,
                        deviceId,
                        scanNumbers);

                ExtractScanStatisticsResult commandResult = RawFileServerCoreModule.Instance.ExtractScanStatistics(command);

                result = commandResult.ExtractedScanStatistics;
            });

            return result;
        }

        /// <summary>
        /// Filter-based overload; it sends ExtractScansByFilterCommand through
        /// ExtractScansByFilter. The scan-number overload further down uses ExtractScanCommand and
        /// ExtractScan, and both read ExtractedScans from an ExtractScanResult.
        /// </summary>
        public List<CmScan> ExtractScans(FileIdentification fileId, DeviceIdentification deviceId, String scanFilter, ExtractScanOptions extractOption)
        {
            List<CmScan> result = null;

            PerformRawFileAccess(() =>
                                    {
                                        ExtractScansByFilterCommand command = new ExtractScansByFilterCommand(
                                                fileId,
                                                deviceId,
                                                scanFilter,
                                                extractOption);

                                        ExtractScanResult commandResult = RawFileServerCoreModule.Instance.ExtractScansByFilter(command);

                                        result = commandResult.ExtractedScans;
                                    });

            return result;
        }

        /// <summary>
        /// Range-based average: the command gets a scan number range, filter and mass options
        /// besides the delay time. The overload below builds the same command type from an explicit
        /// scan list and delay time only.
        /// </summary>
        public CmScan ExtractAverageScan(FileIdentification fileId, DeviceIdentification deviceId, Chromeleon.Common.DataTypes.IRange<int> scanNumberRange, String filter, CmMassOptions massOptions, double delayTime)
        {
            CmScan result = null;

            PerformRawFileAccess(() =>
                                    {
                                        ExtractAverageScanCommand command = new ExtractAverageScanCommand(
                                                fileId,
                                                deviceId,
                                                scanNumberRange,
                                                filter,
                                                massOptions,
                                                delayTime);

                                        ExtractAverageScanResult commandResult = RawFileServerCoreModule.Instance.ExtractAverageScan(command);

                                        result = commandResult.ExtractedScan;
                                    });

            return result;
        }

        /// <summary>
        /// Explicit-list variant of ExtractAverageScan; both overloads end in the same core-module
        /// call and return ExtractedScan.
        /// </summary>
        public CmScan ExtractAverageScan(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers, double delayTime)
        {
            CmScan result = null;

            PerformRawFileAccess(() =>
                                    {
                                        ExtractAverageScanCommand command = new ExtractAverageScanCommand(
                                                fileId,
                                                deviceId,
                                                scanNumbers,
                                                delayTime);

                                        ExtractAverageScanResult commandResult = RawFileServerCoreModule.Instance.ExtractAverageScan(command);

                                        result = commandResult.ExtractedScan;
                                    });

            return result;
        }

        /// <summary>
        /// Scan-number overload of ExtractScans; it uses a different command and core-module entry
        /// point from the filter overload but the same result type.
        /// </summary>
        public List<CmScan> ExtractScans(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
        {
            List<CmScan> result = null;

            PerformRawFileAccess(() =>
                                    {
                                        ExtractScanCommand command = new ExtractScanCommand(
                                                fileId,
                                                deviceId,
                                                scanNumbers,
                                                extractOption);

                                        ExtractScanResult commandResult = RawFileServerCoreModule.Instance.ExtractScan(command);

                                        result = commandResult.ExtractedScans;
                                    });

            return result;
        }

        /// <summary>
        /// Answers existence without throwing for the two expected failure types. It calls the core
        /// module's GetFileInfo directly, not this class's GetFileInfo, so no verification policy
        /// is consulted and a missing file does not raise here.
        /// </summary>
        public bool FileExists(FileIdentification fileId, bool saveRead)
        {
            bool result = false;

            PerformRawFileAccess(() =>
                                    {
                                        try
                                        {
                                            // Guid.Empty asks outside any transaction, and false
                                            // is passed as the third argument.
                                            IFileInformation fileInformation = RawFileServerCoreModule.Instance.GetFileInfo(fileId, Guid.Empty, false);
                                            result = fileInformation.Exists;
                                        }
                                        catch (DataAdapterException)
                                        {
                                            // A DataAdapterException counts as the file not
                                            // existing.
                                            result = false;
                                        }
                                        catch (InvalidRawDataException ex)
                                        {
                                            // Only a MissingRawFile detail means absent. For
                                            // example, an exception whose detail is anything else
                                            // returns true, so a file that is present but reported
                                            // invalid still exists.
                                            result = !(ex.Detail == InvalidRawDataDetail.MissingRawFile);
                                        }
                                    });

            return result;
        }

        /// <summary>
        /// Returns the size inside the given transaction. Both expected failure types give -1,
        /// which keeps them apart from a real size of 0. Other exceptions propagate through
        /// PerformRawFileAccess.
        /// </summary>
        public long FileSize(FileIdentification fileId, Guid transactionId, bool saveRead)
        {
            long result = 0;

            PerformRawFileAccess(() =>
            {
                try
                {
                    IFileInformation fileInfo = RawFileServerCoreModule.Instance.GetFileInfo(fileId, transactionId, false);
                    result = fileInfo.Size;
                }
                catch (DataAdapterException)
                {
                    result = -1;
                }
                catch (InvalidRawDataException)
                {
                    result = -1;
                }
            });

            return result;
        }

        /// <summary>
        /// Does nothing, because the constructor has already installed the data source.
        /// </summary>
        public void ForceOpenAndInstall(InstallDatasourceCommand command)
        {
            // Ignore
        }

        /// <summary>
        /// Does nothing, like the overload above, for the same reason.
        /// </summary>
        public void ForceOpenAndInstall()
        {
            // Ignore
        }

        public void GetDataHash(
                FileIdentification fileId,
                Chromeleon.Common.ItemHashAlgorithm algorithm,
                Chromeleon.Common.ItemHashMethod method,
                Chromeleon.Common.ItemHashOptions options,
                Version submitServerVersion,
                bool isVerifying,
                RawFileContentType rawFileContentType,
                out byte[] hash,
                out Chromeleon.Common.ItemHashMethod neededVersion)
        {
            // Locals stand in for the out parameters, which C# lambdas cannot capture. They are
            // copied out only after the call succeeds.
            byte[] tempHash = null;
            // Default reported back only if the core module returned without setting NeededMethod;
            // on success it is always overwritten with result.NeededMethod.
            Chromeleon.Common.ItemHashMethod tempNeededVersion = Chromeleon.Common.ItemHashMethod.Method_7_1_0_774;

            PerformRawFileAccess(() =>
            {
                GetDataHashCommand command = new GetDataHashCommand(fileId, algorithm, method, options, submitServerVersion, isVerifying, rawFileContentType);

                GetDataHashResult result = RawFileServerCoreModule.Instance.GetDataHash(command);
                tempHash = result.Hash;
                tempNeededVersion = result.NeededMethod;
            });

            neededVersion = tempNeededVersion;
            hash = tempHash;
        }

        // We need this to facilitate copying (where the hash is not known in advance) we need to be able to publish the hash on demand
        public byte[] GetRawFileHash(FileIdentification fileId)
        {
            // Returns null whenever the policy disables verification or any exception occurs, so
            // callers cannot tell a disabled check from a failed lookup.
            try
            {
                bool skipIntegrityCheck = false;

                // Starting from false, the skip flag becomes true only when the global policy
                // disables raw data verification.
                CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

                if (!skipIntegrityCheck)
                {
                    // Must be true, otherwise we would not have obtained hash this way
                    fileId.GetRawFileHash = true;

                    // This class's GetFileInfo, with skipIntegrityCheck false, so the policy is
                    // checked again and a missing file or failed integrity check raises, which the
                    // catch below turns into null.
                    IFileInformation fileInformation = GetFileInfo(fileId, Guid.Empty, false, false);

                    // Must be true - this is set in GetFileInfo on the host
                    fileId.RawFileHash = fileInformation.RawFileHash;

                    // Reset to previous state
                    fileId.GetRawFileHash = false;

                    // The hash is also left stored on the caller's FileIdentification, not only
                    // returned.
                    return fileId.RawFileHash;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pure pass-through: the caller builds the command, and only the session context and error
        /// logging are added here.
        /// </summary>
        public GetDatasourceInformationResult GetDatasourceInformation(GetDatasourceInformationCommand command)
        {
            GetDatasourceInformationResult result = null;

            PerformRawFileAccess(() =>
                                    result = RawFileServerCoreModule.Instance.GetDatasourceInformation(command));

            return result;
        }

        /// <summary>
        /// Reads up to maxNumberOfBytes from startPosition within the given transaction. The chunk
        /// returned may be smaller, and callers typically page with MaxDataChunkSize.
        /// </summary>
        public byte[] GetFileData(FileIdentification file, long startPosition, long maxNumberOfBytes, Guid transactionId, bool saveRead)
        {
            byte[] result = null;

            PerformRawFileAccess(() =>
                                    {
                                        result = RawFileServerCoreModule.Instance.GetFileData(file, startPosition, maxNumberOfBytes, transactionId);
                                    });

            return result;
        }

        /// <summary>
        /// Unlike FileExists, this throws for a missing file and may route an integrity failure to
        /// RawFileClientHelper. Callers use it when absence is an error.
        /// </summary>
        public IFileInformation GetFileInfo(FileIdentification fileId, Guid transactionId, bool saveRead, bool skipIntegrityCheck = false)
        {
            IFileInformation fileInformation = null;

            // May turn a false skip flag into true from policy; a caller's true is never reset to
            // false.
            CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

            PerformRawFileAccess(() =>
                                    {
                                        // The third argument is the negated skip flag, so the core
                                        // module is asked to verify only when the check is not
                                        // skipped.
                                        GetFileInformationCommand command = new GetFileInformationCommand(fileId, transactionId, !skipIntegrityCheck);

                                        fileInformation = RawFileServerCoreModule.Instance.GetFileInformation(command);
                                    });

            // A missing file is reported as InvalidRawDataException with MissingRawFile, the same
            // detail FileExists tests for.
            if (!fileInformation.Exists)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.RawFileNotFound, fileId.FileId);
                throw new InvalidRawDataException(message, InvalidRawDataDetail.MissingRawFile);
            }

            // Checked after the existence test, and only when verification was requested, so a
            // skipped check never reports an integrity failure.
            if (!skipIntegrityCheck && fileInformation.IntegrityCheckFailed)
            {
                RawFileClientHelper.IntegrityCheckFailed(fileId);
            }

            return fileInformation;
        }

        /// <summary>
        /// Returns the InstrumentMethods list from the core module's result for the given file and
        /// device.
        /// </summary>
        public List<string> GetInstrumentMethods(FileIdentification fileId, DeviceIdentification deviceId)
        {
            List<String> result = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetInstrumentMethodCommand command = new GetInstrumentMethodCommand(fileId, deviceId);

                                        result = RawFileServerCoreModule.Instance.GetInstrumentMethod(command).InstrumentMethods;
                                    });
            return result;
        }

        /// <summary>
        /// Same policy-then-verify sequence as GetFileInfo, but with no existence check; only
        /// FileIntegrityCheckFailed on the result is examined.
        /// </summary>
        public MSFileInformationResult GetMSFileInformation(FileIdentification fileId, bool skipIntegrityCheck = false)
        {
            MSFileInformationResult result = null;

            CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

            PerformRawFileAccess(() =>
                                    {
                                        // The verify flag is again the negated skip flag after the
                                        // policy has been applied.
                                        MSFileInformationCommand command = new MSFileInformationCommand(fileId, !skipIntegrityCheck);

                                        result = RawFileServerCoreModule.Instance.GetMSFileInformation(command);
                                    });

            // Raised only when verification ran and reported failure; a skipped check returns the
            // result untouched.
            if (!skipIntegrityCheck && result.FileIntegrityCheckFailed)
            {
                RawFileClientHelper.IntegrityCheckFailed(fileId);
            }

            return result;
        }

        /// <summary>
        /// Combines signal information with file information and applies both the existence and
        /// integrity rules of GetFileInfo to result.FileInformation.
        /// </summary>
        public GetSignalInformationResult GetSignalInformation(FileIdentification fileId, bool forceOriginal, SignalFormats knownFormats, Guid transactionId, bool skipIntegrityCheck = false)
        {
            GetSignalInformationResult result = null;

            CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

            // Arguments are passed positionally in a different order from this method's
            // parameters: transaction id, known formats, forceOriginal, then the verify flag.
            PerformRawFileAccess(() =>
                                    result = RawFileServerCoreModule.Instance.GetSignalInformation(fileId, transactionId, knownFormats, forceOriginal, !skipIntegrityCheck));

            // Throws the same MissingRawFile exception as GetFileInfo, so callers can handle both
            // the same way.
            if (!result.FileInformation.Exists)
            {
                String message = String.Format(CultureInfo.CurrentCulture, ErrorMessages.RawFileNotFound, fileId.FileId);
                throw new InvalidRawDataException(message, InvalidRawDataDetail.MissingRawFile);
            }

            if (!skipIntegrityCheck && result.FileInformation.IntegrityCheckFailed)
            {
                RawFileClientHelper.IntegrityCheckFailed(fileId);
            }

            return result;
        }

        /// <summary>
        /// Returns only the AutoFilters array from the slim instrument information.
        /// </summary>
        public string[] GetSlimInstrumentInformation(FileIdentification fileId, DeviceIdentification deviceId)
        {
            String[] result = null;

            PerformRawFileAccess(() =>
                                    {
                                        SlimInstrumentInformationCommand command = new SlimInstrumentInformationCommand(fileId, deviceId);

                                        result = RawFileServerCoreModule.Instance.GetSlimInstrumentInformation(command).AutoFilters;
                                    });

            return result;
        }

        /// <summary>
        /// Returns only the ValidMSDevice from the slim file information; other fields of that
        /// result are not passed on.
        /// </summary>
        public DeviceIdentification GetSlimMSFileInformation(FileIdentification fileId)
        {
            DeviceIdentification result = null;

            PerformRawFileAccess(() =>
                                    {
                                        SlimFileInformationCommand command = new SlimFileInformationCommand(
                                                fileId);

                                        result = RawFileServerCoreModule.Instance.GetSlimFileInformation(command).ValidMSDevice;
                                    });
            return result;
        }

        /// <summary>
        /// Index range bounds go straight to the core module; no range or order check is made here.
        /// </summary>
        public FileSpectrumData[] GetSpectraByIndexRange(FileIdentification file, int indexFrom, int indexTo, Guid transactionId, bool saveRead)
        {
            FileSpectrumData[] result = null;

            PerformRawFileAccess(() =>
                                 result = RawFileServerCoreModule.Instance.GetSpectraByIndexRange(file, indexFrom, indexTo, transactionId));

            return result;
        }

        /// <summary>
        /// Reads spectra at the listed indices in the given transaction; the array is forwarded as
        /// is.
        /// </summary>
        public FileSpectrumData[] GetSpectraByIndexes(FileIdentification file, Int32[] indices, Guid transactionId, bool saveRead)
        {
            FileSpectrumData[] result = null;

            PerformRawFileAccess(() =>
                                 result = RawFileServerCoreModule.Instance.GetSpectraByIndexes(file, indices, transactionId));

            return result;
        }

        /// <summary>
        /// Time-range variant of the two spectrum readers above, with the bounds forwarded
        /// unchanged.
        /// </summary>
        public FileSpectrumData[] GetSpectraByRetentionTimeRange(FileIdentification file, Double timeFrom, Double timeTo, Guid transactionId, bool saveRead)
        {
            FileSpectrumData[] result = null;

            PerformRawFileAccess(() =>
                                 result = RawFileServerCoreModule.Instance.GetSpectraByRetentionTimeRange(file, timeFrom, timeTo, transactionId));

            return result;
        }

        /// <summary>
        /// The count uses the two-argument GetSpectraInformationCommand. The retention time and
        /// size methods below use the range constructor and read other fields of the same result
        /// type.
        /// </summary>
        public int GetSpectraCount(FileIdentification fileId, Guid transactionId)
        {
            int count = 0;

            PerformRawFileAccess(() =>
                                    {
                                        GetSpectraInformationCommand command = new GetSpectraInformationCommand(fileId, transactionId);

                                        GetSpectraInformationResult result = RawFileServerCoreModule.Instance.GetSpectraInformation(command);

                                        count = result.SpectraCount;
                                    });

            return count;
        }

        /// <summary>
        /// Returns RetentionTimes for the index range from a GetSpectraInformation call.
        /// </summary>
        public Double[] GetSpectraRetentionTimes(FileIdentification fileId,
                int spectrumIndexFrom,
                int spectrumIndexTo,
                Guid transactionId)
        {
            Double[] retTimes = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetSpectraInformationCommand command = new GetSpectraInformationCommand(fileId,
                                                spectrumIndexFrom,
                                                spectrumIndexTo,
                                                transactionId);

                                        GetSpectraInformationResult result = RawFileServerCoreModule.Instance.GetSpectraInformation(command);

                                        retTimes = result.RetentionTimes;
                                    });

            return retTimes;
        }

        /// <summary>
        /// Same request as GetSpectraRetentionTimes but returns SpectraSizes, so fetching both
        /// costs two core-module calls.
        /// </summary>
        public Int32[] GetSpectraSizes(FileIdentification fileId, Int32 spectrumIndexFrom, Int32 spectrumIndexTo, Guid transactionId)
        {
            Int32[] sizes = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetSpectraInformationCommand command = new GetSpectraInformationCommand(fileId,
                                                spectrumIndexFrom,
                                                spectrumIndexTo,
                                                transactionId);

                                        GetSpectraInformationResult result = RawFileServerCoreModule.Instance.GetSpectraInformation(command);

                                        sizes = result.SpectraSizes;
                                    });

            return sizes;
        }

        /// <summary>
        /// Sends the whole file list in one GetStatisticCommand and returns the core module's
        /// result object unchanged.
        /// </summary>
        public GetStatisticResult GetStatistic(List<FileIdentificationExtended> whichFiles)
        {
            GetStatisticResult result = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetStatisticCommand command = new GetStatisticCommand(whichFiles);

                                        result = RawFileServerCoreModule.Instance.GetStatistic(command);
                                    });

            return result;
        }

        /// <summary>
        /// Returns the full status log result for the file and device without unwrapping it.
        /// </summary>
        public GetStatusLogResult GetStatusLog(FileIdentification fileId, DeviceIdentification deviceId)
        {
            GetStatusLogResult result = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetStatusLogCommand command = new GetStatusLogCommand(fileId, deviceId);

                                        result = RawFileServerCoreModule.Instance.GetStatusLog(command);
                                    });

            return result;
        }

        /// <summary>
        /// Returns the full tune data result for the file and device, like GetStatusLog.
        /// </summary>
        public GetTuneDataResult GetTuneData(FileIdentification fileId, DeviceIdentification deviceId)
        {
            GetTuneDataResult result = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetTuneDataCommand command = new GetTuneDataCommand(fileId, deviceId);

                                        result = RawFileServerCoreModule.Instance.GetTuneData(command);
                                    });
            return result;
        }

        /// <summary>
        /// Fixed at 1024 × 1024 = 1,048,576 and computed on every read; it is a constant, not a
        /// setting.
        /// </summary>
        public int MaxDataChunkSize { get { return 1024 * 1024; } }

        /// <summary>
        /// Reserves a new file entry without opening a transaction: Guid.Empty goes in as the
        /// transaction id and ReserveOnly is set on the command. Only the new file and its location
        /// are returned.
        /// </summary>
        public FileIdentification ReserveFile(String dataSourceName, FileIdentification.FileType rawFile, FileIdentification.FileTypeEx fileTypeEx, out String absolutePath)
        {
            FileIdentification result = null;
            String tempAbsolutePath = String.Empty;

            PerformRawFileAccess(() =>
                                    {
                                        // ReserveOnly marks this CreateFile call as a reservation,
                                        // unlike CreateFile above.
                                        CreateFileCommand command = new CreateFileCommand(dataSourceName, Guid.Empty, rawFile, fileTypeEx) {ReserveOnly = true};

                                        CreateFileResult commandResult = RawFileServerCoreModule.Instance.CreateFile(command);

                                        tempAbsolutePath = commandResult.Location;
                                        result = commandResult.NewFile;
                                    });

            // Out parameters cannot be assigned inside the lambda, so the location is staged in a
            // local. The String.Empty start value is only seen if the core module returned no
            // location.
            absolutePath = tempAbsolutePath;

            return result;
        }

        /// <summary>
        /// Finishes the transaction with the third flag false and the fourth true. Commit's third
        /// flag is always true and its fourth is the caller's choice.
        /// </summary>
        public void Rollback(String datasource, Guid transactionId)
        {
            PerformRawFileAccess(() =>
                                    {
                                        FinishTransactionCommand command = new FinishTransactionCommand(
                                                datasource,
                                                transactionId,
                                                false,
                                                true);

                                        RawFileServerCoreModule.Instance.FinishTransaction(command);
                                    });
        }

        public FileSpectrumData[] GetTempSpectra(String dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, int startPosition, int numberOfSpectra)
        {
            // Argument checks run before PerformRawFileAccess, so these exceptions are neither
            // logged here nor given a session context.
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            FileSpectrumData[] result = null;

            PerformRawFileAccess(() =>
                                    {
                                        // The command takes transactionPackageId before itemId,
                                        // the reverse of this method's parameters; this order
                                        // recurs in every temp-data command below.
                                        GetTempSpectraCommand command = new GetTempSpectraCommand(
                                                dataSourceName,
                                                transactionPackageId,
                                                itemId,
                                                rawFileId,
                                                startPosition,
                                                numberOfSpectra);

                                        result = RawFileServerCoreModule.Instance.GetTempSpectra(command).Data;
                                    });

            return result;
        }

        /// <summary>
        /// Writes spectra into temporary storage keyed by data source, item, transaction package
        /// and raw file, starting at startPosition. Both the name and the data are validated first.
        /// </summary>
        public void AddTempSpectra(String dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, int startPosition, FileSpectrumData[] data)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            // Null data is rejected here; an empty array passes through to the core module.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            PerformRawFileAccess(() =>
                                    {
                                        AddTempSpectraCommand command = new AddTempSpectraCommand(
                                                dataSourceName,
                                                transactionPackageId,
                                                itemId,
                                                rawFileId,
                                                startPosition,
                                                data);

                                        RawFileServerCoreModule.Instance.AddTempSpectra(command);
                                    });
        }

        /// <summary>
        /// Byte-stream counterpart of AddTempSpectra, with a long start position and the same two
        /// argument checks.
        /// </summary>
        public void AddTempFileData(String dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, long startPosition, byte[] data)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            PerformRawFileAccess(() =>
            {
                AddTempFileDataCommand command = new AddTempFileDataCommand(
                        dataSourceName,
                        transactionPackageId,
                        itemId,
                        rawFileId,
                        startPosition,
                        data);

                RawFileServerCoreModule.Instance.AddTempFileData(command);
            });
        }

        public void RemoveTempData(String dataSourceName, Guid itemId)
        {
            // Guid.Empty as the package id; what the core module removes for it is decided there,
            // not here.
            RemoveTempData(dataSourceName, itemId, Guid.Empty);
        }

        /// <summary>
        /// Removes temporary data for an item within a transaction package; only the data source
        /// name is validated.
        /// </summary>
        public void RemoveTempData(String dataSourceName, Guid itemId, Guid transactionPackageId)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            PerformRawFileAccess(() =>
                                    {
                                        RemoveTempDataCommand command = new RemoveTempDataCommand(dataSourceName, itemId, transactionPackageId);

                                        RawFileServerCoreModule.Instance.RemoveTempData(command);
                                    });
        }

        /// <summary>
        /// Reads up to maxNumberOfBytes of temporary file data from startPosition and returns the
        /// Data field of the result.
        /// </summary>
        public byte[] GetTempFileData(String dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, long startPosition, long maxNumberOfBytes)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            byte[] result = null;

            PerformRawFileAccess(() =>
                                    {
                                        GetTempFileDataCommand command = new GetTempFileDataCommand(
                                                dataSourceName,
                                                transactionPackageId,
                                                itemId,
                                                rawFileId,
                                                startPosition,
                                                maxNumberOfBytes);

                                        result = RawFileServerCoreModule.Instance.GetTempFileData(command).Data;
                                    });

            return result;
        }

        /// <summary>
        /// Returns the Information field describing a temporary file for the given item, package
        /// and raw file.
        /// </summary>
        public TempFileInformation GetTempFileInformation(String dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            TempFileInformation result = null;

            PerformRawFileAccess(() =>
            {
                GetTempFileInformationCommand command = new GetTempFileInformationCommand(
                        dataSourceName,
                        transactionPackageId,
                        itemId,
                        rawFileId);

                result = RawFileServerCoreModule.Instance.GetTempFileInformation(command).Information;
            });

            return result;
        }

        /// <summary>
        /// Spectrum counterpart of GetTempFileInformation, using the same keys and the same
        /// argument order in the command.
        /// </summary>
        public TempSpectraInformation GetTempSpectraInformation(String dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            TempSpectraInformation result = null;

            PerformRawFileAccess(() => 
            {
                GetTempSpectraInformationCommand command = new GetTempSpectraInformationCommand(
                        dataSourceName,
                        transactionPackageId,
                        itemId,
                        rawFileId);

                result = RawFileServerCoreModule.Instance.GetTempSpectraInformation(command).Information;
            });

            return result;
        }

        /// <summary>
        /// Lets the global policy turn verification off but never on. A caller's true is kept as
        /// is. With false, the flag becomes the inverse of RawDataEnableVerification.
        /// </summary>
        private void CheckRawDataVerificationPolicy(ref bool skipIntegrityCheck)
        {
            if (!skipIntegrityCheck)
            {
                try
                {
                    // For example, if the policy reports verification enabled, the flag stays
                    // false and the check runs; if disabled, it becomes true and the check is
                    // skipped.
                    skipIntegrityCheck = !Chromeleon.Common.UserManagement.Logon.LogonData.GlobalPoliciesOfCommonOrgUnit.RawDataEnableVerification;
                }
                catch (Exception)
                {
                    // Any failure reading the policy, such as missing logon data, leaves
                    // verification on, so the check still runs.
                    skipIntegrityCheck = false;
                }
            }
        }

        /// <summary>
        /// Tests if it is possible to access the raw data files represented by the given installation command
        /// </summary>
        /// <param name="installCommand">The installation command</param>
        public AccessTestResult TestAccess(InstallDatasourceCommand installCommand)
        {
            // Only installCommand.Datasource is used to build the access test; the rest of the
            // install command is ignored.
            AccessTestResult result = null;

            PerformRawFileAccess(() =>
                                    {
                                        AccessTestCommand command = new AccessTestCommand(installCommand.Datasource);

                                        result = RawFileServerCoreModule.Instance.TestAccess(command);
                                    });

            return result;
        }


        #region IRawFileClient Members (Replication)

        public ReplicationLock AcquireReplicationLock(string dataSourceName, Guid itemId)
        {
            // Defaults to 10 retries with a 50 ms wait; how they are applied is left to the core
            // module.
            return AcquireReplicationLock(dataSourceName, itemId, 10, TimeSpan.FromMilliseconds(50));
        }

        public ReplicationLock AcquireReplicationLock(string dataSourceName, Guid itemId, int retries, TimeSpan retryWait)
        {
            ReplicationLock replicationLock = null;

            // The retry count and wait are passed through in the command; no retrying happens in
            // this method.
            PerformRawFileAccess(() =>
            {
                AcquireReplicationLockCommand command = new AcquireReplicationLockCommand(
                        dataSourceName,
                        itemId, 
                        retries,
                        retryWait);

                replicationLock = RawFileServerCoreModule.Instance.AcquireReplicationLock(command);
                
                // The debug line is written only after the core module returned a lock without
                // throwing.
                s_Log.DebugFormat("Replication lock acquired for: '{0}'", itemId);
            });

            return replicationLock;
        }

        /// <summary>
        /// Stream overload of AddFileData using the same ref-copy pattern; the stream is passed to
        /// the core module and not disposed here.
        /// </summary>
        public void AddFileData(FileIdentification file, Stream data, ref Guid transactionId)
        {
            Guid localTransactionId = transactionId;

            PerformRawFileAccess(() => RawFileServerCoreModule.Instance.AddFileData(file, data, ref localTransactionId));

            transactionId = localTransactionId;
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Empty because the client holds only its session data and reaches the core module through
        /// the static Instance.
        /// </summary>
        public void Dispose()
        {
            // Does nothing
        }
        #endregion

    }
}
