/*
 * Maps an internal WCF host name to the certificate address binding class for that host, passing
 * the requested certificate version to its constructor. Each call creates a new instance, so
 * nothing is cached or shared between callers. Transport security strategies call this to get the
 * binding creator that matches the host and the version they stand for.
 */
#region Using Directives

using System;
using Mivotor.Common.Utilities;

#endregion //Using Directives

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
	internal static class WcfCertificateAddressBindingFactory
	{
		internal static IWcfCertificateAddressBinding Create(InternalWcfHostNames wcfHostName, TransportSecurityCertificateVersion certificateVersion)
		{
			IWcfCertificateAddressBinding certificateAddressBinding;

			switch (wcfHostName)
			{
				case InternalWcfHostNames.LegacyRawFileServer:
					certificateAddressBinding = new LegacyRawFileServerWcfCertAddressBinding(certificateVersion);
					break;
				case InternalWcfHostNames.RawFileServer:
					certificateAddressBinding = new RawFileServerWcfCertAddressBinding(certificateVersion);
					break;
				// The enum member is spelled TxpExectionService; it maps to the execution service
				// binding.
				case InternalWcfHostNames.TxpExectionService:
					certificateAddressBinding = new TxpExecServiceWcfCertAddressBinding(certificateVersion);
					break;
				case InternalWcfHostNames.TxpCreationService:
					certificateAddressBinding = new TxpCreationServiceWcfCertAddressBinding(certificateVersion);
					break;
				case InternalWcfHostNames.DataServiceService:
					certificateAddressBinding = new DataServiceWcfCertAddressBinding(certificateVersion);
					break;
				case InternalWcfHostNames.SchedulerService:
					certificateAddressBinding = new SchedulerServiceWcfCertAddressBinding(certificateVersion);
					break;
				case InternalWcfHostNames.DataProcessingService:
					certificateAddressBinding = new DataProcessingServiceWcfCertAddressBinding(certificateVersion);
					break;
				// A host name without a case here, including an undefined value cast from an int,
				// throws instead of returning null.
				default:
					throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
			}

			return certificateAddressBinding;
		}
	}
}
