// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Binary serialization needs both the Serializable attribute and the protected
    /// SerializationInfo constructor to recreate this exception with its message.
    /// </summary>
    [Serializable]
    public class DataAccessException : Exception
    {
        /// <summary>
        /// Each constructor hands its arguments straight to Exception; the class adds no state of
        /// its own.
        /// </summary>
        public DataAccessException() { }
        public DataAccessException(string message) : base(message) { }
        public DataAccessException(string message, Exception innerException) : base(message, innerException) { }
        protected DataAccessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Same shape as DataAccessException; callers tell this failure apart only by catching this
    /// type.
    /// </summary>
    [Serializable]
    public class DataVaultServiceFacadeCreationFailedException : Exception
    {
        public DataVaultServiceFacadeCreationFailedException() { }
        public DataVaultServiceFacadeCreationFailedException(string message) : base(message) { }
        public DataVaultServiceFacadeCreationFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected DataVaultServiceFacadeCreationFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
