using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Electronic report specific part of data
    /// </summary>
    [CmDataContract]
    public class ElectronicReportData : ItemData
    {
        [CmDataMember(MemberName = "XmlData")]
        private string m_XmlData;

        #region Sign/Unsign

        /// <summary>
        /// Not serialized; every instance builds its own signature bound to its item.
        /// </summary>
        [NonSerialized] private readonly ElectronicSignature m_ElectronicSignature;


        #endregion

        [NonSerialized] private ITransactionLogEntry m_LastReportUpdateLogEntry;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public ElectronicReportData(DataItem item)
            : base(item)
        {
            // The extensible data is created here, so ExtensibleElectronicReportData is of the
            // expected type for items built this way.
            m_ElectronicSignature = new ElectronicSignature(item);
            ExtensibleData = new ExtensibleElectronicReportData();
        }


        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="data"></param>
        /// <param name="item"></param>
        internal ElectronicReportData(ElectronicReportData data, DataItem item)
            : base(data, item)
        {
            m_XmlData = data.m_XmlData;
            if (data.m_LastReportUpdateLogEntry != null)
            {
                // The log entry is cast to ICloneable to get an independent copy; an entry that
                // does not implement ICloneable throws here.
                m_LastReportUpdateLogEntry = (ITransactionLogEntry) data.m_LastReportUpdateLogEntry.Clone();
            }

            // The signature is rebuilt for the new item from the source signature rather than
            // shared with it.
            m_ElectronicSignature = new ElectronicSignature(item, data.m_ElectronicSignature);
        }

        /// <summary>
        /// The xml data
        /// </summary>
        internal string XmlData
        {
            get { return m_XmlData; }
            set { m_XmlData = value; }
        }

        /// <summary>
        /// The transaction log entry for the last modifications
        /// </summary>
        internal ITransactionLogEntry LastReportUpdateLogEntry
        {
            get { return m_LastReportUpdateLogEntry; }
            set { m_LastReportUpdateLogEntry = value; }
        }

        /// <summary>
        /// The electronic signature
        /// </summary>
        internal ElectronicSignature ElectronicSignature
        {
            get { return m_ElectronicSignature; }
        }

        /// <summary>
        /// Wrapper around extensible data object.
        /// </summary>
        internal ExtensibleElectronicReportData ExtensibleElectronicReportData => ExtensibleData as ExtensibleElectronicReportData;

        internal override ItemData Copy(DataItem newItem)
        {
            return new ElectronicReportData(this, newItem);
        }
    }
}
