// The addresses and bindings of the instrument controller's services, and the certificate each host takes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Common.Utilities;
using CertificateVersions = Mivotor.Chromeleon.Discovery.Interfaces.Addressing.CertificateVersions;

namespace Mivotor.InstrumentServerInterfaces
{
    public static class Addressing
    {
        /// <summary>The bindings of the instrument services.</summary>
        public enum InstrumentBindingVersions
        {
            V1,
            V2
        }

        /// <summary>The port of the service host whose services publish their addresses in discovery.</summary>
        public const int ServiceHostPort = 1325;

        /// <summary>An address and the binding a host serves it with.</summary>
        public class EndpointSettings
        {
            public EndpointSettings(Uri uri)
            {
                Uri = uri;
                Binding = BindingFactory.CreateBinding(uri.ToString());
            }

            public Uri Uri { get; private set; }

            public Binding Binding { get; private set; }
        }

        private static Uri ServiceUri(string host, string service, InstrumentBindingVersions bindingVersions, CertificateVersions certificateVersions)
        {
            return new Uri(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/{2}/{3}/{4}",
                host, ServiceHostPort, service, bindingVersions, certificateVersions));
        }

        /// <summary>The address of the instrument controller's own service on <paramref name="host"/>.</summary>
        public static Uri InstrumentServerServiceUri(string host, InstrumentBindingVersions bindingVersions, CertificateVersions certificateVersions)
        {
            return ServiceUri(host, "InstrumentServer", bindingVersions, certificateVersions);
        }

        /// <summary>The address of the instrument service (one session an instrument) on <paramref name="host"/>.</summary>
        public static Uri InstrumentServiceUri(string host, InstrumentBindingVersions bindingVersions, CertificateVersions certificateVersions)
        {
            return ServiceUri(host, "Instrument", bindingVersions, certificateVersions);
        }

        /// <summary>The address of the instruments' event service on <paramref name="host"/>.</summary>
        public static Uri InstrumentDxControlServiceUri(string host, InstrumentBindingVersions bindingVersions, CertificateVersions certificateVersions)
        {
            return ServiceUri(host, "InstrumentDxControl", bindingVersions, certificateVersions);
        }

        public static IEnumerable<EndpointSettings> AllowedInstrumentServerSettings(string host, CertificateVersions certificateVersions)
        {
            return new[] { new EndpointSettings(InstrumentServerServiceUri(host, InstrumentBindingVersions.V2, certificateVersions)) };
        }

        public static IEnumerable<EndpointSettings> AllowedInstrumentSettings(string host, CertificateVersions certificateVersions)
        {
            return new[] { new EndpointSettings(InstrumentServiceUri(host, InstrumentBindingVersions.V2, certificateVersions)) };
        }

        public static IEnumerable<EndpointSettings> AllowedInstrumentDxControlSettings(string host, CertificateVersions certificateVersions)
        {
            return new[] { new EndpointSettings(InstrumentDxControlServiceUri(host, InstrumentBindingVersions.V2, certificateVersions)) };
        }

        /// <summary>The certificate a host of the version secures its transport with (the licence certificate).</summary>
        public static X509Certificate2 Certificate(this CertificateVersions certificateVersions)
        {
            return certificateVersions == CertificateVersions.V1 ? LicenseUtilities.CompatibilityCertificate : LicenseUtilities.Certificate;
        }
    }
}
