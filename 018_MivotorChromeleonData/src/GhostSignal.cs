using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.RawData.MS;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// This class implements a MS ghost signal. It is a replacement for a MSSignal in case a MS signal is opened, 
    /// or in case someelse referenced this signal and the injection is opened accidentally.
    /// It behaves like MSSignal but it does not contain any signal data.
    /// </summary>
    internal class GhostSignal : GhostItem, ISignal, IChromatogramContext
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());

        #region Construction

        private ISignalReader m_SignalReader;
        private readonly MSRawItem m_RawDataOwner;
        private bool m_Deleted;
        private readonly GhostSignalMetadata m_MetadataWrapper;

        /// <summary>
        /// New GhostItem with mass parameter based mass spectrum. This is not persisten, the mass spectrum will be loaded from a raw file.
        /// </summary>
        public GhostSignal(MSAccessor owner, string name, Guid? componentCopiedId, Guid? traceId,
            IMSSignalExtractionParameters extractionParameters, ISmoothingParameters smoothing, IMSRawItem rawDataOwner)
            : base(owner, name, rawDataOwner.Parent)
        {
            // The cast requires rawDataOwner to be an MSRawItem; any other IMSRawItem throws
            // InvalidCastException.
            m_RawDataOwner = (MSRawItem)rawDataOwner;
            PermanentSignalMetadata metadata = CreatePermanentMetadata(name, componentCopiedId, traceId, extractionParameters, smoothing);
            m_MetadataWrapper = new GhostSignalMetadata(this, metadata);
        }

        /// <summary>
        /// New GhostSignal with given array. This is not persisten, the mass spectrum will be loaded from a raw file.
        /// </summary>
        public GhostSignal(MSAccessor owner, string name, MSSignal msSignal, Guid? componentCopiedId, Guid? traceId,
            IMSSignalExtractionParameters extractionParameters, ISmoothingParameters smoothing, IMSRawItem rawDataOwner)
            : this(owner, name, componentCopiedId, traceId, extractionParameters, smoothing, rawDataOwner)
        {
            // Data is supplied up front, so Data will not reload from the raw file unless the
            // reader is later cleared.
            m_SignalReader = new MSSignalReader(msSignal, m_MetadataWrapper);
        }

        /// <summary>
        /// New GhostSignal that clones an existing signal.
        /// </summary>
        public GhostSignal(MSAccessor owner, string name, ISignalReader signalReader, IMSRawItem rawDataOwner)
            : this(owner, name, signalReader.Metadata.ComponentCopiedId, signalReader.Metadata.TraceId,
            signalReader.Metadata.MSSignalExtractionParameters, signalReader.Metadata.SmoothingParameters, rawDataOwner)
        {
            // signalReader is already dereferenced in the chained constructor call, so a null
            // argument fails there first.
            if (signalReader == null)
                throw new ArgumentNullException("signalReader");

            m_SignalReader = signalReader;
            // Now take statistical values from signal, 
            DataPointsStatistic stat = DataPointList.ComputeStatisticalValuesAndCheckPoints(m_SignalReader);
            SignalMetadataFilePart signalMetadataFilePart = new SignalMetadataFilePart();
            signalMetadataFilePart.SetSignalStatistic(stat);
            m_MetadataWrapper.FilePart = signalMetadataFilePart;
        }

        #endregion

        #region Properties, Methods

        public ISignalReader SignalReader => Data;

        public ISignalMetadata Metadata => m_MetadataWrapper;

        public IChromatogram Chromatogram { get; internal set; }

        public ISignal MakePersistent()
        {
            // After conversion this object is marked deleted; callers must use the returned
            // signal, as Data and Injection now throw ObjectDisposedException.
            var s = ItemCache.Current.MSAccessor.MakeSignalPersistent(this);
            m_SignalReader = null;
            m_Deleted = true;
            return s;
        }

        public bool DataLoaded => null != m_SignalReader;

        public IInjection Injection
        {
            get
            {
                if (m_Deleted)
                    throw new System.ObjectDisposedException("");

                return Parent as IInjection;
            }
        }

        #region IChromatogramContext Members

        /// <summary>
        /// False when the ghost has no injection parent or the injection is locked in either way.
        /// </summary>
        public bool ChromatogramCanBeMadePersistent => Injection != null && !Injection.Locked && !Injection.SingleInjectionLocked;

        void IChromatogramContext.MakeChromatogramPersistent()
        {
            MakePersistent();
        }

        #endregion

        /// <summary>
        /// Returns the spectrum of this object. 
        /// </summary>
        /// <remarks>
        /// This loads the mass spectrum if not done allready. To avoid this call <see cref="DataLoaded"/> to see if signal is
        /// already loaded.
        /// </remarks>
        /// <exception cref="ObjectDisposedException">The item has been deleted. Do not use it anymore.
        /// </exception>
        private ISignalReader Data
        {
            get
            {
                if (m_Deleted)
                    throw new System.ObjectDisposedException("");

                // The outdated check runs before the null test, so a stale reader is dropped and
                // reloaded in the same access.
                RecentlyAccessed = true;
                // The following call is to make sure we reload iff the raw item was changed
                // directly in the data base.
                CheckIfOutdated();

                // Make sure filepart is loaded so that the cached data are not disposed!
#pragma warning disable 168, 219
                _ = m_MetadataWrapper.DatabasePart;
#pragma warning restore 168, 219

                // ... otherwise, we need to load it
                if (null == m_SignalReader)
                {
                    // Load the data
                    return m_SignalReader = LoadMSRawData();
                }
                // Returns the cached reader; it stays until a reload, an outdated check or
                // MakePersistent clears it.
                return m_SignalReader;
            }
        }


        #region ItemReloadable Members

        /// <summary>
        /// The raw owner is reloaded first so the later outdated check compares against its fresh
        /// log entry.
        /// </summary>
        public override bool Reload(ItemReloadOptions options)
        {
            m_RawDataOwner.Reload();
            ReloadImplementation(options);
            OnReloaded();

            return true;
        }

        internal bool MayBeOutdated { get; set; }

        internal void ReloadImplementation(ItemReloadOptions options)
        {
            s_Log.DebugFormat("{0} ReloadImplementation, MayBeOutdated was {1}", Id, MayBeOutdated);

            // Only marks the signal; the actual check is deferred to the next Data access.
            MayBeOutdated = true;

            // Without IncludeDependents the cached reader survives until CheckIfOutdated finds a
            // reason to drop it.
            bool isCompleteReload = (options & ItemReloadOptions.IncludeDependents) != 0;
            if (isCompleteReload)
                DisposeData();
        }

        internal void OnReloaded()
        {
            InvokeDataDisposed(new DisposeEventArgs(DisposeReason.PermanentDataModified));
            // Must fire at least a change to idicate that item IsOutdated could be changed
            InvokePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }
        #endregion

        #region Private Methods

        private void CheckIfOutdated()
        {
            s_Log.DebugFormat("{0} CheckIfOutdated {1}", Id, MayBeOutdated);
            if (!MayBeOutdated)
                return;
            // Cleared before checking so one reload triggers at most one check.
            MayBeOutdated = false;
            CheckIfOutdatedImplementation();
        }

        /// <summary>
        /// Check if the signal is outdated, and initiates a database read
        /// in that case.
        /// </summary>
        private void CheckIfOutdatedImplementation()
        {
            // Check if the metadata has been changed
            bool isMetadataUpdated = (m_MetadataWrapper.IsDatabasePartLoaded &&
                null != m_RawDataOwner.LastUpdateLogEntry &&
                 m_MetadataWrapper.DatabasePart.OwnerMetadataTransactionNumber < m_RawDataOwner.LastUpdateLogEntry.Number);

            // Metadata older than the raw owner's last update log entry means the raw data changed
            // in the database.
            if (isMetadataUpdated)
            {
                DisposeData();
            }
            // While acquisition is unfinished the file part and data grow, so both are discarded
            // on every check.
            if (m_MetadataWrapper.IsFilePartLoaded && !m_MetadataWrapper.IsFinished)
            {
                m_MetadataWrapper.ResetFilePart();
                m_SignalReader = null;
            }
        }


        private void DisposeData()
        {
            m_MetadataWrapper.Reset();
            m_SignalReader = null;
        }

        private MSSignalReader LoadMSRawData()
        {
            MSSignal data;
            // A local temp copy of the raw file is read directly; otherwise extraction goes
            // through the connection adapter, which must implement IDataSourceAdapter.
            if (null != m_RawDataOwner.Data.TempFileInfo)
            {
                string filePath = m_RawDataOwner.Data.TempFileInfo.FullName;
                data = m_RawDataOwner.FileHeader.ExtractMSSignal(Metadata.MSSignalExtractionParameters, () => RawDataAccess.OpenFile(filePath));
            }
            else
            {
                var dataSourceAdapter = m_RawDataOwner.ConnectionAdapter as IDataSourceAdapter;
                data = dataSourceAdapter.ExtractMSSignal(m_RawDataOwner, Metadata.MSSignalExtractionParameters);
            }

            var reader = new MSSignalReader(data, m_MetadataWrapper);

            return reader;
        }

        private static PermanentSignalMetadata CreatePermanentMetadata(string name, Guid? componentCopiedId, Guid? traceId,
            IMSSignalExtractionParameters parameters, ISmoothingParameters smoothingParameters)
        {
            PermanentSignalMetadata meta = new PermanentSignalMetadata();
            // Parameters are copied so later changes to the caller's object do not alter this
            // signal's metadata.
            meta.MSSignalExtractionParameters = new MSSignalExtractionParameters(parameters);
            if (smoothingParameters != null)
            {
                meta.SmoothingParameters = new SmoothingParameters(smoothingParameters);
            }


            meta.ChannelName = name;
            meta.ComponentCopiedId = componentCopiedId;
            meta.TraceId = traceId;
            meta.IsEvaluated = true;
            meta.IsContinuous = false;
            meta.Label = string.Empty;
            meta.User = string.Empty;
            meta.MetadataItems = new List<IMetadataItem>();
            return meta;
        }

        internal SignalMetadataDatabasePart LoadDatabaseMetadataOfSignal()
        {
            var stmetadata = new SignalMetadataDatabasePart()
            {
                IsFinished = m_RawDataOwner.Metadata.IsFinished,
                DetectorDevice = m_RawDataOwner.Metadata.DetectorDevice,
                DriverId = m_RawDataOwner.Metadata.DriverId,
                OwnerMetadataTransactionNumber = m_RawDataOwner.LastUpdateLogEntry != null ? m_RawDataOwner.LastUpdateLogEntry.Number : DataItem.CurrentVersionTransactionNumber
            };
            return stmetadata;
        }

        #endregion
        #endregion
    }
}
