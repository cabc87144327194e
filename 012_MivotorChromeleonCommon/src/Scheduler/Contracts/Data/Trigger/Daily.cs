using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the necessary information the task scheduler/interpreter requires for a daily triggered task.
    /// </summary>
#endif
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public class Daily : CalendarTrigger
    {
        /// <summary>
        /// contains information about the repetition of the task execution.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "ScheduleType", IsRequired = true)]
        private readonly ScheduleByDay m_ScheduleByDay;

        #region Constructors
        /// <summary>
        /// Constructs a new instance of the <see cref="Daily"/> class.
        /// </summary>
        public Daily()
        {
            m_ScheduleByDay = new ScheduleByDay
                                  {
                                      DaysInterval = 1
                                  };
        }

        private Daily(CalendarTrigger other) : base(other)
        {
            this.m_ScheduleByDay = new ScheduleByDay
                                       {
                                           DaysInterval = ((ScheduleByDay)other.ScheduleType).DaysInterval
                                       };
        }
        #endregion Constructors

        #region ITaskTrigger Members

        #region Members of TaskSchedule

        public override TriggerType TriggerType
        {
            get
            {
                return Contracts.Data.TriggerType.Daily;
            }
        }

        /// <summary>
        /// Gets the <see cref="ScheduleByDay"/> object of the trigger(-instance).
        /// </summary>
        /// <value>A <see cref="ScheduleByDay"/> object representing the settings for the trigger.</value>
        public override RepetitionSchedule ScheduleType
        {
            get
            {
                return m_ScheduleByDay;
            }
        }
        #endregion Members of TaskSchedule

        #region ICloneable Members
        public override object Clone()
        {
            var daily = new Daily(this);
            return daily;
        }
        #endregion ICloneable Members

        #endregion

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>
                        {
                            typeof (ScheduleByDay)
                        };
        }
    }
}
