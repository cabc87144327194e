namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Possible values for enum ReplicationSaveOperationType.
    /// </summary>
    public enum ReplicationSaveOperationType
    {
        /// <summary>
        /// Zero is the default and means no operation type was chosen.
        /// </summary>
        Unknown = 0,

        ConsiderReplicationFramework = 1,

        IgnoreReplicationFramework = 2,
    }
}
