/*
 * Holds a serializable time window and decides whether an audit trail entry falls inside it. A new
 * filter spans DateTimeOffset.MinValue to MaxValue, so it accepts everything until its bounds are
 * narrowed. The bounds are DateTimeOffset values, which order by their UTC instant.
 */
using System;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    /// <summary>
    /// This filter class encapsulates search parameters for the audit trail entries.
    /// </summary>
    /// I tried to keep it light weight, so it only contains data, which helps on the client side
    /// with UI development, but also applies when using the filter on the server side.
    /// The semantics is that all entries are selected for which each parameters condition 
    /// applies (spoken logical AND).
    [CmDataContract]
    public class AuditTrailFilter
    {
        [CmDataMember(MemberName = "From")]
        private DateTimeOffset m_From;
        [CmDataMember(MemberName = "To")]
        private DateTimeOffset m_To;

        public AuditTrailFilter()
        {
            // we have to initialize the from and to date, so that an empty filter returns every entry
            From = DateTimeOffset.MinValue; 
            To = DateTimeOffset.MaxValue;

        }

        public DateTimeOffset From
        {
            get { return m_From; }
            set { m_From = value; }
        }

        public DateTimeOffset To
        {
            get { return m_To; }
            set { m_To = value; }
        }

        /// <summary>
        /// A null entry never matches. Otherwise the entry needs From &lt;= Timestamp &lt;= To, so
        /// an entry stamped exactly on either bound is kept. If From is set later than To, no entry
        /// can match.
        /// </summary>
        public bool Matches(AuditTrailEntry entry)
        {
            if (entry == null)
            {
                return false;
            }

            if (entry.Timestamp < From)
            {
                return false;
            }

            if (entry.Timestamp > To)
            {
                return false;
            }

            return true;
        }
    }
}
