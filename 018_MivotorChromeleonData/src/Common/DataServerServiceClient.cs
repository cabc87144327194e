/*
 * Sends each data-server operation either to the in-process server service or to a channel opened
 * for that one call to a remote address, always through the base class's UseServiceImpl. An empty
 * address selects the in-process service. A non-empty address is normalized once in the
 * constructor, and Address never changes after that. Operations without a result return null as an
 * object so they fit the same generic helper.
 */
using System;
using System.Data;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Common
{
	internal class DataServerServiceClient : DataServiceClient
	{
		/// <summary>
		/// A null address throws, while an empty string is accepted and means every call goes to
		/// the in-process server service.
		/// </summary>
		public DataServerServiceClient(string address)
		{
			if (address == null)
				throw new ArgumentNullException("address");

			if (address.Length > 0)
			{
				// The address is rebuilt with its host replaced by the UriHelper result, so
				// Address and HostName both carry the adjusted host.
				var u = new UriBuilder(address);
				u.Host = UriHelper.GetDnsSafeHostName(u.Host);
				Address = u.Uri.ToString();
			}
			else
			{
				Address = string.Empty;
			}
		}

		public DataItemInfo GetServerIdentification()
		{
			return UseServiceImpl<IDataServerService, DataItemInfo>(
				(service) =>
				{
					var info = service.GetServerIdentification();
					return info;
				});
		}

		public void MountDataSource(DataItemInfo info, DataSet set)
		{
			if (set == null)
				throw new ArgumentNullException("set");

			if (info == null)
				throw new ArgumentNullException("info");

			// The lambda returns null with TOut fixed to object, so a void operation can reuse the
			// generic per-call or in-process routing.
			UseServiceImpl<IDataServerService, object>(service =>
			{
				service.MountDataSource(info, set);
				return null;
			});
		}

		public void UnmountDataSource(Guid info)
		{
			UseServiceImpl<IDataServerService, object>(service =>
			{
				service.UnmountDataSource(info);
				return null;
			});
		}

		public void ReconfigureDataSource(DataItemInfo info, DataSet set)
		{
			if (set == null)
				throw new ArgumentNullException("set");

			if (info == null)
				throw new ArgumentNullException("info");

			UseServiceImpl<IDataServerService, object>(service =>
			{
				service.ReconfigureDataSource(info, set);
				return null;
			});
		}

		public void Reconfigure()
		{
			UseServiceImpl<IDataServerService, object>(service =>
			{
				service.Reconfigure();
				return null;
			});
		}

		public void UpdateSettings(DataSet settings)
		{
			UseServiceImpl<IDataServerService, object>(service =>
			{
				service.UpdateSettings(settings);
				return null;
			});
		}

		/// <summary>
		/// Unlike MountDataSource, neither argument is checked here; both are passed to the service
		/// as given.
		/// </summary>
		public void SetUnavailability(DataItemInfo info, DataSet unavailabilityDataSet)
		{
			UseServiceImpl<IDataServerService, object>(service =>
			{
				service.SetUnavailability(info, unavailabilityDataSet);
				return null;
			});
		}

		public DataSet GetUnavailability(DataItemInfo info)
		{
			return UseServiceImpl<IDataServerService, DataSet>(service =>
			{
				var result = service.GetUnavailability(info);
				return result;
			});
		}

		public string Address { get; private set; }

		/// <summary>
		/// With an empty Address the local machine's host name is returned, which matches the
		/// in-process case; otherwise the host is parsed back out of Address.
		/// </summary>
		public string HostName
		{
			get
			{
				if (string.IsNullOrEmpty(Address))
					return Dns.GetHostName();

				var uri = new Uri(Address);
				return uri.Host;
			}
		}

		protected override IDataService CreateChannel()
		{
			return CreateChannel<IDataServerService>(Address);
		}

		protected override bool IsInternalService => string.IsNullOrEmpty(Address);

		/// <summary>
		/// The in-process server service is cast to TService through object, so asking for a
		/// TService it does not implement fails with InvalidCastException.
		/// </summary>
		protected override TService GetInternalService<TService>()
		{
			return (TService)(object)DataServiceController.GetInternalServerService();
		}
	}
}
