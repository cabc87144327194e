/*
 * Builds a named-pipe binding from the supplied settings. The security mode goes to the
 * constructor, and reader quotas and the maximum message size are copied only when the settings
 * provide them.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Mivotor.Common.Utilities
{
    internal sealed class NetNamedPipeBindingCreator : IBindingCreator
    {
        public NetNamedPipeBindingCreator()
        {

        }

        public Binding CreateBinding(IServiceBindingSettings serviceBindingSettings)
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding(serviceBindingSettings.NetNamePipeSecurityMode);

            if (serviceBindingSettings.BindingReaderQuotas != null)
            {
                binding.ReaderQuotas = serviceBindingSettings.BindingReaderQuotas;
            }

            // -1 marks an unset size, so in that case the binding keeps the maximum that
            // NetNamedPipeBinding assigns by default.
            if (serviceBindingSettings.MaxReceivedMessageSize != -1)
            {
                binding.MaxReceivedMessageSize = serviceBindingSettings.MaxReceivedMessageSize;
            }

            return binding;
        }
    }
}
