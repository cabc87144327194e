using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Exception thrown when any backup/restore operation is cancelled by the user.
    /// </summary>
    [Serializable]
    public class CancelledException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CancelledException"/> class.
        /// </summary>
        public CancelledException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelledException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public CancelledException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelledException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public CancelledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
