/*
 * Defines a calendar trigger that fires on selected days of the month within selected months,
 * holding both selections in one ScheduleByMonth that is serialized as the required "ScheduleType"
 * member. The public constructor starts with today's day in every month. Clone goes through a
 * private copy constructor that builds a new schedule and then selects the same days and months as
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Monthly : CalendarTrigger
    {
        [CmDataMember(MemberName = "ScheduleType", IsRequired = true)] private readonly ScheduleByMonth m_ScheduleByMonth;
        public Monthly()
        {
            m_ScheduleByMonth = new ScheduleByMonth { DaysOfMonth = DaysOfMonth.Today(), MonthsOfYear = MonthsOfYear.All() };
        }

        private Monthly(CalendarTrigger other) : base(other)
        {
            m_ScheduleByMonth = new ScheduleByMonth { DaysOfMonth = DaysOfMonth.Today(), MonthsOfYear = MonthsOfYear.All() };

            // Today() and All() preselect values, so both selections are cleared first; without
            // None() the copy would keep today's day and every month in addition to the source's
            // selections.
            m_ScheduleByMonth.DaysOfMonth.None();
            m_ScheduleByMonth.MonthsOfYear.None();

            // The cast requires the source's ScheduleType to be a ScheduleByMonth; Clone passes
            // this, so it holds there, but any other CalendarTrigger would throw
            // InvalidCastException.
            foreach (string day in ((ScheduleByMonth)other.ScheduleType).DaysOfMonth.SelectedDays)
            {
                m_ScheduleByMonth.DaysOfMonth.Select(day);
            }

            foreach (var month in ((ScheduleByMonth)other.ScheduleType).MonthsOfYear.SelectedMonths)
            {
                m_ScheduleByMonth.MonthsOfYear.Select(month);
            }
        }

        public override TriggerType TriggerType
        {
            get { return TriggerType.Monthly; }
        }

		public override object Clone()
		{
			return new Monthly(this);
		}

        public override RepetitionSchedule ScheduleType
        {
            get { return m_ScheduleByMonth; }
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(ScheduleByMonth) };
        }
    }
}
