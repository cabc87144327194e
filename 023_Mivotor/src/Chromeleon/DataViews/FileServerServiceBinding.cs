// Written from its caller in 023 (DataTreeView's service view).
namespace Mivotor.Chromeleon.DataViews
{
    using System.ServiceProcess;
    using Mivotor.Chromeleon.Common.Services;
    using Mivotor.Chromeleon.DataViews.Properties;
    using Mivotor.Common.Controls;

    /// <summary>The data vault service of this computer (the service host's "ChromeleonDataVaultServer").</summary>
    internal sealed class FileServerServiceBinding : ServiceBinding
    {
        private const string m_ServiceName = "ChromeleonDataVaultServer";

        /// <summary>Whether the service is installed here and running; a computer without a service manager has none.</summary>
        public override bool IsServiceRunning
        {
            get
            {
                try
                {
                    using (var controller = ServiceControllerUtil.GetLocalServiceController(m_ServiceName))
                    {
                        return controller != null && controller.Status == ServiceControllerStatus.Running;
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        public override string NotRunningText
        {
            get { return Resources.StartDataVaultService; }
        }
    }
}
