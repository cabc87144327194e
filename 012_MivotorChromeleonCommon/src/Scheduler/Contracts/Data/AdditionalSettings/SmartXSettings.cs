/*
 * Additional settings for a customized synchronization that track one download: a ticket
 * identifier, a download status, a restart count, a message and a method URL. DownloadStatus is
 * stored in an EnumSerializationAdapter that is serialized as the required member
 * "DownloadStatus", and each instance owns its adapter. Clone passes through the base copy
 * constructor, keeping the settings id and extension data, then copies every property.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings
{
    using System;
    using System.Globalization;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class SmartXSettings : CustomizedSyncAdditionalSettings
    {
        public SmartXSettings()
        {
            // A new instance starts with zero restarts and an empty message; the ticket identifier
            // and method URL stay null, and the status keeps the adapter's initial value.
            m_EnumSerializationAdapterDownloadStatus = new EnumSerializationAdapter<InstrumentsItemSubStatus>();
            DownloadRestarts = 0;
            DownloadMessage = string.Empty;
        }

        private SmartXSettings(SmartXSettings other)
            : base(other)
        {
            // The clone gets a fresh adapter, so setting its status does not change the
            // original's.
            m_EnumSerializationAdapterDownloadStatus = new EnumSerializationAdapter<InstrumentsItemSubStatus>();
            UniqueTicketIdentifier = other.UniqueTicketIdentifier;
            DownloadStatus = other.DownloadStatus;
            DownloadMessage = other.DownloadMessage;
            DownloadRestarts = other.DownloadRestarts;
            SmartXInstrumentMethodUrl = other.SmartXInstrumentMethodUrl;
        }

        [CmDataMember(IsRequired = true)]
        public string UniqueTicketIdentifier { get; set; }

        [CmDataMember(MemberName = "DownloadStatus", IsRequired = true)]
        private readonly EnumSerializationAdapter<InstrumentsItemSubStatus> m_EnumSerializationAdapterDownloadStatus;

        public InstrumentsItemSubStatus DownloadStatus
        {
            get { return m_EnumSerializationAdapterDownloadStatus.Value; }
            set { m_EnumSerializationAdapterDownloadStatus.Value = value; }
        }

        [CmDataMember]
        public int DownloadRestarts { get; set; }

        [CmDataMember]
        public string DownloadMessage { get; set; }

        [CmDataMember]
        public Uri SmartXInstrumentMethodUrl { get; set; }

        public override object Clone()
        {
            return new SmartXSettings(this);
        }

        public override string ToString()
        {
            // Formatted with the current culture as "ticket Status [status] Method[url] Message
            // [message]"; null values show as empty text.
            var culture = CultureInfo.CurrentCulture;
            return string.Format(culture, "{0} Status [{1}] Method[{2}] Message [{3}]", UniqueTicketIdentifier, DownloadStatus, SmartXInstrumentMethodUrl, DownloadMessage);
        }
    }
}
