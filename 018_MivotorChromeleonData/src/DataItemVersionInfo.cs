/*
 * Holds read-only facts about one data item version: its number, the transaction log entries for
 * its creation and invalidations, the audit trail entries and flags for physical, logical and last
 * physical versions. The four transaction numbers are the only values that can change after
 * construction, through their setters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Data
{
    #region DataItemVersionInfo

    /// <summary>
    /// A pretty dumb class that holds some information on a data item version, to be returned from the
    /// DataConnection.GetDataItemVersionInfo method.
    /// </summary>
    internal class DataItemVersionInfo : IDataItemVersionInfo
    {
        /// <summary>
        /// The version number, returned unchanged by Number.
        /// </summary>
        private readonly int m_Number;

        private readonly ITransactionLogEntry m_CreationLogEntry;             // May be null
        private readonly ITransactionLogEntry m_InvalidationLogEntry;         // May be null
        private readonly ITransactionLogEntry m_PhysicalInvalidationLogEntry; // May be null
        private readonly ITransactionLogEntry m_LogicalInvalidationLogEntry;  // May be null

        /// <summary>
        /// Not readonly, unlike the log entries, because the transaction-number properties have
        /// setters.
        /// </summary>
        private long m_CreationTxnNo;
        private long m_InvalidationTxnNo;
        private long m_PhysicalInvalidationTxnNo;
        private long m_LogicalInvalidationTxnNo;

        /// <summary>
        /// A wrapper over the list passed in, not a copy: later changes to that list show through
        /// this collection.
        /// </summary>
        private readonly ReadOnlyCollection<IItemAuditTrailEntry> m_AuditTrailEntries;

        private readonly bool m_IsPhysicalVersion;    // Make these regular fields if we ever need to modify them
        private readonly bool m_IsLogicalVersion;     // also after the constructor has completed. They are made
        private readonly bool m_IsLastPhysicalVersion; // read-only for now, since the DataService class uses this
                                                      // class, and may benefit from casting the objects it gets
                                                      // from the DataConnection.GetDataItemVersionInfo method
                                                      // back to the concrete class (for further optimizations).

        public DataItemVersionInfo(int number)
            : this(number, null, null, null, null,
                   -1L, TransactionLogMapper.FinalTransactionNumber,
                   TransactionLogMapper.FinalTransactionNumber,
                   TransactionLogMapper.FinalTransactionNumber,
                   new List<IItemAuditTrailEntry>(),
                   true, true, true)
        {
        }

        /// <summary>
        /// The single-argument constructor calls this one with no log entries, creation number -1,
        /// FinalTransactionNumber for all three invalidation numbers, an empty entry list and all
        /// three flags true.
        /// </summary>
        public DataItemVersionInfo(
            int number,
            ITransactionLogEntry creationLogEntry,
            ITransactionLogEntry invalidationLogEntry,
            ITransactionLogEntry physicalInvalidationLogEntry,
            ITransactionLogEntry logicalInvalidationLogEntry,
            long creationTxnNo,
            long invalidationTxnNo,
            long physicalInvalidationTxnNo,
            long logicalInvalidationTxnNo,
            IList<IItemAuditTrailEntry> auditTrailEntries,
            bool isPhysicalVersion,
            bool isLogicalVersion,
            bool isLastPhysicalVersion)
        {
            // Only the entry list is checked, because it must be wrapped; an empty list is
            // accepted, and any log entry may be null.
            if (auditTrailEntries == null) throw new ArgumentNullException("auditTrailEntries");

            m_Number = number;
            m_CreationLogEntry = creationLogEntry;
            m_InvalidationLogEntry = invalidationLogEntry;
            m_PhysicalInvalidationLogEntry = physicalInvalidationLogEntry;
            m_LogicalInvalidationLogEntry = logicalInvalidationLogEntry;
            m_CreationTxnNo = creationTxnNo;
            m_InvalidationTxnNo = invalidationTxnNo;
            m_PhysicalInvalidationTxnNo = physicalInvalidationTxnNo;
            m_LogicalInvalidationTxnNo = logicalInvalidationTxnNo;
            // Wrapping keeps callers of AuditTrailEntries from adding or removing entries through
            // this object.
            m_AuditTrailEntries = new ReadOnlyCollection<IItemAuditTrailEntry>(auditTrailEntries);
            m_IsPhysicalVersion = isPhysicalVersion;
            m_IsLogicalVersion = isLogicalVersion;
            m_IsLastPhysicalVersion = isLastPhysicalVersion;
        }

        #region IDataItemVersionInfo Members

        public int Number
        {
            get { return m_Number; }
        }

        public ITransactionLogEntry CreationLogEntry
        {
            get { return m_CreationLogEntry; }
        }

        public ITransactionLogEntry InvalidationLogEntry
        {
            get { return m_InvalidationLogEntry; }
        }

        public ITransactionLogEntry PhysicalInvalidationLogEntry
        {
            get { return m_PhysicalInvalidationLogEntry; }
        }

        public ITransactionLogEntry LogicalInvalidationLogEntry
        {
            get { return m_LogicalInvalidationLogEntry; }
        }

        /// <summary>
        /// This and the other three transaction numbers can be reassigned after construction, while
        /// the log entries they sit beside stay fixed.
        /// </summary>
        public long CreationTransactionNumber
        {
            get { return m_CreationTxnNo; }
            set { m_CreationTxnNo = value; }
        }

        public long InvalidationTransactionNumber
        {
            get { return m_InvalidationTxnNo; }
            set { m_InvalidationTxnNo = value; }
        }

        public long PhysicalInvalidationTransactionNumber
        {
            get { return m_PhysicalInvalidationTxnNo; }
            set { m_PhysicalInvalidationTxnNo = value; }
        }

        public long LogicalInvalidationTransactionNumber
        {
            get { return m_LogicalInvalidationTxnNo; }
            set { m_LogicalInvalidationTxnNo = value; }
        }

        /// <summary>
        /// Returns the same wrapper on every call; the entries cannot be changed through it.
        /// </summary>
        public ReadOnlyCollection<IItemAuditTrailEntry> AuditTrailEntries
        {
            get { return m_AuditTrailEntries; }
        }

        /// <summary>
        /// Fixed in the constructor, as are the other two flags.
        /// </summary>
        public bool IsPhysicalVersion
        {
            get { return m_IsPhysicalVersion; }
        }

        public bool IsLogicalVersion
        {
            get { return m_IsLogicalVersion; }
        }

        public bool IsLastPhysicalVersion
        {
            get { return m_IsLastPhysicalVersion; }
        }

        #endregion IDataItemVersionInfo Members
    }

    #endregion DataItemVersionInfo
}
