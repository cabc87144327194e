/*
 * Exception type for scheduler client failures, built from a message and optionally an inner
 * exception that keeps the underlying cause.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    public class SchedulerClientException : Exception
    {
        public SchedulerClientException(string message)
            : base(message)
        {
        }

        public SchedulerClientException(string message, Exception innerException) 
            : base(message, innerException)
        {
        }
    }    
}
