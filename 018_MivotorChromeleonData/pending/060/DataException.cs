// Type of namespace Mivotor.Chromeleon.Data.Exceptions (part 060, src/Added/Data_Exceptions_Exceptions.cs) that 018 needs; see pending/README.md.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Exceptions
{
    /// <summary>
    /// Base of the data layer's own failures (mount information, replication, database maintenance).
    /// </summary>
    [Serializable]
    public class DataException : Exception
    {
        public DataException() { }
        public DataException(string message) : base(message) { }
        public DataException(string message, Exception innerException) : base(message, innerException) { }
        protected DataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
