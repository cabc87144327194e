/*
 * Exception type whose constructors pass a message, and optionally a causing exception, unchanged
 * to the base Exception.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
    public class ReplicationServiceClientException : Exception
    {
        public ReplicationServiceClientException(string message) : base(message)
        {
        }

        /// <summary>
        /// The wrapped cause stays readable through InnerException.
        /// </summary>
        public ReplicationServiceClientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
