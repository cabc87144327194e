/*
 * Message-only exception that the ScheduleByHour setter throws for an unsupported HoursInterval.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    public class InvalidHoursIntervalException : Exception
    {
        public InvalidHoursIntervalException(string message)
            : base(message)
        { }
    }
}
