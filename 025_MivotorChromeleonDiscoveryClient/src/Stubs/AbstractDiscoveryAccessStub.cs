using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.Chromeleon.Discovery.Interfaces.Storage;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client.Stubs
{
	/// <summary>
	/// An abstract base class that
	///	(a) provides client-side lightweight implementations of the IDiscoveryAccess interface that do nothing, thus
	/// (b) allows client-side code to build, even though the real discovery access code does not exist client-side
	/// </summary>
	public abstract class AbstractDiscoveryAccessStub : IDiscoveryAccess, INotifyPropertyChanged
	{
		#region private data

		/// <summary>
		/// Subscriber lists are static and keyed by service type, so every instance of every
		/// derived stub shares them; all access goes through a lock on this dictionary.
		/// </summary>
		private static readonly Dictionary<ServiceType, List<EventHandler<DiscoveryEventArgs>>> s_Subscribers =
			new Dictionary<ServiceType, List<EventHandler<DiscoveryEventArgs>>>();

		/// <summary>
		/// The manager is static as well, so PropertyChanged handlers added through any instance
		/// receive changes raised by any instance.
		/// </summary>
		private static readonly PropertyChangeManager s_PropertyChangeManager = new PropertyChangeManager();
		/// <summary>
		/// Starts as a memory-based location with an empty name until Source is set.
		/// </summary>
		private static DiscoveryLocation s_Location = new DiscoveryLocation(FactoryType.MemoryBased, string.Empty);

		#endregion

		/// <summary>
		/// Initialize for the local computer.
		/// </summary>
		public virtual void Initialize(bool resetOnApplicationExit = true)
		{
		}

		/// <summary>
		/// Reset the instance.
		/// </summary>
		public virtual void Reset()
		{
		}

		/// <summary>
		/// Indicates if the call is sandboxed.
		/// </summary>
		/// <remarks>Setting this property to False only writes a trace message.</remarks>
		public bool Sandboxed
		{
			// Always reports sandboxed; the setter never changes this value.
			get { return true; }
			set
			{
				Trace.WriteLineIf(!value, "Attempt to set Stub to non-sandboxed.");
			}
		}

		/// <summary>
		/// Information about the location that the underlying discovery is using.
		/// </summary>
		public DiscoveryLocation Source
		{
			get
			{
				return s_Location;
			}
			set
			{
				// An assignment that compares equal to the current location raises no
				// PropertyChanged event.
				if (value != s_Location)
				{
					s_Location = value;
					s_PropertyChangeManager.RaiseEvent(new PropertyChangedEventArgs("Source"), this);
				}
			}
		}

		/// <summary>
		/// Subscribes to be notified when a service with the specified Type has been published
		/// </summary>
		/// <param name="type">The type of service of interest</param>
		/// <param name="callback">The function to call</param>
		/// <param name="asyncCallback">Called by the local service when the asynchronous call is complete. 
		/// The IAsyncResult argument must be used in a call to EndSubscribe.</param>
		/// <example>The async pattern for the exception would look like this
		/// 
		///			private void Subscriber(object sender, DiscoveryEventArgs e)
		///			{
		///				Exception error = null;
		///				try 
		///				{
		///					// use the properties of DiscoveryEventArgs to get to the newly published service
		///				}
		///				catch (Exception ex)
		///				{
		///					// in case of any problem return the exception and handle it within the asyncCallback delegate 
		///					error = ex;
		///				}
		///				// inform the async framework that we are done
		///				AsyncResult<Exception> result = new AsyncResult<Exception>();
		///				result.IsCompleted = true;
		///				AsyncCallback asyncCallback = new AsyncCallback(EndSubscribe);
		///				asyncCallback.Invoke(result);
		///			}
		/// 
		///			// is called when the async operation is completed
		///			private void EndSubscribe(IAsyncResult asyncResult)
		///			{
		///				AsyncResult<Exception> result = asyncResult as AsyncResult<Exception>
		///				Exception error = result.Result;
		///				// at this point you can check for errors and handle them appropriately
		///			}
		/// </example>
		public virtual void SubscribeAsync(ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback)
		{
			lock (s_Subscribers)
			{
				// Subscribers(type) creates the list on first use, which changes the dictionary,
				// so the call must stay inside the lock.
				Subscribers(type).Add(callback);
			}

			// The new subscriber at once receives the current services of its type, so it never
			// waits for the next publish to learn what already exists.
			NotifySingleSubscriber(type, callback);

			AsyncResult<Exception> result = new AsyncResult<Exception>();
			result.IsCompleted = true;
			// The operation completes synchronously; asyncCallback runs on the caller's thread
			// before this method returns, and a null asyncCallback throws here after the
			// subscription was added.
			asyncCallback.Invoke(result);
		}

		private void NotifySingleSubscriber(ServiceType type, EventHandler<DiscoveryEventArgs> callback)
		{
			try
			{
				// If the ServerLocatorUi asks for all published services, we iterate through all service types
				// and notify the subscriber for the service types individually
				if (type == ServiceType.All)
				{
					// A subscriber to All gets one callback per concrete type rather than a single
					// combined list.
					foreach (ServiceType serviceType in ServiceInfo.ServiceTypes)
					{
						// GetServices is called once per type, so each callback carries only the
						// services of its own serviceType.
						callback(this, new DiscoveryEventArgs(GetServices(serviceType), serviceType));
					}
				}
				else
				{
					callback(this, new DiscoveryEventArgs(GetServices(type), type));
				}
			}
			// Local only discovery doesn't throw exceptions
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unsubscribes from the service 
		/// </summary>
		/// <param name="type"> Unsubscribes the service with the specified type </param>
		/// <param name="callback">The function to call</param>
		/// <param name="asyncCallback">Called by the local service when the asynchronous call is complete. 
		/// The IAsyncResult argument must be used in a call to EndSubscribe.</param>
		public virtual void UnsubscribeAsync(ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback)
		{
			lock (s_Subscribers)
			{
				// Removes only the first matching delegate; a callback subscribed twice stays
				// registered once.
				Subscribers(type).Remove(callback);
			}

			AsyncResult<Exception> result = new AsyncResult<Exception>();
			result.IsCompleted = true;
			asyncCallback.Invoke(result);
		}


		/// <summary>
		/// Publishes the specified ServiceInfo
		/// </summary>
		/// <param name="info">The ServiceInfo object to publish</param>
		/// <param name="asyncCallback">Called by the local service when the asynchronous call is complete. 
		/// The IAsyncResult argument must be used in a call to EndSubscribe.</param>
		public virtual void PublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			if (info.Services == null)
			{
				throw new ArgumentException("Invalid info");
			}

			// Every service is validated before anything is stored, so a rejected publish leaves
			// the stored services unchanged.
			bool movable = ServiceInfo.MovableServiceTypes.Contains(info.ServiceType);
			bool localPublishOnly = ServiceInfo.LocalPublishOnlyServiceTypes.Contains(info.ServiceType);

			foreach (ServiceInfo service in info.Services)
			{
				if (movable && service.HasPoorlySpecifiedHost)
				{
					throw new DiscoveryException("Cannot publish services where the address does not have a well-specified absolute host.");
				}

				if (localPublishOnly && !UriHelper.IsHostLocal(service.UriHost))
				{
					throw new DiscoveryException("Cannot publish non-local movable services");
				}
			}

			// Stores the change and reports whether anything differed; subscribers are notified
			// only when this is true.
			bool notify = HasServiceInfoChanged(info);

			AsyncResult<Exception> result = new AsyncResult<Exception>();
			result.IsCompleted = true;
			// asyncCallback runs before subscribers are notified, so it sees completion before any
			// DiscoveryEventArgs arrive.
			asyncCallback.Invoke(result);

			if (notify == true)
			{
				Notify(info.ServiceType);
			}
		}

		/// <summary>
		/// Publishes the specified external ServiceInfo
		/// </summary>
		/// <param name="info">The ServiceInfo object to publish</param>
		/// <param name="location"> The location of host system where info to be published </param>
		/// <param name="asyncCallback">Called by the local service when the asynchronous call is complete. 
		/// The IAsyncResult argument must be used in a call to EndSubscribe.</param>
		public virtual void PublishExternalAsync(ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Unpublishes the specified external ServiceInfo
		/// </summary>
		/// <param name="info">The ServiceInfo object to unpublish.</param>
		/// <param name="location"> The location of host system where info to be unpublished </param>
		/// <param name="asyncCallback">Called by the local service when the asynchronous call is complete. 
		/// The IAsyncResult argument must be used in a call to EndSubscribe.</param>
		public virtual void UnpublishExternalAsync(ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Unpublishes the specified ServiceInfo
		/// </summary>
		/// <param name="info">The ServiceInfo object to unpublish.</param>
		/// <param name="asyncCallback">Called by the local service when the asynchronous call is complete. 
		/// The IAsyncResult argument must be used in a call to EndSubscribe.</param>
		public virtual void UnpublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
		{
			// info is not checked for null here, unlike PublishAsync; a null info throws when its
			// services are read.
			bool notify = HasServiceInfoBeenDeleted(info);

			AsyncResult<Exception> result = new AsyncResult<Exception>();
			result.IsCompleted = true;
			asyncCallback.Invoke(result);

			if (notify == true)
			{
				Notify(info.ServiceType);
			}
		}

		/// <summary>
		/// Puts the problem event in thread pool
		/// </summary>
		/// <param name="asyncResult">Named by the local service when the asynchronous call is complete to handle the exceptions</param>
		public virtual void SilentAsyncCallback(IAsyncResult asyncResult)
		{
			AsyncResultHelper.CleanupAsyncResult(asyncResult);
		}

		/// <summary>
		/// Backup all discovery information.
		/// </summary>
		public virtual void Backup()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Restore all discovery information.
		/// Only operations that match service info will be performed.
		/// </summary>
		/// <param name="match">Filter returns true if all or part of the service
		/// will be restored.</param>
		public virtual void Restore(Func<ServiceInfo, bool> match)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Indicates if this instance is notifying subscribers of new discovery information.
		/// </summary>
		public bool IsNotifyingSubscribers { get { return true; } }

		#region Implementation

		/// <summary>
		/// This method takes a ServiceInfo and publish it on the local machine
		/// See the LocalConnection derived sub-classes to see the detailed information about
		/// available local type
		/// </summary>
		/// <param name="info">Providing service info data used to create a local connetion</param>
        public virtual void PublishLocal(ServiceConnectionInfo info)
		{
		}

		/// <summary>
		/// Unpublishes the service with the specified type on local machine
		/// </summary>
		/// <param name="info">Service info to be unpublished on local machine</param>
        public virtual void UnpublishLocal(ServiceConnectionInfo info)
		{
		}

		/// <summary>
		/// Clean up subscribers when there is exception with executing the publish delegate in caller process
		/// </summary>
		public void CleanupSubscribers()
		{
		}	

		/// <summary>
		/// Gets the certificate versions that are otherwise silently accepted by the Discovery methods.
		/// </summary>
		public CertificateVersions CertificateVersions
		{
			get { return CertificateVersions.V2; }
		}

		/// <summary>
		/// All external clients may subscribe to this event to get notifications about discovery changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { s_PropertyChangeManager.Add(value); }
			remove { s_PropertyChangeManager.Remove(value); }
		}

		/// <summary>
		/// Gets a specific subscriber list.
		/// </summary>
		/// <param name="type">What type of event the list is used for.</param>
		/// <returns>The subscriber list</returns>
		private static List<EventHandler<DiscoveryEventArgs>> Subscribers(ServiceType type)
		{
			// Callers must hold the lock on s_Subscribers because this method may add to the
			// dictionary.
			if (!s_Subscribers.ContainsKey(type))
			{
				s_Subscribers.Add(type, new List<EventHandler<DiscoveryEventArgs>>());
			}
			return s_Subscribers[type];
		}

		/// <summary>
		/// Notify subscribers if a new service has been published.
		/// </summary>
		/// <param name="type">Published service type</param>
		private void Notify(ServiceType type)
		{
			// Callbacks run while the subscriber lock is held, so a callback that subscribes or
			// unsubscribes from another thread waits, and the list is not modified during
			// iteration.
			lock (s_Subscribers)
			{
				List<EventHandler<DiscoveryEventArgs>> callbacks = Subscribers(type).ToList();
				if (type != ServiceType.All)
				{
					callbacks.AddRange(Subscribers(ServiceType.All));
				}
				foreach (EventHandler<DiscoveryEventArgs> callback in callbacks)
				{
					// Exceptions from one callback are swallowed inside NotifySingleSubscriber, so
					// later subscribers are still notified.
					NotifySingleSubscriber(type, callback);
				}
			}
		}

		/// <summary>
		/// Check if service info has been changed
		/// </summary>
		/// <param name="info">the latest update</param>
		/// <returns>true if info is changed; return false, otherwise</returns>
		protected abstract bool HasServiceInfoChanged(ServiceConnectionInfo info);

		/// <summary>
		/// Check if service info has been deleted
		/// </summary>
		/// <param name="info">the latest update</param>
		/// <returns>true if info is deleted ; otherwise, return false</returns>
		protected abstract bool HasServiceInfoBeenDeleted(ServiceConnectionInfo info);

		/// <summary>
		/// Get the service info for publication.
		/// </summary>
		/// <param name="type">Service type </param>
		/// <returns>Service with the specified type</returns>
		public abstract Collection<ServiceInfo> GetServices(ServiceType type);

		#endregion
	}
}
