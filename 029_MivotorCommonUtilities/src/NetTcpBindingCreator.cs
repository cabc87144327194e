/*
 * Builds a TCP binding from the supplied settings, always with transport security, certificate
 * client credentials and port sharing enabled. Quotas and message size are copied only when they
 * are set. TransportSecurityCertificateVersion then chooses between two paths: any version other
 * than V1 applies the contract namespace, while V1 alone requests SslProtocols.Default through
 * BindingHelper.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Authentication;

namespace Mivotor.Common.Utilities
{
    internal sealed class NetTcpBindingCreator : IBindingCreator
    {
        public NetTcpBindingCreator()
        {

        }

        public Binding CreateBinding(IServiceBindingSettings serviceBindingSettings)
        {
            NetTcpBinding binding = new NetTcpBinding();

            if (serviceBindingSettings.BindingReaderQuotas != null)
            {
                binding.ReaderQuotas = serviceBindingSettings.BindingReaderQuotas;
            }

            // -1 marks an unset size, so in that case the binding keeps the maximum that
            // NetTcpBinding assigns by default.
            if (serviceBindingSettings.MaxReceivedMessageSize != -1)
            {
                binding.MaxReceivedMessageSize = serviceBindingSettings.MaxReceivedMessageSize;
            }

            // The namespace is applied only for versions other than V1, and only when it is
            // non-empty; otherwise the binding keeps its default namespace.
            if (serviceBindingSettings.TransportSecurityCertificateVersion != TransportSecurityCertificateVersion.V1)
            {
                if (!string.IsNullOrEmpty(serviceBindingSettings.ContractNamespace))
                {
                    binding.Namespace = serviceBindingSettings.ContractNamespace;
                }
            }

            //Make sure that SSPI authentication is not being used
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
            binding.Security.Mode = SecurityMode.Transport;

            binding.PortSharingEnabled = true;

            if (serviceBindingSettings.TransportSecurityCertificateVersion == TransportSecurityCertificateVersion.V1)
            {
                // This runs only for V1, after transport security has been set above, so the two
                // version branches never both apply to one binding.
                BindingHelper.SetSslProtocolIfSupported(binding, SslProtocols.Default);
            }



            return binding;
        }
    }
}
