/*
 * Declares a client contract that exposes its load balancer, lets callers switch automatic
 * balancing, and inherits channel-retry settings.
 */
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    public interface IDataVaultLoadBalancedClient : IRetryOnCorruptedChannel
    {
        IDataVaultLoadBalancer DataVaultLoadBalancer { get; }

        [UsedImplicitly]
        bool IsAutoLoadbalancing { get; set; }

        [UsedImplicitly]
        void EqualizeMaxRetryCount();
    }
}
