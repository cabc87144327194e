namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>
    /// Constants related to Chromeleon settings.
    /// </summary>
    internal enum SettingConstants
    {
        /// <summary>
        /// Chromeleon setting constant: EnableSequenceReplicationAfterOldDownload
        /// </summary>
        EnableSequenceReplicationAfterOldDownload,

        /// <summary>
        /// Chromeleon setting constant: DisableSequenceReplicationAfterNewDownload
        /// </summary>
        DisableSequenceReplicationAfterNewDownload,

        /// <summary>
        /// Chromeleon setting constant: UseReplicationFrameworkOnIpc
        /// </summary>
        UseReplicationFrameworkOnIpc,

        /// <summary>
        /// Chromeleon setting constant: UseReplicationFrameworkOldClientsOnIpc
        /// </summary>
        UseReplicationFrameworkOldClientsOnIpc,

        /// <summary>
        /// Chromeleon setting constant: UseReplicationFrameworkInCmDomain
        /// </summary>
        UseReplicationFrameworkInCmDomain,

        /// <summary>
        /// Chromeleon setting constant: UseReplicationFrameworkOldClientsInCmDomain
        /// </summary>
        UseReplicationFrameworkOldClientsInCmDomain,

        /// <summary>
        /// Chromeleon setting constant: IgnoreReplicationFrameworkSettingOfDomainOnIpc
        /// </summary>
        IgnoreReplicationFrameworkSettingOfDomainOnIpc,
    }
}
