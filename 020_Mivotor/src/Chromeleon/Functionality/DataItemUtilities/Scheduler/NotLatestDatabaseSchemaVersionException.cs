namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    using System;

    /// <summary>
    /// Thrown when the data vault's schema version has to be upgraded first.
    /// </summary>
    internal class NotLatestDatabaseSchemaVersionException : System.Exception
    {
        /// <summary>
        /// Carries only a message, which names the present and the recent schema version and the
        /// vault URL.
        /// </summary>
        public NotLatestDatabaseSchemaVersionException(string message)
            : base(message)
        { }
    }
}
