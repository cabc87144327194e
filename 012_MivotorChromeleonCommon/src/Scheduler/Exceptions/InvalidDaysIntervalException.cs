/*
 * Public exception that carries only the message given to its constructor.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    public class InvalidDaysIntervalException : Exception
    {
        public InvalidDaysIntervalException(string message)
            : base(message)
        { }
    }
}
