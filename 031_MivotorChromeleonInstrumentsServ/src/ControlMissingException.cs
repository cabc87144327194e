using System;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The exception which is thrown when a method is not permitted
    /// because the control is not active.
    /// </summary>
    [Serializable]
    public class ControlMissingException : InstrumentServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlMissingException"/> class.
        /// </summary>
        public ControlMissingException()
            : base(Resources.ErrorNoInstrumentControl)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlMissingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ControlMissingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlMissingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ControlMissingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlMissingException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected ControlMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
