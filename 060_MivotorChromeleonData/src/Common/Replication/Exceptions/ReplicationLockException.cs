/*
 * Exception type for replication-lock failures, with the three standard constructors passing the
 * message and inner exception straight to the base Exception.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
    public class ReplicationLockException : Exception
    {
        #region Constructors

        public ReplicationLockException()
            : base()
        {
            
        }

        public ReplicationLockException(string message)
            : base (message)
        {
            
        }

        public ReplicationLockException(string message, Exception inner)
            : base(message, inner)
        {
        }

        #endregion
    }
}
