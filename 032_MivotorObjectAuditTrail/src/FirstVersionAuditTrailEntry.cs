/*
 * Audit trail row for the creation of an item: version number 1, operation Created, empty
 * description and relative path, and no details. The public constructor requires an item type and
 * a creation log entry and stores them with a transaction number. Clone copies the entry and
 * clones its log entry. Hashing is accepted only for the CheckDuplicateVersionsInAll method.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Represents first version of data item
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "entry", Justification = "Well accepted in code style.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Well accepted in code style.")]
    internal class FirstVersionAuditTrailEntry : IItemAuditTrailEntry
    {
        private readonly Type m_ItemType;
        private readonly ITransactionLogEntry m_LogEntry;
        private readonly long m_TransactionNumber;

        /// <summary>
        /// Both reference arguments are rejected when null; transactionNumber is stored as given
        /// with no range check.
        /// </summary>
        public FirstVersionAuditTrailEntry(Type itemType, ITransactionLogEntry creationLogEntry, long transactionNumber)
        {
            if (itemType == null)
            {
                throw new ArgumentNullException("itemType");
            }
            if (creationLogEntry == null)
            {
                throw new ArgumentNullException("creationLogEntry");
            }
            m_ItemType = itemType;
            m_LogEntry = creationLogEntry;
            m_TransactionNumber = transactionNumber;
        }

        /// <summary>
        /// Used only by Clone. The item type is shared, but the log entry is cloned; the as cast
        /// yields null if that Clone returns something other than an ITransactionLogEntry.
        /// </summary>
        private FirstVersionAuditTrailEntry(FirstVersionAuditTrailEntry entry)
        {
            m_ItemType = entry.m_ItemType;
            m_LogEntry = entry.m_LogEntry.Clone() as ITransactionLogEntry;
            m_TransactionNumber = entry.m_TransactionNumber;
        }

        #region IItemAuditTrailEntry Members

        public string Description
        {
            get { return string.Empty; }
        }

        public Type ItemType
        {
            get { return m_ItemType; }
        }

        public int Number
        {
            // Fixed at 1 because the entry always stands for the first version.
            get { return 1; }
        }

        public ItemOperation Operation
        {
            get { return ItemOperation.Created; }
        }

        public string RelativePath
        {
            get { return string.Empty; }
        }

        public ITransactionLogEntry TransactionLogEntry
        {
            get { return m_LogEntry; }
        }

        public long TransactionNumber
        {
            get { return m_TransactionNumber; }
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
            return new FirstVersionAuditTrailEntry(this);
        }

        #region IHashable Members

        public void AddToHash(IHashWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Any other hash method throws ArgumentException, so a writer must be set to
            // CheckDuplicateVersionsInAll before hashing this entry.
            if (writer.Method != ItemHashMethod.CheckDuplicateVersionsInAll)
            {
                throw new ArgumentException();
            }

            // Writes number, log entry, operation, description and relative path, in that order.
            // TransactionNumber and ItemType are not written, so entries differing only in those
            // values hash alike.
            writer.WriteInt(Number);
            writer.WriteObject(TransactionLogEntry);
            writer.WriteEnum(Operation);
            writer.WriteString(Description);
            writer.WriteString(RelativePath);
        }

        #endregion IHashable Members

        #endregion ICloneable Members
    }
}
