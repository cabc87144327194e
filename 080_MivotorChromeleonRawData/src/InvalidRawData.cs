// Raised when raw data is missing or unusable (RawFileServerClient, RawFileClientExt, RawFileExecutorBase).
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.RawData
{
    [Serializable]
    public class InvalidRawDataException : Exception
    {
        public InvalidRawDataException() { }
        public InvalidRawDataException(string message) : base(message) { }
        public InvalidRawDataException(string message, Exception innerException) : base(message, innerException) { }
        protected InvalidRawDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public InvalidRawDataException(string message, InvalidRawDataDetail detail) : this(message) { Detail = detail; }
        public InvalidRawDataException(string message, InvalidRawDataDetail detail, int invalidDataStartPosition) : this(message, detail) { InvalidDataStartPosition = invalidDataStartPosition; }

        /// <summary>What is wrong with the raw data.</summary>
        public InvalidRawDataDetail Detail { get; private set; }

        /// <summary>Where the invalid data starts; the data before it is valid.</summary>
        public int InvalidDataStartPosition { get; private set; }

    }

    /// <summary>Why raw data was found invalid.</summary>
    public enum InvalidRawDataDetail
    {
        None,
        MissingRawFile,
        NoRawFileToUnvalidate,
        /// <summary>The stored data ends in data that was not written completely (InvalidDataStartPosition tells where).</summary>
        ModifiedStorageData,
    }
}
