// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    [Serializable]
    public class FileCacheException : Exception
    {
        public FileCacheException() { }
        public FileCacheException(string message) : base(message) { }
        public FileCacheException(string message, Exception innerException) : base(message, innerException) { }
        protected FileCacheException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public FileCacheException(Exception innerException) : this(innerException.Message, innerException) { }

    }

}
