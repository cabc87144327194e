using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base class for errors that occur during replication.
    /// </summary>
    internal class ReplicationException : DataException
    {
        /// <summary>
        /// Protected so that only derived exceptions are thrown; each one names the replication
        /// step that failed.
        /// </summary>
        protected ReplicationException(string errormessage)
            : base(errormessage)
        {
        }
    }
}
