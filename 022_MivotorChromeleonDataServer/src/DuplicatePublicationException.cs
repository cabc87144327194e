using System;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The duplicate publication exception.
    /// </summary>
    internal class DuplicatePublicationException : InvalidOperationException
    {
        /// <summary>
        /// Construct duplicate exception for service host.
        /// </summary>
        public DuplicatePublicationException()
        {
        }

        /// <summary>
        /// Construct duplicate exception with message.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public DuplicatePublicationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Construct with message and inner exception.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="inner">
        /// The inner.
        /// </param>
        public DuplicatePublicationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
