/*
 * Defines a sealed exception type that carries only a caller-supplied message.
 */
using System;

namespace Mivotor.Chromeleon.Instruments.Server
{
    sealed class UnknownServiceControllerStatusException : Exception
    {
        /// <summary>
        /// Passes the message to the base Exception without an inner exception.
        /// </summary>
        public UnknownServiceControllerStatusException(string message) : base(message)
        {
        }
    }
}
