using System;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>Discovery server: keeps subscribers (by subscription info) and answers lookups.</summary>
	[ServiceContract]
	public interface ISubscriptionManager
	{
		[OperationContract]
		void UpdateSubscriptions(ServiceSubscriptionInfo info);

		[OperationContract]
		ServiceConnectionInfo GetServices(ServiceType type);
	}

	/// <summary>Discovery server: keeps subscribers (by subscriber service info) and answers lookups.</summary>
	[ServiceContract]
	public interface ISubscriptionManager2
	{
		[OperationContract]
		void UpdateSubscriptions(ServiceInfo info);

		[OperationContract]
		ServiceConnectionInfo GetServices(ServiceType type);
	}

	/// <summary>Discovery server: as <see cref="ISubscriptionManager2"/>, the lookup narrowed by last update and tag.</summary>
	[ServiceContract]
	public interface ISubscriptionManager3
	{
		[OperationContract]
		void UpdateSubscriptions(ServiceInfo info);

		[OperationContract]
		ServiceConnectionInfo GetServices(ServiceType type, DateTimeOffset lastUpdate, int tag);
	}

	/// <summary>Discovery server: publishes and withdraws services, answering whether it did.</summary>
	[ServiceContract]
	public interface IConfirmingPublisher
	{
		[OperationContract]
		bool Publish(ServiceConnectionInfo connectionInfo);

		[OperationContract]
		bool Unpublish(ServiceConnectionInfo connectionInfo);
	}
}

namespace Mivotor.Chromeleon.Discovery.Interfaces.Security
{
	/// <summary>Subscriber side: receives the changed services of a discovery server.</summary>
	[ServiceContract]
	public interface INotificationClient
	{
		[OperationContract]
		void ProcessServiceChanges(string hostName, ServiceConnectionInfo info);
	}
}

namespace Mivotor.Chromeleon.Discovery.Interfaces.Storage
{
	/// <summary>Keeps named items of a type on the discovery server.</summary>
	[ServiceContract]
	public interface IDomainItemStorageManager
	{
		[OperationContract]
		void DeleteItem(string logonUserData, string type, string name);

		[OperationContract]
		byte[] LoadItem(string logonUserData, string type, string name);

		[OperationContract]
		string QueryItems(string type, string match);

		[OperationContract]
		void RenameItem(string logonUserData, string type, string oldName, string newName);

		[OperationContract]
		void SaveItem(string logonUserData, string type, string name, byte[] data);
	}
}
