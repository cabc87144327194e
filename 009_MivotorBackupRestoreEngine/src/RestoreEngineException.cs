using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Exception thrown when there is an error during restore process.
    /// </summary>
    [Serializable]
    public class RestoreEngineException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreEngineException"/> class.
        /// </summary>
        public RestoreEngineException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreEngineException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RestoreEngineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreEngineException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public RestoreEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
