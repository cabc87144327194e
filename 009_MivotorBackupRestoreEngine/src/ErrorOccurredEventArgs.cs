using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Error occurred event arguments.
    /// </summary>
    public class ErrorOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Only the message is required; the exception defaults to null and the flag to false.
        /// </summary>
        public ErrorOccurredEventArgs(string errorMessage, Exception ex = null, bool isAlreadyReportedToUser = false)
        {
            Message = errorMessage;
            Exception = ex;

            IsAlreadyReportedToUser = isAlreadyReportedToUser;
        }

        /// <summary>
        /// The error message that describes the error occured.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// The exception if the exception has been thrown.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// True when the user has already seen this error, so a handler can skip showing it a
        /// second time.
        /// </summary>
        public bool IsAlreadyReportedToUser { get; private set; }
    }
}
