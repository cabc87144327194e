using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security.Tokens;
using log4net;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Extension methods for bindings.
	/// </summary>
	public static class BindingHelper
	{
		#region Private Properties
		private const String WCF_CONNECTION_BUFFER = "WcfConnectionBufferSize";
		/// <summary>
		/// Set after the first read attempt, whether or not it succeeded, so the app setting is
		/// read at most once per process.
		/// </summary>
		private static bool s_RunOnce;
		/// <summary>
		/// Zero means no setting was found and the transport default is kept.
		/// </summary>
		private static int s_ConnectionBufferSize;
		/// <summary>
		/// Taken from binding instances so the comparisons below match WCF's own scheme strings
		/// exactly.
		/// </summary>
		private static readonly string s_TcpScheme = new NetTcpBinding().Scheme;
		private static readonly string s_NamedPipeScheme = new NetNamedPipeBinding().Scheme;
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(BindingHelper));
		#endregion


		#region Public Methods
		/// <summary>
		/// Configures all ImsxConnector specific settings so that a client is able to bypass the clock skew problem when connecting from VMs.
		/// </summary>
		/// <param name="customBinding">The custom binding.</param>
		/// <exception cref="System.ArgumentNullException">Thrown exception if no custom binding had been specified.</exception>
		public static void PreventClockSkewProblem(this CustomBinding customBinding)
		{
			if (customBinding == null)
				throw new ArgumentNullException(nameof(customBinding));

			// Bindings without symmetric message security are left unchanged.
			SymmetricSecurityBindingElement secureBindingElement = customBinding.Elements.Find<SymmetricSecurityBindingElement>();
			if (secureBindingElement != null)
			{
				// TimeSpan.MaxValue switches off the timestamp comparison, so clients whose clocks
				// drift are still accepted.
				secureBindingElement.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
				secureBindingElement.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;
				// Assumes the protection token is a secure conversation token; any other token
				// type makes this cast throw InvalidCastException.
				var tokenParameters = (SecureConversationSecurityTokenParameters)secureBindingElement.ProtectionTokenParameters;
				// The bootstrap element authenticates the session before the conversation starts,
				// so it needs the same skew relief.
				var trustElementBinding = tokenParameters.BootstrapSecurityBindingElement;
				trustElementBinding.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
				trustElementBinding.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;
			}
		}

		/// <summary>
		/// Sets the maximum reliable session connections.
		/// </summary>
		/// <param name="customBinding">The custom binding.</param>
		/// <param name="maxConnections">The max connections.</param>
		/// <exception cref="System.ArgumentNullException">Thrown exception if no custom binding had been specified.</exception>
		public static void SetMaxReliableSessionConnections(this CustomBinding customBinding, int maxConnections)
		{
			if (customBinding == null)
				throw new ArgumentNullException(nameof(customBinding));

			// Only bindings with reliable sessions are affected; others are left unchanged.
			var reliableBindingElement = customBinding.Elements.Find<ReliableSessionBindingElement>();
			if (reliableBindingElement != null)
				reliableBindingElement.MaxPendingChannels = maxConnections;
		}

		public static void SetConnectionPoolingGroup(this CustomBinding customBinding, string groupName)
		{
			if (customBinding == null)
				throw new ArgumentNullException(nameof(customBinding));

			// Only TCP and named pipe transports have connection pools; other schemes are ignored.
			if (customBinding.Scheme == s_TcpScheme)
			{
				var transportBindingElement = customBinding.Elements.Find<TcpTransportBindingElement>();
				if (transportBindingElement != null)
					transportBindingElement.ConnectionPoolSettings.GroupName = groupName;
			}
			else if (customBinding.Scheme == s_NamedPipeScheme)
			{
				var transportBindingElement = customBinding.Elements.Find<NamedPipeTransportBindingElement>();
				if (transportBindingElement != null)
					transportBindingElement.ConnectionPoolSettings.GroupName = groupName;
			}
		}

		public static void DisableConnectionPooling(this CustomBinding customBinding)
		{
			if (customBinding == null)
				throw new ArgumentNullException(nameof(customBinding));

			// Only TCP transports are affected; named pipe pooling is left unchanged.
			var transportBindingElement = customBinding.Elements.Find<TcpTransportBindingElement>();
			if (transportBindingElement != null)
				transportBindingElement.ConnectionPoolSettings.MaxOutboundConnectionsPerEndpoint = 0;
		}

		/// <summary>
		/// Sets the compression.
		/// </summary>
		/// <param name="customBinding">The custom binding.</param>
		/// <param name="compression">The compression.</param>
		/// <exception cref="System.ArgumentNullException">Thrown exception if no custom binding had been specified.</exception>
		public static void SetCompression(this CustomBinding customBinding, CompressionFormat compression)
		{
			if (customBinding == null)
				throw new ArgumentNullException(nameof(customBinding));

			// Compression applies only to binary encoding; bindings with text encoding are left
			// unchanged.
			var compressionBindingElement = customBinding.Elements.Find<BinaryMessageEncodingBindingElement>();
			if (compressionBindingElement != null)
				compressionBindingElement.CompressionFormat = compression;
		}

		/// <summary>
		/// Required to enable more secure protocols on NetTcpBinding
		/// Must be enabled AFTER design-time implmemenation
		/// Note that this method will silently return if the binding is not a NetTcpBinding, it is coded
		/// this way due to compatability issues with IBindingCreator.
		/// </summary>
		/// <param name="binding">The binding.</param>
		/// <param name="sslProtocols">The SSL protocols.</param>
		public static void SetSslProtocolIfSupported(this Binding binding, SslProtocols sslProtocols)
		{
			if (binding == null)
				return;

			// Returns silently for non-TCP bindings so that it can be called on any binding an
			// IBindingCreator returns.
			if (binding.Scheme != Uri.UriSchemeNetTcp)
				return;

			var netTcpBinding = binding as NetTcpBinding;
			// A CustomBinding with the net.tcp scheme also reaches this point and is skipped here.
			if (netTcpBinding == null)
				return;

			try
			{
				// The property is looked up by name at run time so the code still runs on
				// framework versions without it.
				PropertyInfo sslProtocolsPropertyInfo = netTcpBinding.Security.Transport.GetType().GetProperty("SslProtocols", BindingFlags.Public | BindingFlags.Instance);
				if (null != sslProtocolsPropertyInfo && sslProtocolsPropertyInfo.CanWrite)
					sslProtocolsPropertyInfo.SetValue(netTcpBinding.Security.Transport, sslProtocols, null);
				//needs Reflection; SslProtocols property introduced in .NET 3.5 SP1
			}
			catch (Exception e)
			{
				// A failed set is only logged; the binding keeps its previous protocols.
				s_Log.Error("Failed to set SSL Protocols via reflection.", e);
				//ignore
			}
		}

		/// <summary>
		/// Sets the aggregation level of individual TCP messages into groups before sending
		/// </summary>
		/// <param name="binding">The binding.</param>
		public static void SetConnectionBufferSize(this CustomBinding binding)
		{
			if (!s_RunOnce)
			{
				try
				{
					int configurationValue;
					// An absent or non-numeric setting leaves the size at zero, so transport
					// defaults apply.
					if (Int32.TryParse(ConfigurationManager.AppSettings.Get(WCF_CONNECTION_BUFFER), out configurationValue))
					{
						s_ConnectionBufferSize = configurationValue;
						s_Log.DebugFormat("TXPDL - {0} setting found: using custom binding with connection buffer size = {1}", WCF_CONNECTION_BUFFER, configurationValue);
					}
					else
					{
						s_Log.DebugFormat("TXPDL - {0} setting NOT found, using default", WCF_CONNECTION_BUFFER);
					}
				}
				catch (Exception)
				{
					s_Log.DebugFormat("TXPDL - {0} setting NOT found, using default", WCF_CONNECTION_BUFFER);
				}
				finally
				{
					// The flag is not synchronized; concurrent first calls may each read the
					// configuration, which is harmless because they all store the same value.
					s_RunOnce = true;
				}
			}

			// Zero, whether configured or missing, is treated as "not set".
			if (s_ConnectionBufferSize != 0)
			{
				foreach (var element in binding.Elements.OfType<ConnectionOrientedTransportBindingElement>())
				{
					element.ConnectionBufferSize = s_ConnectionBufferSize;
					s_Log.DebugFormat("TXPDL - Using {0} setting = {1}", WCF_CONNECTION_BUFFER, s_ConnectionBufferSize);
				}
			}
		}
		#endregion
	}
}
