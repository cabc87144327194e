using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the settings for a weekly schedule type
    /// </summary>
#endif
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public class ScheduleByWeek : CalendarSchedule
    {
        private int m_WeeksInterval;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleByWeek()
        {
        }

#if !DP3332
        /// <summary>
        /// Gets or sets the number of weeks between runs of the task.
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public int WeeksInterval
        {
            get { return m_WeeksInterval; }
            set
            {
                if (value < 53 && value > 0)
                    m_WeeksInterval = value;
                else
                    throw new InvalidWeeksIntervalException("value must be greater than 0 and smaller than 53");
            }
        }

#if !DP3332
        /// <summary>
        /// Gets or sets which days of the week the task should run in.
        /// </summary>
        /// <value>The days of week of TaskDaysOfWeek.</value>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public DaysOfWeek DaysOfWeek { get; set; }

        private static IEnumerable<System.Type> GetKnownTypes()
        {
            return new List<System.Type> { typeof(DayOfWeek) };
        }
    }
}
