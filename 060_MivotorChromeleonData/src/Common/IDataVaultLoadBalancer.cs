namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Interface for the DataVault base load balancer.
    /// </summary>
    public interface IDataVaultLoadBalancer : System.Collections.Generic.IReadOnlyCollection<LoadBalancer>
    {
        /// <summary>
        /// Blacklist LoadBalancer from being utilized for the given timeout.
        /// </summary>
        /// <param name="server">The server to blacklist.</param>        
        /// <param name="selectNewLB">Select a new loadbalancer</param>
        /// <param name="timeout">Timeout value in ms</param>
        void BlacklistLoadBalancer(LoadBalancer server, bool selectNewLB, int timeout);

        /// <summary>
        /// Gets the current load balancer.
        /// </summary>
        LoadBalancer CurrentLoadBalancer { get; }

        /// <summary>
        /// Whether the Master server is online.
        /// </summary>
        bool IsMasterOnline { get; }
    }
}
