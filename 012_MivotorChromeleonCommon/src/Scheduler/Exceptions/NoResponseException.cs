using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    /// <summary>
    /// To be raised when no response has been receive from service
    /// </summary>
    public class NoResponseException : Exception
    {
        /// <summary>
        /// Thrown when no response was received from the service.
        /// </summary>
        public NoResponseException(string message)
            : base(message)
        {

        }
    }
}
