/*
 * Holds how many months of audit trail to keep, serialized as Months, and derives the last UTC
 * date that falls outside that period.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    [CmDataContract]
    public class AuditTrailExpiry
    {
        [CmDataMember(MemberName = "Months")]
        private int m_Months;

        // For Cm serialization
        private AuditTrailExpiry()
        {
        }

        public AuditTrailExpiry(int months)
        {
            Months = months;
        }

        public int Months
        {
            get
            {
                return m_Months;
            }
            set
            {
                // make sure to never accidentally set 
                // a negative value here
                if (value < 0)
                {
                    m_Months = -value;
                    return;
                }
                m_Months = value;
            }
        }

        /// <summary>
        /// Counts back from today's UTC date. With Months = 3 on the 15th, the result is midnight
        /// of the 14th three months earlier. AddMonths clamps to the last day of the month, so the
        /// 31st less one month in a 30-day month gives the 30th, then the 29th.
        /// </summary>
        public DateTime DeleteAllUpToAndIncludingUtcDate
        {
            get
            {
                var now = DateTime.UtcNow;
                return now.Date.AddMonths(-Months).AddDays(-1);
            }
        }
    }
}
