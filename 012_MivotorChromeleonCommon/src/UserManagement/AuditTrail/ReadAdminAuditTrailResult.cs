using System;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Common.UserManagement.AuditTrail
{
    /// <summary>
    /// Result returned by AdminAuditTrail's ReadRecords methods.
    /// </summary>
    public class ReadAdminAuditTrailResult : AdminAuditTrailRecords
    {
        /// <summary>
        /// Set when any batch of the read reports a network failure; the records received before
        /// that are still kept.
        /// </summary>
        bool m_NetworkFailed;

        /// <summary>
        /// Null means the server placed no time limit on the read.
        /// </summary>
        DateTimeOffset? m_TimeRangeLimitedByServer;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public ReadAdminAuditTrailResult()
        {         
        }

        /// <summary>
        /// Determines if this read failed because of network problem.
        /// </summary>
        public bool NetworkFailed
        {
            get { return m_NetworkFailed; }
            set { m_NetworkFailed = value; }
        }

        /// <summary>
        /// The earliest time stamp that server can query and return records on. If it is not null,
        /// the server has limited the time range only records with TimeStamp larger than this
        /// value will be return.
        /// </summary>
        public DateTimeOffset? TimeRangeLimitedByServer
        {
            get { return m_TimeRangeLimitedByServer; }
            set { m_TimeRangeLimitedByServer = value; }
        }
    }
}
