/*
 * Tracks one instrument item through its download, sync and upload stages: a status, a restart
 * count and a message for each stage, plus the original and redirected URLs. The three status
 * enums are serialized through adapter fields, while the public status properties just read and
 * write each adapter's Value. Clone produces a field-by-field copy.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class InstrumentsItemStatusInfo : ICmExtensibleDataObject, ICloneable
    {
        /// <summary>
        /// These are required serialized members named after each stage; the DownloadStatus,
        /// SyncStatus and UploadStatus properties carry no data member attribute, so these adapters
        /// are what gets serialized.
        /// </summary>
        [CmDataMember(MemberName = "DownloadStatus", IsRequired = true)]
        readonly EnumSerializationAdapter<InstrumentsItemSubStatus> m_EnumSerializationAdapterDownloadStatus;
        [CmDataMember(MemberName = "SyncStatus", IsRequired = true)]
        readonly EnumSerializationAdapter<InstrumentsItemSubStatus> m_EnumSerializationAdapterSyncStatus;
        [CmDataMember(MemberName = "UploadStatus", IsRequired = true)]
        readonly EnumSerializationAdapter<InstrumentsItemSubStatus> m_EnumSerializationAdapterUploadStatus;

        public InstrumentsItemStatusInfo()
        {
            // The adapters must exist before any status property is set, including by the object
            // initializer in Clone, because the setters dereference them.
            m_EnumSerializationAdapterDownloadStatus =
                new EnumSerializationAdapter<InstrumentsItemSubStatus>();
            m_EnumSerializationAdapterSyncStatus =
                new EnumSerializationAdapter<InstrumentsItemSubStatus>();
            m_EnumSerializationAdapterUploadStatus =
                new EnumSerializationAdapter<InstrumentsItemSubStatus>();

            // Counters start at zero and messages start empty rather than null.
            DownloadRestarts = 0;
            SyncRestarts = 0;
            UploadRestarts = 0;

            DownloadMessage = string.Empty;
            SyncMessage = string.Empty;
            UploadMessage = string.Empty;
        }
        
        /// <summary>
        /// This is not a data member itself, and Clone does not carry it over.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        [CmDataMember]
        public Uri RedirectedUrl { get; set; }

        [CmDataMember]
        public Uri OriginalUrl { get; set; }

        public InstrumentsItemSubStatus DownloadStatus
        {
            get { return m_EnumSerializationAdapterDownloadStatus.Value; }
            set { m_EnumSerializationAdapterDownloadStatus.Value = value; }
        }

        [CmDataMember]
        public int DownloadRestarts { get; set; }

        [CmDataMember]
        public string DownloadMessage { get; set; }

        public InstrumentsItemSubStatus SyncStatus
        {
            get { return m_EnumSerializationAdapterSyncStatus.Value; }
            set { m_EnumSerializationAdapterSyncStatus.Value = value; }
        }

        [CmDataMember]
        public int SyncRestarts { get; set; }

        [CmDataMember]
        public string SyncMessage { get; set; }

        public InstrumentsItemSubStatus UploadStatus
        {
            get { return m_EnumSerializationAdapterUploadStatus.Value; }
            set { m_EnumSerializationAdapterUploadStatus.Value = value; }
        }

        [CmDataMember]
        public int UploadRestarts { get; set; }

        [CmDataMember]
        public string UploadMessage { get; set; }

        public override string ToString()
        {
            // Produces "<OriginalUrl> D[status], S[status], U[status]"; a null OriginalUrl formats
            // as empty text.
            return string.Format("{0} D[{1}], S[{2}], U[{3}]", OriginalUrl, DownloadStatus, SyncStatus, UploadStatus);
        }

        public object Clone()
        {
            // Uri and string values are immutable, so sharing them leaves the copy independent;
            // the status values are copied into the new object's own adapters.
            return new InstrumentsItemStatusInfo
                    {
                        RedirectedUrl = RedirectedUrl,
                        OriginalUrl = OriginalUrl,
                        DownloadStatus = DownloadStatus,
                        DownloadMessage = DownloadMessage,
                        DownloadRestarts = DownloadRestarts,
                        SyncStatus = SyncStatus,
                        SyncMessage = SyncMessage,
                        SyncRestarts = SyncRestarts,
                        UploadStatus = UploadStatus,
                        UploadRestarts = UploadRestarts,
                        UploadMessage = UploadMessage
                    };
        }
    }
}
