/*
 * Message-only exception type for scheduler version mismatches; it adds no fields or behaviour.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    public class SchedulerVersionMissmatchException : Exception
    {
        public SchedulerVersionMissmatchException(string message)
            : base(message)
        {
        }
    }
}
