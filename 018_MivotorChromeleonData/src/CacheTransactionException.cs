using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A cache transaction could not be found, made or completed; the cause is the inner
    /// exception.
    /// </summary>
    [Serializable]
    public class CacheTransactionException : Exception
    {
        public CacheTransactionException()
        {
        }

        public CacheTransactionException(string message)
            : base(message)
        {
        }

        public CacheTransactionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CacheTransactionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
