namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.RawFileService;
    using Mivotor.Chromeleon.Data.Interfaces;
    using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;
    using Mivotor.Chromeleon.Data.Server;
    using Mivotor.Chromeleon.RawData;
    using log4net;
    using BrimerelFisher.CommonCore.Data.Business;
    using Mivotor.Chromeleon.Data.Replication;

    partial class DbConnectionAdapter  //raw file service client specific part
    {
        #region Ms Raw file data

        /// <summary>
        /// Extracts an MS signal with no retry or error logging here; callers are responsible for
        /// handling failures.
        /// </summary>
        private MSSignal ExtractMSSignalInternal(IMSRawItem item, IMSSignalExtractionParameters parameters)
        {
            // The adapter for the item is expected to be an MSRawItemMapper and the item an
            // MSRawItem; otherwise the as-cast yields null or the explicit cast throws.
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractMSSignal((MSRawItem)item, parameters);
        }


        /// <summary>
        /// Extracts MS scans from the MS data file associated with the item 
        /// using the given filter. 
        /// </summary>
        /// <param name="item">The data base item for which the raw data 
        /// should be extracted.</param>
        /// <param name="scanFilter">The condition which the scan should fulfill.
        /// </param>
        /// <param name="extractOption">The extract option which allows to avoid 
        /// auto correction, saturation check and peak determination.</param>
        /// <returns>A list of extracted mass spectra</returns>
        public IList<IMassSpectrum> ExtractScans(IMSRawItem item, string scanFilter, ExtractScanOptions extractOption)
        {
            try
            {
                IList<IMassSpectrum> result = null;
                // The query runs through RetryQuery, so the extraction may be invoked several
                // times; the lambda assigns the result each time, and only the value from the last
                // attempt is returned.
                RetryQuery(() => result = ExtractScansInternal(item, scanFilter, extractOption));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                // The format arguments are ordered so that the item appears on the first line and
                // the extended message with stack trace follows; {2} is the item and {1} the stack
                // text.
                Log.ErrorFormat("[{0}] ExtractScans Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                // CreateAdapterException may return the caught exception itself; in that case a
                // bare rethrow keeps the original stack trace, otherwise the wrapping adapter
                // exception is thrown.
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Filter-based scan extraction; ExtractScans wraps this in RetryQuery.
        /// </summary>
        private IList<IMassSpectrum> ExtractScansInternal(IMSRawItem item, string scanFilter, ExtractScanOptions extractOption)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractScans((MSRawItem)item, scanFilter, extractOption);
        }

        /// <summary>
        /// Extracts the nearest scan from the MS data file associated with the 
        /// item at the given time using the given filter. 
        /// </summary>
        /// <param name="item">The data base item for which the raw data should be 
        /// extracted.</param>
        /// <param name="scanFilter">The condition which the scan should fulfill.
        /// </param>
        /// <param name="time">Time point for which the nearest scan should be returned.
        /// </param>
        /// <param name="lowerLimit">Number of scans prior "time"-point. </param>
        /// <param name="upperLimit">Number of scans after given "time"-point. </param>
        /// <param name="options">The extract option which allows to avoid auto correction,
        /// saturation check and peak determination.</param>
        /// <returns>Mass spectrum</returns>
        public IMassSpectrum ExtractNearestScan(IMSRawItem item, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
        {
            try
            {
                IMassSpectrum result = null;
                RetryQuery(() => result = ExtractNearestScanInternal(item, scanFilter, time, lowerLimit, upperLimit, options));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] ExtractNearestScan Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Nearest-scan lookup; ExtractNearestScan wraps this in RetryQuery.
        /// </summary>
        private IMassSpectrum ExtractNearestScanInternal(IMSRawItem item, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractNearestScan((MSRawItem)item, scanFilter, time, lowerLimit, upperLimit, options);
        }

        /// <summary>
        /// Extracts a mass spectrum of a scan-number-range from the MS data file associated with the item.
        /// </summary>
        /// <param name="item">The data base item for which the raw data 
        /// should be extracted.</param>
        /// <param name="scanNumberRange"> The range of scan numbers to average.</param>
        /// <param name="filter">The filter should be a regex and will be matched against the scan filter. </param>
        /// <param name="massOptions">The mass recalibration options that should be applied to every single scan before averaging.</param>
        /// <param name="delayTime"> The delay hold time in minutes. </param>
        /// <returns></returns>
        public IMassSpectrum ExtractAverageScan(IMSRawItem item, Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange, string filter, MassOptions massOptions, double delayTime)
        {
            try
            {
                IMassSpectrum result = null;
                RetryQuery(() => result = ExtractAverageScanInternal(item, scanNumberRange, filter, massOptions, delayTime));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] ExtractAverageScan Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Extracts a mass spectrum of a list of scan numbers from the MS data file associated with the item.
        /// </summary>
        /// <param name="item">The data base item for which the raw data should be extracted.</param>
        /// <param name="scanNumbers"> The list of scan numbers to average. </param>
        /// <param name="delayTime"> The delay hold time in minutes. </param>
        /// <returns>The extracted mass spectrum.</returns>
        public IMassSpectrum ExtractAverageScan(IMSRawItem item, IEnumerable<int> scanNumbers, double delayTime)
        {
            try
            {
                IMassSpectrum result = null;
                RetryQuery(() => result = ExtractAverageScanInternal(item, scanNumbers, delayTime));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                // The suffix 2 tells this overload apart from the scan-range overload in the log.
                Log.ErrorFormat("[{0}] ExtractAverageScan2 Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Extracts the scans with the given scan numbers from the MS data file associated with the
        /// item, retrying failed queries. Errors are logged under the ExtractScans name, the same
        /// name the filter-based overload uses.
        /// </summary>
        public IList<IMassSpectrum> ExtractScans(IMSRawItem item, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
        {
            try
            {
                IList<IMassSpectrum> result = null;
                RetryQuery(() => result = ExtractScansInternal(item, scanNumbers, extractOption));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] ExtractScans Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }


        /// <summary>
        /// Scan-range averaging delegates to the mapper with the filter, mass options and delay
        /// time unchanged.
        /// </summary>
        private IMassSpectrum ExtractAverageScanInternal(IMSRawItem item, Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange, string filter, MassOptions massOptions, double delayTime)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractAverageScan((MSRawItem)item, scanNumberRange, filter, massOptions, delayTime);
        }

        /// <summary>
        /// Scan-number-list averaging uses no filter or mass options.
        /// </summary>
        private IMassSpectrum ExtractAverageScanInternal(IMSRawItem item, IEnumerable<int> scanNumbers, double delayTime)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractAverageScan((MSRawItem)item, scanNumbers, delayTime);
        }

        /// <summary>
        /// Scan-number-based extraction; ExtractScans wraps this in RetryQuery.
        /// </summary>
        private IList<IMassSpectrum> ExtractScansInternal(IMSRawItem item, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractScans((MSRawItem)item, scanNumbers, extractOption);
        }

        /// <summary>
        /// Gets the status log if available, otherwise an exception will be thrown.
        /// </summary>
        /// <param name="item">The MS data base item for which the raw data 
        /// should be extracted.</param>
        public IStatusLog GetStatusLog(IMSRawItem item)
        {
            try
            {
                IStatusLog result = null;
                RetryQuery(() => result = GetStatusLogInternal(item));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] GetStatusLog Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// The mapper throws if no status log is available; the exception then goes through the
        /// retry and error handling in GetStatusLog.
        /// </summary>
        private IStatusLog GetStatusLogInternal(IMSRawItem item)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.GetStatusLog((MSRawItem)item);
        }

        /// <summary>
        /// Gets the tune data if available, otherwise an exception will be thrown.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public ITuneData GetTuneData(IMSRawItem item)
        {
            try
            {
                ITuneData result = null;
                RetryQuery(() => result = GetTuneDataInternal(item));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] GetTuneData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// The mapper throws if no tune data is available; the exception then goes through the
        /// retry and error handling in GetTuneData.
        /// </summary>
        private ITuneData GetTuneDataInternal(IMSRawItem item)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.GetTuneData((MSRawItem)item);
        }

        /// <summary>
        /// Gets the instrument method of the item if available, otherwise an exception will be thrown.
        /// </summary>
        /// <param name="item">The MS data base item for which the raw data
        /// should be extracted.</param>
        /// <returns></returns>
        public IList<string> GetInstrumentMethods(IMSRawItem item)
        {
            try
            {
                IList<string> result = null;
                RetryQuery(() => result = GetInstrumentMethodsInternal(item));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] GetInstrumentMethods Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// The mapper throws if no instrument method is available; the exception then goes through
        /// the retry and error handling in GetInstrumentMethods.
        /// </summary>
        private IList<string> GetInstrumentMethodsInternal(IMSRawItem item)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.GetInstrumentMethods((MSRawItem)item);
        }

        /// <summary>
        /// Loads the online file header.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public MSFileHeader LoadOnlineFileHeader(IMSRawItem item)
        {
            try
            {
                // Online file reads are not passed through RetryQuery; they run once inside a raw
                // file operation scope, which is disposed even when the mapper throws.
                using (new RawFileOperationScope())
                {
                    MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
                    return mapper.LoadOnlineFileHeader((MSRawItem)item);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] LoadOnlineFileHeader Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Loads the online filters.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="onlineHeader">The online header.</param>
        /// <returns></returns>
        public string[] LoadOnlineFilters(IMSRawItem item, MSFileHeader onlineHeader)
        {
            try
            {
                // The online filters are read against the header the caller passes in, inside a
                // single raw file operation scope.
                using (new RawFileOperationScope())
                {
                    MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
                    return mapper.LoadOnlineFilters((MSRawItem)item, onlineHeader);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] LoadOnlineFilters Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Extracts the online MS signal.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="parameters">Parameters for extracting the signal.</param>
        /// <param name="onlineHeader">The online header.</param>
        /// <returns></returns>
        public MSSignal ExtractOnlineMSSignal(IMSRawItem item, IMSSignalExtractionParameters parameters, MSFileHeader onlineHeader)
        {
            try
            {
                // The online signal is extracted against the header the caller passes in, inside a
                // single raw file operation scope.
                using (new RawFileOperationScope())
                {
                    MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
                    return mapper.ExtractOnlineMSSignal((MSRawItem)item, parameters, onlineHeader);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] ExtractOnlineMSSignal Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Extracts the online latest scan.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="onlineHeader">The online header.</param>
        /// <param name="scanFilter">The scan filter.</param>
        /// <param name="searchRange">The search range.</param>
        /// <param name="options"> The extract option which allows to avoid auto correction,
        /// saturation check and peak determination.</param>
        /// <returns></returns>
        public IMassSpectrum ExtractOnlineLatestScan(IMSRawItem item, MSFileHeader onlineHeader, string scanFilter, double searchRange, ExtractScanOptions options)
        {
            try
            {
                // The latest online scan is looked up against the header the caller passes in,
                // inside a single raw file operation scope.
                using (new RawFileOperationScope())
                {
                    MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
                    return mapper.ExtractOnlineLatestScan((MSRawItem)item, onlineHeader, scanFilter, searchRange, options);
                }
            }
            catch (Exception ex)
            {
                var message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] ExtractOnlineLatestScan Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Extracts scan statistics for the given scan numbers, retrying failed queries. Errors are
        /// logged and rethrown as adapter exceptions.
        /// </summary>
        public IList<ScanStatistics> ExtractScanStatistics(IMSRawItem item, IEnumerable<int> scanNumbers)
        {
            try
            {
                IList<ScanStatistics> result = null;
                RetryQuery(() => result = ExtractScanStatisticsInternal(item, scanNumbers));
                return result;
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
                var exAdapter = ExceptionHelper.CreateAdapterException(message, ex);
                Log.ErrorFormat("[{0}] ExtractScanStatistics Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exAdapter.ExtendedMessage(Environment.StackTrace), item);
                if (exAdapter == ex)
                {
                    throw;
                }
                throw exAdapter;
            }
        }

        /// <summary>
        /// Scan-statistics lookup; ExtractScanStatistics wraps this in RetryQuery.
        /// </summary>
        private IList<ScanStatistics> ExtractScanStatisticsInternal(IMSRawItem item, IEnumerable<int> scanNumbers)
        {
            MSRawItemMapper mapper = ItemAdapter(item) as MSRawItemMapper;
            return mapper.ExtractScanStatistics((MSRawItem)item, scanNumbers);
        }

        #endregion

        #region Transaction and Rollback

        /// <summary>
        /// Connect runs before the transaction is opened, because the transaction is started on the
        /// connection manager.
        /// </summary>
        public void BeginTransaction()
        {
            Connect();
            ConnectionManager.BeginTransaction();
        }

        public void Commit()
        {
            // A pending item-cache transaction executor takes precedence: it is committed and
            // cleared, and the data vault commit is skipped on that path. Clearing the field lets
            // the next Commit or HasOpenTransaction fall back to the connection-level transaction.
            if (m_ItemCacheBasedTxpExecutor != null)
            {
                m_ItemCacheBasedTxpExecutor.Commit();
                m_ItemCacheBasedTxpExecutor = null;
                return;
            }

            DataVaultService.CommitSave();
        }

        /// <summary>
        /// The commit for the given file transaction runs inside a raw file operation scope and is
        /// not retried; any failure goes straight to the caller.
        /// </summary>
        public void CommitRawFiles(Guid fileTransactionId)
        {
            using (new RawFileOperationScope())
            {
                RawFileServerClient.Commit(DataSourceInfo.Name, fileTransactionId, false);
            }
        }

        public void Rollback()
        {
            // The executor rollback runs first, so any item-cache transaction is undone even when
            // the connection has no pending transaction.
            RollbackOfTxpExecutor();

            // The data vault rollback is only issued while the connection reports a pending
            // transaction, so calling Rollback twice or without BeginTransaction does not reach
            // the data vault.
            if (ConnectionManager.IsTransactionPending)
            {
                DataVaultService.Rollback();
            }
        }

        public void RollbackRawFiles(Guid fileTransactionId)
        {
            // Every exception from the raw file server rollback is discarded, so a failed rollback
            // never replaces the exception that led to the rollback.
            try
            {
                using (new RawFileOperationScope())
                {
                    RawFileServerClient.Rollback(DataSourceInfo.Name, fileTransactionId);
                }
            }
            catch
            {
                //swallow all,as rollback was called within exception isolation
            }
        }

        #endregion

        #region Properties

        public bool HasOpenTransaction
        {
            get
            {
                // True while either an item-cache transaction executor exists or the connection
                // manager has a pending transaction; Commit clears only the executor.
                return (m_ItemCacheBasedTxpExecutor != null)
                    || this.ConnectionManager.IsTransactionPending;
            }
        }

        /// <summary>
        /// This adapter always reports that it supports writing.
        /// </summary>
        public bool SupportsWriting { get { return true; } }

        /// <summary>
        /// Mirrors m_CanUnloadNow, which is not set in this part of the class.
        /// </summary>
        public bool CanBeDisposedOnCleanup { get { return m_CanUnloadNow; } }

        #endregion

        #region Utils

        /// <summary>
        /// Builds, logs and returns the adapter exception for a failed save without throwing it, so
        /// the caller decides whether to throw. The item list text goes into both the message and
        /// the log entry.
        /// </summary>
        private Exception HandleSaveError(Exception innerEx, IEnumerable<IDataItem> savedItems)
        {
            string items = GetItemListForLogging(savedItems);
            string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotSaveData, items);
            var exAdapter = ExceptionHelper.CreateAdapterException(message, innerEx);
            Log.ErrorFormat("[{0}] Save Items=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId,
                exAdapter.ExtendedMessage(Environment.StackTrace), items);
            return exAdapter;
        }

        #endregion
    }
}
