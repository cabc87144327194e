/*
 * WCF client proxy for the console scheduler service. Each public method forwards straight to the
 * channel, so the proxy's only added logic is in the constructor. The constructor picks a
 * transport security strategy from the endpoint URI, and only for net.tcp bindings attaches the
 * client certificate that strategy provides.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Contracts.Data;
    using Contracts.Services;
    using Mivotor.Chromeleon.Common.WcfHosts;
    using Mivotor.Common.Utilities;

    public class ConsoleScheduler : ClientBase<IConsoleSchedulerChannel>, IConsole, ICommon
    {
        public ConsoleScheduler(Binding binding, EndpointAddress remoteEndpoint)
            : base(binding, remoteEndpoint)
        {
            // The strategy and its certificate creator are resolved for every endpoint, but the
            // certificate is applied only when the binding scheme is net.tcp; other schemes get no
            // client certificate here.
            TransportSecurityStrategy securityType = SchedulerAccessUtil.GetTransportSecurityStrategy(remoteEndpoint.Uri);
            var creator = securityType.GetCertificateAddressBindingCreator();
            if (binding.Scheme == Uri.UriSchemeNetTcp)
            {
                StandardChannelModifier.SetCertificate(this, creator.GetX509Certificate2());
            }
        }

        public Mivotor.Common.Serialization.XmlSerializationAdapter<SupportedTaskVersion> GetHighestSupportedTaskVersion()
        {
            return Channel.GetHighestSupportedTaskVersion();
        }

        public Mivotor.Common.Serialization.XmlSerializationAdapter<ServerInfo> GetServerInfo()
        {
            return Channel.GetServerInfo();
        }

        public void Copy(Uri sourceUri, Uri targetUri)
        {
            Channel.Copy(sourceUri, targetUri);
        }

        /// <summary>
        /// This overload sends the whole target array in a single service call rather than one call
        /// per target.
        /// </summary>
        public void Copy(Uri sourceUri, Uri[] targetUris)
        {
            Channel.Copy(sourceUri, targetUris);
        }

        public Mivotor.Common.Serialization.XmlSerializationAdapter<StartUpInfo> IsServiceCompletelyStarted()
        {
            return Channel.IsServiceCompletelyStarted();
        }
    }
}
