using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// A collection of records.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class AdminAuditTrailRecords
    {
        /// <summary>
        /// Name of the only data member.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        [CmDataMember(MemberName = "Records")]
        private Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>> m_Records;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public AdminAuditTrailRecords()
        {
        }

        /// <summary>
        /// Creates an instance from a collection of records.
        /// </summary>
        /// <param name="other">The other item.</param>
        public AdminAuditTrailRecords(AdminAuditTrailRecords other)
        {
            // Only the dictionary is copied; the per-slot lists are shared with the source, so
            // adding to one collection shows in the other.
            if ((other != null) && (other.m_Records != null))
                m_Records = new Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>>(other.m_Records);
        }


        public IDictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>> Records
        {
            get
            {
                // The getter creates a dictionary on demand, so callers never get null; protobuf
                // can leave the field null because it skips the constructor.
                if (m_Records == null)
                    m_Records = new Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>>();
                return m_Records;
            }
            set
            {
                // The setter copies the dictionary but not the lists it holds, just like the copy
                // constructor.
                m_Records = value == null ? null : new Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>>(value);
            }
        }

        /// <summary>
        /// Gets the number of records contained in this collection.
        /// </summary>
        public int RecordCount
        {
            get
            {
                if (m_Records == null)
                    return 0;


                int recordCount = 0;

                foreach (var kv in m_Records)
                {
                    // Null lists can arrive through the Records setter or deserialisation, so they
                    // are counted as zero.
                    if (kv.Value != null)
                        recordCount += kv.Value.Count;
                }

                return recordCount;
            }
        }

        /// <summary>
        /// Determines if there are any records in this collection.
        /// </summary>
        /// <returns>True if at least one time, false otherwise</returns>
        public bool Any()
        {
            if (m_Records == null)
                return false;

            foreach (var kv in m_Records)
            {
                // Unlike RecordCount, this does not guard against null lists and throws on one.
                if (kv.Value.Count > 0)
                    return true;
            } // foreach

            return false;
        }

        /// <summary>
        /// Find list for the given audit trail, returning null if nothing found.
        /// </summary>
        /// <param name="slot">The slot to look for.</param>
        /// <returns>The records found, null if no slot.</returns>
        private List<AdminAuditTrailRecord> FindListOfSlot(AdminAuditTrailSlot slot)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");

            if (m_Records == null)
                return null;

            List<AdminAuditTrailRecord> list;
            m_Records.TryGetValue(slot, out list);
            return list;
        }

        /// <summary>
        /// Gets the list for the given record.
        /// </summary>
        /// <remarks>
        /// This method always returns instantly
        /// </remarks>
        /// <param name="slot">The given slot.</param>
        /// <returns>The list that holds the records for the slot.</returns>
        private List<AdminAuditTrailRecord> GetListOfSlot(AdminAuditTrailSlot slot)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");

            List<AdminAuditTrailRecord> list;
            if (m_Records == null)
            {
                m_Records = new Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>>();
                list = null;
            } // if
            else
                m_Records.TryGetValue(slot, out list);

            if (list == null)
            {
                list = new List<AdminAuditTrailRecord>();
                // The new list is stored before it is returned, so records added to it go into the
                // collection.
                m_Records[slot] = list;
            }

            return list;
        }

        /// <summary>
        /// Add a record to this collection.
        /// </summary>
        /// <param name="slot">The slot for which this record applies.</param>
        /// <param name="record">The record to add.</param>       
        public void Add(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");

            // A null record is dropped silently, while a null slot still throws.
            if (record == null)
                return;

            GetListOfSlot(slot).Add(record);
        }

        /// <summary>
        /// Add records to this collection.
        /// </summary>
        /// <param name="slot">The slot for which the record applies.</param>
        /// <param name="records">The records to add.</param>
        public void Add(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");

            if ((records == null) || (!records.Any()))
                return;

            // An existing list is extended, so records from several batches for one slot end up in
            // a single list.
            GetListOfSlot(slot).AddRange(records);
        }

        /// <summary>
        /// Adds the records of another collection to this one.
        /// </summary>
        /// <param name="records">The other collection.</param>
        public void Add(AdminAuditTrailRecords records)
        {
            if ((records == null) || (!records.Any()))
                return;

            foreach (var kv in records.Records)
            {
                // Each batch's lists are appended to, never replaced, which is how the paged read
                // gathers its results.
                Add(kv.Key, kv.Value);
            } // foreach
        }

        /// <summary>
        /// Clear all the records in the collection.
        /// </summary>
        public void Clear()
        {
            // Setting the field to null also frees the dictionary; later adds and the Records
            // getter create a new one.
            m_Records = null;
        }

        /// <summary>
        /// Remove the list of records for the slot from the collection.
        /// </summary>
        /// <param name="slot">The given slot.</param>
        /// <returns>True if successfully removed, false otherwise.</returns>
        public bool Remove(AdminAuditTrailSlot slot)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (m_Records == null)
                return false;
            return m_Records.Remove(slot);
        }

        /// <summary>
        /// Find list for the given audit trail and returns records for the given slot, or null if nothing found.
        /// </summary>
        /// <param name="slot">The slot to look for.</param>
        /// <returns>The records found, null if no slot.</returns>
        public IEnumerable<AdminAuditTrailRecord> FindRecordsOfSlot(AdminAuditTrailSlot slot)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");

            // Unlike GetRecordsOfSlot, this never creates an entry, so it is safe for lookups that
            // must not change the collection.
            return FindListOfSlot(slot);
        }

        /// <summary>
        /// Gets all the records for a given audit trail.
        /// </summary>
        /// <param name="slot">The admin audit trail slot.</param>
        /// <returns>The list of records.</returns>
        public IEnumerable<AdminAuditTrailRecord> GetRecordsOfSlot(AdminAuditTrailSlot slot)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");

            return GetListOfSlot(slot);
        }

        /// <summary>
        /// Return all the records for all the slots.
        /// </summary>
        /// <returns>The records of all slots.</returns>
        public IEnumerable<AdminAuditTrailRecord> GetAllRecords()
        {
            var allRecords = new List<AdminAuditTrailRecord>();
            if (m_Records != null)
            {
                foreach (var list in m_Records.Values)
                {
                    // The result is a fresh flat list in dictionary order, with no sorting by time
                    // stamp; a null list throws here.
                    allRecords.AddRange(list);
                }
            } // if
            return allRecords;
        }


    }
}
