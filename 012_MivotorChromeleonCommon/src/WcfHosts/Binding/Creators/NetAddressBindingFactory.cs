/*
 * Provides binding providers for WCF endpoints that run without a transport-security certificate.
 * The base answers the certificate questions with fixed results: no certificate, the address
 * unchanged, and a name marked as having no certificate. Each derived class adds GetBinding, which
 * asks ServiceBindingSettingsFactory for its service type's settings and passes them with the
 * address to BindingFactory. The raw file server variants also rewrite addresses through
 * MonoLocalRawFileServerTransport and build their binding from that transport when the address is
 * one it reports as adapted, and the scheduler variant renames named-pipe bindings.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel.Channels;
    using Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings;
    using Mivotor.Common.Utilities;
    using System;

    class WcfAddressBindingBase
    {
        protected WcfAddressBindingBase()
        {
        }

        /// <summary>
        /// Returns null, since these endpoints carry no certificate; callers get nothing to attach.
        /// </summary>
        public X509Certificate2 GetX509Certificate2()
        {
            return null;
        }

        /// <summary>
        /// Virtual so the raw file server variants can rewrite the address; every other class here
        /// passes it through unchanged.
        /// </summary>
        public virtual string GetAdaptedAddress(string serviceAddress)
        {
            return serviceAddress;
        }

        public string GetNameInclSecurityVersion(string serviceName)
        {
            return String.Format("{0} (No certificate))", serviceName);
        }

        public override string ToString()
        {
            return "No certificate";
        }
    }

    sealed class DataServiceWcfAddressBinding : WcfAddressBindingBase, IWcfCertificateAddressBinding
    {
        public DataServiceWcfAddressBinding()
        {
        }

        public Binding GetBinding(string serviceAddress)
        {
            IServiceBindingSettings serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.DataService);
            Binding binding = BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
            return binding;
        }

        public override string ToString()
        {
            // Produces e.g. "DataServiceWcfAddressBinding - No certificate"; GetType().Name gives
            // the runtime class name.
            return String.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }

    class DefaultWcfAddressBindingBase : WcfAddressBindingBase
    {
        protected DefaultWcfAddressBindingBase()
        {
        }

        public virtual Binding GetBinding(string serviceAddress)
        {
            return BindingFactory.CreateBinding(serviceAddress, ServiceBindingSettings.CreateDefaultSettings());
        }
    }

    /// <summary>
    /// Takes GetBinding, with default settings, from DefaultWcfAddressBindingBase, and that
    /// inherited method satisfies IWcfCertificateAddressBinding without being redeclared.
    /// </summary>
    sealed class DefaultWcfAddressBinding : DefaultWcfAddressBindingBase, IWcfCertificateAddressBinding
    {
        public DefaultWcfAddressBinding()
        {
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }

    sealed class LegacyRawFileServerWcfAddressBinding : WcfAddressBindingBase, IWcfCertificateAddressBinding
    {
        public LegacyRawFileServerWcfAddressBinding()
        {
        }

        public override string GetAdaptedAddress(string serviceAddress)
        {
            // Hands the address to MonoLocalRawFileServerTransport with 0, where
            // RawFileServerWcfAddressBinding passes 1; GetBinding checks addresses with
            // IsAdaptedAddress to decide which binding to build.
            return MonoLocalRawFileServerTransport.AdaptAddress(serviceAddress, 0);
        }

        public Binding GetBinding(string serviceAddress)
        {
            IServiceBindingSettings serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.LegacyRawFileServer);
            // An address the transport reports as adapted gets its binding from
            // MonoLocalRawFileServerTransport with the same settings; any other address goes to
            // BindingFactory.
            if (MonoLocalRawFileServerTransport.IsAdaptedAddress(serviceAddress))
                return MonoLocalRawFileServerTransport.CreateBinding(serviceBindingSettings);
            Binding binding = BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
            return binding;
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }

    class RawFileServerWcfAddressBinding : WcfAddressBindingBase, IWcfCertificateAddressBinding
    {
        public RawFileServerWcfAddressBinding()
        {
        }

        public override string GetAdaptedAddress(string serviceAddress)
        {
            // Same as the legacy variant except for passing 1 instead of 0 to AdaptAddress.
            return MonoLocalRawFileServerTransport.AdaptAddress(serviceAddress, 1);
        }

        /// <summary>
        /// Unlike the sealed legacy variant, this class and its GetBinding are open to overriding;
        /// settings come from the RawFileServer entry.
        /// </summary>
        public virtual Binding GetBinding(string serviceAddress)
        {
            IServiceBindingSettings serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.RawFileServer);
            if (MonoLocalRawFileServerTransport.IsAdaptedAddress(serviceAddress))
                return MonoLocalRawFileServerTransport.CreateBinding(serviceBindingSettings);
            Binding binding = BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
            return binding;
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }

    sealed class SchedulerWcfAddressBinding : WcfAddressBindingBase, IWcfCertificateAddressBinding
    {
        public SchedulerWcfAddressBinding()
        {
        }

        public Binding GetBinding(string serviceAddress)
        {
            var serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.Scheduler);
            Binding binding = BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);

            // The rename applies only when BindingFactory produced a binding with the net.pipe
            // scheme; bindings for other schemes keep their generated names.
            if (binding.Scheme == Uri.UriSchemeNetPipe)
            {
                // for backward compability, overwrite the original binding/namespace name 
                // ChromeleonUIServices is using the contract namespace instead of http://tempuri.org/
                binding.Namespace = "http://www.mivotor.com/namespaces/chromeleon";
                // The namespace is the same string
                // SchedulerServiceBindingSettings.ContractNamespace returns.
                binding.Name = "NetNamedPipeBinding_Scheduler";            
            }

            return binding;
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }
}
