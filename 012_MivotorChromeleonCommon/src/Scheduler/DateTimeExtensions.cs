/*
 * Rounds a DateTime down to a whole second, minute, hour or day by subtracting the remainder of
 * its tick count, keeping its Kind.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Provide extension method Truncate for System.DateTime
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime Truncate(this DateTime d, TruncateTo rt)
        {
            var result = new DateTime();
            switch (rt)
            {
                case TruncateTo.Second:
                    // Ticks count from midnight of year one, so the remainder after dividing by a
                    // unit is the part below that unit; 12:34:56.789 cut to Minute becomes
                    // 12:34:00. A TruncateTo value outside the four cases returns
                    // default(DateTime).
                    result = d.AddTicks(-(d.Ticks % TimeSpan.TicksPerSecond));
                    break;
                case TruncateTo.Minute:
                    result = d.AddTicks(-(d.Ticks % (TimeSpan.TicksPerSecond * 60)));
                    break;
                case TruncateTo.Hour:
                    result = d.AddTicks(-(d.Ticks % (TimeSpan.TicksPerSecond * 60 * 60)));
                    break;
                case TruncateTo.Day:
                    result = d.AddTicks(-(d.Ticks % (TimeSpan.TicksPerSecond * 60 * 60 * 24)));
                    break;
            }
            return result;
        }

        public enum TruncateTo
        {
            Second = 0,
            Minute,
            Hour,
            Day
        }
    }
}
