using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Exception thrown when there is an error during backup process.
    /// </summary>
    [Serializable]
    public class BackupEngineException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupEngineException"/> class.
        /// </summary>
        public BackupEngineException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupEngineException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public BackupEngineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupEngineException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public BackupEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
