/*
 * Runs one LDAP password check per instance on a background thread that the constructor starts at
 * once. ThreadMain stores the result, sets the done flag and then signals the optional finished
 * event. A caller waits on that event, or polls PasswordVerificationDone, before reading
 * PasswordCorrect. Any exception during the check is logged and counted as a wrong password.
 */
using System;
using System.Threading;
using log4net;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    internal class VerifyLDAPPasswordForOneDomainThread
    {
        private static ILog m_Log;
        private string m_Domain;
        private string m_UserName;
        private string m_Password;
        private bool m_PasswordVerificationDone;
        private bool m_PasswordCorrect;
        private AutoResetEvent m_FinishedEvent;
        private Thread m_BackgroundThread;

        public VerifyLDAPPasswordForOneDomainThread(string domain, string userName, string password, AutoResetEvent finishedEvent)
        {
            m_Domain = domain;
            m_UserName = userName;
            m_Password = password;
            m_FinishedEvent = finishedEvent;
            m_PasswordVerificationDone = false;
            m_PasswordCorrect = false;
            // All fields are assigned before the thread is created and started, so ThreadMain
            // always sees the domain, credentials and event.
            m_BackgroundThread = new Thread(new ThreadStart(ThreadMain));
            try
            {
                // Any failure while naming the thread is swallowed, so it cannot stop the check
                // from starting.
                m_BackgroundThread.Name = "Verify Ldap Password " + domain;
            }
            catch (Exception)
            {
                // ignore them.
            }
            m_BackgroundThread.Start();
        }

        private static ILog Log
        {
            get
            {
                if (m_Log == null)
                {
                    m_Log = LogManager.GetLogger(typeof(VerifyLDAPPasswordForOneDomainThread));
                }
                return m_Log;
            }
        }

        /// <summary>
        /// Check whether the given password is correct for the specified user
        /// on the specified domain.
        /// This method only gives reliable results if PasswordVerificationDone is set to true
        /// </summary>
        /// <returns>true if the password is correct for the user on the domain, false otherwise</returns>
        public bool PasswordCorrect
        {
            get
            {
                return m_PasswordCorrect;
            }
        }

        public bool PasswordVerificationDone
        {
            get
            {
                return m_PasswordVerificationDone;
            }
        }

        /// <summary>
        /// Main method for the thread
        /// </summary>
        private void ThreadMain()
        {
            try
            {
                // Any exception here falls to the catch below, which logs it and leaves the result
                // false.
                m_PasswordCorrect = LDAPUtil.VerifyLDAPPassword(m_Domain, m_UserName, m_Password);
            }
            catch (Exception e)
            {
                Log.Error("Error verifying LDAP password for domain " + (m_Domain == null ? "(null)" : m_Domain), e);
                m_PasswordCorrect = false;
            }

            // The flag is set before the event is signalled, so a caller woken by the event
            // already sees it as true.
            m_PasswordVerificationDone = true;
            // With no event, polling PasswordVerificationDone is the only way to know the check
            // has finished.
            if (m_FinishedEvent != null)
            {
                m_FinishedEvent.Set();
            }

            Log.Debug("LDAP password for domain " + (m_Domain == null ? "(null)" : m_Domain) + " verified, Password " + (m_PasswordCorrect ? "correct" : "wrong"));
        }
    }
}
