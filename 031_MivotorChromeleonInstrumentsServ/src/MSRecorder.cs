using System;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.RawData;
using Mivotor.InstrumentServerInterfaces;
using System.IO;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Provides access to raw data of an instrument's MS channel.
    /// </summary>
    /// <remarks>
    /// An instance of MSRecorder is initialized with an acquisition info, which is assigned to
    /// the MS channel by the processor that launched the recording. (The acquisition info has a
    /// reserved RawFileId, which later leads to the creation of a MSRawItem.)
    /// An MS channel does not directly write to .cmsx files, because the vender-specific copy
    /// process writes raw results to the raw file after an acquisition is finished.
    /// An MS channel does not create chromatograms, since this would require keeping a copy of all raw
    /// data in the instrument module, which is not desirable.
    /// The MS channel creates a MSRawItem.
    /// MSRecorder inherits from RawDataRecorder which provides functionality to receive <see cref="DataMessage"/>,
    /// handle the transition between <see cref="RawDataRecorderState"/> and kepp statistics.
    /// </remarks>
    class MSRecorder : RawDataRecorder
    {
        private readonly InstrumentAcquisitionInfo m_AcquisitionInfo;

        private bool m_DataItemCreationFailed;
        private readonly MSRawCreationMetadata m_CreationMetadata;
        private MSRawItem m_DataItem;

        /// <summary>
        /// The base constructor runs before the null checks below, so it gets a null instrument
        /// name when acquisitionInfo is null instead of throwing on the dereference.
        /// </summary>
        public MSRecorder(IInjection injection, InstrumentServerMessage creationMessage,
             InstrumentAcquisitionInfo acquisitionInfo)
            : base(ParameterValue(creationMessage, "ChannelName"), injection,
                (acquisitionInfo != null) ? acquisitionInfo.InstrumentName : null,
                null)
        {
            if (injection == null)
                throw new ArgumentNullException("injection");

            if (acquisitionInfo == null)
                throw new ArgumentNullException("acquisitionInfo");

            // Both the reserved file ID and path are required, because the data item can only be
            // created from a raw file at that path under that ID.
            if (string.IsNullOrEmpty(acquisitionInfo.MSRawFileId))
                throw new ArgumentException(Properties.Resources.ErrorMSChannelNeedsPathReservation);
            if (string.IsNullOrEmpty(acquisitionInfo.MSRawFilePath))
                throw new ArgumentException(Properties.Resources.ErrorMSChannelNeedsPathReservation);

            m_AcquisitionInfo = acquisitionInfo;

            m_CreationMetadata = new MSRawCreationMetadata();
            m_CreationMetadata.Name = Name;
            m_CreationMetadata.DetectorDevice = ParameterValue(creationMessage, "DetectorDevice");
            m_CreationMetadata.DriverId = ParameterValue(creationMessage, "DriverId");
        }

        public InstrumentAcquisitionInfo AcquisitionInfo
        {
            get { return m_AcquisitionInfo; }
        }

        /// <summary>
        /// The path to the centroided spectrum after being copied to back
        /// </summary>
        public string RawFilePath
        {
            get { return AcquisitionInfo.MSRawFilePath; }
        }

        public string RawFileId
        {
            get { return AcquisitionInfo.MSRawFileId; }
        }
        /// <summary>
        /// The MSRawItem created for this recording, or null if it has not been created yet
        /// </summary>
        public MSRawItem MSRawItem
        {
            get { return m_DataItem; }
        }

        internal bool CreatedDataItem
        {
            get { return m_DataItem != null; }
        }

        internal bool DataItemCreationFailed
        {
            get { return m_DataItemCreationFailed; }
        }

        public MSRawCreationMetadata CreationMetadata
        {
            get { return m_CreationMetadata; }
        }

        internal override string StartEventName
        {
            get { return "StartedMSChannelRecording"; }
        }

        public override void AppendData(InstrumentServerMessage message)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creation is retried on each flush until the raw file appears, and stops for good once an
        /// item exists or creation has failed, so one failure is never retried.
        /// </summary>
        public override void FlushIfReasonable(bool immediate = false)
        {
            if (CreatedDataItem || m_DataItemCreationFailed)
                return;

            CreateDataItemIfRawFileExists();
        }

        public override void CloseAndSave()
        {
            if (State == RawDataRecorderState.FinishedAndSaved)
            {
                return;
            }
            if (State == RawDataRecorderState.Aborted)
            {
                return;
            }

            // After a failed creation the state is left unchanged and is never set to
            // FinishedAndSaved.
            if (m_DataItemCreationFailed)
            {
                return;
            }

            // The state is set to Finished before the final creation attempt, so it stays Finished
            // if that attempt or the save throws.
            State = RawDataRecorderState.Finished;
            // This is the last chance to create the item. If the raw file still does not exist,
            // the recording ends as FinishedAndSaved with no item.
            if (!CreatedDataItem)
            {
                CreateDataItemIfRawFileExists();
            }

            if (CreatedDataItem)
            {
                try
                {
                    
                        using (var CacheScope = new CacheTransactionScope(TransactionScopeOption.Required,
                        TimeSpan.MaxValue,
                        CacheTransactionScopeLockingOption.Immediate))
                    {
                        // Replication is made immediate for this transaction, so the finished flag
                        // is not held back with deferred changes.
                        TransactionHelper.SetIsDeferredReplication(System.Transactions.Transaction.Current, false);                        
                        var metadata = m_DataItem.Metadata as MSRawMetadataWrapper;
                        // This assumes the item's metadata is an MSRawMetadataWrapper. Any other
                        // type gives null and throws, which is reported as a save failure.
                        metadata.DatabasePart.IsFinished = true;
                        // The item is forced to count as changed, so the flag update is written
                        // when the scope completes.
                        m_DataItem.ForceChanged();
                        CacheScope.Complete();
                    }
                }
                catch (Exception e)
                {
                    string message = Properties.Resources.ErrorSaveMSChannelFailed;
                    throw new InstrumentServerRawDataException(message, e);
                }
            }
            State = RawDataRecorderState.FinishedAndSaved;
        }

        public override void Abort()
        {
            State = RawDataRecorderState.Aborted;
        }

        void CreateDataItemIfRawFileExists()
        {
            try
            {
                // Only once the raw file exists is the item created under the reserved ID. Until
                // then this does nothing and does not count as a failure.
                if (!string.IsNullOrEmpty(RawFilePath) && File.Exists(RawFilePath))
                {
                        using (var CacheScope = new CacheTransactionScope(TransactionScopeOption.Required,
                        TimeSpan.MaxValue,
                        CacheTransactionScopeLockingOption.Immediate))
                    {
                        TransactionHelper.SetIsDeferredReplication(System.Transactions.Transaction.Current, false);
                        m_DataItem = new MSRawItem(RawFileId, CreationMetadata, Injection);
                        CacheScope.Complete();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception here, including a failed existence check, blocks every later
                // creation attempt for this recorder.
                m_DataItem = null;
                m_DataItemCreationFailed = true;
                string message = Properties.Resources.ErrorMSChannelCreationFailed;
                throw new InstrumentServerRawDataException(message, e);  
            }
        }
    }
}
