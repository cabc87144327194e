/*
 * Chooses a transport security strategy for a WCF client or server from the target address and the
 * data vault security policy. Addresses that are not net.tcp get a strategy without certificates;
 * net.tcp addresses get Compatible or DefaultIEF. A client picks its version from the local policy
 * for a local host and from discovery for a remote one. A server uses its configured version,
 * which must pass the local policy check. Server strategies are then wrapped in
 * DefaultServerTransportSecurityStrategy.
 */
#region Using Directives

using System;
using Mivotor.Chromeleon.Common.WcfHosts.Strategies;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.Properties;

#endregion

namespace Mivotor.Chromeleon.Common.WcfHosts
{
	/// <summary />
	public class TransportSecurityStrategyFactory : ITransportSecurityStrategyFactory
	{
		/// <summary>
		/// Supplies both the local enhanced security setting and the discovery data for remote
		/// servers; it is set once, in the constructor.
		/// </summary>
		private readonly IDiscoveryAccessProvider m_DiscoveryAccessProvider;

		/// <summary>
		/// Default Constructor.
		/// </summary>
		/// <param name="discoveryAccessProvider">An object implementing the interface <see cref="IDiscoveryAccessProvider"/>.</param>
		public TransportSecurityStrategyFactory(IDiscoveryAccessProvider discoveryAccessProvider)
		{
			// Rejecting null here means every later use of the provider can skip its own null
			// check.
			if (discoveryAccessProvider == null)
			{
				throw new ArgumentNullException("discoveryAccessProvider");
			}

			m_DiscoveryAccessProvider = discoveryAccessProvider;
		}

		private IDiscoveryAccessProvider DiscoveryAccessProvider
		{
			get { return m_DiscoveryAccessProvider; }
		}

		/// <summary />
		public ServerTransportSecurityStrategy CreateServerStrategy(IServerTransportSecurityStrategyParameters strategyParameters)
		{
			// The inner strategy is either the no-certificate one or a version-specific one; the
			// wrapper receives the same parameters.
			var transportSecurityStrategy = CreateServerTransportSecurityStrategy(strategyParameters);

			var serverTransportSecurityStrategy = new DefaultServerTransportSecurityStrategy(strategyParameters, transportSecurityStrategy);

			return serverTransportSecurityStrategy;
		}

		/// <summary />
		public TransportSecurityStrategy CreateClientStrategy(ITransportSecurityStrategyParameters strategyParameters)
		{
			TransportSecurityStrategy noCertStrategy;

			// Validation runs inside this call, so invalid parameters throw before any discovery
			// lookup happens.
			if (TryGetNoCertificateStrategy(strategyParameters, out noCertStrategy))
			{
				return noCertStrategy;
			}

			var transportSecurityCertificateVersion = GetClientPreferredTransportSecurityCertificateVersion(strategyParameters);

			return CreateTransportSecurityStrategy(strategyParameters, transportSecurityCertificateVersion);
		}

		/// <summary />
		public TransportSecurityCertificateVersion GetLocalDataVaultServerTransportSecurityPolicy()
		{
			// Without required enhanced security the local server accepts every version, which is
			// reported as ALL.
			if (!DiscoveryAccessProvider.IsEnhancedSecurityOnLocalMachineRequired())
			{
				return TransportSecurityCertificateVersion.ALL;
			}

			return TransportSecurityCertificateVersion.DefaultIEF;
		}

		#region Private Methods

		private TransportSecurityStrategy CreateServerTransportSecurityStrategy(IServerTransportSecurityStrategyParameters strategyParameters)
		{
			TransportSecurityStrategy noCertStrategy;

			if (TryGetNoCertificateStrategy(strategyParameters, out noCertStrategy))
			{
				return noCertStrategy;
			}

			// Unlike the client, the server does not negotiate: it takes its configured version,
			// which is checked against the local policy before any strategy is built.
			var transportSecurityCertificateVersion = strategyParameters.ServerCertVersion;

			CheckDataVaultServerTransportSecurityPolicy(strategyParameters, transportSecurityCertificateVersion);

			return CreateTransportSecurityStrategy(strategyParameters, transportSecurityCertificateVersion);
		}

		private static bool TryGetNoCertificateStrategy(ITransportSecurityStrategyParameters strategyParameters, out TransportSecurityStrategy noCertificateStrategy)
		{
			ValidateStrategyInputParameter(strategyParameters);

			// Only net.tcp needs certificates; net.pipe and every other scheme accepted by
			// validation get the no-certificate strategy.
			if (IsNetTcpAddress(strategyParameters.OriginalAddress))
			{
				noCertificateStrategy = null;

				return false;
			}

			noCertificateStrategy = CreateNoCertificateTransportSecurityStrategy(strategyParameters);

			return true;
		}

		internal static bool IsNetTcpAddress(string address)
		{
			if (string.IsNullOrEmpty(address))
			{
				return false;
			}

			// UriBuilder treats a string with no scheme as http, so such an address never counts
			// as net.tcp; a string it cannot parse throws UriFormatException.
			var uriBuilder = new UriBuilder(address);
			return uriBuilder.Scheme == Uri.UriSchemeNetTcp;
		}

		private static TransportSecurityStrategy CreateNoCertificateTransportSecurityStrategy(ITransportSecurityStrategyParameters strategyParameters)
		{
			return new NoTransportSecurityStrategy(strategyParameters);
		}

		private TransportSecurityCertificateVersion GetClientPreferredTransportSecurityCertificateVersion(ITransportSecurityStrategyParameters strategyParameters)
		{
			var host = ExtractHost(strategyParameters.OriginalAddress);

			// The local check decides whether the local policy or discovery of the remote server
			// sets the version.
			var isHostLocal = UriHelper.IsHostLocal(host);

			if (isHostLocal)
			{
				var transportSecurityCertificateVersion = GetLocalDataVaultServerTransportSecurityPolicy();

				// If the local policy does not allow DefaultIEF, the client falls back to
				// Compatible rather than failing.
				if (!EnhancedSecurityServerStartupConfiguration.IsAllowedCertificateVersion(transportSecurityCertificateVersion, TransportSecurityCertificateVersion.DefaultIEF))
				{
					return TransportSecurityCertificateVersion.Compatible;
				}

				return TransportSecurityCertificateVersion.DefaultIEF;
			}
			var securityCertificateVersion = GetClientPreferredTransportSecurityCertificateVersionViaDiscovery(strategyParameters);

			return securityCertificateVersion;
		}

		private TransportSecurityCertificateVersion GetClientPreferredTransportSecurityCertificateVersionViaDiscovery(ITransportSecurityStrategyParameters strategyParameters)
		{
			var dataVaultServerInfo = DiscoveryAccessProvider.GetDataVaultServer(strategyParameters.OriginalAddress);

			// A server unknown to discovery is assumed to support the highest version, so the
			// client asks for DefaultIEF.
			if (dataVaultServerInfo == null)
			{
				return TransportSecurityCertificateVersion.DefaultIEF;
			}

			if (dataVaultServerInfo.SupportsEnhancedSecurityVersion(TransportSecurityCertificateVersion.DefaultIEF))
			{
				return TransportSecurityCertificateVersion.DefaultIEF;
			}

			return TransportSecurityCertificateVersion.Compatible;
		}

		/// <summary />
		public static string ExtractHost(string originalAddress)
		{
			var builder = new UriBuilder(originalAddress);

			return builder.Host;
		}

		/// <summary />
		private static TransportSecurityStrategy CreateTransportSecurityStrategy(
			ITransportSecurityStrategyParameters strategyParameters,
			TransportSecurityCertificateVersion transportSecurityCertificateVersion)
		{
			switch (transportSecurityCertificateVersion)
			{
				case TransportSecurityCertificateVersion.Compatible:
					return new CompatibilityTransportSecurityStrategy(strategyParameters);
				case TransportSecurityCertificateVersion.DefaultIEF:
					return new DefaultTransportSecurityStrategy(strategyParameters);
				// ALL is a set of versions, not one version, so no single strategy fits it. A
				// server configured with ALL reaches this case unless the policy check rejects it
				// first.
				case TransportSecurityCertificateVersion.ALL:
					var exceptionMessage = Resources.Error_Too_Many_Transport_Security_Options;
					throw new IllegalTransportSecurityStrategyException(transportSecurityCertificateVersion, strategyParameters, exceptionMessage);
				default:
					throw new ArgumentOutOfRangeException("transportSecurityCertificateVersion", transportSecurityCertificateVersion, null);
			}
		}

		private void CheckDataVaultServerTransportSecurityPolicy(
			ITransportSecurityStrategyParameters strategyParameters,
			TransportSecurityCertificateVersion transportSecurityCertificateVersion)
		{
			var localDataVaultServerTransportSecurityPolicy = GetLocalDataVaultServerTransportSecurityPolicy();
			// Whether the configured version fits the local policy is decided by
			// EnhancedSecurityServerStartupConfiguration; a refusal throws with the global-policy
			// message.
			var isAllowedCertificateVersion = EnhancedSecurityServerStartupConfiguration.IsAllowedCertificateVersion(localDataVaultServerTransportSecurityPolicy, transportSecurityCertificateVersion);

			if (!isAllowedCertificateVersion)
			{
				throw new IllegalTransportSecurityStrategyException(transportSecurityCertificateVersion, strategyParameters, Resources.Error_Restricted_Transport_Security_Global_Policy);
			}
		}

		/// <summary>
		/// The checks run in order: null parameters, empty address, then whether the address scheme
		/// matches a scheme the host supports.
		/// </summary>
		internal static void ValidateStrategyInputParameter(ITransportSecurityStrategyParameters strategyParameters)
		{
			if (strategyParameters == null)
			{
				throw new ArgumentNullException("strategyParameters");
			}

			if (string.IsNullOrEmpty(strategyParameters.OriginalAddress))
			{
				throw new ArgumentException(Resources.ArgumentExceptionProperty);
			}

			// A net.tcp address is valid only for a host that supports net.tcp; no other scheme is
			// considered for it.
			if (IsNetTcpAddress(strategyParameters.OriginalAddress))
			{
				if (strategyParameters.IsSupportedScheme(Uri.UriSchemeNetTcp))
				{
					return;
				}

				throw new InvalidOperationException(string.Format(Resources.ArgumentExceptionProtocolProperty, Uri.UriSchemeNetTcp, strategyParameters.OriginalAddress));
			}

			// A net.pipe address on a host that supports neither pipe nor tcp falls through to the
			// final check below and throws there.
			if (IsNetPipeAddress(strategyParameters.OriginalAddress))
			{
				// local addresses don't need certificates and support NetTcp or NetPipe addresses
				if (strategyParameters.IsSupportedScheme(Uri.UriSchemeNetPipe))
				{
					return;
				}

				if (strategyParameters.IsSupportedScheme(Uri.UriSchemeNetTcp))
				{
					// this may happen, cause the hosts supports NetTcp and Net Pipe; calling with a Pipe address, is an error
					var message = string.Format(Resources.ArgumentExceptionProtocolNotSupported,
												Uri.UriSchemeNetPipe, Uri.UriSchemeNetTcp,
												strategyParameters.OriginalAddress, strategyParameters.InternalWcfHostName);

					throw new InvalidOperationException(message);
				}
			}

			// Other schemes, such as http, pass whenever the host supports net.tcp or net.pipe.
			// TryGetNoCertificateStrategy then gives them the no-certificate strategy.
			if (strategyParameters.IsSupportedScheme(Uri.UriSchemeNetTcp) || strategyParameters.IsSupportedScheme(Uri.UriSchemeNetPipe))
			{
				return;
			}

			throw new InvalidOperationException(string.Format(Resources.ArgumentExceptionRequiredProtocols, Uri.UriSchemeNetTcp, Uri.UriSchemeNetPipe));
		}

		internal static bool IsNetPipeAddress(string address)
		{
			if (string.IsNullOrEmpty(address))
			{
				return false;
			}

			var uriBuilder = new UriBuilder(address);
			return uriBuilder.Scheme == Uri.UriSchemeNetPipe;
		}

		internal static bool IsHighestTransportSecurity(TransportSecurityCertificateVersion certificateVersion)
		{
			// True when every bit of the given version lies inside DefaultIEF; DefaultIEF itself
			// returns true, and a value with any bit outside it returns false.
			return (TransportSecurityCertificateVersion.DefaultIEF & certificateVersion) == certificateVersion;
		}

		#endregion //Private Methods

		#region Factory functions

		/// <summary>
		/// Creates a transport security strategy factory based on the service locator discovery access provider.
		/// </summary>
		/// <returns></returns>
		public static ITransportSecurityStrategyFactory CreateTransportSecurityStrategyFactory()
		{
			// If the service locator returns null, the constructor throws ArgumentNullException.
			var discoveryAccessProvider = ServiceLocator.GetService<IDiscoveryAccessProvider>();
			ITransportSecurityStrategyFactory factory = new TransportSecurityStrategyFactory(discoveryAccessProvider);
			return factory;
		}

		#endregion //Factory functions
	}
}
