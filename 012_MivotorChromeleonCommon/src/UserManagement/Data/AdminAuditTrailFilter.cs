using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// The filter settings. Time bounds and the count limit are all optional; custom conditions are
    /// combined with AND.
    /// </summary>
    [CmDataContract]
    [ProtoContractAttribute(
        UseProtoMembersOnly = true,
        SkipConstructor = true)]
    public class AdminAuditTrailFilter
    {
        #region Public methods

        public AdminAuditTrailFilter()
        {
            // Bit 0 enables TimeFrom and bit 1 enables TimeTo, so 0 means no time bounds.
            m_FilterBy = 0;
        }

        public bool FilterByTimeFrom { get { return GetFilterByBit(0); } set { SetFilterByBit(0, value); } }
        public bool FilterByTimeTo { get { return GetFilterByBit(1); } set { SetFilterByBit(1, value); } }
        public DateTimeOffset TimeFrom { get { return m_TimeFrom; } set { m_TimeFrom = value; } }
        public DateTimeOffset TimeTo { get { return m_TimeTo; } set { m_TimeTo = value; } }
        
        /// <summary>
        /// Created on first access. A deserialized filter with no conditions may still hold null,
        /// which is why internal code checks the field rather than calling this getter.
        /// </summary>
        public IList<AdminAuditTrailCustomFieldCondition> CustomFieldFilters
        {
            get
            {
                if (m_CustomFilters == null)
                {
                    m_CustomFilters = new List<AdminAuditTrailCustomFieldCondition>();
                }
                return m_CustomFilters;
            }
        }
        
        /// <summary>
        /// 0 or less means no limit.
        /// </summary>
        public int LimitNumberOfRecords { get { return m_LimitNumberOfRecords; } set { m_LimitNumberOfRecords = value; } }

        private bool GetFilterByBit(int bit)
        {
            int mask = 1 << bit;
            // For example, with m_FilterBy = 2, bit 0 reads false and bit 1 reads true.
            return ((0 != (m_FilterBy & mask)));
        }

        private void SetFilterByBit(int bit, bool value)
        {
            int mask = 1 << bit;
            if (value)
            {
                m_FilterBy |= mask;
            }
            else
            {
                m_FilterBy &= (~mask);
            }
        }

        public void SetTimeRange(DateTimeOffset timeFrom, DateTimeOffset timeTo)
        {
            TimeFrom = timeFrom;
            TimeTo = timeTo;
            FilterByTimeFrom = true;
            FilterByTimeTo = true;
        }

        public void ClearTimeRange()
        {
            FilterByTimeFrom = false;
            FilterByTimeTo = false;
        }

        /// <summary>
        /// Check if the tested audit trail record statisfies the filter condition represented by this instance of filter data structure.
        /// </summary>
        /// <param name="record">The audit trail record which is to be tested with the filter conditions</param>
        /// <returns>The boolean result of the filter condition. False when the filter 
        /// condition is not statisfied and vice versa</returns>
        public bool Matches(AdminAuditTrailRecord record)
        {
            if (record == null)
            {
                return false;
            }

            // Check the time period
            if (FilterByTimeFrom && record.TimeStamp < TimeFrom)
            {
                return false;
            }
            // The range is half-open, [TimeFrom, TimeTo): a record stamped exactly at TimeTo is
            // excluded, which lets consecutive ranges follow each other without overlap.
            if (FilterByTimeTo && record.TimeStamp >= TimeTo)
            {
                return false;
            }

            // Check other customized filter conditions
            if (m_CustomFilters != null)
            {
                foreach (AdminAuditTrailCustomFieldCondition customFilter in m_CustomFilters)
                {
                    if (!customFilter.Matches(record))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Remove the records beyond the count limitation
        /// Sort the result list by timestamp in descending order
        /// </summary>
        /// <param name="records">Records to apply with the count limitation</param>
        /// <param name="count">The count limitation value, 0 and negative values mean unlimited</param>
        /// <returns>The resulting list after record count limitation</returns>
        public static IEnumerable<AdminAuditTrailRecord> LimitRecordCount(
            IEnumerable<AdminAuditTrailRecord> records, int count)
        {
            if (records == null)
            {
                return new List<AdminAuditTrailRecord>();
            }

            // Returns the input as it is, without sorting, so the result keeps the caller's order
            // and may be lazy.
            if (count <= 0)
            {
                return records;
            }

            var list = new List<AdminAuditTrailRecord>(records);
            if (list.Count <= count)
            {
                // Under the limit, the copy is returned in input order. Only a list that actually
                // gets trimmed is sorted newest first.
                return list;
            }

            list.Sort(AdminAuditTrailRecord.ComparerByTime.Descending);
            return list.GetRange(0, count);
        }

        /// <summary>
        /// Remove the records beyond the count limitation, do not split records of the same day.
        /// Sort the result list by timestamp in descending order
        /// </summary>
        /// <param name="records">Records to apply with the count limitation</param>
        /// <param name="count">The count limitation value, 0 and negative values mean unlimited</param>
        /// <param name="earliestIncludedDay">Out: overrun day was included and day level granularity is used</param>
        /// <returns>The resulting list after record count limitation</returns>
        public static IEnumerable<AdminAuditTrailRecord> LimitRecordCountByFullDays(
            IEnumerable<AdminAuditTrailRecord> records, int count, out DateTimeOffset? earliestIncludedDay)
        {
            earliestIncludedDay = null;
            if (records == null)
            {
                return new List<AdminAuditTrailRecord>();
            }

            if (count <= 0)
            {
                return records;
            }

            var list = new List<AdminAuditTrailRecord>(records);
            int total = list.Count;
            if (total <= count)
            {
                // Returns the original sequence, not the sorted copy.
                return records;
            }

            list.Sort(AdminAuditTrailRecord.ComparerByTime.Descending);

            // The count-th newest record. Its calendar day decides how far the cut extends.
            AdminAuditTrailRecord lastRecord = list[count - 1];
            // Takes the Date of the DateTimeOffset, meaning the day in the record's own offset.
            // Records from different offsets can therefore fall on different days for the same
            // instant.
            DateTime dayOfLastRecord = lastRecord.TimeStamp.Date;

            int nextIndex = count;
            // Extends the cut over the remaining records of the same day. For example, with count
            // 3 and days D,D,D,D,E the result holds 4 records.
            while (nextIndex < total)
            {
                AdminAuditTrailRecord record = list[nextIndex];
                if (!record.TimeStamp.Date.Equals(dayOfLastRecord))
                {
                    break;
                }
                ++nextIndex;
            }
            // When the last day runs to the end of the list, nothing is dropped and
            // earliestIncludedDay stays null.
            if (nextIndex >= total)
            {
                return list;
            }

            // Set only when records were actually dropped. Everything returned is on or after this
            // day.
            earliestIncludedDay = dayOfLastRecord;
            return list.GetRange(0, nextIndex);
        }

        /// <summary>
        /// Filter a collection of Admin Audit Trail records (AdminAuditTrailRecord)  
        /// </summary>
        /// <param name="records">The records collection</param>
        /// <returns>A new collection contains the filtered admin audit trail records</returns>
        public IEnumerable<AdminAuditTrailRecord> Filter(IEnumerable<AdminAuditTrailRecord> records)
        {
            // Any() enumerates the source once, and the pipeline below enumerates it again, so a
            // source that can be read only once would lose records.
            if (records == null || !records.Any())
            {
                return new List<AdminAuditTrailRecord>();
            }

            IEnumerable<AdminAuditTrailRecord> matchedRecords = records
                .Cast<AdminAuditTrailRecord>()
                .Where(r => Matches(r));

            // Uses the record-based limit, not the full-day variant. When trimming applies, the
            // newest matches are kept.
            return LimitRecordCount(matchedRecords, m_LimitNumberOfRecords);
        }

        public override string ToString()
        {
            string text;
            if (FilterByTimeFrom && FilterByTimeTo)
            {
                text = "From " + TimeFrom.ToString() + " to " + TimeTo.ToString();
            }
            else if (FilterByTimeFrom)
            {
                text = "From " + TimeFrom.ToString() + " to <unlimited>";
            }
            else if (FilterByTimeTo)
            {
                text = "From <unlimited> to " + TimeTo.ToString();
            }
            else
            {
                text = "From <unlimited> to <unlimited>";
            }

            if (LimitNumberOfRecords > 0)
            {
                text += ", Max " + LimitNumberOfRecords.ToString() + " records";
            }

            if (m_CustomFilters != null && m_CustomFilters.Any())
            {
                foreach (AdminAuditTrailCustomFieldCondition customFilter in m_CustomFilters)
                {
                    text += ", " + customFilter.ToString();
                }
            }

            return text;
        }

        #endregion // Public methods

        #region Private members

        [CmDataMember(MemberName = "FilterBy")]
        [ProtoMemberAttribute(1)]
        private int m_FilterBy;

        [ProtoMemberAttribute(2)]
        [CmDataMember(MemberName = "TimeFrom")]
        private DateTimeOffset m_TimeFrom;

        [ProtoMemberAttribute(3)]
        [CmDataMember(MemberName = "TimeTo")]
        private DateTimeOffset m_TimeTo;

        [CmDataMember(MemberName = "CustomFilters")]
        [ProtoMemberAttribute(4, OverwriteList = true)]
        private List<AdminAuditTrailCustomFieldCondition> m_CustomFilters;

        [CmDataMember(MemberName = "LimitNumberOfRecords")]
        [ProtoMemberAttribute(5)]
        private int m_LimitNumberOfRecords;

        #endregion // Private members
    }  // end of class AdminAuditTrailFilter

}  // end of namespace
