using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    public partial class ProcedureInfoList
    {
        /// <summary>
        /// The discovery access the list reads the data vault servers' procedures from; the
        /// ambient one when none was set. The list follows the changes of the servers.
        /// </summary>
        public IDiscoveryAccess DiscoveryAccess
        {
            get
            {
                if (m_DiscoveryAccess == null)
                {
                    DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
                }
                return m_DiscoveryAccess;
            }
            set
            {
                if (m_DiscoveryAccess != null)
                {
                    m_DiscoveryAccess.UnsubscribeAsync(ServiceType.DataServer, OnVaultChanged, m_DiscoveryAccess.SilentAsyncCallback);
                }
                m_DiscoveryAccess = value;
                if (m_DiscoveryAccess != null)
                {
                    m_DiscoveryAccess.SubscribeAsync(ServiceType.DataServer, OnVaultChanged, m_DiscoveryAccess.SilentAsyncCallback);
                }
            }
        }
    }
}
