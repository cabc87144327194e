namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    using System;

    /// <summary>
    /// Thrown when the data vault required by the task does not exist.
    /// </summary>
    internal class DataVaultNotExistException : System.Exception
    {
        /// <summary>
        /// Carries only a message. The callers build it from a resource that names the vault URL.
        /// </summary>
        public DataVaultNotExistException(string message)
            : base(message)
        { }
    }
}
