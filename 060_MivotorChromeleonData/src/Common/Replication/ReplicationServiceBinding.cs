/*
 * Builds the NetTcpBinding named TCPSessionBinding from the system.serviceModel/bindings section
 * of the application configuration. It throws ConfigurationErrorsException when no bindings are
 * configured or when that named TCP binding is absent.
 */
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
	/// <summary>
	/// Defines how configuration will be used by consuming clients
	/// </summary>
	public class ReplicationServiceBinding
	{
		private static readonly string s_CommunicationServiceBindingName = "TCPSessionBinding";
		private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<ReplicationServiceBinding>());

		public static NetTcpBinding GetBinding()
		{
			var bindingSection = ConfigurationManager.GetSection("system.serviceModel/bindings") as BindingsSection;
			string msg;
			// Each failure is logged at Info level before the exception is thrown.
			if (bindingSection.BindingCollections.Count <= 0)
			{
				msg = string.Format("Missing WCF binding configurations. Fix your application configuration file.");
				s_Log.Info(msg);
				throw new ConfigurationErrorsException(msg);
			}
			// Only the name is checked here; the NetTcpBinding constructor below loads the
			// binding's settings from that same configuration entry.
			if (bindingSection.NetTcpBinding.Bindings.Count <= 0 || !bindingSection.NetTcpBinding.ContainsKey(s_CommunicationServiceBindingName))
			{
				msg = string.Format(
					"Missing NetTcpBinding named '{0}' for Communication service. Fix your application configuration file.", s_CommunicationServiceBindingName);
				s_Log.Info(msg);
				throw new ConfigurationErrorsException(msg);
			}
			var communicationServiceBinding = new NetTcpBinding(s_CommunicationServiceBindingName);
			return communicationServiceBinding;
		}
	}
}
