using System;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The exception which is thrown when a raw data file (including its related auxiliary files)
    /// is inaccessible (e.g. locked for exclusive access).
    /// </summary>
    [Serializable]
    public class InstrumentServerAccessDeniedException : InstrumentServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerAccessDeniedException"/> class.
        /// </summary>
        public InstrumentServerAccessDeniedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerAccessDeniedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InstrumentServerAccessDeniedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerAccessDeniedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public InstrumentServerAccessDeniedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentServerAccessDeniedException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected InstrumentServerAccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
