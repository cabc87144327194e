namespace Trace1300Utils
{
    /// <summary>
    /// Summary description for ErrorCode.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// No error.
        /// </summary>
        None = 0,

        /// <summary>
        /// The request is too long and the driver can not process it.
        /// </summary>
        RequestTooLong = 1,

        /// <summary>
        /// The gc is not connected.
        /// </summary>
        GcNotConnected = 2,

        /// <summary>
        /// The internal error has occurred.
        /// </summary>
        InternalError = 3,

        /// <summary>
        /// An exception has occurred on the Trace 1300 driver.
        /// </summary>
        ExceptionOccurred = 4,

        /// <summary>
        /// Failed to deserialize request.
        /// </summary>
        FailedToDeserializeRequest = 5
    }
}
