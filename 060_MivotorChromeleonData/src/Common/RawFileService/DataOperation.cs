namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    // Identifies the type of a data operation request
    //
    public enum OperationTypeEnum
    {
        /// <summary>
        /// Zero value, so an uninitialised request never reads as a new command.
        /// </summary>
        UnknownEnumValue,
        NewCommand,
        /// <summary>
        /// Continuation types resume a request or its result that was split across several
        /// messages.
        /// </summary>
        CommandContinuation,
        ResultContinuation,
    }

    // Identifies the return result of a data operation
    //
    public enum OperationResultTypeEnum
    {
        /// <summary>
        /// Zero value, so an unset result never reads as Done.
        /// </summary>
        UnknownEnumValue,
        NotReady,
        /// <summary>
        /// The result is split into parts that the client collects with ResultContinuation
        /// requests.
        /// </summary>
        Chunked,
        ExecutionError,
        Done,
        Error = ExecutionError,
    }
}
