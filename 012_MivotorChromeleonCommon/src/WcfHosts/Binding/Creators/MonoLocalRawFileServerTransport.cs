// Why this exists: Mono's named pipes give only request/reply channels, no session channels
// ("Channel type IDuplexSessionChannel is not supported"), and the raw file services keep their
// state per client session (PerSession instances). Where the program runs on Mono, the raw file
// server a program hosts in its own process (net.pipe://localhost/...) and its clients therefore
// meet on net.tcp on this machine instead, without transport security like the pipe it replaces.
// Mono's net.tcp listeners share no port, so the older raw file service listens on the port the
// application setting "InternalRawFileServerTcpPort" gives (default 5330) and the extended ("MS/")
// service on the next one. The binding leaves out the transaction flow element of Mono's
// NetTcpBinding: its listener leaves a completed TransactionScope on the thread that opens the host,
// which made the data layer's next transaction check fail.
namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Mivotor.Common.Utilities;

    internal static class MonoLocalRawFileServerTransport
    {
        private const string PortSettingName = "InternalRawFileServerTcpPort";
        private const int DefaultPort = 5330;

        private static bool IsMono
        {
            get { return Type.GetType("Mono.Runtime") != null; }
        }

        /// <summary>
        /// On Mono, a local pipe address "net.pipe://localhost/p" becomes "net.tcp://localhost:port/p",
        /// the port being the setting plus <paramref name="portOffset"/>; any other address stays.
        /// </summary>
        public static string AdaptAddress(string serviceAddress, int portOffset)
        {
            if (!IsMono || !TransportSecurityStrategyFactory.IsNetPipeAddress(serviceAddress))
                return serviceAddress;

            var builder = new UriBuilder(serviceAddress) { Scheme = Uri.UriSchemeNetTcp, Port = Port + portOffset };
            return builder.Uri.ToString();
        }

        /// <summary>
        /// A binding without a certificate meets a net.tcp address only as the Mono replacement of
        /// its pipe (net.tcp addresses otherwise always take a certificate strategy).
        /// </summary>
        public static bool IsAdaptedAddress(string serviceAddress)
        {
            return IsMono && TransportSecurityStrategyFactory.IsNetTcpAddress(serviceAddress);
        }

        /// <summary>A net.tcp binding without security or transaction flow, with the sizes the pipe binding had.</summary>
        public static Binding CreateBinding(IServiceBindingSettings serviceBindingSettings)
        {
            var binding = new NetTcpBinding(SecurityMode.None);

            if (serviceBindingSettings.BindingReaderQuotas != null)
                binding.ReaderQuotas = serviceBindingSettings.BindingReaderQuotas;

            if (serviceBindingSettings.MaxReceivedMessageSize != -1)
            {
                binding.MaxReceivedMessageSize = serviceBindingSettings.MaxReceivedMessageSize;
                binding.MaxBufferSize = (int)Math.Min(serviceBindingSettings.MaxReceivedMessageSize, int.MaxValue);
            }

            BindingElementCollection elements = binding.CreateBindingElements();
            elements.Remove<TransactionFlowBindingElement>();
            return new CustomBinding(elements);
        }

        private static int Port
        {
            get
            {
                int port;
                string value = ConfigurationManager.AppSettings[PortSettingName];
                return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : DefaultPort;
            }
        }
    }
}
