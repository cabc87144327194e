namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    using System;

    /// <summary>
    /// Thrown when a running task is tried to be deleted.
    /// </summary>
    internal class CannotDeleteRunningTaskException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CannotDeleteRunningTaskException"/> class.
        /// </summary>
        public CannotDeleteRunningTaskException()
        {
        }
    }
}
