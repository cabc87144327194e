namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Allows to check whether the x-vault sequence replcation has been configured in the Chromeleon services settings.
    /// </summary>
    public interface ISequenceReplicationConfigurationCheck
    {
        /// <summary>
        /// If an CM client requests x-vault sequence replication, checks whether WAN has been enabled.
        /// </summary>
        bool IsReplicationEnabledForWanImprovedCmClients { get; }

        /// <summary>
        /// If an old CM client or an IPC client requests x-vault sequence replication, checks whether LAN has been enabled.
        /// </summary>
        // ReSharper disable once UnusedMemberInSuper.Global
        bool IsNewDownloadEnabledForOldClients { get; }
    }
}
