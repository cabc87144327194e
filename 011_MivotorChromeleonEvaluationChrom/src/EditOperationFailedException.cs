/*
 * Exception type signalling a failed edit operation, carrying a message and optional inner
 * exception.
 */
using System;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    [Serializable]
    public class EditOperationFailedException : Exception
    {
        public EditOperationFailedException() {}

        public EditOperationFailedException(string message) : base(message) {}

        public EditOperationFailedException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// Lets the serializable exception be rebuilt from serialized data.
        /// </summary>
        protected EditOperationFailedException(
            SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
