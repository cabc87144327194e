using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An item cannot be signed or its signature cannot be verified (for example the data vault
    /// service is too old to hash the item's raw data).
    /// </summary>
    [Serializable]
    public class SignatureException : Exception
    {
        public SignatureException()
        {
        }

        public SignatureException(string message)
            : base(message)
        {
        }

        public SignatureException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SignatureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
