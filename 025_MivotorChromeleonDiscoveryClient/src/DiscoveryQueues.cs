using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Subscriptions of this computer: queued as files for the discovery server of this computer,
	/// or sent to the discovery server of another host.
	/// </summary>
	internal static class SubscriptionQueue
	{
		private static readonly string s_Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
			@"Mivotor\Chromeleon\Discovery\Subscriptions");

		/// <summary>Queues a request of <paramref name="host"/> to (un)subscribe to <paramref name="type"/>.</summary>
		public static void CreateSubscriptionFile(ServiceType type, string host, bool unsubscribe)
		{
			var request = new XElement("Subscription",
				new XAttribute("Type", type), new XAttribute("Host", host), new XAttribute("Unsubscribe", unsubscribe));
			QueueFiles.Write(s_Folder, request);
		}

		/// <summary>Drops the queued requests not yet taken by the discovery server.</summary>
		public static void ClearSubscriptionFiles()
		{
			QueueFiles.Clear(s_Folder);
		}

		/// <summary>
		/// Sends the subscriber's subscriptions to the discovery server on <paramref name="endpointName"/>;
		/// failing to reach it throws a <see cref="DiscoveryException"/>.
		/// </summary>
		public static void UpdateSubscriptions(ServiceInfo subscriber, string endpointName, bool asynchronous)
		{
			Action send = () => QueueFiles.Call(endpointName, Addressing.SubscriptionManagerServiceUri,
				(binding, address) => new WcfSubscriptionManager3(binding, address), client => client.UpdateSubscriptions(subscriber));
			if (asynchronous)
				System.Threading.ThreadPool.QueueUserWorkItem(state => MethodWrapper.Invoke(send, e => LogHelper.Log.Warn("Failed to update subscriptions.", e)));
			else
				send();
		}
	}

	/// <summary>
	/// Publications of this computer: queued as files for the discovery server of this computer,
	/// or sent to the discovery server of another host.
	/// </summary>
	internal static class PublisherQueue
	{
		private static readonly string s_Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
			@"Mivotor\Chromeleon\Discovery\Publishers");

		private static readonly DataContractSerializer s_Serializer = new DataContractSerializer(typeof(ServiceConnectionInfo));

		/// <summary>Queues the (un)publishing of <paramref name="serviceInfo"/> for the discovery server of this computer.</summary>
		public static void CreatePublisherFile(ServiceType type, ServiceInfo serviceInfo, bool remove)
		{
			var data = new XDocument();
			using (var writer = data.CreateWriter())
				s_Serializer.WriteObject(writer, new ServiceConnectionInfo(type, new[] { serviceInfo }));
			QueueFiles.Write(s_Folder, new XElement("Publisher", new XAttribute("Remove", remove), data.Root));
		}

		/// <summary>Drops the queued publications not yet taken by the discovery server.</summary>
		public static void ClearPublisherFiles()
		{
			QueueFiles.Clear(s_Folder);
		}

		/// <summary>Publishes the services on the discovery server of <paramref name="host"/>.</summary>
		public static void UpdateServicesExternal(ServiceConnectionInfo connectionInfo, string host)
		{
			Confirm(host, client => client.Publish(connectionInfo), "publish");
		}

		/// <summary>Withdraws the services from the discovery server of <paramref name="host"/>.</summary>
		public static void RemoveServicesExternal(ServiceConnectionInfo connectionInfo, string host)
		{
			Confirm(host, client => client.Unpublish(connectionInfo), "unpublish");
		}

		private static void Confirm(string host, Func<ConfirmingPublisherClient, bool> call, string operation)
		{
			bool done = false;
			QueueFiles.Call(host, Addressing.ConfirmingPublisherServiceUri,
				(binding, address) => new ConfirmingPublisherClient(binding, address), client => done = call(client));
			if (!done)
			{
				throw new DiscoveryException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"The discovery server on {0} did not {1} the services.", host, operation));
			}
		}
	}

	/// <summary>
	/// The request files of a queue folder and the calls to a discovery server.
	/// </summary>
	internal static class QueueFiles
	{
		public static void Write(string folder, XElement request)
		{
			folder = folder.Replace('\\', Path.DirectorySeparatorChar);
			Directory.CreateDirectory(folder);
			var name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:D19}_{1:N}.xml", DateTime.UtcNow.Ticks, Guid.NewGuid());
			var path = Path.Combine(folder, name);
			request.Save(path + ".tmp");
			File.Move(path + ".tmp", path);
		}

		public static void Clear(string folder)
		{
			folder = folder.Replace('\\', Path.DirectorySeparatorChar);
			if (!Directory.Exists(folder))
				return;
			foreach (var file in Directory.GetFiles(folder, "*.xml"))
				MethodWrapper.Invoke(() => File.Delete(file), e => LogHelper.Log.Warn("Cannot delete " + file, e));
		}

		/// <summary>
		/// Calls the discovery server endpoint of <paramref name="host"/>; a host that is not named,
		/// cannot be reached or does not answer throws a <see cref="DiscoveryException"/>.
		/// </summary>
		public static void Call<TClient>(string host, Func<string, Uri> endpoint,
			Func<System.ServiceModel.Channels.Binding, EndpointAddress, TClient> create, Action<TClient> call)
			where TClient : ICommunicationObject
		{
			if (string.IsNullOrEmpty(host))
				throw new DiscoveryException("No discovery server host.");
			var uri = endpoint(host);
			TClient client = default(TClient);
			try
			{
				client = create(BindingFactory.CreateBinding(uri.ToString()), new EndpointAddress(uri));
				call(client);
				client.Close();
			}
			catch (Exception e)
			{
				if (client != null)
					client.Abort();
				throw new DiscoveryException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"The discovery server at {0} did not answer.", uri), e);
			}
		}
	}
}
