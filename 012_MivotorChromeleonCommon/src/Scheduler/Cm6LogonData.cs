using System;
using System.Security.Authentication;
using System.Threading;
using Mivotor.Chromeleon.Common.Scheduler.Contracts;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Provides login data for CM 6 communication.
    /// </summary>
    public static class Cm6LogonData
    {
        /// <summary>
        ///     Here we have stored the <see cref="CmCredentials" />.
        /// </summary>
        [ThreadStatic] private static CmCredentials s_threadLocalCmCredentials;

        /// <summary>
        ///     Lock object for code block.
        /// </summary>
        private static readonly object s_SyncCm6LogonObject = new object();

        /// <summary>
        /// Gets the thread local CM credentials.
        /// </summary>
        /// <value>
        /// The thread local CM credentials.
        /// </value>
        public static CmCredentials ThreadLocalCmCredentials
        {
            // This is null on any thread that has not called DoLogon.
            get
            {
                return s_threadLocalCmCredentials;
            }
        }


        /// <summary>
        ///     Do logon to CM 6. All requests using CM 6 remoting have to call this method at once.
        /// </summary>
        /// <param name="cmCredentials">The <see cref="CmCredentials" /> used within CM 6 requests.</param>
        public static void DoLogon(CmCredentials cmCredentials)
        {
            if (cmCredentials == null)
            {
                throw new ArgumentNullException(nameof(cmCredentials));
            }
            // Only credentials of the Chromeleon6 type may be stored. Any other type is rejected
            // before the stored value is touched.
            if (cmCredentials.CmType != CredentialTypes.Chromeleon6) // It must be type Chromeleon6.
            {
                throw new InvalidCredentialException("Used credentials must be type of Chromeleon6.");
            }

            // The field is marked ThreadStatic, so each thread has its own copy. The lock does not
            // share credentials between threads, and a value set here is only visible to
            // ThreadLocalCmCredentials on the same thread.
            lock (s_SyncCm6LogonObject)
            {
                s_threadLocalCmCredentials = cmCredentials;
            }
        }
    }
}
