using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    internal partial class DbConnectionAdapter
    {
        /// <summary>
        /// The load balancer of the vault's file servers (020 asks it whether the master is online).
        /// </summary>
        internal IDataVaultLoadBalancer DataVaultLoadBalancer
        {
            get { return m_DataVaultLoadBalancer; }
        }
    }
}
