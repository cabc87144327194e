// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
    /// <summary>
    /// The Serializable attribute plus the protected serialization constructor allow the exception
    /// to be serialized and restored with its message and inner exception.
    /// </summary>
    [Serializable]
    public class BrokenReplicationException : Exception
    {
        /// <summary>
        /// Every constructor forwards its arguments to Exception unchanged and adds no fields.
        /// </summary>
        public BrokenReplicationException() { }
        public BrokenReplicationException(string message) : base(message) { }
        public BrokenReplicationException(string message, Exception innerException) : base(message, innerException) { }
        protected BrokenReplicationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Shaped like BrokenReplicationException; only the type distinguishes the two.
    /// </summary>
    [Serializable]
    public class ReplicationServiceException : Exception
    {
        public ReplicationServiceException() { }
        public ReplicationServiceException(string message) : base(message) { }
        public ReplicationServiceException(string message, Exception innerException) : base(message, innerException) { }
        protected ReplicationServiceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
