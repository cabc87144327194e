using System;


namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    /// <summary>
    /// Provides a scope for setting the thread local logon user data .
    /// </summary>
    public class ThreadLocalLogonUserDataScope : IDisposable
    {
        /// <summary>
        /// Old thread local logon user data.
        /// </summary>
        private LogonUserData m_OldThreadLocalLogonUserData;


        /// <summary>
        /// Initializes a new instance of the <see cref="ThreadLocalLogonUserDataScope"/> class.
        /// </summary>
        /// <param name="logonUserData">Logon user data that representing the current logon session.</param>
        public ThreadLocalLogonUserDataScope(LogonUserData logonUserData)
        {
            // Scopes must be disposed in reverse order of creation on the same thread. The
            // previous value is restored even if it was null.
            m_OldThreadLocalLogonUserData = LogonData.ThreadLocalLogonUserData;
            LogonData.ThreadLocalLogonUserData = logonUserData;
        }

        /// <summary>
        /// Resets the <see cref="LogonData.ThreadLocalLogonUserData"/> property.
        /// </summary>
        public void Dispose()
        {
			// Dispose restores the saved value each time it is called, so a late second call can
			// overwrite a newer scope's data.
			LogonData.ThreadLocalLogonUserData = m_OldThreadLocalLogonUserData;
        }
    }
}
