using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using System.Threading;
using System.Collections.ObjectModel;
#if !DOTNET
using Mivotor.Chromeleon.Discovery.Interfaces;
#endif
using System.Globalization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	class WCFPersistService : IPersistService, IDisposable
	{
		object m_ProxyLock = new object();
		object m_SubscriptionLock = new object();

		Dictionary<ServiceType, bool> m_ActivityMap = PersistServiceHelper.CreateActivityMap();
		Action<ServiceType> m_Handler;

		XDocument m_CachedServices;
		object m_CacheLock = new object();
		// Host - only used in the client tool, never changes once it is set or, in the case of the server, dynamic: for example, endpoints can
		// be added dynamically, but without this Host changing. Can be null, though, when it is then used only locally. Note, for comparison
		// purposes only HostName should ever be used.
		string m_HostName;

		// Why these variables ? Doing this check is slow and creates a background thread: we only want to check it once.
		volatile bool m_HostNameVerified;
		bool m_HostIsLocal;

		AutoResetEvent m_WorkerFinished = new AutoResetEvent(false);
		AutoResetEvent m_WorkerWaken = new AutoResetEvent(false);
		Thread m_Worker;
		List<ServiceConnectionInfo> m_Updates = new List<ServiceConnectionInfo>();
		object m_WorkerLock = new object();

		static log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(WCFPersistService));

		public WCFPersistService(string hostName, Action<ServiceType> handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}

			m_HostName = hostName;
			m_Handler = handler;
			CheckHostName();
			InitializeCache();

			LocalBackupHelper.DataChanged += new EventHandler(OnLocalDataChanged);

			m_Worker = new Thread(DoWork);
			m_Worker.IsBackground = true;
			m_Worker.Name = "WcfPersistServiceWorker";
			m_Worker.Start();
		}

		void OnLocalDataChanged(object sender, EventArgs e)
		{
			s_Log.Debug("WcfPersistService OnLocalDataChanged.");
			XDocument document;
			if (LocalBackupHelper.GetLocalData(out document))
			{
				Notify(document);
			}
		}

		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "WcfPersistService Host={0}", m_HostName);
		}

		void CheckHostName()
		{
			if (!m_HostNameVerified)
			{
				m_HostIsLocal = Mivotor.Common.Utilities.UriHelper.IsHostLocal(m_HostName);
				m_HostNameVerified = true;
			}
		}

		void CheckServiceInfo(ServiceInfo info)
		{
			Exception exception;
			if (!PersistServiceHelper.IsServiceValid(info, out exception))
			{
				throw new DiscoveryException("Invalid ServiceInfo: " + info.ToString(), exception);
			}
		}

		void DoWork()
		{
			WaitHandle[] handles = new WaitHandle[] { m_WorkerFinished, m_WorkerWaken };
			while (true)
			{
				int result = WaitHandle.WaitAny(handles);

				switch (result)
				{
					// Done
					case 0:
						return;

					// Update services
					case 1:
						break;

					default:
						continue;
				}

				ServiceConnectionInfo[] updates;
				lock (m_Updates)
				{
					updates = m_Updates.ToArray();
					m_Updates.Clear();
				}

				LocalBackupHelper.SetLocalData(updates);

				XDocument document;
				LocalBackupHelper.GetLocalData(out document);
				Notify(document);
			}
		}

		void Notify(XDocument currentServices)
		{
			IEnumerable<ServiceType> changedTypes;
			lock (m_CacheLock)
			{
				changedTypes = PersistServiceHelper.CompareServices(m_CachedServices, currentServices);
				m_CachedServices = new XDocument(currentServices);
			}

			if (m_Handler != null)
			{
				List<ServiceType> types = m_ActivityMap.Keys.SafeToList();
				foreach (ServiceType serviceType in types.Where(serviceType => m_ActivityMap[serviceType]))
				{
					// We always raise events for all types related to ServiceType.Discovery
					if (changedTypes.Contains(serviceType) || changedTypes.Contains(ServiceType.Discovery))
					{
						m_Handler(serviceType);
					}
				}
			}
		}

		bool IPersistService.SubscribeService(ServiceType type)
		{
			CheckDisposed();
			CheckHostName();

			string localHost = Mivotor.Common.Utilities.UriHelper.NetworkAppropriateLocalHostName;
			SubscriptionQueue.CreateSubscriptionFile(type, localHost, false);

			// Cannot return false
			return true;
		}

		void IPersistService.UnsubscribeService(ServiceType type)
		{
			CheckDisposed();
			CheckHostName();

			string localHost = Mivotor.Common.Utilities.UriHelper.NetworkAppropriateLocalHostName;
			SubscriptionQueue.CreateSubscriptionFile(type, localHost, true);
		}

		bool IPersistService.RemoveService(ServiceType type, ServiceInfo serviceInfo)
		{
			CheckDisposed();
			CheckHostName();

			CheckServiceInfo(serviceInfo);

			DiscoveryLocation location = DiscoveryAccessHelper.GetSource();

			s_Log.DebugFormat("WcfPersistService.RemoveService: m_Host={0}, location.Path={1}", m_HostName, location.Path);

			// If we are sending the request to "our" server process, then create the publisher file.
			if (Mivotor.Common.Utilities.UriHelper.IsHostMatch(m_HostName, location.Path))
			{
				PublisherQueue.CreatePublisherFile(type, serviceInfo, true);
			}

			// If the request is going to another process, make sure we send a notification.
			else
			{
				var connectionInfo = new ServiceConnectionInfo(type, new ServiceInfo[] { serviceInfo });
				PublisherQueue.RemoveServicesExternal(connectionInfo, m_HostName);
			}

			// Cannot return false
			return true;
		}

		bool IPersistService.UpdateService(ServiceType type, ServiceInfo serviceInfo)
		{
			CheckDisposed();
			CheckHostName();

			CheckServiceInfo(serviceInfo);

			DiscoveryLocation location = DiscoveryAccessHelper.GetSource();

			s_Log.DebugFormat("WcfPersistService.UpdateService: m_Host={0}, location.Path={1}", m_HostName, location.Path);

			// If we are sending the request to "our" server process, then create the publisher file.
			if (Mivotor.Common.Utilities.UriHelper.IsHostMatch(m_HostName, location.Path))
			{
				PublisherQueue.CreatePublisherFile(type, serviceInfo, false);
			}

			// If the request is going to another process, make sure we send a notification.
			else
			{
				var connectionInfo = new ServiceConnectionInfo(type, new ServiceInfo[] { serviceInfo });
				PublisherQueue.UpdateServicesExternal(connectionInfo, m_HostName);
			}

			// Cannot return false
			return true;
		}

		bool IPersistService.AddService(ServiceType type, ServiceInfo serviceInfo)
		{
			CheckDisposed();
			CheckHostName();

			CheckServiceInfo(serviceInfo);

			DiscoveryLocation location = DiscoveryAccessHelper.GetSource();

			s_Log.DebugFormat("WcfPersistService.AddService: m_Host={0}, location.Path={1}", m_HostName, location.Path);

			// If we are sending the request to "our" server process, then create the publisher file.
			if (Mivotor.Common.Utilities.UriHelper.IsHostMatch(m_HostName, location.Path))
			{
				PublisherQueue.CreatePublisherFile(type, serviceInfo, false);
			}

			// If the request is going to another process, make sure we send a notification.
			else
			{
				var connectionInfo = new ServiceConnectionInfo(type, new ServiceInfo[] { serviceInfo });
				PublisherQueue.UpdateServicesExternal(connectionInfo, m_HostName);
			}

			// Cannot return false
			return true; 
		}

		Collection<ServiceInfo> IPersistService.GetDiscoveryServices(ServiceType type)
		{
			if (!Disposed)
			{
				InitializeCache();
			}

			return LocalBackupHelper.GetDiscoveryServices(type);
		}

		void InitializeCache()
		{
			lock (m_CacheLock)
			{
				if (m_CachedServices == null)
				{
					LocalBackupHelper.GetLocalData(out m_CachedServices);
				}
			}
		}

		void IPersistService.RaiseEventsForType(ServiceType type, bool raiseEvents)
		{
			PersistServiceHelper.UpdateActivityMap(m_ActivityMap, type, raiseEvents);
		}

		bool IPersistService.GuaranteesAvailability
		{
			get { return false; }
		}

		bool IPersistService.IsLocal
		{
			get
			{
				CheckHostName();
				return m_HostIsLocal;
			}
		}

		bool IPersistService.IsNotifyingSubscribers
		{
			get
			{
				return (m_ActivityMap.Any(item => item.Value));
			}
		}

		void IPersistService.SynchronizeCache()
		{
			// Must be local server
			if (m_HostNameVerified && m_HostIsLocal)
			{
				LocalBackupHelper.SetLocalData(PublisherManager.Publishers);
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		bool m_Disposed;

		protected bool Disposed
		{
			get { return m_Disposed; }
		}

		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
		public void Dispose()
		{
			lock (m_SubscriptionLock)
			{
				if (!m_Disposed)
				{
					Dispose(true);

					m_Disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Worker != null)
				{
					m_WorkerFinished.Set();
					m_Worker.Join();
					m_Worker = null;
				}

				LocalBackupHelper.DataChanged -= new EventHandler(OnLocalDataChanged);

				lock (m_WorkerLock)
				{
					m_WorkerWaken.Close();
					m_WorkerWaken = null;
					m_WorkerFinished.Close();
					m_WorkerFinished = null;
				}
			}
		}

		~WCFPersistService()
		{
			Dispose(false);
		}

		protected void CheckDisposed()
		{
			if (Disposed)
			{
				throw new ObjectDisposedException(this.ToString());
			}
		}
	}
}
