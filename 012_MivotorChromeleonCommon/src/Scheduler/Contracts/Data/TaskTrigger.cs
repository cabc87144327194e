/*
 * Abstract base of the trigger hierarchy: TaskTrigger holds the serialized settings shared by
 * every trigger, and TimeTrigger, RepetitionTrigger and CalendarTrigger each add a level. Cloning
 * runs down the copy constructors, each of which copies its own fields and passes the rest to its
 * base. The execution time limit is stored in a serialization adapter that the property wraps.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public abstract class TaskTrigger : ICmExtensibleDataObject, ICloneable
    {
        [CmDataMember(MemberName = "ExecutionTimeLimit", IsRequired = true)]
        readonly TimeSpanSerializationAdapter m_TimeSpanSerializationAdapterExecutionTimeLimit;
        public abstract TriggerType TriggerType { get; }   
        public abstract object Clone();

        protected TaskTrigger() 
        {
            // The adapter must exist before ExecutionTimeLimit is touched, which is why the copy
            // constructor chains to this constructor.
            m_TimeSpanSerializationAdapterExecutionTimeLimit = new TimeSpanSerializationAdapter();
            // The defaults put the start at DateTime.MaxValue and the end at DateTime.MinValue, so
            // a fresh trigger's start lies after its end.
            StartBoundry = DateTime.MaxValue;
            EndBoundry = DateTime.MinValue;
        }

        protected TaskTrigger(TaskTrigger other) : this()
        {
            Enabled = other.Enabled;
            EndBoundry = other.EndBoundry;
            StartBoundry = other.StartBoundry;
            ExecutionTimeLimit = other.ExecutionTimeLimit;
            // Repetition is cloned rather than shared; a null stays null, and a clone that is not
            // a TimeRepetition also becomes null.
            Repetition = other.Repetition != null ? other.Repetition.Clone() as TimeRepetition : null;
            ExtensionData = other.ExtensionData;
        }

        [CmDataMember(MemberName = "Enabled", IsRequired = true)]
        public Boolean Enabled { get; set; }

        [CmDataMember(MemberName = "StartBoundry", IsRequired = true)]
        public DateTime StartBoundry { get; set; }

        [CmDataMember(MemberName = "EndBoundry", IsRequired = true)]
        public DateTime EndBoundry { get; set; }

        public TimeSpan ExecutionTimeLimit
        {
            get { return m_TimeSpanSerializationAdapterExecutionTimeLimit.TimeSpan; }
            set { m_TimeSpanSerializationAdapterExecutionTimeLimit.TimeSpan = value; }
        }

        [CmDataMember(MemberName = "Repetition", IsRequired = true)]
        public TimeRepetition Repetition { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }

        #region ICloneable implementation

        /// <summary>
        /// Interface calls land here and forward to the abstract Clone that each trigger overrides.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion
    }

    public abstract class TimeTrigger : TaskTrigger
    {
        protected TimeTrigger(TimeTrigger other)
            : base(other)
        {
            RandomDelay = other.RandomDelay;
        }

        protected TimeTrigger()
        { }

        public TimeSpan RandomDelay { get; set; }
    }

    public abstract class RepetitionTrigger : TimeTrigger
    {
        public abstract RepetitionSchedule ScheduleType { get; }

        protected RepetitionTrigger(TimeTrigger other)
            : base(other)
        { }

        protected RepetitionTrigger()
        { }
    }

    public abstract class CalendarTrigger : RepetitionTrigger
    {
        protected CalendarTrigger(CalendarTrigger other)
            : base(other)
        { }

        protected CalendarTrigger()
        { }
    }
}
