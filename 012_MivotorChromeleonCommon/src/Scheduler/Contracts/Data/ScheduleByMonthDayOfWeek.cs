using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the settings for a schedule based on a combination of month and weekday
    /// </summary>
#endif
    [CmDataContractAttribute]
    public class ScheduleByMonthDayOfWeek : CalendarSchedule
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleByMonthDayOfWeek()
        {
        }

#if !DP3332
        /// <summary>
        /// Gets or sets the weeks the task should triggered in the formerly choosen month
        /// </summary>
#endif
        [CmDataMemberAttribute]
        public Weeks Weeks { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets the day of week the task should be triggered in the formerly choosen month and weeks
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public DaysOfMonth DaysOfMonth { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets which months the task should run in.
        /// </summary>
        /// <value>The month of TaskMonths.</value>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public MonthsOfYear MonthsOfYear { get; set; }

        private static IEnumerable<System.Type> GetKnownTypes()
        {
            return new List<System.Type> { typeof(MonthOfYear) };
        }
    }
}
