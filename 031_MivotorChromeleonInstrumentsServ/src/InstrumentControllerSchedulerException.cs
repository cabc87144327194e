using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The exception which is thrown when a method is not permitted
    /// because it is not being called on the server's scheduler thread.
    /// </summary>
    [Serializable]
    public class InstrumentControllerSchedulerException : InstrumentServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentControllerSchedulerException"/> class.
        /// </summary>
        public InstrumentControllerSchedulerException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentControllerSchedulerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InstrumentControllerSchedulerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentControllerSchedulerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public InstrumentControllerSchedulerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentControllerSchedulerException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected InstrumentControllerSchedulerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
