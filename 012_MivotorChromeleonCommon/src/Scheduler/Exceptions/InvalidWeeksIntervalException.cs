/*
 * Public exception carrying just a message; it adds no fields or behavior.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    public class InvalidWeeksIntervalException : Exception
    {
        public InvalidWeeksIntervalException(string message) : base(message)
        {
        }
    }
}
