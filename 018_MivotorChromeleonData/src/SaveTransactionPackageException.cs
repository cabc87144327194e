namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents errors that occur while saving a transaction package.
    /// </summary>
    internal class SaveTransactionPackageException : ReplicationException
    {
        /// <summary>
        /// Carries only a message; no inner exception or transaction id is attached.
        /// </summary>
        public SaveTransactionPackageException(string errormessage)
            : base(errormessage)
        {
        }
    }
}
