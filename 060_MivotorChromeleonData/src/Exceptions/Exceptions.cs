// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Exceptions
{
    /// <summary>
    /// Derives from Exception, not ArgumentException, so a catch of ArgumentException or
    /// ArgumentNullException does not catch it.
    /// </summary>
    [Serializable]
    public class StringArgumentNullOrEmptyException : Exception
    {
        public StringArgumentNullOrEmptyException() { }
        public StringArgumentNullOrEmptyException(string message) : base(message) { }
        public StringArgumentNullOrEmptyException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Lets a formatter rebuild the exception from SerializationInfo; with no added fields, the
        /// base state is all it restores. Each exception in this file has the same constructor.
        /// </summary>
        protected StringArgumentNullOrEmptyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CommitFailedException : Exception
    {
        /// <summary>
        /// With no message, the text is Exception's default one naming the type.
        /// </summary>
        public CommitFailedException() { }
        public CommitFailedException(string message) : base(message) { }
        public CommitFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected CommitFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DependentItemNotFoundException : Exception
    {
        public DependentItemNotFoundException() { }
        public DependentItemNotFoundException(string message) : base(message) { }
        public DependentItemNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected DependentItemNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ReplicationTransactionNotFoundException : Exception
    {
        public ReplicationTransactionNotFoundException() { }
        /// <summary>
        /// A message alone leaves InnerException null.
        /// </summary>
        public ReplicationTransactionNotFoundException(string message) : base(message) { }
        public ReplicationTransactionNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected ReplicationTransactionNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TransientDatabaseFailureException : Exception
    {
        public TransientDatabaseFailureException() { }
        public TransientDatabaseFailureException(string message) : base(message) { }
        /// <summary>
        /// The inner exception keeps the cause; GetBaseException walks down to the innermost one
        /// when several wrappings are chained.
        /// </summary>
        public TransientDatabaseFailureException(string message, Exception innerException) : base(message, innerException) { }
        protected TransientDatabaseFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This is not an UnauthorizedAccessException, so handlers written for that type do not catch
    /// it.
    /// </summary>
    [Serializable]
    public class UnauthorizedDatabaseAccessException : Exception
    {
        public UnauthorizedDatabaseAccessException() { }
        public UnauthorizedDatabaseAccessException(string message) : base(message) { }
        public UnauthorizedDatabaseAccessException(string message, Exception innerException) : base(message, innerException) { }
        protected UnauthorizedDatabaseAccessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TestCommitException : Exception
    {
        public TestCommitException() { }
        public TestCommitException(string message) : base(message) { }
        public TestCommitException(string message, Exception innerException) : base(message, innerException) { }
        protected TestCommitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TestException : Exception
    {
        public TestException() { }
        public TestException(string message) : base(message) { }
        public TestException(string message, Exception innerException) : base(message, innerException) { }
        protected TestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This does not derive from NotSupportedException; a catch of that framework type misses it.
    /// </summary>
    [Serializable]
    public class MSNotSupportedException : Exception
    {
        public MSNotSupportedException() { }
        public MSNotSupportedException(string message) : base(message) { }
        public MSNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
        protected MSNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Base of the data layer's own failures (mount information, replication, database maintenance).
    /// </summary>
    [Serializable]
    public class DataException : Exception
    {
        /// <summary>
        /// The name matches System.Data.DataException. Inside this namespace the local type wins,
        /// but code importing both System.Data and this namespace gets an ambiguous reference and
        /// must qualify the name.
        /// </summary>
        public DataException() { }
        public DataException(string message) : base(message) { }
        public DataException(string message, Exception innerException) : base(message, innerException) { }
        protected DataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
