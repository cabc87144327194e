/*
 * Holds a named, possibly cross-process mutex for the lifetime of a using block: each constructor
 * creates or opens the mutex, waits for ownership within the timeout, and throws if that fails;
 * Dispose releases ownership.
 */
using System;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using Mivotor.Chromeleon.Data.Common.Properties;

namespace Mivotor.Chromeleon.Data
{
	public class MutexScope : IDisposable
	{
		public MutexScope(string name, int millisecondsTimeout)
		{
			CreateOrOpenMutex(name);

			if (!Mutex.WaitOne(millisecondsTimeout, false))
				throw new MutexScopeTimeoutException(string.Format(Resources.MutexTimeoutExceptionMessage, name));
		}

		public MutexScope(string name, TimeSpan timeout)
		{
			CreateOrOpenMutex(name);

			if (!Mutex.WaitOne(timeout, false))
				throw new MutexScopeTimeoutException(string.Format(Resources.MutexTimeoutExceptionMessage, name));
		}

		private Mutex Mutex
		{
			get { return m_Mutex; }
		}

		private void CreateOrOpenMutex(string name)
		{
			bool createdNew;
			MutexSecurity mutexSecurity = new MutexSecurity();
			// When this call creates the mutex, the rule lets any authenticated account open it,
			// so processes under other users can share it.
			IdentityReference authenticatedUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
			MutexAccessRule mutexAccessRule = new MutexAccessRule(authenticatedUsers, MutexRights.FullControl,
				AccessControlType.Allow);
			mutexSecurity.AddAccessRule(mutexAccessRule);
			// Not initially owned, so ownership comes only from the WaitOne in the constructor.
			m_Mutex = new Mutex(false, name, out createdNew, mutexSecurity);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes a second Dispose a no-op, so ReleaseMutex runs at most once.
			if (!m_Disposed)
			{
				// ReleaseMutex must run on the thread that acquired the mutex.
				if (disposing)
					Mutex.ReleaseMutex();

				m_Disposed = true;
			}
		}

		#endregion

		private Mutex m_Mutex;
		private bool m_Disposed;
	}
}
