// Exceptions the data layer throws and catches; no file declared them. Message-carrying, like the part's own exceptions.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [Serializable]
    public class RawDataException : Exception
    {
        public RawDataException() { }
        public RawDataException(string message) : base(message) { }
        public RawDataException(string message, Exception innerException) : base(message, innerException) { }
        protected RawDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


}
