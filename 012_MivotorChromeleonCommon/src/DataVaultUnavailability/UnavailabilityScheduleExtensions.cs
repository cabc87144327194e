/*
 * Provides weekday arithmetic. DayOfWeekExtensions counts days between two weekdays modulo 7,
 * using the enum values Sunday=0 through Saturday=6. DateTimeOffsetExtensions moves a date by
 * those counts so it lands on a chosen weekday, keeping the time of day and the offset. The Next
 * and Last variants return 7 when both days are the same, so they always move a full week. The
 * SameOr variants return 0 in that case and leave the date unchanged.
 */
using System;
using System.Data.SqlClient;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataVaultUnavailability
{
	public static class DateTimeOffsetExtensions
	{
		public static DateTimeOffset GetNextDateForDay(this DateTimeOffset date, DayOfWeek day)
		{
			var daysUntilNextDay = date.DayOfWeek.GetNumberOfDaysUntilNext(day);
			return date.AddDays(daysUntilNextDay);
		}

		public static DateTimeOffset GetPreviousDateForDay(this DateTimeOffset date, DayOfWeek day)
		{
			// The count is negated to step back. Example: a Wednesday asked for Wednesday moves
			// back 7 days, not 0.
			var numDaysFromLast = -1 *  date.DayOfWeek.GetNumberOfDaysFromLast(day);
			return date.AddDays(numDaysFromLast);
		}

		public static DateTimeOffset GetSameOrNextDateForDay(this DateTimeOffset date, DayOfWeek day)
		{
			var daysFromNextDay = date.DayOfWeek.GetNumberOfDaysUntil(day);
			return date.AddDays(daysFromNextDay);
		}

		public static DateTimeOffset GetSameOrPreviousDateForDay(this DateTimeOffset date, DayOfWeek day)
		{
			// This can return 0, so a date already on the requested weekday is returned unchanged.
			var daysFromPreviousDay = -1 * date.DayOfWeek.GetNumberOfDaysFrom(day);
			return date.AddDays(daysFromPreviousDay);
		}
	}

	public static class DayOfWeekExtensions
	{
		private const int DaysPerWeek = 7;

		public static int GetNumberOfDaysUntilNext(this DayOfWeek thisDay, DayOfWeek nextDay)
		{
			var thisDayInt = (int)thisDay;
			var nextDayInt = (int)nextDay;

			// Example: Wednesday (3) to Monday (1) gives 7−3+1=5; Monday to Saturday gives
			// 7−1+6=12.
			var numDaysUntilNextDay = DaysPerWeek - thisDayInt + nextDayInt;
			// Values up to 7 are kept, so the same day gives 7; larger values wrap, so 12 becomes
			// 5. The range is 1 to 7.
			return numDaysUntilNextDay <= DaysPerWeek ? numDaysUntilNextDay : numDaysUntilNextDay % DaysPerWeek;
		}

		public static int GetNumberOfDaysUntil(this DayOfWeek thisDay, DayOfWeek nextDay)
		{
			var thisDayInt = (int)thisDay;
			var nextDayInt = (int)nextDay;

			var numDaysUntilNextDay = DaysPerWeek - thisDayInt + nextDayInt;
			// Always wraps, so the same day gives 0 and the range is 0 to 6.
			return numDaysUntilNextDay % DaysPerWeek;
		}

		public static int GetNumberOfDaysFromLast(this DayOfWeek thisDay, DayOfWeek lastDay)
		{
			var thisDayInt = (int)thisDay;
			var lastDayInt = (int)lastDay;

			// Example: from Wednesday (3) back to Monday (1) gives 7+3−1=9.
			var numDaysFromLastDay = DaysPerWeek + thisDayInt - lastDayInt;
			// 9 wraps to 2, while the same day stays at 7. The range is 1 to 7.
			return numDaysFromLastDay <= DaysPerWeek ? numDaysFromLastDay : numDaysFromLastDay % DaysPerWeek;
		}

		public static int GetNumberOfDaysFrom(this DayOfWeek thisDay, DayOfWeek lastDay)
		{
			var thisDayInt = (int)thisDay;
			var lastDayInt = (int)lastDay;

			var numDaysFromLastDay = DaysPerWeek + thisDayInt - lastDayInt;
			// Same count as above, but 0 for the same day. The range is 0 to 6.
			return numDaysFromLastDay % DaysPerWeek;
		}
	}
}
