namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Represents errors that occur while executing a transaction package.
    /// </summary>
    internal class ExecuteTransactionPackageException : ReplicationException
    {
        /// <summary>
        /// Message-only; callers building it should put the transaction id into the text, as
        /// Execute does.
        /// </summary>
        public ExecuteTransactionPackageException(string errorMessage)
            : base(errorMessage)
        {
        }
    }
}
