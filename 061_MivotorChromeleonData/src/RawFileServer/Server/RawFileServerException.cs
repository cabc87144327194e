namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    using System;

    /// <summary>
    /// Exception class for the raw file server
    /// </summary>
    internal class RawFileServerException : Exception
    {
        /// <summary>
        /// Error code of a data source whose drive has too little space left (the system's "disk full").
        /// </summary>
        public const int DiskFull = (int)Mivotor.Chromeleon.Data.Common.RawFileService.RawFileServerError.ERROR_DISK_FULL;

        /// <summary>
        /// Initializes a new instance of the <see cref="RawFileServerException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public RawFileServerException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawFileServerException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="errorCode">
        /// The return code.
        /// </param>
        public RawFileServerException(string message, int errorCode) : base(message)
        {
            // ErrorCode is set only here. The message-only and inner-exception constructors leave
            // it at the int default of 0, so a caller reading 0 cannot tell an explicit zero code
            // from no code at all. The private setter keeps code outside this class from changing
            // it.
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawFileServerException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public RawFileServerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode { get; private set; }
    }
}
