// Written for the build: the exception of the raw data readers and writers (036's SignalException
// derives from it; 060's raw file converters throw it) and the kinds of failure callers tell apart.
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Kind of a raw data failure.</summary>
    public enum RawDataErrorKind
    {
        Unknown = 0,
        /// <summary>A signal already holds the maximum number of points.</summary>
        PointCapacityReached,
        /// <summary>A spectral field already holds the maximum number of spectra.</summary>
        TooManySpectra,
        /// <summary>A spectral field has reached the limit of spectra it may hold.</summary>
        ExceedsLimitOfSpectraCount,
        /// <summary>Points lie outside the range the signal accepts.</summary>
        PointsOutOfRange,
    }

    /// <summary>Raised when raw data cannot be written or decoded.</summary>
    [Serializable]
    public class RawDataException : Exception
    {
        public RawDataException()
        {
        }

        public RawDataException(string message) : base(message)
        {
        }

        public RawDataException(string message, RawDataErrorKind kind) : base(message)
        {
            Kind = kind;
        }

        public RawDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public RawDataException(string message, Exception innerException, RawDataErrorKind kind) : base(message, innerException)
        {
            Kind = kind;
        }

        protected RawDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public RawDataErrorKind Kind { get; private set; }
    }
}
