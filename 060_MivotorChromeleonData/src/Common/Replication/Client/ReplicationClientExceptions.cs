// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    /// <summary>
    /// The Serializable attribute and the protected constructor taking SerializationInfo together
    /// let the exception be serialized and rebuilt with its message and inner exception.
    /// </summary>
    [Serializable]
    public class DataBaseException : Exception
    {
        /// <summary>
        /// The four constructors follow the usual exception pattern, each passing its arguments to
        /// Exception unchanged.
        /// </summary>
        public DataBaseException() { }
        public DataBaseException(string message) : base(message) { }
        public DataBaseException(string message, Exception innerException) : base(message, innerException) { }
        protected DataBaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Built the same way as DataBaseException; only the type differs, so catch blocks can tell the
    /// two failures apart.
    /// </summary>
    [Serializable]
    public class RawFileManagerBaseConfigurationMismatchException : Exception
    {
        public RawFileManagerBaseConfigurationMismatchException() { }
        public RawFileManagerBaseConfigurationMismatchException(string message) : base(message) { }
        public RawFileManagerBaseConfigurationMismatchException(string message, Exception innerException) : base(message, innerException) { }
        protected RawFileManagerBaseConfigurationMismatchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
