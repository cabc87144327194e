namespace Mivotor.Chromeleon.Data.Common.Replication.Server
{
    /// <summary>
    /// Explicit values start at 1, so a default of 0 matches no member.
    /// </summary>
    public enum ReplicationFrameworkErrorType
    {
        /// <summary>
        /// corresponds to FaultException.Code.Name == "BROKEN_REPLICATION"
        /// </summary>
        BrokenReplicationError = 1,

        /// <summary>
        /// corresponds to FaultException.Code.Name == "RECOVERABLE_REPLICATION_ERROR"
        /// </summary>
        RecoverableReplicationError = 2,

        /// <summary>
        /// corresponds to any other FaultException.Code.Name
        /// </summary>
        UnknownError = 3,
    }
}
