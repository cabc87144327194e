using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
	/// <summary>
	/// Client for the scheduler's administration endpoint. Each call opens its own channel and
	/// closes it on success. Timeouts, missing endpoints, a missing address and other communication
	/// errors are swallowed, so the call returns a default value. Only CmSchedulerServiceFault
	/// reaches the caller.
	/// </summary>
	public class AdminSchedulerAccess : BaseSchedulerAccessBase, IAdminSchedulerClient, IUnitTestClient
	{
		/// <summary>
		/// When true, the address is built from the local server URL and MachineName is this
		/// computer's name. Otherwise both come from the discovery provider.
		/// </summary>
		readonly bool m_UserLocal;

		IDiscoveryAccessProvider m_DiscoveryAccesProvider;

		AdminSchedulerAccess() : this(false, false)
		{
		}

		/// <summary>
		/// The unitTest flag is passed on when the local server URL is built.
		/// </summary>
		AdminSchedulerAccess(bool useLocal, bool unitTest)
		{
			m_UserLocal = useLocal;
			UnitTest = unitTest;
		}

		/// <summary>
		///     Create a new instance
		/// </summary>
		public static IAdminSchedulerClient New()
		{
			// Remote client: the address is resolved through the discovery provider.
			return new AdminSchedulerAccess();
		}

		/// <summary>
		///     Create a new instance
		/// </summary>
		public static IAdminSchedulerClient NewLocal()
		{
			return new AdminSchedulerAccess(true, false);
		}

		/// <summary>
		///     Creates a new instance for unit testing.
		/// </summary>
		public static IAdminSchedulerClient NewUnitTest()
		{
			// Local client flagged for unit tests.
			return new AdminSchedulerAccess(true, true);
		}

		void IAdminSchedulerClient.StartTask(String taskIdentifier, DateTime startDateTime)
		{
			StartTask(taskIdentifier, startDateTime);
		}

		TaskInstanceInfo IAdminSchedulerClient.LoadTaskInstanceInfo(Task task)
		{
			return LoadTaskInstanceInfo(task);
		}

		void IAdminSchedulerClient.ResetAll()
		{
		}

		void IAdminSchedulerClient.StopTask(string taskIdentifier)
		{
			StopTask(taskIdentifier);
		}

		ServerInfo IAdminSchedulerClient.GetServerInfo()
		{
			return GetServerInfo();
		}

		Uri IAdminSchedulerClient.GetServerAddress()
		{
			return m_UserLocal ? GetLocalServerAddress() : GetServerAddress();
		}

		TaskListCommandResponse IAdminSchedulerClient.LoadAllTasks()
		{
			return LoadAllTasks();
		}

		Task IAdminSchedulerClient.LoadTask(string taskIdentifier)
		{
			return LoadTask(taskIdentifier);
		}

		DateTime IAdminSchedulerClient.GetServerTime()
		{
			return GetServerTime();
		}

		System.TimeZoneInfo IAdminSchedulerClient.GetServerTimeZoneInfo()
		{
			return GetServerTimeZoneInfo();
		}

		Cm6UserModeState IAdminSchedulerClient.IsCm6UserModeDisabledOnServer()
		{
			return GetIsCm6UserModeDisabled();
		}

		Cm6DataSourceMountState IAdminSchedulerClient.IsCm6DataSourceMountedOnServer(CheckCm6DataSourcesRequest request)
		{
			return IsCm6DataSourceMounted(request);
		}

		void IAdminSchedulerClient.SaveTask(Task task)
		{
			SaveTask(task);
		}

		void IAdminSchedulerClient.DeleteTask(String taskIdentifier)
		{
			DeleteTask(taskIdentifier);
		}

		string IAdminSchedulerClient.MachineName
		{
			get { return m_UserLocal ? Environment.MachineName : RemoteMachineName(); }
		}

		GetAuditTrailResponse IAdminSchedulerClient.GetAuditTrail(GetAuditTrailRequest request)
		{
			return GetAuditTrail(request);
		}

		/// <summary>
		/// Static, so the last resolved address is shared by every instance. When no discovery
		/// provider is available, GetServerAddress returns whatever an earlier call stored here,
		/// which may be null.
		/// </summary>
		static Uri ServerUrl { get; set; }

		Uri GetLocalServerAddress()
		{
			ServerUrl = GetLocalServerUrl(SchedulerClient.Default.administrationAddressExtension, UnitTest);
			return ServerUrl;
		}

		string RemoteMachineName()
		{
			// Without a discovery provider there is no remote name, so callers get an empty string
			// rather than null.
			if (DiscoveryAccesProvider == null)
				return String.Empty;

			return DiscoveryAccesProvider.ComputerName;
		}

		Uri GetServerAddress()
		{
			// Only the remote case refreshes the address. A null provider keeps the previous
			// static value.
			if (DiscoveryAccesProvider != null)
				ServerUrl = GetServerAddress(DiscoveryAccesProvider.ComputerName,
					SchedulerClient.Default.administrationAddressExtension);
			return ServerUrl;
		}

		public IDiscoveryAccessProvider DiscoveryAccesProvider
		{
			// Resolved lazily and cached. A null result from the service locator is not cached, so
			// the lookup is repeated on the next access.
			get { return m_DiscoveryAccesProvider ?? (m_DiscoveryAccesProvider = ServiceLocator.GetService<IDiscoveryAccessProvider>()); }
		}

		/// <summary>
		/// Returns null when the server cannot be reached. This is the only call that also swallows
		/// InvalidOperationException.
		/// </summary>
		ServerInfo GetServerInfo()
		{
			ServerInfo serverInfo = null;
			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();
				XmlSerializationAdapter<ServerInfo> response = otaClient.GetServerInfo();
				serverInfo = response.DataObject;

				// Close comes before clearing the reference, so the finally block aborts the
				// channel only when an exception skipped these lines. The same pattern is used in
				// every method below.
				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (InvalidOperationException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
			return serverInfo;
		}

		/// <summary>
		/// Fetches the stored task over the same channel, so the instance query runs against the
		/// server's current copy. Returns null if the task no longer exists or the server is
		/// unreachable.
		/// </summary>
		TaskInstanceInfo LoadTaskInstanceInfo(IUniqueItem<string> task)
		{
			TaskInstanceInfo taskInstanceInfo = null;
			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();

				var taskToDetail = LoadTask(task.Identifier, otaClient);
				if (taskToDetail != null)
				{
					var request = new XmlSerializationAdapter<Task>(taskToDetail);
					var response = otaClient.LoadTaskInstanceInfo(request);
					if (response == null)
						throw new NoResponseException("Did not receive a response for removing a task!");

					taskInstanceInfo = response.DataObject;
				}
				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
			return taskInstanceInfo;
		}

		/// <summary>
		/// Falls back to UTC when the server cannot be reached. An id unknown to this machine makes
		/// FindSystemTimeZoneById throw, and that exception is not among the ones caught here.
		/// </summary>
		TimeZoneInfo GetServerTimeZoneInfo()
		{
			TimeZoneInfo timeZoneInfo = TimeZoneInfo.Utc;
			
			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();
				timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(otaClient.GetTimeZoneInfo());

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
			return timeZoneInfo;
		}

		/// <summary>
		/// Returns DateTime.MinValue when the server cannot be reached.
		/// </summary>
		DateTime GetServerTime()
		{
			DateTime serverTime = DateTime.MinValue;

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();
				var serverTimeString = otaClient.GetServerTime();
				// The server string is normalised to UTC first, then shifted into the server's own
				// zone. For example, 10:00+02:00 parses to 08:00 UTC, which becomes 09:00 for a
				// server in a UTC+01:00 zone. The result is the server's wall-clock time, not the
				// local time.
				DateTime converted = DateTime.Parse(serverTimeString).ToUniversalTime();
				TimeZoneInfo serverTimeZone = TimeZoneInfo.FindSystemTimeZoneById(otaClient.GetTimeZoneInfo());
				serverTime = TimeZoneInfo.ConvertTimeFromUtc(converted, serverTimeZone);

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
			return serverTime;
		}

		/// <summary>
		/// Returns null when the server cannot be reached.
		/// </summary>
		TaskListCommandResponse LoadAllTasks()
		{
			TaskListCommandResponse response = null;

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();
				var query = Query.CreateQuery(TaskQueryType.All);
				var xmlQuery = new XmlSerializationAdapter<Query>(query);
				response = otaClient.GetTasks(xmlQuery).DataObject;

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
			return response;
		}

		Task LoadTask(string taskIdentifier)
		{
			return LoadTask(taskIdentifier, null);
		}

		/// <summary>
		/// Whether the task already exists decides between UpdateTask and AddTask. A lookup that
		/// fails silently returns null, and the task is then sent as an add.
		/// </summary>
		void SaveTask(Task task)
		{
			if (task == null)
				throw new NullReferenceException("Can't save a NULL object. (no task object)");

			//Start-Report
			var sw = new Stopwatch();
			sw.Start();

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();

				//check if task already exists
				var oldTask = LoadTask(task.Identifier, otaClient);

				// Stamped on the caller's task object before it is wrapped for sending.
				task.Definition.LastUpdateSend = DateTime.Now;

				//clean the task of nonserializable data (e.g. custom actions with extension points)
				var taskToSerialize = new XmlSerializationAdapter<Task>(task);
				
				// The editor's name is written onto the wrapped object that is actually sent.
				// Start, stop and delete do the same.
				var user = GetCurrentUserName();
				taskToSerialize.DataObject.RegistrationInfo.LastChangedBy = user;
				
				if (oldTask != null) //task already exists > UPDATE!
				{
					var response = otaClient.UpdateTask(taskToSerialize);
					if (response == null)
						throw new NoResponseException("Did not receive a service response for updateing a task.");
				}
				else //task does not exist yet > ADD!
				{
					var response = otaClient.AddTask(taskToSerialize);
					if (response == null)
						throw new NoResponseException("Did not receive a service response for adding a task.");
				}

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
			sw.Stop();
			var timeSpan = sw.Elapsed;
			String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
				timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds / 10);
			//End-Report
		}
		
		/// <summary>
		/// Does nothing when the task is not found. The start time goes onto a manual trigger, and
		/// the task is then submitted as a new instance.
		/// </summary>
		void StartTask(string taskIdentifier, DateTime startDateTime)
		{
			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();

				var storedTask = LoadTask(taskIdentifier, otaClient);
				if (storedTask != null)
				{
					storedTask.Definition.LastUpdateSend = DateTime.Now;

					var manualTask = false;
					// Only the first manual trigger is updated (hence the break). Any further
					// manual triggers keep their old values.
					foreach (var taskTrigger in storedTask.Definition.Triggers.Where(taskTrigger =>
						taskTrigger.TriggerType == TriggerType.Manually))
					{
						taskTrigger.StartBoundry = startDateTime;
						taskTrigger.Enabled = true;
						manualTask = true;
						break;
					}

					// A task with no manual trigger gets one added, so it can still be started at
					// startDateTime.
					if (!manualTask)
					{
						var manuallyTrigger = new Contracts.Data.Trigger.Manually { StartBoundry = startDateTime, Enabled = true };
						storedTask.Definition.AddTaskTrigger(manuallyTrigger);
					}
					
					var xmlContract = new XmlSerializationAdapter<Task>(storedTask);
				
					var user = GetCurrentUserName();
					xmlContract.DataObject.RegistrationInfo.LastChangedBy = user;
				
					var reponse = otaClient.StartTaskInstance(xmlContract);
					if (reponse == null)
						throw new NoResponseException("Did not receive a response for removing a task!");
				}
				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
		}
		
		/// <summary>
		/// Aborts running instances of the stored task. Does nothing when the task is not found.
		/// </summary>
		void StopTask(string taskIdentifier)
		{
			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();

				var storedTask = LoadTask(taskIdentifier, otaClient);
				if (storedTask != null)
				{
					var xmlContract = new XmlSerializationAdapter<Task>(storedTask);
					
					var user = GetCurrentUserName();
					xmlContract.DataObject.RegistrationInfo.LastChangedBy = user;
					
					var reponse = otaClient.AbortTaskInstances(xmlContract);
					if (reponse == null)
						throw new NoResponseException("Did not receive a response for stopping a task!");
				}
				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
		}
		
		/// <summary>
		/// Removes the stored task. An unknown identifier is a silent no-op.
		/// </summary>
		void DeleteTask(string taskIdentifier)
		{
			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				otaClient.Open();

				var storedTask = LoadTask(taskIdentifier, otaClient);
				if (storedTask != null)
				{
					var xmlContract = new XmlSerializationAdapter<Task>(storedTask);

					var user = GetCurrentUserName();
					xmlContract.DataObject.RegistrationInfo.LastChangedBy = user;
				
					var reponse = otaClient.RemoveTask(xmlContract);
					if (reponse == null)
						throw new NoResponseException("Did not receive a response for removing a task!");
				}
				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (EndpointNotFoundException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}
		}

		/// <summary>
		/// Creates a channel but does not open it. A null address throws AdminTcpAddressException,
		/// which every caller in this class catches, so the call ends up returning its default.
		/// </summary>
		AdminScheduler GetAdminScheduler()
		{
			var uri = m_UserLocal ? GetLocalServerAddress() : GetServerAddress();
			if (null != uri)
			{
				var binding = GetBinding(uri);
				var endpoint = GetEndpointAddress(uri);
				var otaClient = new AdminScheduler(binding, endpoint);
				return otaClient;
			}

			throw new AdminTcpAddressException("Admin Tcp Address must not be null.");
		}

		/// <summary>
		/// Load Task
		/// </summary>
		Task LoadTask(String taskIdentifier, AdminScheduler otaClient)
		{
			//BEGIN Stopwatch
			var sw = new Stopwatch();
			sw.Start();

			Task task = null;
			AdminScheduler otaClientLocal = null;

			//Validate is user gives another client instance
			if (otaClient != null)
				otaClientLocal = otaClient;

			try
			{
				if (otaClientLocal == null) 
					otaClientLocal = GetAdminScheduler();
				
				// A shared channel arrives already opened. Opening it again would throw.
				if (otaClientLocal.State != CommunicationState.Opened)
					otaClientLocal.Open();

				var query = Query.CreateQuery(taskIdentifier);
				var xmlQuery = new XmlSerializationAdapter<Query>(query);
				var response = otaClientLocal.GetTasks(xmlQuery).DataObject;

				//if user uses local client manually, user have to close us manually.
				if (otaClient == null) 
				{
					otaClientLocal.Close();
					otaClientLocal = null;
				}

				// The query may return several tasks, so the result is matched on the exact
				// identifier. The answer is null when nothing matches.
				if (response != null && response.Tasks != null && response.Tasks.Count > 0)
				{
					task = response.Tasks.Cast<Task>().FirstOrDefault(taskResponse =>
						Equals(taskResponse.Identifier, taskIdentifier));
				}
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (FaultException) { } //this can be new Faults "PermissionDenied" or "AuthenticationFailed".
			catch (EndpointNotFoundException) { }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient == null && otaClientLocal != null)
					otaClientLocal.Abort();
			}

			sw.Stop();
			var timeSpan = sw.Elapsed;
			String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
				timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds / 10);

			return task;
		}
		
		/// <summary>
		/// Returns an empty response, not null, when the server cannot be reached.
		/// </summary>
		GetAuditTrailResponse GetAuditTrail(GetAuditTrailRequest request)
		{
			var response = new GetAuditTrailResponse();

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				if (otaClient.State != CommunicationState.Opened)
					otaClient.Open();
				var xmlRequest = new XmlSerializationAdapter<GetAuditTrailRequest>(request);
				response = otaClient.GetAuditTrail(xmlRequest).DataObject;

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (EndpointNotFoundException) { }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}

			return response;
		}

		/// <summary>
		/// Unknown means no answer came back. It is kept distinct from Enabled and Disabled.
		/// </summary>
		Cm6UserModeState GetIsCm6UserModeDisabled()
		{
			CheckCm6UserAccountResponse response = null;

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				if (otaClient.State != CommunicationState.Opened)
					otaClient.Open();

				var request = new CheckCm6UserAccountRequest();
				var xmlRequest = new XmlSerializationAdapter<CheckCm6UserAccountRequest>(request);
				response = otaClient.CheckCm6UserAccount(xmlRequest).DataObject;

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (EndpointNotFoundException) { }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}

			if (response != null)
				return response.IsCm6UserModeDisabled ? Cm6UserModeState.Disabled : Cm6UserModeState.Enabled;

			return Cm6UserModeState.Unknown;
		}

		/// <summary>
		/// Unknown means no answer came back. It is kept distinct from Mounted and Dismounted.
		/// </summary>
		Cm6DataSourceMountState IsCm6DataSourceMounted(CheckCm6DataSourcesRequest request)
		{
			CheckCm6DataSourcesResponse response = null;

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				if (otaClient.State != CommunicationState.Opened)
					otaClient.Open();

				var xmlRequest = new XmlSerializationAdapter<CheckCm6DataSourcesRequest>(request);
				response = otaClient.CheckCm6DataSources(xmlRequest).DataObject;

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (EndpointNotFoundException) { }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}

			if (response != null)
				return response.IsMounted ? Cm6DataSourceMountState.Mounted : Cm6DataSourceMountState.Dismounted;

			return Cm6DataSourceMountState.Unknown;
		}

		/// <summary>
		/// Returns a default-constructed settings object when the server cannot be reached.
		/// </summary>
		public SchedulerSettingsResponse GetSchedulerSettings()
		{
			SchedulerSettingsResponse response = new SchedulerSettingsResponse();

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				if (otaClient.State != CommunicationState.Opened)
					otaClient.Open();
				response = otaClient.GetSchedulerSettings().DataObject;

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (EndpointNotFoundException) { }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}

			return response;
		}

		/// <summary>
		/// On failure the default-constructed response is returned, so callers cannot tell from its
		/// type alone whether the settings were applied.
		/// </summary>
		public SchedulerSettingsResponse SetSchedulerSettings(SetSchedulerSettingsRequest request)
		{
			SchedulerSettingsResponse response = new SchedulerSettingsResponse();

			AdminScheduler otaClient = null;
			try
			{
				otaClient = GetAdminScheduler();
				if (otaClient.State != CommunicationState.Opened)
					otaClient.Open();
				response = otaClient.SetSchedulerSettings(new XmlSerializationAdapter<SetSchedulerSettingsRequest>(request)).DataObject;

				otaClient.Close();
				otaClient = null;
			}
			catch (AdminTcpAddressException) { }
			catch (TimeoutException) { }
			catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>) { throw; }
			catch (EndpointNotFoundException) { }
			catch (CommunicationException) { }
			finally
			{
				//ensure that the connection is closed and the resources released if there is still an Open connection (e.g. because ctr. fails)
				if (otaClient != null)
					otaClient.Abort();
			}

			return response;
		}
	}
}
