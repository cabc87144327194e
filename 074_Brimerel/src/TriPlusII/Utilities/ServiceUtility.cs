using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Builds the WCF channel factories and service hosts of the instrument service. A .NET
    /// (local) service talks over a named pipe; otherwise TCP is used, with transport security
    /// when isSecure is set and none otherwise.
    /// </summary>
    public static class ServiceUtility
    {
        private static Binding CreateBinding(bool isUseNetService, bool isSecure, TimeSpan timeout)
        {
            Binding binding;
            if (isUseNetService)
            {
                binding = new NetNamedPipeBinding(isSecure ? NetNamedPipeSecurityMode.Transport : NetNamedPipeSecurityMode.None)
                {
                    MaxReceivedMessageSize = int.MaxValue,
                };
            }
            else
            {
                binding = new NetTcpBinding(isSecure ? SecurityMode.Transport : SecurityMode.None)
                {
                    MaxReceivedMessageSize = int.MaxValue,
                };
            }
            binding.SendTimeout = timeout;
            binding.ReceiveTimeout = timeout;
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Mono's transaction flow element leaves a completed TransactionScope on the thread that opens a host
                // or calls through the channel (the data layer then refuses that thread's next operation); the
                // contracts flow no transactions, so on Mono the binding goes without it.
                var elements = binding.CreateBindingElements();
                elements.Remove<System.ServiceModel.Channels.TransactionFlowBindingElement>();
                binding = new System.ServiceModel.Channels.CustomBinding(elements) { SendTimeout = timeout, ReceiveTimeout = timeout };
            }
            return binding;
        }

        public static ChannelFactory<T> CreateChannelFactory<T>(string address, EndpointIdentity identity, TimeSpan timeout, bool isUseNetService, bool isSecure)
        {
            EndpointAddress endpointAddress = identity == null ? new EndpointAddress(address) : new EndpointAddress(new Uri(address), identity);
            return new ChannelFactory<T>(CreateBinding(isUseNetService, isSecure, timeout), endpointAddress);
        }

        /// <summary>
        /// A host for the given service object with one endpoint of the contract at
        /// baseAddress/endpointAddress.
        /// </summary>
        public static ServiceHost CreateServiceHost(object service, string baseAddress, Type contractType, string endpointAddress, bool isUseNetService, bool isSecure)
        {
            ServiceHost host = new ServiceHost(service, new Uri(baseAddress));
            host.AddServiceEndpoint(contractType, CreateBinding(isUseNetService, isSecure, TimeSpan.FromMinutes(5)), endpointAddress);
            return host;
        }
    }
}
