using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using log4net;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
	/// <summary>
	/// Mutex wrapper class to avoid the multiple execution of the external
	/// "PdfConverter" process at the same time!
	/// It is important because only one PDFConverter instance can run at the same
	/// time on a computer.
	/// </summary>
	internal class PdfConverterMutex : IDisposable
	{
		/// <summary>
		/// The "Global\" prefix puts the name in the machine-wide namespace, so all sessions share
		/// one mutex.
		/// </summary>
		private const string MutexId = @"Global\Chromeleon 7 PDF Converter";
		private const int MaxWaitingSeconds = 240; // Important! Must be lower than the PdfConverter process WaitForExit time
		private static readonly ILog s_Logger = LogManager.GetLogger("Mivotor.BatchReporting");

		private Mutex m_Mutex;

		private int m_CurrentWaitingSeconds;
		private bool m_MutexAcquired;
		private bool m_Disposed;

		public PdfConverterMutex()
		{
			// The SecurityIdentifier for 'Everyone'
			SecurityIdentifier everyoneSecurityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

			MutexSecurity mutexSecurity = new MutexSecurity();
			// Everyone gets full control so a process in another user's session can open and wait
			// on a mutex that someone else created.
			MutexAccessRule rule = new MutexAccessRule(everyoneSecurityIdentifier, MutexRights.FullControl, AccessControlType.Allow);
			mutexSecurity.AddAccessRule(rule);

			// Create the mutex with new security permissions
			m_Mutex = new Mutex(false, MutexId, out bool createdNew, mutexSecurity);

			s_Logger.Debug(createdNew ? "PDFConverterMutex: Mutex created" : "PDFConverterMutex: Mutex already existed");
		}

		/// <summary>
		/// Makes one attempt of up to a second per call. Callers repeat it until it returns true or
		/// Timeout turns true.
		/// </summary>
		public bool Acquire()
		{
			// Wait one second to acquire the mutex
			try
			{
				if (s_Logger.IsDebugEnabled)
				{
					s_Logger.DebugFormat("PDFConverterMutex: Trying to acquire mutex for user '{0}'", LogonData.LoggedOnUserName);
				}
				m_MutexAcquired = m_Mutex.WaitOne(TimeSpan.FromSeconds(1));
				if (m_MutexAcquired)
				{
					// A success resets the count so the next wait starts from zero.
					m_CurrentWaitingSeconds = 0;
				} // Otherwise increase the waiting time
				else
				{
					m_CurrentWaitingSeconds++;
				}
			}
			catch (AbandonedMutexException ame)
			{
                // Log the abandoned mutex but release it and try to acquire it again
                // The returned value is false, so it will try again.
                s_Logger.ErrorFormat("PDFConverterMutex: Error occurred while trying to acquire mutex: {0}", ame.Message);
                // The wait throws AbandonedMutexException only after it has granted this thread
                // ownership, so releasing here is valid. The call then reports false and the
                // caller retries, and this attempt does not count toward Timeout.
                m_Mutex.ReleaseMutex();
                if (s_Logger.IsDebugEnabled)
                {
                	s_Logger.DebugFormat("PDFConverterMutex: Mutex released for user '{0}'", LogonData.LoggedOnUserName);
                }
                m_MutexAcquired = false;
            }
			if (s_Logger.IsDebugEnabled)
			{
				s_Logger.DebugFormat("PDFConverterMutex: Is Mutex acquired for user '{0}': {1} (waiting time = {2}s)", LogonData.LoggedOnUserName, m_MutexAcquired, m_CurrentWaitingSeconds);
			}

			return m_MutexAcquired;
		}

		public bool Timeout
		{
			get
			{
				// Each failed Acquire waits one second and adds one, so this turns true after 241
				// failed calls, about four minutes.
				if (m_CurrentWaitingSeconds > MaxWaitingSeconds)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Releases the mutex
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				// See https://stackoverflow.com/a/12057695

				// The "ReleaseMutex" throws an "ApplicationException" if the current thread
				// doesn't own the mutex, so first test if acquired mutex before releasing it.
				try
				{
					if (m_MutexAcquired)
					{
						m_Mutex.ReleaseMutex();
						m_MutexAcquired = false;
						if (s_Logger.IsDebugEnabled)
						{
							s_Logger.DebugFormat("PDFConverterMutex: Mutex released for user '{0}'", LogonData.LoggedOnUserName);
						}
					}
				}
				catch (Exception e) // For debug purpose
				{
					if (s_Logger.IsDebugEnabled)
					{
						s_Logger.DebugFormat("PDFConverterMutex: Error when trying to release mutex for user '{0}': {1}", LogonData.LoggedOnUserName, e.Message);
					}
				}
				// Closing runs even when the release failed, so the handle is always given back.
				m_Mutex.Close();
				if (s_Logger.IsDebugEnabled)
				{
					s_Logger.DebugFormat("PDFConverterMutex: Mutex closed for user '{0}'", LogonData.LoggedOnUserName);
				}
				m_Mutex = null;
				m_Disposed = true;
			}
		}
	}
}
