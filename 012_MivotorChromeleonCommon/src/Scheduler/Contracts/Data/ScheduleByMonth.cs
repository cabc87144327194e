using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the settings for a monthly schedule type
    /// </summary>
#endif
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public class ScheduleByMonth : CalendarSchedule
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleByMonth()
        {
        }

#if !DP3332
        /// <summary>
        /// Gets or sets which days of the month the task should run on.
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
