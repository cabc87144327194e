using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The user cancelled the save of a transaction (a progress callback of the commit returned
    /// false while the save could still be cancelled); nothing was stored.
    /// </summary>
    [Serializable]
    public class TransactionCancelledException : Exception
    {
        public TransactionCancelledException() { }
        public TransactionCancelledException(string message) : base(message) { }
        public TransactionCancelledException(string message, Exception innerException) : base(message, innerException) { }
        protected TransactionCancelledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
