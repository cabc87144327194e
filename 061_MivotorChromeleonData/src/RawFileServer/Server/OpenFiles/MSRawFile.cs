namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.RawFileService;
    using Mivotor.Chromeleon.Data.Common.RawFileService.Server;
    using Mivotor.Chromeleon.RawData;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceModel.Channels;
    using BrimerelFisher.CommonCore.Data;
    using BrimerelFisher.CommonCore.Data.Business;
    using BrimerelFisher.CommonCore.Data.Interfaces;
    using BrimerelFisher.Foundation.IoAdapter;

    /// <summary>
    /// Implements all functionality for raw file handling.
    /// </summary>
    internal class MSRawFile : FileEntity
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());

        /// <summary>
        /// Default polling cycle in ms for reopening the raw file in case it had been swapped out.
        /// </summary>
        private const int RefreshPauseDefault = 1000;

        /// <summary>
        /// The RawFileAdapter object in case the file is already assembled.
        /// </summary>
        private RawFileAdapter m_RawData;

        /// <summary>
        /// Tick count when the raw data object was opened last time
        /// </summary>
        private int m_LastRefreshTickCount;

        /// <summary>
        /// Length of the polling cycle in ms
        /// </summary>
        private int m_RefreshPause;

        /// <summary>
        /// Returns the RawFileAdapter object and opens it if required.
        /// </summary>
        private RawFileAdapter RawData
        {
            // Opening is lazy. Every error path and every commit, rollback or hash step sets
            // m_RawData back to null, and the next read of this property reopens the file and
            // picks up whatever is on disk at that moment.
            get
            {
                if (m_RawData == null)
                {
                    // MainFile is closed before the raw data library opens the same path, so the
                    // two handles never hold the file together.
                    MainFile.Close();

                    // The locale check runs before any memory work or open attempt. A locale the
                    // native reader cannot handle fails fast with its own fault code instead of a
                    // generic open error.
                    if (!RawFileAdapter.CheckLocale())
                    {
                        throw new RawFileServerException(ErrorMessages.MS_UnsupportedNativeLocale, FaultCode.MS_UnsupportedNativeLocale);
                    }

                    try
                    {
                        Process currentProcess = Process.GetCurrentProcess();
                        long previousVirtualMemorySize = currentProcess.VirtualMemorySize64;

                        // The cleanup only runs once the process's virtual size has reached the
                        // configured threshold. It can close other open entities and expired
                        // handles before this file takes more address space.
                        if (previousVirtualMemorySize >= RawFileServerCoreModule.Configuration.VirtualMemoryThresholdImmediateCleanup)
                        {
                            // For streaming scenario, it is necessary to do an additional memory usage check to prevent out of memory situations.
                            Datasource.OpenEntities.CleanUp(CleanUpOptions.CheckMemoryUsage | CleanUpOptions.CloseExpiredHandles);

                            // The process snapshot is refreshed only when debug logging is on, so
                            // the cost of a second measurement is paid only when the before and
                            // after sizes are logged.
                            if (s_Log.IsDebugEnabled)
                            {
                                currentProcess.Refresh();
                                s_Log.DebugFormat("Executed immediate cleanup. Virtual size: {0} -> {1}", previousVirtualMemorySize, currentProcess.VirtualMemorySize64);
                            }
                        }

                        s_Log.DebugFormat("calling OpenFile for {0}", MainFile.FullName);
                        m_RawData = RawDataAccess.OpenFile(MainFile.FullName);
                        // Opening counts as a refresh, so the refresh timer starts here. The pause
                        // goes back to the default, because a pause stretched by a slow earlier
                        // refresh no longer applies to the new adapter.
                        m_LastRefreshTickCount = Environment.TickCount;
                        m_RefreshPause = RefreshPauseDefault;
                    }
                    catch (RawDataException e)
                    {
                        // Only RawDataException is mapped to the OPENING_RAW_FILE fault. Other
                        // exceptions, including RawFileServerException, pass through unchanged.
                        throw new RawFileServerException(e.Message, FaultCode.OPENING_RAW_FILE);
                    }
                }

                return m_RawData;
            }
        }

        /// <summary>
        /// Gets the poll cycle pause to access the raw file.
        /// </summary>
        private int RefreshPause
        {
            get
            {
                return m_RefreshPause;
            }
        }

        /// <summary>
        /// Closes all kinds of raw data associated with this shared file.
        /// </summary>
        private void CloseRawData()
        {
            // This method is idempotent; calling it again after the adapter is gone does nothing.
            if (m_RawData != null)
            {
                try
                {
                    m_RawData.Close();
                }
                catch (Exception e)
                {
                    // A failure while closing is logged and swallowed. Callers such as Close,
                    // Rollback and the request error handlers must go on with their own work and
                    // must not mask the original exception.
                    s_Log.Error(e.ExtendedMessage(Environment.StackTrace));
                }
                finally
                {
                    // The reference is cleared even when Close throws, so a broken adapter is
                    // never reused and the next access reopens the file.
                    m_RawData = null;
                }
            }
        }

        /// <summary>
        /// Initializes a new object of this type.
        /// </summary>
        /// <param name="datasource">The instance of the parent datasource</param>
        /// <param name="file">The identification object designating this instance</param>
        /// <param name="fullName">Full path and name of the shared file accessed in this class</param>
        /// <param name="stream">Stream opened for writing if this is a new file</param>
        public MSRawFile(InstalledDatasource datasource, FileIdentification file, string fullName, System.IO.FileStream stream = null) : base(datasource, file, fullName, stream)
        {
            m_RefreshPause = RefreshPauseDefault;
        }

        /// <inheritdoc />
        public override void AddRawData(FileIdentification.FileTypeEx fileTypeEx, System.IO.Stream dataStream)
        {
            lock (SyncObject)
            {
                // The adapter is closed before new data is written, so the reader does not hold
                // the file during the write, and the next request reopens it and sees the added
                // content.
                CloseRawData();
                base.AddRawData(fileTypeEx, dataStream);
            }
        }

        /// <inheritdoc />
        protected override byte[] ComputeRawFileHash(int size)
        {
            // The hash is computed with the adapter closed, so it reads the file without the raw
            // data handle open. A later request reopens the file.
            CloseRawData();
            return base.ComputeRawFileHash(size);
        }

        /// <inheritdoc />
        internal override void Close()
        {
            lock (SyncObject)
            {
                // The base close runs first, then the raw data adapter is closed, all under the
                // same lock that request methods use.
                base.Close();
                CloseRawData();
            }
        }

        /// <inheritdoc />
        public override void PrepareCommit()
        {
            base.PrepareCommit();
            // The adapter is closed after the base preparation, so nothing holds the file open
            // while the commit goes ahead.
            CloseRawData();
        }

        /// <inheritdoc />
        public override void Rollback()
        {
            // The adapter is closed before the base rollback, so the rollback can restore the file
            // while the reader has no handle on it, and later requests read the rolled-back
            // content.
            CloseRawData();
            base.Rollback();
        }

        /// <summary>
        /// Provides information about the MS device.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public MSFileInformationResult GetFileInformation(MSFileInformationCommand command)
        {
            MSFileInformationResult result = new MSFileInformationResult();
            List<DeviceIdentification> deviceIdentifications;
            InstrumentInformation msDeviceInformation;

            lock (SyncObject)
            {
                try
                {
                    // Verification runs only when the client asks for it. If the hash check fails,
                    // the result carries just the flag, the file is not refreshed, and no device
                    // or sample information is returned.
                    result.FileIntegrityCheckFailed = command.PerformRawFileVerification && !VerifyFileIntegrity(command.WhichFile.RawFileHash, true);

                    if (!result.FileIntegrityCheckFailed)
                    {
                        RefreshViewOfFile();

                        RawDataAccess.GetGeneralInformation(RawData, out deviceIdentifications, out var sampleInformation, out msDeviceInformation);
                        result.Instruments = deviceIdentifications;
                        result.MSDeviceInformation = msDeviceInformation;
                        result.SampleInformation = sampleInformation;
                    }
                }
                catch (Exception e)
                {
                    // This pattern repeats in every request method: log the error, drop the
                    // adapter so the next request reopens the file from scratch, then rethrow the
                    // original exception to the caller.
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the LogEntry values for a device tune file
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public GetTuneDataResult GetTuneData(GetTuneDataCommand command)
        {
            CmHeaderItem[] headerInformation;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    TuneLogEntry[] results = RawDataAccess.GetTuneData(RawData, command.DeviceIdentification, out headerInformation);
                    return new GetTuneDataResult() { Entries = results, HeaderInformation = headerInformation };
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the instrument method of a device from a raw file.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public GetInstrumentMethodResult GetInstrumentMethod(GetInstrumentMethodCommand command)
        {
            // The check runs before the lock is taken, so a bad command never touches or closes
            // the open file.
            if (command.DeviceIdentification == null)
            {
                throw new ArgumentException("DeviceIdentification is null", "command");
            }
            GetInstrumentMethodResult result = new GetInstrumentMethodResult();
            List<string> instrumentMethods = new List<string>();
            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    RawDataAccess.SelectInstrument(RawData, command.DeviceIdentification);
                    int methodsCount = RawData.InstrumentMethodsCount;
                    // A mode other than Index or All returns an empty list and raises no error.
                    if (command.Mode == GetInstrumentMethodMode.SingleIndex)
                    {
                        // Valid indexes are checked against the method count of the selected
                        // instrument before the single method is read.
                        RawDataAccess.CheckRange(command.Index, "instrumentMethodIndex", 0, methodsCount);
                        instrumentMethods.Add(RawData.GetInstrumentMethod(command.Index));
                    }
                    else if (command.Mode == GetInstrumentMethodMode.All)
                    {
                        for (int i = 0; i < methodsCount; i++)
                        {
                            string method = RawData.GetInstrumentMethod(i);
                            instrumentMethods.Add(method);
                        }
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }
            result.InstrumentMethods = instrumentMethods;
            return result;
        }

        /// <summary>
        /// Returns the LogEntry values for a device status log
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public GetStatusLogResult GetStatusLog(GetStatusLogCommand command)
        {
            CmHeaderItem[] headerInformation;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    GetStatusLogResult result = new GetStatusLogResult();
                    StatusLogEntry[] results = RawDataAccess.GetStatusLog(RawData, command.DeviceIdentification, out headerInformation);
                    result.Entries = results;
                    result.HeaderInformation = headerInformation;
                    return result;
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns instrument setup information, such as method, mass resolution, sample volume, and more.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public GetInstrumentInformationResult GetInstrumentInformation(GetInstrumentInformationCommand command)
        {
            if (command.DeviceIdentifications == null)
            {
                throw new ArgumentException("DeviceIdentifications is null", "command");
            }
            GetInstrumentInformationResult result = new GetInstrumentInformationResult();
            List<InstrumentInformation> information = new List<InstrumentInformation>();
            // The list is attached to the result before it is filled. On success it holds one
            // entry per requested device, in request order.
            result.Information = information;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    foreach (DeviceIdentification deviceIdentification in command.DeviceIdentifications)
                    {
                        InstrumentInformation instrumentInformation = RawDataAccess.GetSingleInstrumentInformation(RawData, deviceIdentification);
                        information.Add(instrumentInformation);
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Extracts the signal from a MS datastream.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public MSSignal ExtractSignal(ExtractSignalCommand command)
        {
            if (command.DeviceIdentification == null) { throw new ArgumentNullException("command.DeviceIdentification"); }
            double? startTime, stopTime;
            int scanFilter;
            // The settings are converted outside the lock, so a conversion failure does not close
            // the raw data.
            IChromatogramSettings chromatogramSettings = WcfToCommonCoreConverter.ConvertInput(command.SignalSettings, out startTime, out stopTime, out scanFilter);
            MassOptions massOptions = WcfToCommonCoreConverter.ConvertInput(command.MassOptions);

            IChromatogramData chromatogramData;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    chromatogramData = RawDataAccess.ExtractSignal(this.RawData, command.DeviceIdentification, chromatogramSettings, startTime, stopTime, scanFilter, massOptions);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }
            // This check runs outside the try block, so an empty or multi-trace result throws
            // without closing the adapter.
            if (chromatogramData == null || chromatogramData.Length != 1)
            {
                throw new RawDataException(ErrorMessages.MS_ExtractSignalFailed);
            }
            MSSignal[] startTimes = CommonCoreToWcfConverter.ConvertOutput(chromatogramData);

            // Only the single trace checked above is returned.
            return startTimes[0];
        }

        /// <summary>
        /// Extracts signals from a MS datastream based on SignalSettings.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public IEnumerable<MSSignal> ExtractSignals(ExtractSignalsCommand command)
        {
            if (command == null) { throw new ArgumentNullException("command"); }
            if (command.DeviceIdentification == null) { throw new ArgumentNullException("command.DeviceIdentification"); }

            IChromatogramData chromatogramData = null;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();

                    // In this method the mass options are converted inside the try block, so a
                    // conversion error also closes the raw data, unlike ExtractSignal.
                    MassOptions massOptions = WcfToCommonCoreConverter.ConvertInput(command.MassOptions);
                    chromatogramData = RawDataAccess.ExtractSignals(this.RawData, command.DeviceIdentification, command.SignalSettings, massOptions);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }
            
            return CommonCoreToWcfConverter.ConvertOutput(chromatogramData);
        }

        /// <summary>
        /// Extracts an average scan per the studied scan numbers, the background scan numbers, and the noise and delay times from a MS datastream.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public virtual ExtractAverageScanResult ExtractAverageScan(Mivotor.Chromeleon.Data.Common.RawFileService.ExtractAverageScanCommand command)
        {
            Scan extractedScan;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();

                    // A list of scan numbers takes precedence. The range, filter and mass options
                    // are used only when no list is given.
                    if (command.ScanNumbers != null)
                    {
                        extractedScan = RawDataAccess.ExtractAverageScan(RawData, command.ScanNumbers, command.DeviceIdentification, command.DelayTime);
                    }
                    else
                    {
                        extractedScan = RawDataAccess.ExtractAverageScan(RawData, command.ScanNumberRange, command.DeviceIdentification, command.Filter, WcfToCommonCoreConverter.ConvertInput(command.MassOptions), command.DelayTime);
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            ExtractAverageScanResult result = new ExtractAverageScanResult();
            result.ExtractedScan = CommonCoreToWcfConverter.ConvertOutput(extractedScan);
            return result;
        }

        /// <summary>
        /// Extracts a scan list per the studied scan numbers from a MS datastream.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        virtual public ExtractScanResult ExtractScans(ExtractScanCommand command)
        {
            System.Collections.Generic.IList<Scan> extractedScans;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();

                    extractedScans = RawDataAccess.ExtractScans(RawData, command.ScanNumbers, command.DeviceIdentification, command.ExtractOption);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            // The conversion happens after the lock is released, so a slow conversion does not
            // block other requests on this file.
            return new ExtractScanResult()
            {
               ExtractedScans = extractedScans.Select(CommonCoreToWcfConverter.ConvertOutput).ToList()
            };
        }

        /// <summary>
        /// Extracts a scan per scan filter and retention time range from a MS datastream.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public NearestScanResult ExtractNearestScan(NearestScanCommand command)
        {
            Scan extractedScan;
            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();

                    extractedScan = RawDataAccess.ExtractNearestScan(RawData, command.ScanFilter, command.Time,
                        command.LowerLimit, command.UpperLimit, command.DeviceIdentification, command.ExtractOption);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            CmScan convertedScan = CommonCoreToWcfConverter.ConvertOutput(extractedScan);
            return new NearestScanResult(convertedScan);
        }

        /// <summary>
        /// Extracts scans from a MS datastream based on the scan filter.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public ExtractScanResult ExtractScansByFilter(ExtractScansByFilterCommand command)
        {
            List<Scan> extractedScans;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    extractedScans = RawDataAccess.ExtractScansByFilter(RawData, command.ScanFilter, command.DeviceIdentification, command.ExtractOption);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            return new ExtractScanResult()
            {
                ExtractedScans = extractedScans.Select(CommonCoreToWcfConverter.ConvertOutput).ToList()
            };

        }

        /// <summary>
        /// Extracts scan statistics per scan number from a MS datastream.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public virtual Mivotor.Chromeleon.Data.Common.RawFileService.ExtractScanStatisticsResult ExtractScanStatistics(Mivotor.Chromeleon.Data.Common.RawFileService.ExtractScanStatisticsCommand command)
        {
            IList<ScanStatistics> extractedScanStatistics;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    extractedScanStatistics = RawDataAccess.ExtractScanStatistics(RawData, command.ScanNumbers, command.DeviceIdentification);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            return new Mivotor.Chromeleon.Data.Common.RawFileService.ExtractScanStatisticsResult()
            {
                ExtractedScanStatistics = extractedScanStatistics.Select(CommonCoreToWcfConverter.ConvertOutput).ToList()
            };
        }

        /// <summary>
        /// Refreshes raw data view of a file.
        /// </summary>
        public void RefreshViewOfFile()
        {
            // Reading RawData opens the file if it is closed, so this check is true unless the
            // open throws. A refresh right after a fresh open is usually skipped, because opening
            // resets m_LastRefreshTickCount.
            if (this.RawData != null)
            {
                // Get the current tick count
                var tickCount = Environment.TickCount;
                // Subtracting tick counts keeps working when Environment.TickCount wraps past
                // int.MaxValue to negative values. For example, 5 - (int.MaxValue - 5) wraps to
                // 11, so the elapsed time is still right for gaps shorter than about 24.8 days.
                if (tickCount - m_LastRefreshTickCount >= RefreshPause)
                {
                    RawDataAccess.RefreshViewOfFile(this.RawData);

                    // Get the tick count after the Refresh operation, since that Refresh might take a while.
                    m_LastRefreshTickCount = Environment.TickCount;

                    // Leave at least RefreshPauseDefault milliseconds time interval between two consecutive 
                    // Refresh operations. Remember this time as the next RefreshPause time. But see RefreshPause getter.
                    m_RefreshPause = Math.Max(RefreshPauseDefault, m_LastRefreshTickCount - tickCount);
                }
            }
        }

        /// <summary>
        /// Returns the valid MSDevice typeId for WriteFastFile (initial)
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public SlimFileInformationResult GetSlimFileInformation(SlimFileInformationCommand command)
        {
            SlimFileInformationResult result = new SlimFileInformationResult();
            DeviceIdentification deviceIdentification;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    RawDataAccess.GetSlimFileInformation(RawData, out deviceIdentification);
                    result.ValidMSDevice = deviceIdentification;
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns instrument setup information to be passed into WriteFastFile before looping (initial)
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public SlimInstrumentInformationResult GetSlimInstrumentInformation(SlimInstrumentInformationCommand command)
        {
            SlimInstrumentInformationResult result = new SlimInstrumentInformationResult();
            string[] autoFilters;

            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();
                    autoFilters = RawDataAccess.GetAutoFilters(RawData, command.DeviceIdentification);
                    result.AutoFilters = autoFilters;
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Extracts the latest scan from a MS datastream, with a scan filter, and in a given search range.
        /// </summary>
        /// <param name="command">The command parameter object.</param>
        /// <returns>The result parameter object.</returns>
        public LatestScanResult ExtractLatestScan(LatestScanCommand command)
        {
            Scan extractedScan;
            lock (SyncObject)
            {
                try
                {
                    RefreshViewOfFile();

                    extractedScan = RawDataAccess.ExtractLatestScan(RawData, command.ScanFilter, command.SearchRange,
                        command.DeviceIdentification, command.ExtractOption);
                }
                catch (Exception e)
                {
                    s_Log.Error(String.Empty, e);
                    CloseRawData();
                    throw;
                }
            }

            CmScan convertedScan = CommonCoreToWcfConverter.ConvertOutput(extractedScan);
            return new LatestScanResult(convertedScan);
        }
    }
}
