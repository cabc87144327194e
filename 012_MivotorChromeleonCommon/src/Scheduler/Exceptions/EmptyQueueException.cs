using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    /// <summary>
    /// To be raised when attempting to dequeue an empty queue
    /// </summary>
    public class EmptyQueueException : Exception
    {
        /// <summary>
        /// Thrown when dequeuing from an empty queue.
        /// </summary>
        public EmptyQueueException(string message)
            : base(message)
        {

        }
    }
}
