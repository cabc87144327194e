// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Every exception in this file has the same four constructors: none, message, message with
    /// inner exception, and the protected serialization constructor. None adds a field, so
    /// Exception's own state (the message, the inner exception and the stack trace) is all that is
    /// serialized.
    /// </summary>
    [Serializable]
    public class ConcurrencyException : Exception
    {
        /// <summary>
        /// Without a message, Exception supplies its default text naming the exception type.
        /// </summary>
        public ConcurrencyException() { }
        public ConcurrencyException(string message) : base(message) { }
        public ConcurrencyException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// A formatter calls this constructor when it rebuilds the exception from
        /// SerializationInfo; without it the [Serializable] type could not be deserialized.
        /// </summary>
        protected ConcurrencyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Like each exception in this file, it derives straight from Exception with no shared base, so
    /// a handler must catch it by its own type or by Exception itself.
    /// </summary>
    [Serializable]
    public class DataAccessDeniedException : Exception
    {
        public DataAccessDeniedException() { }
        public DataAccessDeniedException(string message) : base(message) { }
        public DataAccessDeniedException(string message, Exception innerException) : base(message, innerException) { }
        protected DataAccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>An electronic signature could not be made or did not verify.</summary>
    [Serializable]
    public class SignatureException : Exception
    {
        public SignatureException() { }
        public SignatureException(string message) : base(message) { }
        /// <summary>
        /// Exception.ToString includes the inner exception's text, so the original cause shows
        /// wherever this exception is printed.
        /// </summary>
        public SignatureException(string message, Exception innerException) : base(message, innerException) { }
        protected SignatureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// [Serializable] is not inherited, so a subclass of this or any exception here needs the
    /// attribute again to stay serializable.
    /// </summary>
    [Serializable]
    public class DataCompatibilityException : Exception
    {
        public DataCompatibilityException() { }
        public DataCompatibilityException(string message) : base(message) { }
        public DataCompatibilityException(string message, Exception innerException) : base(message, innerException) { }
        protected DataCompatibilityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DataDiscoveryClientException : Exception
    {
        /// <summary>
        /// The message-only constructor leaves InnerException null.
        /// </summary>
        public DataDiscoveryClientException() { }
        public DataDiscoveryClientException(string message) : base(message) { }
        public DataDiscoveryClientException(string message, Exception innerException) : base(message, innerException) { }
        protected DataDiscoveryClientException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DatabaseSchemaException : Exception
    {
        public DatabaseSchemaException() { }
        public DatabaseSchemaException(string message) : base(message) { }
        public DatabaseSchemaException(string message, Exception innerException) : base(message, innerException) { }
        protected DatabaseSchemaException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DuplicateItemKeyException : Exception
    {
        public DuplicateItemKeyException() { }
        public DuplicateItemKeyException(string message) : base(message) { }
        public DuplicateItemKeyException(string message, Exception innerException) : base(message, innerException) { }
        protected DuplicateItemKeyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Takes the inner exception's message as its own, so the outer and inner exceptions report
        /// the same text. The argument is evaluated before the chained constructor runs, so a null
        /// innerException throws NullReferenceException here.
        /// </summary>
        public DuplicateItemKeyException(Exception innerException) : this(innerException.Message, innerException) { }

    }

    [Serializable]
    public class ErrorDataVaultUnknownException : Exception
    {
        public ErrorDataVaultUnknownException() { }
        public ErrorDataVaultUnknownException(string message) : base(message) { }
        public ErrorDataVaultUnknownException(string message, Exception innerException) : base(message, innerException) { }
        protected ErrorDataVaultUnknownException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FileTimeoutException : Exception
    {
        public FileTimeoutException() { }
        public FileTimeoutException(string message) : base(message) { }
        public FileTimeoutException(string message, Exception innerException) : base(message, innerException) { }
        protected FileTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NoDataRowException : Exception
    {
        public NoDataRowException() { }
        /// <summary>
        /// Chains to the message constructor. The id is formatted with the current culture, but
        /// Guid ignores the culture, so the message is always the fixed text followed by the id in
        /// its default 8-4-4-4-12 hexadecimal groups, whatever the thread's language.
        /// </summary>
        public NoDataRowException(Guid itemId) : this(string.Format(System.Globalization.CultureInfo.CurrentCulture, "No data row found for item {0}.", itemId)) { }
        public NoDataRowException(string message) : base(message) { }
        public NoDataRowException(string message, Exception innerException) : base(message, innerException) { }
        protected NoDataRowException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class OperationNotSupportedException : Exception
    {
        public OperationNotSupportedException() { }
        public OperationNotSupportedException(string message) : base(message) { }
        public OperationNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
        protected OperationNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SchemaUpdateFailedException : Exception
    {
        public SchemaUpdateFailedException() { }
        public SchemaUpdateFailedException(string message) : base(message) { }
        public SchemaUpdateFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected SchemaUpdateFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
