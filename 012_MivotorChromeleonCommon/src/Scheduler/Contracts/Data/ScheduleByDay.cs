using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the settings for a daily schedule type
    /// </summary>
#endif
    [CmDataContractAttribute]
    public class ScheduleByDay : CalendarSchedule
    {
        private int m_DaysInterval;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleByDay()
        {
        }

#if !DP3332
        /// <summary>
        /// Gets or sets the number of days between runs of the task.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName="DaysInterval", IsRequired = true)]
        public int DaysInterval
        {
            get { return m_DaysInterval; }
            set
            {
                if (value < 366 && value > 0)
                    m_DaysInterval = value;
                else
                    throw new InvalidDaysIntervalException("value must be greater than 0 and smaller than 366.");
            }
        }
    }
}
