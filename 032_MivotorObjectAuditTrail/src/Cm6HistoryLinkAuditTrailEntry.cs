/*
 * Presents a data item from a Cm6 data source as an audit trail row that is also its own
 * transaction log entry. The constructor takes the creation log entry from the first element of
 * the item's VersionInfoList and keeps it, or null if the list is empty. Each transaction log
 * property passes through to that creation entry when it exists. Otherwise it falls back to the
 * item's data source name, zero or empty defaults, or the user LogonData reports as logged on. The
 * row itself is fixed: operation Copy, number 0, no description or details, and only the item URL
 * goes into its hash.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using Mivotor.ObjectAuditTrail.Properties;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Audit Trail Entry for Cm 7 history link (data item in Cm6 data source)
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Refactoring required.")]
    internal class Cm6HistoryLinkAuditTrailEntry : IItemAuditTrailEntry, ITransactionLogEntry
    {
        private IDataItem m_DataItem;
        private ITransactionLogEntry m_CreationLogEntry;

        public Cm6HistoryLinkAuditTrailEntry(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            m_DataItem = dataItem;
            // An empty VersionInfoList leaves m_CreationLogEntry null; each ITransactionLogEntry
            // property below checks for that case and supplies a fallback.
            var info = dataItem.VersionInfoList.FirstOrDefault();
            m_CreationLogEntry = info == null ? null : info.CreationLogEntry;
        }

        public Cm6HistoryLinkAuditTrailEntry(Cm6HistoryLinkAuditTrailEntry other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            // The copy assigns the same data item and creation log entry instances rather than
            // cloning them, so Clone yields an entry that shares both with the source.
            m_DataItem = other.DataItem;
            m_CreationLogEntry = other.m_CreationLogEntry;
        }

        #region IItemAuditTrailEntry Members

        public IDataItem DataItem
        {
            get { return m_DataItem; }
        }

        #endregion IItemAuditTrailEntry Members

        #region IHashable Members

        /// <summary>
        /// The writer is checked for null before m_DataItem is read. Because only the URL is
        /// written, two entries for the same item hash alike even if their creation log entries
        /// differ.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            // experiments show that version info plays no role in comparing Cm 7 data items
            // so we don't need any kind of hash of log entry to find any changes on audit trail view refresh
            writer.WriteUri(m_DataItem.Url);
        }

        #endregion IHashable Members

        #region IItemAuditTrailEntry Members

        public string Description
        {
            get { return null; }
        }

        public Type ItemType
        {
            // Looks up the data item's runtime type, not a declared type, in
            // ItemTypeCollection.KnownTypes and reports the interface type registered for it.
            get { return ItemTypeCollection.KnownTypes[m_DataItem.GetType()].InterfaceType; }
        }

        public int Number
        {
            get { return 0; }
        }

        public ItemOperation Operation
        {
            // Every entry of this class reports Copy, with Number and TransactionNumber both 0,
            // whatever the wrapped item's history.
            get { return ItemOperation.Copy; }
        }

        public string RelativePath
        {
            get { return string.Empty; }
        }

        public ITransactionLogEntry TransactionLogEntry
        {
            // Returning this makes the entry serve as its own log entry, so callers reading
            // TransactionLogEntry get the forwarding properties below.
            get { return this; }
        }

        public long TransactionNumber
        {
            get { return 0; }
        }

        #endregion IItemAuditTrailEntry Members

        #region IDetailsEntry Members

        public bool HasDetails
        {
            get { return false; }
        }

        public IDetailsPair GetDetails()
        {
            return null;
        }

        #endregion IDetailsEntry Members

        #region ICloneable Members

        public object Clone()
        {
            return new Cm6HistoryLinkAuditTrailEntry(this);
        }

        #endregion ICloneable Members

        #region ITransactionLogEntry Members

        public string ClientComputer
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.ClientComputer;
                }
                return string.Empty;
            }
        }

        public string Comment
        {
            get
            {
                if (m_CreationLogEntry != null && !string.IsNullOrEmpty(m_CreationLogEntry.Comment))
                {
                    // Example: a creation comment "abc" gives the resource text followed by ",
                    // abc", while a null or empty comment gives the resource text alone.
                    return Resources.ImportedFromCm6Datasource + ", " + m_CreationLogEntry.Comment;
                }
                return Resources.ImportedFromCm6Datasource;
            }
        }

        public string DataSourceName
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.DataSourceName;
                }
                // Without a creation entry, the name comes from the data source the item itself
                // reports.
                return m_DataItem.DataSource.Name;
            }
        }

        public TimeSpan Duration
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.Duration;
                }
                // A default TimeSpan is zero length.
                return new TimeSpan();
            }
        }

        public Guid Id
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.Id;
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Implemented explicitly because the public Number from IItemAuditTrailEntry is an int
        /// fixed at 0. Only callers going through ITransactionLogEntry see the creation entry's
        /// long number.
        /// </summary>
        long ITransactionLogEntry.Number
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.Number;
                }
                return 0;
            }
        }

        public DateTimeOffset StartTime
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.StartTime;
                }
                // DateTimeOffset.MinValue stands in for a start time when no creation entry
                // exists.
                return DateTimeOffset.MinValue;
            }
        }

        public IIdentity User
        {
            get
            {
                if (m_CreationLogEntry != null)
                {
                    return m_CreationLogEntry.User;
                }
                // The fallback reads LogonData.LoggedOnUser each time the property is read, so
                // without a creation entry the reported user can change between reads.
                return LogonData.LoggedOnUser;
            }
        }

        #endregion ITransactionLogEntry Members
    }
}
