/*
 * Watches and drives the Windows service named by SchedulerServiceName through a
 * ServiceController, either on the local machine or through ServiceControllerUtil's non-local
 * lookup. LoadWindowsServiceControllerInfo or its local variant must run first: until a controller
 * is set, start and stop return without doing anything and ServiceStatus throws. Start and stop
 * act directly when the process is admin and otherwise hand the work to an elevated process. Two
 * flags link these methods: IsUpdating blocks start and stop during a reload, and
 * ServiceControlSignalSend blocks a second signal until the next reload clears it. Restart
 * requests are only recorded, and that next reload carries them out.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
	using System;
	using System.ComponentModel;
	using System.Security.Principal;
	using System.ServiceProcess;
	using System.Windows.Forms;
	using Contracts.Data;
	using Mivotor.Chromeleon.Common.Scheduler.Clients;
	using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
	using Mivotor.Chromeleon.Common.Services;
	using Mivotor.Common.LogicUtil.Commands;

	public class SchedulerServiceStarterModel : ISchedulerServiceStarter
	{
		/// <summary>
		/// This name is passed to every ServiceControllerUtil and ElevatedServiceSettings call, so
		/// all operations target the same service.
		/// </summary>
		private const string SchedulerServiceName = "ChromeleonSchedulerServer";

		/// <summary>
		/// Protected so that derived controllers, such as AuditTrailController, make their calls
		/// through the same client.
		/// </summary>
		protected IAdminSchedulerClient m_AdminSchedulerClient;
		private ServiceController m_SchedulerServiceController;
		/// <summary>
		/// Set only while LoadServerInfo runs; a call that arrives while it is set does nothing.
		/// </summary>
		private bool m_IsLoadingServerInfo;
		private bool m_ServiceIsRunning;

		protected SchedulerServiceStarterModel(IAdminSchedulerClient adminSchedulerClient)
		{
			m_AdminSchedulerClient = adminSchedulerClient;
		}

		#region ISchedulerServiceStarter Members

		public virtual event EventHandler ServiceStatusChanged;
		public virtual event EventHandler StartSignalReceived;
		public virtual event EventHandler StopSignalReceived;

		public bool ServiceIsRunning
		{
			get { return m_ServiceIsRunning; }
			set
			{
				// Raises ServiceStatusChanged only on a real change, with args carrying "True" or
				// "False" from bool.ToString.
				if (value != m_ServiceIsRunning)
				{
					m_ServiceIsRunning = value;
					InvokeServiceStatusChanged(new StatusChangedEventArgs(value.ToString()));
				}
			}
		}

		public ServerInfo ServerInfo { get; set; }

		public string ErrorMessage { get; set; }
		public bool ServiceControllerAccessDenied { get; set; }

		public string MachineName { get; set; }

		public ServiceController SchedulerServiceController
		{
			get { return m_SchedulerServiceController; }
			set
			{
				// The event fires when the first non-null controller is set. It also fires when a
				// different controller replaces the current one and its Status differs from
				// ServiceStatus, which still reads the old controller: for example, an old Stopped
				// and a new Running. Setting null raises nothing.
				if (m_SchedulerServiceController == null && value != null)
				{
					InvokeServiceStatusChanged(EventArgs.Empty);
				}

				if (m_SchedulerServiceController != null
					&& m_SchedulerServiceController.Equals(value) == false
					&& value != null
                    && ServiceStatus.Equals(value.Status) == false)
				{
					InvokeServiceStatusChanged(EventArgs.Empty);
				}

				m_SchedulerServiceController = value;
			}
		}

		public bool IsUpdating { get; set; }

		public bool SendingSignalCompleted
		{
			// True whenever no start or stop signal is outstanding; in this class only
			// LoadWindowsServiceControllerStatus clears the flag.
			get { return ServiceControlSignalSend == false; }
		}

		public bool IsNotPending
		{
			get
			{
				try
				{
                    // Pending states such as StartPending give false; with no controller, the
                    // thrown UnknownServiceStatusException is turned into true.
                    return ServiceStatus == ServiceControllerStatus.Stopped
						|| ServiceStatus == ServiceControllerStatus.Running;
				}
				catch (UnknownServiceStatusException)
				{
					return true;
				}
			}

		}

        public ServiceControllerStatus ServiceStatus
		{
			get
			{
				// Callers in this class catch UnknownServiceStatusException to treat a missing
				// controller as a known fallback case.
				if (SchedulerServiceController == null)
				{
					throw new UnknownServiceStatusException();
				}
				return SchedulerServiceController.Status;
			}
		}

		public bool ServiceControlSignalSend { get; set; }
		/// <summary>
		/// Request flags set by RestartService and RestartLocalService; they are cleared, and the
		/// service started, only at the end of LoadWindowsServiceControllerStatus.
		/// </summary>
		protected bool Restart { get; set; }
        protected bool LocalRestart { get; set; }
        public DateTime LastUpdate { get; set; }

		public IServiceAccountSetting ServiceAccount { get; set; }
		/// <summary>
		/// Whether the user is in 'administrators' group.
		/// </summary>
		/// <returns>when false, some features won't be available.</returns>
		public bool IsVistaAdmin()
		{
			// Gives true only on Vista or higher for a user in the built-in Administrators group;
			// the group SID is built with the domain SID of the current user's account.
			if (VistaSecurity.IsVistaOrHigher())
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				if (identity != null)
				{
					var principal = new WindowsPrincipal(identity);
					var administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, identity.User.AccountDomainSid);
					bool isAdmin = principal.IsInRole(administrators);

					return isAdmin;
				}
				return false;
			}
			return false;
		} 

		public IServiceAccountSetting GetLocalServiceAccount()
		{
			return ServiceControllerUtil.GetLocalServiceAccount(SchedulerServiceName);
		}

		public IServiceAccountSetting GetServiceAccount()
		{
			return ServiceControllerUtil.GetServiceAccount(SchedulerServiceName);
		}

		public IServiceControllerState GetServiceControllerState()
		{
			// IsInProgress example: a Running service, no signal outstanding and Restart false
			// gives false; setting Restart, or sending a signal, gives true.
			return new ServiceControllerState
				{
					IsInProgress = !IsNotPending || !SendingSignalCompleted || Restart,
					Message = ErrorMessage,
					ServiceControllerAccessDenied = ServiceControllerAccessDenied
				};
		}

		public void StopLocalService()
		{
			StopService(true);
		}

		public void StopService()
		{
			StopService(false);
		}

        private void StopService(bool isLocal)
		{
			// The three guards make stop a no-op during a reload, after a signal already sent, or
			// before any controller is loaded.
			if (IsUpdating)
			{
				return;
			}

			if (ServiceControlSignalSend)
			{
				return;
			}
			if (SchedulerServiceController == null)
			{
				return;
			}
			// Set before the attempt, so it stays true even if Stop throws; every later start or
			// stop returns early until a reload clears it.
			ServiceControlSignalSend = true;


			try
			{
				// Subscribers hear of the stop before it is tried, whether or not it then
				// succeeds.
				InvokeStopSignalReceived(EventArgs.Empty);
				// An admin process stops the service itself; otherwise an elevated process is
				// launched with stop settings, the local choice and the startup path, and this
				// method does not wait for it.
				if (VistaSecurity.IsAdmin())
				{
					SchedulerServiceController.Stop();
				}
				else
				{
					VistaSecurity.StartElevated(ElevatedServiceSettings.GetStopSettings(SchedulerServiceName, isLocal, Application.StartupPath));
				}
			}
			catch (InvalidOperationException ex)
			{
				// Only InvalidOperationException is caught. Its message becomes ErrorMessage as
				// "message[inner message]" plus the machine name, unless the inner Win32Exception
				// has ErrorCode 1056.
				bool displayMessage = true;
				if (ex.InnerException is Win32Exception)
				{
					var win32Exception = ex.InnerException as Win32Exception;
					if (win32Exception.ErrorCode == 1056)
					{
						displayMessage = false;
					}
				}

				if (displayMessage)
				{
					ErrorMessage = ex.InnerException != null
									? ex.Message + "[" + ex.InnerException.Message + "]"
									: ex.Message;

					ErrorMessage += String.Format("\nMachine: {0}", MachineName);
				}
			}
		}

		public void StartLocalService()
        {
            StartService(true);
        }

		public void StartService()
        {
            StartService(false);
        }

		/// <summary>
		/// Mirrors StopService in its guards, its flag and the way it builds errors; it is
		/// protected so that the restart path and derived classes can call it.
		/// </summary>
		protected void StartService(bool isLocal)
		{

			if (IsUpdating)
			{
				return;
			}

			if (ServiceControlSignalSend)
			{
				return;
			}
			if (SchedulerServiceController == null)
			{
				return;
			}
			ServiceControlSignalSend = true;
			
			try
			{
				// Raised before the start attempt, whether the start succeeds or not.
				InvokeStartSignalReceived(EventArgs.Empty);
				if (VistaSecurity.IsAdmin())
				{
					SchedulerServiceController.Start();
				}
				else
				{
					VistaSecurity.StartElevated(ElevatedServiceSettings.GetStartSettings(SchedulerServiceName, isLocal, Application.StartupPath));
				}
			}
			catch (InvalidOperationException ex)
			{
				bool displayMessage = true;
				if (ex.InnerException is Win32Exception)
				{
					var win32Exception = ex.InnerException as Win32Exception;
					Console.WriteLine(win32Exception.ErrorCode);
					// Win32 error 1056 does not produce an error message; the others
					// are shown with the machine name.
					if (win32Exception.NativeErrorCode == 1056)
					{
						displayMessage = false;
					}
				}

				if (displayMessage)
				{
					ErrorMessage = ex.InnerException != null
									? ex.Message + "[" + ex.InnerException.Message + "]"
									: ex.Message;

					ErrorMessage += String.Format("\nMachine: {0}", MachineName);
				}
			}
		}

        public void RestartService()
        {
            // Only records the request; the start happens on the next non-local
            // LoadWindowsServiceControllerStatus.
            Restart = true;
        }

        public void RestartLocalService()
        {
            LocalRestart = true;
        }

		public bool ChangeLocalServiceAccount(IServiceAccountSetting serviceAccountSetting)
		{
			return ChangeServiceAccount(serviceAccountSetting, local: true);
		}

        public bool ChangeServiceAccount(IServiceAccountSetting serviceAccountSetting)
        {
            return ChangeServiceAccount(serviceAccountSetting, local: false);
        }

        private bool ChangeServiceAccount(IServiceAccountSetting serviceAccountSetting, bool local)
        {
            // Stays false unless an admin call reports success; a non-admin call launches the
            // elevated process and also returns false.
            bool accountChanged = false;

            if (VistaSecurity.IsAdmin())
            {
                try
                {
                    // The controller is refreshed first, and its setter may raise
                    // ServiceStatusChanged.
                    SchedulerServiceController = local ? ServiceControllerUtil.GetLocalServiceController(SchedulerServiceName)
                                                       : ServiceControllerUtil.GetServiceController(SchedulerServiceName);
                    ServiceControllerAccessDenied = false;

                    bool exceptionIsThrown = local ? ServiceControllerUtil.SetLocalServiceAccount(SchedulerServiceName, serviceAccountSetting)
                                                   : ServiceControllerUtil.SetServiceAccount(SchedulerServiceName, serviceAccountSetting);

                    // The result of Set...ServiceAccount is read as success: when it is true, the
                    // error is cleared and true is returned.
                    if (exceptionIsThrown)
                    {
                        ErrorMessage = string.Empty;
                        accountChanged = true;
                    }
                }
                catch (ServiceControllerAccessDeniedException expe)
                {
                    // Access-denied failures set the flag that GetServiceControllerState reports,
                    // and the message ends with " on " and the machine name.
                    ServiceControllerAccessDenied = true;
                    ErrorMessage = expe.Message;
                    ErrorMessage += " on " + MachineName;
                }
                catch (ApplicationException ex)
                {
                    // Any other ApplicationException only sets the message; the access-denied flag
                    // keeps its earlier value.
                    ErrorMessage = ex.InnerException != null
                                    ? ex.Message + "[" + ex.InnerException.Message + "]"
                                    : ex.Message;
                }
            }
            else
            {
                VistaSecurity.StartElevated(ElevatedServiceSettings.GetChangeSettings(SchedulerServiceName, local, Application.StartupPath));
            }

            return accountChanged;
        }

		public void LoadServerInfo()
		{
			if (m_IsLoadingServerInfo == false)
			{
				m_IsLoadingServerInfo = true;
				// A non-null ServerInfo from the client counts as proof the service is running;
				// otherwise the controller's status decides, and no controller means not running.
				ServerInfo = m_AdminSchedulerClient.GetServerInfo();
				if (ServerInfo != null)
				{
					ServiceIsRunning = true;
				}
				else
				{
					try
					{
                        ServiceIsRunning = ServiceStatus == ServiceControllerStatus.Running;
					}
					catch (UnknownServiceStatusException)
					{
						ServiceIsRunning = false;
					}
				}

				// The guard is released only after ServiceIsRunning is set, so handlers that call
				// back into LoadServerInfo do nothing.
				m_IsLoadingServerInfo = false;
			}
		}

		public void ResetErrorMessage()
		{
			ErrorMessage = string.Empty;
		}

		#endregion

		private void InvokeServiceStatusChanged(EventArgs e)
		{
			EventHandler handler = ServiceStatusChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void InvokeStartSignalReceived(EventArgs e)
		{
			EventHandler handler = StartSignalReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void InvokeStopSignalReceived(EventArgs e)
		{
			EventHandler handler = StopSignalReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

        /// <summary>
        /// Load only the service controller status: 
        /// if a service exists (running or not) ==> a service controller can be created.
        /// </summary>
        public void LoadWindowsServiceControllerInfo()
        {
            LoadWindowsServiceControllerStatus(false);
        }

        public void LoadLocalWindowsServiceControllerInfo()
        {
            LoadWindowsServiceControllerStatus(true);
        }

        private void LoadWindowsServiceControllerStatus(bool local)
        {
            try
            {
                // Blocks start and stop while the controller is reloaded.
                IsUpdating = true;
                SchedulerServiceController = local ? ServiceControllerUtil.GetLocalServiceController(SchedulerServiceName)
                                                   : ServiceControllerUtil.GetServiceController(SchedulerServiceName);
                ServiceControllerAccessDenied = false;
                // A null controller leaves MachineName unchanged and sets a "lost" message, or an
                // empty one when no machine is known yet.
                if (SchedulerServiceController == null)
                {
                    // service controller is lost
                    ErrorMessage = !String.IsNullOrEmpty(MachineName)
                                        ? String.Format("Service controller of {0} lost.", MachineName)
                                        : String.Empty;
                }
                else
                {
                    ServiceAccount = local ? ServiceControllerUtil.GetLocalServiceAccount(SchedulerServiceName)
                                           : ServiceControllerUtil.GetServiceAccount(SchedulerServiceName);

                    // On the first load MachineName is null, so the mismatch writes an empty
                    // message; later, a change from A to B writes "Discovery server changed. A ->
                    // B".
                    if (MachineName != SchedulerServiceController.MachineName)
                    {
                        ErrorMessage = !String.IsNullOrEmpty(MachineName)
                                            ? String.Format("Discovery server changed. \n{0} -> {1}",
                                                            MachineName,
                                                            SchedulerServiceController.MachineName)
                                            : String.Empty;
                    }

                    MachineName = SchedulerServiceController.MachineName;
                }
            }
            catch (ServiceControllerAccessDeniedException expe)
            {
                ServiceControllerAccessDenied = true;
                ErrorMessage = expe.Message;
                ErrorMessage += "\nMachine: " + MachineName;
            }

            // Runs whether or not access was denied, so each reload allows new start or stop
            // signals and stamps LastUpdate.
            ServiceControlSignalSend = false;
            LastUpdate = DateTime.Now;
            // IsUpdating is cleared before the restart below because StartService returns at once
            // while it is set.
            IsUpdating = false;

            // Either flag triggers StartService(local). Only the flag that matches this mode is
            // cleared, so a non-local reload with LocalRestart set starts the non-local service
            // and leaves LocalRestart set.
            if (LocalRestart || Restart)
            {
                if (LocalRestart)
                {
                    if (local)
                    {
                        LocalRestart = false;
                    }
                }

                if (Restart && local == false)
                {
                    Restart = false;
                }

                StartService(local);
            }
        }
    }
}
