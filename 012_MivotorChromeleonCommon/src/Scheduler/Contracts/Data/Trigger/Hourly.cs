using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the necessary information the task scheduler/interpreter requires for a hourly triggered task.
    /// </summary>
#endif
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public class Hourly : RepetitionTrigger
    {
        /// <summary>
        /// contains information about the repetition of the task execution.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "ScheduleType", IsRequired = true)]
        private readonly ScheduleByHour m_ScheduleByHour;


        #region Constructors
        /// <summary>
        /// Constructs a new instance of the <see cref="Hourly"/> class.
        /// </summary>
        public Hourly()
        {
            m_ScheduleByHour = new ScheduleByHour
                                   {
                                       HoursInterval = 1
                                   };
        }

        private Hourly(RepetitionTrigger other) : base(other)
        {
            m_ScheduleByHour = new ScheduleByHour
                                   {
                                       HoursInterval = ((ScheduleByHour) other.ScheduleType).HoursInterval
                                   };
        }
        #endregion Constructors

        #region ITaskTrigger Member
        /// <summary>
        /// Gets the <see cref="ScheduleByHour"/> object of the trigger(-instance).
        /// </summary>
        /// <value>A <see cref="ScheduleByHour"/> object representing the settings for the trigger.</value>
        public override RepetitionSchedule ScheduleType
        {
            get { return m_ScheduleByHour; }
        }
        #endregion

        #region Members of TaskTrigger

        public override TriggerType TriggerType
        {
            get
            {
                return Contracts.Data.TriggerType.Hourly;
            }
        }
        #endregion Members of TaskTrigger

        #region ICloneable Members
        public override object Clone()
        {
            return new Hourly(this)
                       {
                           Enabled = Enabled,
                           EndBoundry = EndBoundry,
                           StartBoundry = StartBoundry,
                           ExecutionTimeLimit = ExecutionTimeLimit,
                           Repetition = Repetition != null ? Repetition.Clone() as TimeRepetition : null 
                       };
        }
        #endregion ICloneable Members

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>
                        {
                            typeof (ScheduleByHour)
                        };
        }
    }
}
