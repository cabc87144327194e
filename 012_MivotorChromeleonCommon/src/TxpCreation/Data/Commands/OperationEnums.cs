namespace Mivotor.Chromeleon.Common.TxpCreation.Data.Commands
{
    /// <summary>
    /// The kind of a request to the TXP creation service.
    /// </summary>
    public enum OperationTypeEnum
    {
        UnknownEnumValue,
        NewCommand,
        CommandContinuation,
        ResultContinuation,
        Start = NewCommand,
        AddData = CommandContinuation
    }

    /// <summary>
    /// The state of a TXP creation service result.
    /// </summary>
    public enum OperationResultTypeEnum
    {
        UnknownEnumValue,
        NotReady,
        Done,
        ExecutionError,
        Error = ExecutionError,
        Continue = NotReady
    }
}
