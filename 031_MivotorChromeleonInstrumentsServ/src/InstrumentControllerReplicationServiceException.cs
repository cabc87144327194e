using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The exception thrown by the Instrument Controller.
    /// </summary>
    [Serializable]
    public class InstrumentControllerReplicationServiceException : InstrumentServerException
    {
        /// <summary>
        /// Initializes a new instance of the InstrumentControllerReplicationServiceException class.
        /// </summary>
        public InstrumentControllerReplicationServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstrumentControllerReplicationServiceException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InstrumentControllerReplicationServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstrumentControllerReplicationServiceException class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InstrumentControllerReplicationServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstrumentControllerReplicationServiceException class.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected InstrumentControllerReplicationServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
