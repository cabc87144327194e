/*
 * Defines a calendar trigger that fires on selected weekdays every WeeksInterval weeks, serialized
 * through its required "ScheduleType" member. A new instance starts with today's weekday and an
 * interval of 1. Clone uses a private copy constructor that takes the source's interval, clears
 * the preset day, and selects the source's weekdays one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Weekly : CalendarTrigger
    {
        [CmDataMember(MemberName = "ScheduleType", IsRequired = true)] private readonly ScheduleByWeek m_ScheduleByWeek;
        public Weekly()
        {
            m_ScheduleByWeek = new ScheduleByWeek { DaysOfWeek = DaysOfWeek.Today(), WeeksInterval = 1 };
        }

        /// <summary>
        /// The casts require the source's schedule to be a ScheduleByWeek; Clone passes this, which
        /// satisfies them.
        /// </summary>
        private Weekly(CalendarTrigger other) : base(other)
        {
            // The interval is taken from the source.
            m_ScheduleByWeek = new ScheduleByWeek { DaysOfWeek = DaysOfWeek.Today(), WeeksInterval = ((ScheduleByWeek)other.ScheduleType).WeeksInterval };

            // DaysOfWeek.Today() preselects the current day, which must be cleared, or the copy
            // would gain that day on top of the source's days.
            m_ScheduleByWeek.DaysOfWeek.None();

            foreach (var day in ((ScheduleByWeek)other.ScheduleType).DaysOfWeek.SelectedDays)
            {
                m_ScheduleByWeek.DaysOfWeek.Select(day);
            }
        }

        public override TriggerType TriggerType
        {
            get { return TriggerType.Weekly; }
        }

        public override RepetitionSchedule ScheduleType
        {
            get { return m_ScheduleByWeek; }
        }

		public override object Clone()
		{
			return new Weekly(this);
		}

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(ScheduleByWeek) };
        }
    }
}
