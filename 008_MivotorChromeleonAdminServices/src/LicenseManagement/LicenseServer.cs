/*
 * Implements the license service as a single shared service object that hands every command to one
 * LicenseManager, reached through the Manager property. Each time Manager is read, it creates the
 * manager if the field is null and, under a lock, sets the manager's DiscoveryHost to the current
 * discovery source path, logging when that path differs. Dispose then disposes that manager once.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using log4net;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Chromeleon.Discovery.Client;
using LicenseManager = Mivotor.Chromeleon.Common.LicenseManagement.LicenseManager;

namespace Mivotor.Chromeleon.AdminServices.LicenseManagement
{
	/// <summary>
	/// A single instance with Multiple concurrency serves all calls in parallel, and with
	/// UseSynchronizationContext false they run without being marshalled to a captured
	/// synchronization context; AddressFilterMode.Any accepts messages whatever their To address.
	/// </summary>
	[ServiceBehavior(
		AddressFilterMode = AddressFilterMode.Any,
		ConcurrencyMode = ConcurrencyMode.Multiple,
		InstanceContextMode = InstanceContextMode.Single,
		UseSynchronizationContext = false)]
	internal class LicenseServer : ILicenseService, IDisposable
	{
		private bool m_Disposed;

		private readonly DiscoveryAccess m_DiscoveryAccess;
		/// <summary>
		/// Guards the m_LicenseManager field and its DiscoveryHost update inside Manager.
		/// </summary>
		private readonly object m_ServerSync = new object();
		private LicenseManager m_LicenseManager = new LicenseManager();

		public LicenseServer()
		{
			m_DiscoveryAccess = DiscoveryAccess.Instance;
			m_DiscoveryAccess.PropertyChanged += OnDiscoveryAccessPropertyChanged;
		}

		/// <summary>
		/// The lock covers only the null check, the host update and the return, so concurrent
		/// requests go on to use the same manager outside the lock.
		/// </summary>
		public LicenseManager Manager
		{
			get
			{
				lock (m_ServerSync)
				{
					if (m_LicenseManager == null)
					{
						m_LicenseManager = new LicenseManager();
					}

					// The static object Equals tolerates null on either side and treats two nulls
					// as equal; with host "A" and source path "B" it logs and sets the host to
					// "B".
					if (!Equals(m_LicenseManager.DiscoveryHost, m_DiscoveryAccess.Source.Path))
					{
						s_Logger.Info("Discovery server changed");
						m_LicenseManager.DiscoveryHost = m_DiscoveryAccess.Source.Path;
					}

					return m_LicenseManager;
				}
			}
		}

		private void OnDiscoveryAccessPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Passes the command adapter unchanged to the manager and returns its result; reading
		/// Manager first refreshes the discovery host.
		/// </summary>
		public XmlSerializationAdapter<BulkRequestLicenseResult> BulkRequestLicense(XmlSerializationAdapter<BulkRequestLicenseCommand> command)
		{
			return Manager.BulkRequestLicense(command);
		}

		public XmlSerializationAdapter<RequestLicenseResult> RequestLicense(XmlSerializationAdapter<RequestLicenseCommand> command)
		{
			return Manager.RequestLicense(command);
		}

		public XmlSerializationAdapter<RemoveLicenseConfigurationResult> RemoveLicenseConfiguration(
			XmlSerializationAdapter<RemoveLicenseConfigurationCommand> command)
		{
			return Manager.RemoveLicenseConfiguration(command);
		}

		public XmlSerializationAdapter<SetLicenseConfigurationResult> SetLicenseConfiguration(
			XmlSerializationAdapter<SetLicenseConfigurationCommand> command)
		{
			return Manager.SetLicenseConfiguration(command);
		}

		public void Unsubscribe(XmlSerializationAdapter<UnsubscribeCommand> command)
		{
			Manager.Unsubscribe(command);
		}

		public XmlSerializationAdapter<UpdateLicenseResult> UpdateLicense(XmlSerializationAdapter<UpdateLicenseCommand> command)
		{
			return Manager.UpdateLicense(command);
		}

		public XmlSerializationAdapter<ChangeServerConfigurationResult> ChangeServerConfiguration(XmlSerializationAdapter<ChangeServerConfigurationCommand> command)
		{
			return Manager.ChangeServerConfiguration(command);
		}

		public XmlSerializationAdapter<LicenseManagementInformation> GetInformation(XmlSerializationAdapter<LicenseManagementInformationRequest> command)
		{
			return Manager.GetInformation(command);
		}

		public XmlSerializationAdapter<GetLicenseFileContentResult> GetLicenseFileContent(XmlSerializationAdapter<GetLicenseFileContentCommand> command)
		{
			return Manager.GetLicenseFileContent(command);
		}

		public XmlSerializationAdapter<GetDiagnosticsResult> GetDiagnostics(XmlSerializationAdapter<GetDiagnosticsCommand> command)
		{
			return Manager.GetDiagnostics(command);
		}

		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseServer));

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Once m_Disposed is set, later Dispose calls do nothing.
			if (!m_Disposed)
			{
				if (disposing)
				{
					Manager.Dispose();
				}

				m_Disposed = true;
			}
		}

		#endregion IDisposable
	}
}
