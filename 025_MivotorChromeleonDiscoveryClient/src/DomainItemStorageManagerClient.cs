/*
 * Forwards each storage operation for named, typed items over a WCF channel to a remote
 * IDomainItemStorageManager, adding no logic of its own. Every constructor picks the endpoint
 * through a ClientBase overload and then calls Initialize, so the license certificate is set
 * before any operation uses the channel.
 */
using System.ServiceModel;
using Mivotor.Chromeleon.Discovery.Interfaces.Storage;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// The client for the domain item storage service
	/// </summary>
	public class DomainItemStorageManagerClient : ClientBase<IDomainItemStorageManager>, IDomainItemStorageManager
	{
		///<summary>
		///Default Constructor	
		///</summary>
		public DomainItemStorageManagerClient()
            : base()
		{
            Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public DomainItemStorageManagerClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
		{
			Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public DomainItemStorageManagerClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
		{
            Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public DomainItemStorageManagerClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
		{
			Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public DomainItemStorageManagerClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
		{
            Initialize();
		}

        /// <summary>
        /// Must run before the first call through Channel, because ClientBase opens the channel on
        /// that first use.
        /// </summary>
        private void Initialize()
        {
            this.SetCertificate<IDomainItemStorageManager>(Mivotor.Chromeleon.Common.LicenseManagement.LicenseUtilities.Certificate);
        }

		public void DeleteItem(string logonUserData, string type, string name)
		{
			// Calls are synchronous, and service faults or communication errors reach the caller
			// as exceptions from the channel, not as return values.
			Channel.DeleteItem(logonUserData, type, name);
		}

		public byte[] LoadItem(string logonUserData, string type, string name)
		{
			return Channel.LoadItem(logonUserData, type, name);
		}

		/// <summary>
		/// Unlike the other operations, querying takes no logon data, and the match string and the
		/// result are passed through unchanged.
		/// </summary>
		public string QueryItems(string type, string match)
		{
			return Channel.QueryItems(type, match);
		}

		public void RenameItem(string logonUserData, string type, string oldName, string newName)
		{
			Channel.RenameItem(logonUserData, type, oldName, newName);
		}

		public void SaveItem(string logonUserData, string type, string name, byte[] data)
		{
			// The data array goes to the channel as given, with no copy or check made here.
			Channel.SaveItem(logonUserData, type, name, data);
		}
	}
}
