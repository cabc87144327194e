namespace Mivotor.Chromeleon.Data.Common.Replication.Server
{
    /// <summary>
    /// Describes the state of a <see cref="ISequenceEngine"/> instance.
    /// NOTE: This enum must be backward compatible.
    /// </summary>
    public enum EngineState
    {
        /// <summary>
        /// Implicit ordinals from 0, so add new states only at the end.
        /// </summary>
        Stopped,

        Error,

        Replicating,

        Uploading,

        Completed
    }
}
