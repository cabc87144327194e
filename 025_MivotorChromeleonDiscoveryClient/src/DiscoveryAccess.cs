using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// The discovery access of this process: finds, publishes and watches services at the
	/// location the locator file names, through <see cref="DiscoveryAccessHelper"/>.
	/// </summary>
	public class DiscoveryAccess : IDiscoveryAccess
	{
		private static readonly Lazy<DiscoveryAccess> s_Instance = new Lazy<DiscoveryAccess>(() => new DiscoveryAccess());

		protected DiscoveryAccess()
		{
			DiscoveryAccessHelper.Register(this);
		}

		/// <summary>The discovery access of this process.</summary>
		public static DiscoveryAccess Instance
		{
			get { return s_Instance.Value; }
		}

		/// <summary>The discovery access registered with the service locator, else <see cref="Instance"/>.</summary>
		public static IDiscoveryAccess Ambient
		{
			get { return ServiceLocator.GetService<IDiscoveryAccess>() ?? Instance; }
		}

		/// <summary>The maintenance window settings of this computer as last cached from discovery (null when none are).</summary>
		public static System.Xml.Linq.XElement GetMaintenanceWindowCachedSettings()
		{
			return MaintenanceCacheHelper.LoadMaintenanceCacheFile();
		}

		/// <summary>The computer of the discovery server this process uses.</summary>
		public string ComputerName
		{
			get { return Source.HostName; }
		}

		/// <summary>
		/// The data published with the service of the type and name (for a workstation: its host name; the maintenance
		/// window settings are published with it); null when no such service is known or it publishes none.
		/// </summary>
		public System.Xml.Linq.XElement GetServiceData(ServiceType type, string name)
		{
			foreach (ServiceInfo service in GetServices(type))
			{
				if (service.Name != null && Mivotor.Common.Utilities.UriHelper.IsHostMatch(service.Name, name))
				{
					return service.ServiceData;
				}
			}
			return null;
		}

		public void Initialize(bool resetOnApplicationExit = true)
		{
			DiscoveryAccessHelper.Initialize(resetOnApplicationExit);
		}

		public void Reset()
		{
			DiscoveryAccessHelper.Reset();
		}

		public bool Sandboxed
		{
			get { return false; }
		}

		public DiscoveryLocation Source
		{
			get { return DiscoveryAccessHelper.GetSource(); }
			set { DiscoveryAccessHelper.SetSource(value); }
		}

		public Collection<ServiceInfo> GetServices(ServiceType type)
		{
			return DiscoveryAccessHelper.GetServices(type);
		}

		public void SubscribeAsync(ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback)
		{
			DiscoveryAccessHelper.SubscribeAsync(type, callback, asyncCallback);
		}

		public void UnsubscribeAsync(ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback)
		{
			DiscoveryAccessHelper.UnsubscribeAsync(type, callback, asyncCallback);
		}

		public void PublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
		{
			DiscoveryAccessHelper.PublishAsync(info, asyncCallback);
		}

		public void PublishExternalAsync(ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback)
		{
			DiscoveryAccessHelper.PublishExternalAsync(info, location, asyncCallback);
		}

		public void UnpublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
		{
			DiscoveryAccessHelper.UnpublishAsync(info, asyncCallback);
		}

		public void UnpublishExternalAsync(ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback)
		{
			DiscoveryAccessHelper.UnpublishExternalAsync(info, location, asyncCallback);
		}

		public void SilentAsyncCallback(IAsyncResult asyncResult)
		{
			DiscoveryAccessHelper.SilentAsyncCallback(asyncResult);
		}

		public void Backup()
		{
			DiscoveryAccessHelper.Backup();
		}

		public void Restore(Func<ServiceInfo, bool> match)
		{
			DiscoveryAccessHelper.Restore(match);
		}

		public bool IsNotifyingSubscribers
		{
			get { return DiscoveryAccessHelper.IsNotifyingSubscribers; }
		}

		public void PublishLocal(ServiceConnectionInfo info)
		{
			DiscoveryAccessHelper.PublishLocal(info);
		}

		public void UnpublishLocal(ServiceConnectionInfo info)
		{
			DiscoveryAccessHelper.UnpublishLocal(info);
		}

		public void CleanupSubscribers()
		{
			DiscoveryAccessHelper.CleanupSubscribers();
		}

		public Addressing.CertificateVersions CertificateVersions
		{
			get { return Source.CertificateVersions; }
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { DiscoveryAccessHelper.PropertyChangeManager.Add(value); }
			remove { DiscoveryAccessHelper.PropertyChangeManager.Remove(value); }
		}
	}
}
