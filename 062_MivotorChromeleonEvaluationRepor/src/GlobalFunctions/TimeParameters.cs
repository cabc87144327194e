using System;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>
    /// Parameter container to specify the year, month, day, hour, minute, second and time zone from a date time.
    /// </summary>
    internal class TimeParameters : ParameterContainer
    {
        /// <summary>
        /// Year (0-5000)
        /// </summary>
        [Parameter( 0 ), Numeric( 0, 5000, 0 )]
        public int Year { get; set; }
        /// <summary>
        /// Month (1-12)
        /// </summary>
        [Parameter( 1 ), Numeric( 1, 12, 0 )]
        public int Month { get; set; }
        /// <summary>
        /// Day (1-31)
        /// </summary>
        [Parameter( 2 ), Numeric( 1, 31, 0 )]
        public int Day { get; set; }
        /// <summary>
        /// Hour (0-23)
        /// </summary>
        [Parameter( 3 ), Numeric( 0, 23, 0 )]
        public int Hour { get; set; }
        /// <summary>
        /// Minute (0-59)
        /// </summary>
        [Parameter( 4 ), Numeric( 0, 59, 0 )]
        public int Minute { get; set; }
        /// <summary>
        /// Second (0-59)
        /// </summary>
        [Parameter( 5 ), Numeric( 0, 59, 0 )]
        public int Second { get; set; }
        /// <summary>
        /// Time offset from UTC in hours (-14.0..+14.0).
        /// </summary>
        [Parameter( 6, Default = null, HiddenIfDefault = true ), Numeric( -14.0, 14.0, 1 )]
        public double? OffsetHours { get; set; }


        /// <summary>
        /// Initialize parameters with returns the current local date as year, month and day and the local current time (hours, minutes, seconds).
        /// <seealso cref="TimeParameters"/>
        /// </summary>
		public TimeParameters()
		{
			// The clock is read once into a single DateTimeOffset so all six fields come from the
			// same instant; separate reads of DateTime.Now could straddle midnight and give, say,
			// the next day with the previous hour. OffsetHours stays null, so it is hidden and no
			// offset is assumed.
			DateTimeOffset now = DateTimeOffset.Now;
			// Each value lands inside its Numeric range: the month is 1..12, the day 1..31, the
			// hour 0..23 and the minute 0..59, all from local time.
			Year = now.Year;
			Month = now.Month;
			Day = now.Day;
			Hour = now.Hour;
			Minute = now.Minute;
			// Fractional seconds are dropped, so 12:30:45.9 becomes Second 45 and stays inside the
			// 0..59 range.
			Second = now.Second;
		}
    }
}
