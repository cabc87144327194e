namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts
{
    /// <summary>
    /// Status of any operation string server
    /// </summary>
    public enum OperationStatusErrorType
    {
        /// <summary>
        /// unknown error
        /// </summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// fatal error
        /// </summary>
        FatalError = 1,

        /// <summary>
        /// recoverable error
        /// </summary>
        RecoverableError = 2,

        /// <summary>
        /// any error other than FatalError, RecoverableError and UserCancelled exception.
        /// </summary>
        UnknownError = 3, 

        /// <summary>
        /// there is no error
        /// </summary>
        None = 4
    }
}
