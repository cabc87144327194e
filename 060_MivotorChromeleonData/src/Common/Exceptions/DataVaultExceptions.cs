// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Exceptions
{
    /// <summary>
    /// Each exception in this file adds nothing to Exception except its own type, so a failure of
    /// the data layer can be caught by kind; it carries a message and, optionally, the inner
    /// exception that caused it.
    /// </summary>
    [Serializable]
    public class CreateAdapterException : Exception
    {
        public CreateAdapterException() { }
        public CreateAdapterException(string message) : base(message) { }
        public CreateAdapterException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The serialization constructor rebuilds the message and inner exception from the
        /// serialized state; a [Serializable] exception needs it, or deserializing the exception
        /// fails.
        /// </summary>
        protected CreateAdapterException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Like its neighbours, this type is told apart only by its type; its four constructors follow
    /// the standard exception pattern.
    /// </summary>
    [Serializable]
    public class DataSourceTemporarilyUnavailableException : Exception
    {
        public DataSourceTemporarilyUnavailableException() { }
        public DataSourceTemporarilyUnavailableException(string message) : base(message) { }
        public DataSourceTemporarilyUnavailableException(string message, Exception innerException) : base(message, innerException) { }
        protected DataSourceTemporarilyUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DataVaultException : Exception
    {
        public DataVaultException() { }
        public DataVaultException(string message) : base(message) { }
        public DataVaultException(string message, Exception innerException) : base(message, innerException) { }
        protected DataVaultException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The only exception in this file with state of its own: the error value the service reported,
    /// kept next to the message.
    /// </summary>
    [Serializable]
    public class DataVaultServiceException : Exception
    {
        public DataVaultServiceException() { }
        public DataVaultServiceException(string message) : base(message) { }
        public DataVaultServiceException(string message, Exception innerException) : base(message, innerException) { }
        protected DataVaultServiceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The message is the error's ToString text, passed through the message constructor; the
        /// property is set after that constructor has run, so message and property describe the
        /// same value.
        /// </summary>
        public DataVaultServiceException(DataVaultError error) : this(error.ToString()) { DataVaultError = error; }
        /// <summary>
        /// As the constructor above, with the failure that caused it kept as the inner exception.
        /// </summary>
        public DataVaultServiceException(DataVaultError error, Exception innerException) : this(error.ToString(), innerException) { DataVaultError = error; }

        /// <summary>The error the data vault service reported; None when built from a message.</summary>
        public DataVaultError DataVaultError { get; private set; }

    }

    [Serializable]
    public class InsufficientDatabaseSpaceException : Exception
    {
        public InsufficientDatabaseSpaceException() { }
        public InsufficientDatabaseSpaceException(string message) : base(message) { }
        public InsufficientDatabaseSpaceException(string message, Exception innerException) : base(message, innerException) { }
        protected InsufficientDatabaseSpaceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RawFileHashException : Exception
    {
        public RawFileHashException() { }
        public RawFileHashException(string message) : base(message) { }
        public RawFileHashException(string message, Exception innerException) : base(message, innerException) { }
        protected RawFileHashException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TransactionCancelledException : Exception
    {
        public TransactionCancelledException() { }
        public TransactionCancelledException(string message) : base(message) { }
        public TransactionCancelledException(string message, Exception innerException) : base(message, innerException) { }
        protected TransactionCancelledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Declared in the enclosing Common namespace, not in Common.Exceptions, so code that throws or
    /// catches it names it there.
    /// </summary>
    [Serializable]
    public class DataAdapterException : Exception
    {
        public DataAdapterException() { }
        public DataAdapterException(string message) : base(message) { }
        public DataAdapterException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// As with the others, this constructor is what lets the exception be deserialized with its
        /// message and inner exception.
        /// </summary>
        protected DataAdapterException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
