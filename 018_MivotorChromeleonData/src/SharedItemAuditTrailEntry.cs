using Mivotor.Common.Serialization.Implementation;
using Mivotor.Common.Serialization.ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;


namespace Mivotor.Chromeleon.Data
{
    

    /// <summary>
    /// Data class to share information about an audit trail entry.
    /// The actual <see cref="ItemAuditTrailEntry"/> instances need
    /// to reference the same <see cref="ITransactionLogEntry"/> and
    /// description.
    /// </summary>
    public class SharedItemAuditTrailEntry
    {
        /// <summary>
        /// Creates a new <see cref="SharedItemAuditTrailEntry"/> object
        /// with the given operation and description.
        /// </summary>
        /// <param name="operation">The operation on the related item (e.g. Create, Update, Move).</param>
        /// <param name="description">The description of the performed operation.</param>
        /// <param name="itemType">The type of the related item.</param>
        public SharedItemAuditTrailEntry(ItemOperation operation, string description, Type itemType)
        {
            // The item type is not checked and may be null.
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            m_Operation = operation;
            // -1 marks the transaction number as not yet assigned; the log entry is set later
            // through the property.
            m_TransactionLogEntry = null;
            m_TransactionNumber = -1;
            m_Description = description;
            m_ItemType = itemType;
            m_Relations = new List<SharedItemAuditTrailEntryRelation>();
        }

        /// <summary>
        /// Creates a new <see cref="SharedItemAuditTrailEntry"/> object
        /// from the given item and audit trail entry.
        /// </summary>
        /// <param name="item">The item the audit trail entry is for.</param>
        /// <param name="entry">The audit trail entry to share.</param>
        public SharedItemAuditTrailEntry(IDataItem item, ItemAuditTrailEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            m_Operation = entry.Operation;
            if (entry.TransactionLogEntry == null)
            {
                m_TransactionLogEntry = null;
            }
            else
            {
                // Makes its own copy of the log entry; a log entry that is not a
                // TransactionLogEntry comes out of the as-cast as null before being handed to the
                // copy constructor.
                TransactionLogEntry sharedEntry = entry.TransactionLogEntry as TransactionLogEntry;
                m_TransactionLogEntry = new TransactionLogEntry(sharedEntry);
            }
            m_TransactionNumber = entry.TransactionNumber;
            m_Description = entry.Description;
            m_ItemType = entry.ItemType;
            // The compressed bytes are shared by reference, not copied.
            m_CompressedDetails = entry.CompressedDetails;
            m_Relations = new List<SharedItemAuditTrailEntryRelation>();
            // Starts with exactly one relation for the source item, keeping that entry's path and
            // number.
            m_Relations.Add(new SharedItemAuditTrailEntryRelation(item, entry.RelativePath, entry.Number));
        }

        /// <summary>
        /// The operation recorded for this audit trail entry.
        /// </summary>
        public ItemOperation Operation
        {
            get
            {
                return m_Operation;
            }
        }

        /// <summary>
        /// The transaction log entry containing this audit trail entry.
        /// </summary>
        public ITransactionLogEntry TransactionLogEntry
        {
            get
            {
                return m_TransactionLogEntry;
            }
            set
            {
                // The constructor may leave this null, but once it has been set it can't be
                // cleared.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_TransactionLogEntry = value;
            }
        }

        /// <summary>
        /// The transaction number this audit trail entry is stored under.
        /// </summary>
        public long TransactionNumber
        {
            get
            {
                return m_TransactionNumber;
            }
            set
            {
                m_TransactionNumber = value;
            }
        }

        /// <summary>
        /// The description of the performed operation.
        /// </summary>
        public string Description
        {
            get
            {
                return m_Description;
            }
        }

        /// <summary>
        /// The type of the related item.
        /// </summary>
        public Type ItemType
        {
            get
            {
                return m_ItemType;
            }
        }

        /// <summary>
        /// The (still compressed)  serialized operation details.
        /// </summary>
        public byte[] CompressedDetails
        {
            get
            {
                return m_CompressedDetails;
            }
        }

        /// <summary>
        /// Relations that will be created for each item.
        /// </summary>
        public IList<SharedItemAuditTrailEntryRelation> Relations
        {
            get
            {
                return m_Relations;
            }
        }

        /// <summary>
        /// Sets the operation details. This will overwrite any compressed details and compress
        /// the given details.
        /// </summary>
        /// <param name="details">The operation details or null to clear the details.</param>
        public void SetDetails(DetailsPair details)
        {
            if (details != null)
            {
                // Layout before compression: the ASCII bytes "DATD", a format version byte of 1,
                // then the protobuf details. All of it, header included, is deflated.
                MemoryStream memStream = new MemoryStream();
                DeflateStream deflateStream = new DeflateStream(memStream, CompressionMode.Compress);

                // add file header required by backup API
                Encoding ascii = Encoding.ASCII;
                deflateStream.Write(ascii.GetBytes("DATD"), 0, ascii.GetByteCount("DATD"));

                // write format version
                deflateStream.WriteByte(1);

                // add the details pair to the stream
                ProtoBufImpl.Serialize(deflateStream, details);

                // Close flushes the remaining deflate output; reading memStream before this point
                // would give truncated data. MemoryStream.ToArray still works after the stream is
                // closed.
                deflateStream.Close();
                m_CompressedDetails = memStream.ToArray();
                // Guards against an empty buffer so that "no details" is always represented as
                // null.
                if (m_CompressedDetails.Length <= 0)
                {
                    m_CompressedDetails = null;
                }
            }
            else
            {
                m_CompressedDetails = null;
            }
        }

        /// <summary>
        /// Creates the actual instances for each relation.
        /// </summary>
        /// <returns>A dictionary with an item as as key and the new audit trail entry as its value.</returns>
        public IDictionary<IDataItem, ItemAuditTrailEntry> CreateAuditTrailEntries()
        {
            IDictionary<IDataItem, ItemAuditTrailEntry> newEntries = new Dictionary<IDataItem, ItemAuditTrailEntry>();
            foreach (SharedItemAuditTrailEntryRelation relation in Relations)
            {
                // Every generated entry shares the same log entry, transaction number and
                // description; only the number and path vary per relation.
                ItemAuditTrailEntry newEntry = new ItemAuditTrailEntry(relation.Number, Operation, TransactionLogEntry, TransactionNumber, Description, ItemType, relation.RelativePath);
                // The same byte array instance goes to every entry.
                newEntry.CompressedDetails = CompressedDetails;
                // Dictionary.Add throws if two relations refer to the same item.
                newEntries.Add(relation.Item, newEntry);
            }

            return newEntries;
        }

        private readonly ItemOperation m_Operation;
        private ITransactionLogEntry m_TransactionLogEntry;
        private long m_TransactionNumber;
        private readonly string m_Description;
        private readonly Type m_ItemType;
        private readonly IList<SharedItemAuditTrailEntryRelation> m_Relations;
        private byte[] m_CompressedDetails;
    }
}
