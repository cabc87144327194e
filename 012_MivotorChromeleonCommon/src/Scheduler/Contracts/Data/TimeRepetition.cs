using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the repetition of the execution of a task.
    /// </summary>
#endif
    [CmDataContractAttribute]
    public class TimeRepetition : ICloneable
    {
        [CmDataMemberAttribute(MemberName = "Interval", IsRequired = true)]
        private readonly TimeSpanSerializationAdapter m_TimeSpanSerializationAdapterInterval;
        [CmDataMemberAttribute(MemberName = "Duration", IsRequired = true)]
        private readonly TimeSpanSerializationAdapter m_TimeSpanSerializationAdapterDuration;

        #region Public Fields
        public TimeRepetition()
        {
            m_TimeSpanSerializationAdapterDuration = new TimeSpanSerializationAdapter();
            m_TimeSpanSerializationAdapterInterval = new TimeSpanSerializationAdapter();
            Interval = TimeSpan.Zero;
            Duration = TimeSpan.Zero;
        }

        private TimeRepetition(TimeRepetition other):this()
        {
            Duration = other.Duration;
            Interval = other.Interval;
        }

#if !DP3332
        /// <summary>
        /// Gets or sets a value that indicates the interval between repetitions.
        /// If not set, the interval is infinite.
        /// </summary>
#endif
        public TimeSpan Interval
        {
            get { return m_TimeSpanSerializationAdapterInterval.TimeSpan; }
            set { m_TimeSpanSerializationAdapterInterval.TimeSpan = value; }
        }

#if !DP3332
        /// <summary>
        /// Gets or sets a value that indicates how long Task Scheduler will repeat the task.
        /// If not set or set to <see cref="TimeSpan.Zero"/>,
        /// the task repetition will be indefinite.
        /// If set, and smaller than <see cref="Interval"/>,
        /// <see cref="Interval"/> + 3 days will be used.
        /// </summary>
#endif
        public TimeSpan Duration
        {
            get { return m_TimeSpanSerializationAdapterDuration.TimeSpan; }
            set { m_TimeSpanSerializationAdapterDuration.TimeSpan = value; }
        }

#if !DP3332
        /// <summary>
        /// Gets or sets a value that indicates if the <see cref="Duration"/> must be used.
        /// </summary>
#endif
        public bool StopAtDurationEnd { get
        {
            return Duration != TimeSpan.Zero;
        }
        set
        {
            Duration = value ? Interval.Add(new TimeSpan(3, 0, 0, 0)) : TimeSpan.Zero;
        }
        }
        #endregion Public Fields

        #region ICloneable Members
        public object Clone()
        {
            return new TimeRepetition(this) {Duration = Duration, Interval = Interval};
        }
        #endregion ICloneable Members

    }
}
