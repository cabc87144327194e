using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// Where the discovery services of a host are reached.
	/// </summary>
	public static class Addressing
	{
		/// <summary>The certificates a computer accepts.</summary>
		[Flags]
		public enum CertificateVersions
		{
			V1 = 1,
			V2 = 2,
			New = V2,
			Both = V1 | V2
		}

		/// <summary>The binding a subscriber's notification endpoint uses.</summary>
		public enum DiscoveryBindingVersions
		{
			NetTcpBindingVersion,
			NetTcpCompressionBindingVersion,
			BasicHttpsBindingVersion
		}

		/// <summary>The port of the discovery server's endpoints.</summary>
		public const int DiscoveryPort = 5326;

		/// <summary>The port of a subscriber's notification endpoint.</summary>
		public const int NotificationPort = 5327;

		/// <summary>The notification endpoint of subscriber <paramref name="host"/>.</summary>
		public static Uri NotificationClientServiceUri(string host, CertificateVersions certificateVersions, DiscoveryBindingVersions bindingVersions)
		{
			var scheme = bindingVersions == DiscoveryBindingVersions.BasicHttpsBindingVersion ? Uri.UriSchemeHttps : Uri.UriSchemeNetTcp;
			return new Uri(string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/Discovery/NotificationClient/{3}",
				scheme, host, NotificationPort, certificateVersions));
		}

		/// <summary>The subscription endpoint of the discovery server on <paramref name="host"/>.</summary>
		public static Uri SubscriptionManagerServiceUri(string host)
		{
			return new Uri(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/Discovery/SubscriptionManager3", host, DiscoveryPort));
		}

		/// <summary>The publishing endpoint of the discovery server on <paramref name="host"/>.</summary>
		public static Uri ConfirmingPublisherServiceUri(string host)
		{
			return new Uri(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/Discovery/ConfirmingPublisher", host, DiscoveryPort));
		}

		/// <summary>
		/// The publishing endpoints of the discovery server on <paramref name="host"/> a publisher
		/// accepting <paramref name="certificateVersions"/> may use (its address and binding): the
		/// one endpoint of <see cref="ConfirmingPublisherServiceUri"/>.
		/// </summary>
		public static IEnumerable<ServiceEndpoint> AllowedConfirmingPublisherSettings(string host, CertificateVersions certificateVersions)
		{
			var uri = ConfirmingPublisherServiceUri(host);
			return new[] { new ServiceEndpoint(ContractDescription.GetContract(typeof(IConfirmingPublisher)), BindingFactory.CreateBinding(uri.ToString()), new EndpointAddress(uri)) };
		}
	}
}
