using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A cache transaction could not lock the items it changes (020, 021 and 034 look for it as
    /// the inner exception of a <see cref="CacheTransactionException"/>).
    /// </summary>
    [Serializable]
    public class CacheTransactionLockingException : Exception
    {
        public CacheTransactionLockingException() { }
        public CacheTransactionLockingException(string message) : base(message) { }
        public CacheTransactionLockingException(string message, Exception innerException) : base(message, innerException) { }
        protected CacheTransactionLockingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
