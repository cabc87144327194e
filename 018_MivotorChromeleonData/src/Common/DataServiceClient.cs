/*
 * Provides the base for data-service clients: UseServiceImpl sends each call either to an
 * in-process service supplied by the subclass or to a new WCF channel from the subclass's
 * CreateChannel. That channel is used for a single call and then closed. Failures on the channel
 * path are wrapped in DataVaultServiceException and recorded, under a lock, together with the tick
 * count at which they happened. When a subclass sets a positive CommunicationErrorCachePeriod,
 * later calls within that many milliseconds rethrow the recorded communication error without
 * contacting the service. A successful call or ResetLastCommunicationError clears the record.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Common.Utilities;
using log4net;

#endregion

namespace Mivotor.Chromeleon.Data.Common
{
	public abstract class DataServiceClient
	{
		// Variables

		private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataServiceClient)));

		// Private

		private readonly object m_CommunicationErrorLock;
		private DataVaultServiceException m_LastCommunicationError;
		/// <summary>
		/// Holds Environment.TickCount from the moment LastCommunicationError was last assigned;
		/// subtracting it from the current tick count gives the error's age in milliseconds.
		/// </summary>
		private int m_LastCommunicationErrorTickCount;

		// Protected

		protected DataServiceClient()
		{
			m_CommunicationErrorLock = new object();
		}

		/// <summary>
		/// Zero turns the error cache off; a subclass that returns a positive number of
		/// milliseconds makes UsePerCallChannel rethrow a recent communication error instead of
		/// calling the service.
		/// </summary>
		protected virtual int CommunicationErrorCachePeriod
		{
			get { return 0; }
		}

		private DataVaultServiceException LastCommunicationError
		{
			get
			{
				lock (m_CommunicationErrorLock)
				{
					return m_LastCommunicationError;
				}
			}
			// Every assignment, including null, restamps the tick count, so the timestamp always
			// belongs to the value currently stored.
			set
			{
				lock (m_CommunicationErrorLock)
				{
					m_LastCommunicationError = value;
					m_LastCommunicationErrorTickCount = Environment.TickCount;
				}
			}
		}

		internal ICollection<DataItemInfo> GetChildren(Guid parentId)
		{
			return UseServiceImpl<IDataService, ICollection<DataItemInfo>>(service =>
				service.GetChildren(parentId));
		}

		internal DataSet LoadData(Guid id, ItemTypeId itemTypeId)
		{
			return UseServiceImpl<IDataService, DataSet>(service =>
				service.LoadData(id, itemTypeId));
		}

		// Methods

		public void ResetLastCommunicationError()
		{
			LastCommunicationError = null;
		}

		/// <summary>
		/// Builds the binding and endpoint from a client transport-security strategy for the
		/// address, then creates a ChannelFactory. The certificate is applied before the channel is
		/// created, and the channel is opened before it is returned, so callers receive an open
		/// channel.
		/// </summary>
		protected static T CreateChannel<T>(string address) where T : class, IDataService
		{
			ITransportSecurityStrategyParameters parameters = new DataServiceTransportSecurityStrategyInput(address);
			ITransportSecurityStrategyFactory factory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
			TransportSecurityStrategy strategy = factory.CreateClientStrategy(parameters);

			ITransportSecurityContext<T> transportSecurityContext = new TransportSecurityContext<T>(strategy);
			Binding binding = transportSecurityContext.GetBinding();
			EndpointAddress endpointAddress = transportSecurityContext.GetEndPointAddress(binding.Scheme);

			// When the security context yields no endpoint address, the method returns null
			// instead of a channel.
			if (null == endpointAddress)
				return default(T);

			var factory1 = new ChannelFactory<T>(binding, endpointAddress);

			transportSecurityContext.ApplyCertificateIfRequired(binding, factory1);

			T channel = factory1.CreateChannel();

			var diagnostics = (IContextChannel)channel;
			diagnostics.Open();

			return channel;
		}

		protected abstract IDataService CreateChannel();

		protected TOut UseServiceImpl<TService, TOut>(Func<TService, TOut> func)
		{
			if (!IsInternalService)
				return UsePerCallChannel(func);
			return UseInternalService(func);
		}

		/// <summary>
		///     Use internal service.
		/// </summary>
		/// <typeparam name="TService">Type of the service.</typeparam>
		/// <typeparam name="TOut">Type of return value</typeparam>
		/// <param name="func">Function to invoke.</param>
		/// <returns>The result of the function.</returns>
		private TOut UseInternalService<TService, TOut>(Func<TService, TOut> func)
		{
			// This path has no error wrapping and no caching: exceptions from the service or from
			// func reach the caller unchanged.
			TService service = GetInternalService<TService>();
			return func(service);
		}

		/// <summary>
		///     Use a new IDataService allocated per call.
		/// </summary>
		/// <typeparam name="TService">Type of the service.</typeparam>
		/// <typeparam name="TOut">Type of return value</typeparam>
		/// <param name="func">Function to invoke.</param>
		/// <returns>The result of the function.</returns>
		private TOut UsePerCallChannel<TService, TOut>(Func<TService, TOut> func)
		{
			IContextChannel client = null;

			// Check for cached communication error
			if (CommunicationErrorCachePeriod > 0)
			{
				lock (m_CommunicationErrorLock)
				{
					// Example with a 5000 ms period and a communication error recorded at tick
					// 100000: a call at tick 103000 gives 3000 <= 5000 and rethrows the same
					// exception instance. A call at 106000 gives 6000 and goes on to the service.
					// This check sits outside the try block, so the rethrown exception is not
					// wrapped again.
					if (m_LastCommunicationError != null
						&& m_LastCommunicationError.DataVaultError == DataVaultError.CommunicationError
						&& (Environment.TickCount - m_LastCommunicationErrorTickCount) <= CommunicationErrorCachePeriod)
						throw m_LastCommunicationError; // don't try again
				}
			}

			// This function will throw a DataVaultServiceException if the service
			// cannot be contacted, or if any other exception is thrown.

			try
			{
				s_Log.Debug("UsePerCallChannel: Creating channel");
				client = CreateChannel() as IContextChannel;
				s_Log.Debug("UsePerCallChannel: Created channel");

				// do function
				var channel = (TService)(object)client;
				TOut result = func(channel);
				s_Log.Debug("UsePerCallChannel: Executed call");

				// The channel is closed only after func succeeds. Clearing the recorded error then
				// lets later calls reach the service even inside a cache period.
				client.Close();
				LastCommunicationError = null;

				return result;
			}
			catch (CommunicationException ex)
			{
				// Communication failures are recorded as CommunicationError, the only kind the
				// cache check rethrows. Abort is used rather than Close, and the null-conditional
				// covers a failure that happens before the channel was assigned.
				var dvex =
					new DataVaultServiceException(DataVaultError.CommunicationError, ex);

				LastCommunicationError = dvex;
				client?.Abort();

				s_Log.Warn("Pessimistic Locking / Configuration Service Communication Error", ex);

				throw dvex;
			}
			catch (TimeoutException ex)
			{
				// Timeouts are treated the same way as communication failures, so they also start
				// a cache period.
				var dvex =
					new DataVaultServiceException(DataVaultError.CommunicationError, ex);

				LastCommunicationError = dvex;
				client?.Abort();

				s_Log.Warn("Pessimistic Locking / Configuration Service Timeout Error", ex);

				throw dvex;
			}
			catch (Exception ex)
			{
				// Any other failure is recorded as ServiceError. That replaces any cached
				// communication error, so it also ends that error's rethrow period.
				var dvex = new DataVaultServiceException(
					DataVaultError.ServiceError,
					ex);
				LastCommunicationError = dvex;
				client?.Abort();

				s_Log.Error("Pessimistic Locking / Configuration Service: Encountered exception", ex);

				throw dvex;
			}
		}

		// Abstract

		protected abstract bool IsInternalService { get; }
		protected abstract TService GetInternalService<TService>();
	}
}
