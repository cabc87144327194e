// Written from its callers in InstanceController (start, lock and unlock, the hourly refresh, shut-down) and from what
// 026's discovery manager shows of a console (its user, version, lock state and session id).
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Shell
{
    internal partial class InstanceController
    {
        /// <summary>
        /// Publishes this console session to discovery (a client named by this computer and the session id, with the
        /// logged-on user and whether the client is locked), or withdraws it.
        /// </summary>
        private void UpdateDiscovery(bool publish, string userName)
        {
            var discoveryAccess = m_DiscoveryAccess;
            if (discoveryAccess == null)
            {
                return;
            }

            try
            {
                XElement data = ServiceInfo.CreateServiceDataNode(true, Application.ProductVersion);
                data.Add(new XElement("Locked", ClientLocked.ToString(CultureInfo.InvariantCulture)));
                data.Add(new XElement("SessionId", m_DiscoveryId));
                var info = new ServiceInfo(m_HostName, m_HostName, data)
                {
                    User = userName ?? string.Empty,
                    Registered = true,
                    Version = Application.ProductVersion
                };
                var connectionInfo = new ServiceConnectionInfo(ServiceType.Client, new[] { info });
                if (publish)
                {
                    discoveryAccess.PublishAsync(connectionInfo, discoveryAccess.SilentAsyncCallback);
                }
                else
                {
                    discoveryAccess.UnpublishAsync(connectionInfo, discoveryAccess.SilentAsyncCallback);
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("The console could not be published to discovery", ex);
            }
        }
    }
}
