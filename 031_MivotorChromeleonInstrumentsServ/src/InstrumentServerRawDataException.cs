using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The exception which is thrown for errors in the processing of raw data.
    /// </summary>
    [Serializable]
    public class InstrumentServerRawDataException : InstrumentServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerRawDataException"/> class.
        /// </summary>
        public InstrumentServerRawDataException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerRawDataException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InstrumentServerRawDataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerRawDataException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public InstrumentServerRawDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerRawDataException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected InstrumentServerRawDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
