/*
 * Wraps another IDataVaultServiceInfoProvider so that only part of it is reachable. Reading a
 * remote vault configuration and Unpublish pass straight to the wrapped provider. Reading a local
 * configuration throws InvalidOperationException, and updating settings throws
 * NotSupportedException; both exception messages name the runtime type.
 */
using System;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class ExtendedDataVaultInfoProvider : IDataVaultServiceInfoProvider
	{
		private readonly IDataVaultServiceInfoProvider m_DataVaultServiceInfoProvider;

		public ExtendedDataVaultInfoProvider(IDataVaultServiceInfoProvider dataVaultServiceInfoProvider)
		{
			// The wrapped provider is stored without a null check, so a null only shows up when a
			// forwarding method is called.
			m_DataVaultServiceInfoProvider = dataVaultServiceInfoProvider;
		}

		#region IDataVaultServiceHostInfoProvider implementation
		
		public DataVaultServiceSettings GetLocalDataVaultConfiguration (string hostName)
		{
			throw new InvalidOperationException(String.Format("This call is not supported by {0}", GetType().FullName));
		}

		/// <summary>
		/// All six arguments are passed through unchanged and in the same order.
		/// </summary>
		public DataVaultServiceSettings GetRemoteDataVaultConfiguration(string baseAddressStr, int connTimeout, DiscoveryVersion discoveryVersion, Guid hostId, ITransportSecurityPolicy transportSecurityPolicy, FtsSecurityMode ftsSecurityMode )
		{
			return m_DataVaultServiceInfoProvider.GetRemoteDataVaultConfiguration( baseAddressStr, connTimeout, discoveryVersion, hostId, transportSecurityPolicy, ftsSecurityMode );
		}

		public bool UpdateDataVaultSettings(string baseAddressStr, DiscoveryVersion discoveryVersion, int connTimeout, Guid hostId, DataVaultServiceSettings settings, ITransportSecurityPolicy transportSecurityPolicy, FtsSecurityMode ftsSecurityMode)
		{
			throw new  NotSupportedException (string.Format ( "{0} is missing implementation.", GetType().FullName) );
		}

		public void Unpublish ()
		{
			m_DataVaultServiceInfoProvider.Unpublish ();
		}

		#endregion
	}
}
