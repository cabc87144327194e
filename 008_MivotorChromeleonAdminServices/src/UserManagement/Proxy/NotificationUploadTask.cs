/*
 * Background task that sends queued email notification commands from the proxy module's
 * notification upload cache over the module's connection. It starts suspended for 45 seconds, and
 * after each run that is not suspended it waits 10 seconds; OnNfpModeSwitchedOff lifts the wait so
 * the next ExecuteTask call sends at once. Each run sends at most 10 commands and does nothing
 * while the module is in NFP mode or has no connection. ExecuteTask returns false only when there
 * is no proxy module.
 */
using System;
using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
	class NotificationUploadTask : IUserManagementBackgroundTask
	{
		private const int NOTIFICATION_UPLOAD_INTERVAL = 10;

		/// <summary>
		/// Seconds the upload is suspended at start up.
		/// </summary>
		private const int STARTUP_MODE_DURATION = 45;

		private const int MAX_UPLOAD_NUMBER = 10;
		
		private readonly ProxyModule m_ProxyModule;

		/// <summary>
		/// Null means not suspended.
		/// </summary>
		private DateTime? m_TaskSupendedUntil = null;

		public NotificationUploadTask(ProxyModule proxyModule)
		{
            m_ProxyModule = proxyModule;
			SuspendTask(STARTUP_MODE_DURATION);
		}

		/// <summary>
		/// Clears itself once the deadline has passed. It also clears when the deadline is an hour
		/// or more ahead, which no SuspendTask call here sets, because that means the clock was
		/// moved back.
		/// </summary>
		private bool IsSuspended
		{
			get
			{
				if (!m_TaskSupendedUntil.HasValue)
				{
					return false;
				}

				// Prohibit endless suspend due to DateTime.Now adjustments.
				if (m_TaskSupendedUntil >= DateTime.Now + new TimeSpan(1, 0, 0))
				{
					m_TaskSupendedUntil = null;
					return false;
				}
				
				if (DateTime.Now < m_TaskSupendedUntil.Value)
				{
					return true;
				}
				m_TaskSupendedUntil = null;
				return false;
			}
		}

		private NotificationUploadCache Cache
		{
			get
			{
				if (m_ProxyModule != null)
				{
					return m_ProxyModule.NfpModule.NotificationUploadCache;
				}
				
				return null;
			}
		}

		public bool ExecuteTask()
		{
			if (m_ProxyModule == null)
			{
				return false;
			}

			if (!IsSuspended)
			{
				UploadNotificationCommand();
				SuspendTask(NOTIFICATION_UPLOAD_INTERVAL);
			}

			return true;
		}

        private void UploadNotificationCommand()
        {
			NotificationUploadCache uploadCache;
			Mivotor.Chromeleon.Common.UserManagement.Service.ICmUserModule connection;

			uploadCache = Cache;
			if (uploadCache == null)
			{
				return;
			}
			if (m_ProxyModule.IsInNfpMode)
			{
				return;
			}
			connection = m_ProxyModule.Connection;
			if (connection == null)
			{
				return;
			}

			try
			{
				// The counter grows only when a command was sent. The loop stops when the cache
				// has nothing more or 10 commands went out. Entries are removed only after
				// EmailNotification returns, so a send that throws leaves them queued for the next
				// run.
				for (int commandNumber = 0; commandNumber < MAX_UPLOAD_NUMBER;)
				{
					Mivotor.Chromeleon.Common.UserManagement.Commands.EmailNotificationCommand nextUploadCommand;

					nextUploadCommand = uploadCache.GetNextUploadCommand();
					if (nextUploadCommand != null)
					{
						connection.EmailNotification(nextUploadCommand);
						uploadCache.RemoveProcessedEntries(nextUploadCommand);
						commandNumber++;
					}

					if (commandNumber >= MAX_UPLOAD_NUMBER || nextUploadCommand == null)
					{
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (uploadCache.Log != null)
				{
					uploadCache.Log.Error("Notification upload failed.", ex);
				}
				return;
			}
        }

		/// <summary>
		/// Zero or a negative value clears the suspension instead of setting a deadline.
		/// </summary>
		private void SuspendTask(int seconds)
		{
			m_TaskSupendedUntil = seconds > 0 ? DateTime.Now + new TimeSpan(0, 0, seconds) : null;
		}

		public void OnNfpModeSwitchedOff()
		{
			SuspendTask(0);
		}
	}
}
