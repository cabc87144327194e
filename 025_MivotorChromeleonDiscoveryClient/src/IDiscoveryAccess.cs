using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Mivotor.Chromeleon.Discovery.Interfaces;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;

namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    /// Used to access discovery services
    /// </summary>
	public interface IDiscoveryAccess : INotifyPropertyChanged
    {
		/// <summary>
		/// Initialize the discovery, discovery proxy, and event helper
		/// </summary>
		/// <param name="resetOnApplicationExit">indicate whether the services should be removed when application exits.</param>
		void Initialize( bool resetOnApplicationExit = true );
		
		/// <summary>
		/// Reset the discovery, discovery proxy, and event helper
		/// </summary>
		void Reset();

		/// <summary>
		/// indicate whether discovery is sandboxed
		/// </summary>
		bool Sandboxed { get; }

		/// <summary>
		/// Get or set the discovery source.
		/// Default is computer/local.
		/// </summary>
		DiscoveryLocation Source { get; set; }

		/// <summary>
		/// Get the services of specified type on the source (local or remote).
		/// </summary>
		/// <param name="type">service nature</param>
        /// <returns>all services matching the specified service type</returns>
        Collection<ServiceInfo> GetServices( ServiceType type );

		/// <summary>
		/// Subscribe the specified type of services on the discovery source.
		/// </summary>
		/// <param name="type">service nature</param>
		/// <param name="callback">the callback to call when the services updated</param>
		/// <param name="asyncCallback">the callback to call when the operation is done</param>
		void SubscribeAsync( ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback );

		/// <summary>
		/// Unsubscribe the specified type of services on the discovery source.
		/// </summary>
		/// <param name="type">service nature</param>
		/// <param name="callback">the callback to call when the services updated</param>
		/// <param name="asyncCallback">the callback to call when the operation is done</param>
		void UnsubscribeAsync( ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback );
		
		/// <summary>
		/// Publish the specified service on the discovery source.
		/// </summary>
		/// <param name="info">service connection information</param>
		/// <param name="asyncCallback">the callback to call when the operation is done</param>
		void PublishAsync( ServiceConnectionInfo info, AsyncCallback asyncCallback );
		
		/// <summary>
		/// Publish the specified service on the specified source.
		/// </summary>
		/// <param name="info">service connection information</param>
		/// <param name="location">external location</param>
		/// <param name="asyncCallback">the callback to call when the operation is done</param>
		void PublishExternalAsync( ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback );
		
		/// <summary>
		/// Unpublish the specified service on the discovery source.
		/// </summary>
		/// <param name="info">service connection information</param>
		/// <param name="asyncCallback">the callback to call when the operation is done</param>
		void UnpublishAsync( ServiceConnectionInfo info, AsyncCallback asyncCallback );
		
		/// <summary>
		/// Unpublish the specified service on the specified source.
		/// </summary>
		/// <param name="info">service connection information</param>
		/// <param name="location">external location</param>
		/// <param name="asyncCallback">the callback to call when the operation is done</param>
		void UnpublishExternalAsync( ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback );
		
		/// <summary>
		/// Silent handler to call EndProcessRequest of EventHelper
		/// </summary>
		/// <remarks>EventHelper.AsyncOperation.Header should be cast to DiscoveryData before using!</remarks>
		/// <param name="asyncResult">correspondent asyncresult</param>
		void SilentAsyncCallback( IAsyncResult asyncResult );
		
		/// <summary>
		/// Backup
		/// </summary>
		void Backup();
		
		/// <summary>
		/// Restore
		/// </summary>
		void Restore( Func<ServiceInfo, bool> match );

		/// <summary>
		/// Test whether there are subscribers that need to be notified more than once.
		/// </summary>
		bool IsNotifyingSubscribers { get; }

		/// <summary>
		/// Publish the specified service locally.
		/// </summary>
		/// <param name="info">service information</param>
		void PublishLocal( ServiceConnectionInfo info );

		/// <summary>
		/// Unpublish the specified service locally.
		/// </summary>
		/// <param name="info">service information</param>
		void UnpublishLocal( ServiceConnectionInfo info );

		/// <summary>
		/// Clean up expired subscribers.
		/// </summary>
		void CleanupSubscribers();

		/// <summary>
		/// certificate version
		/// </summary>
		CertificateVersions CertificateVersions { get; }

	}

    /// <summary>
    /// Represents the type of discovery access to use with discovery access.
    /// </summary>
	[System.ComponentModel.TypeConverter( typeof( Mivotor.Common.Utilities.EnumDescriptionConverter ) )]
    public enum FactoryType
    {
        /// <summary>
        /// Access discovery on a shared network location.
        /// </summary>
		[Mivotor.Common.Utilities.ResourceDescription( "FileBased", typeof( Properties.Resources ) )]
		FileBased,
        
        /// <summary>
        /// Access discovery using a WCF server.
        /// </summary>
		[Mivotor.Common.Utilities.ResourceDescription( "WcfBased", typeof( Properties.Resources ) )]
		WcfBased,
        
        /// <summary>
        /// Access discovery using a memory only discovery client
        /// </summary>
		[System.ComponentModel.Browsable( false )]
		MemoryBased,

        /// <summary>
        /// Access discovery on one computer, the source path names it.
        /// </summary>
		[System.ComponentModel.Browsable( false )]
		Machine,

        /// <summary>
        /// Access discovery through a cloud service.
        /// </summary>
		[System.ComponentModel.Browsable( false )]
		Azure
    }
}
