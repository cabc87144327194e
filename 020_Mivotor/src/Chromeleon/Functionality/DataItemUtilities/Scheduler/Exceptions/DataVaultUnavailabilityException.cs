namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    using System;

    /// <summary>
    /// Should be thrown when the data vault required by the task is planned to be down at the moment.
    /// </summary>
    internal class DataVaultUnavailabilityException : System.Exception
    {
        /// <summary>
        /// Carries only a message. The callers format it with the vault URL and the end of the
        /// planned downtime.
        /// </summary>
        public DataVaultUnavailabilityException(string message)
            : base(message)
        { }
    }
}
