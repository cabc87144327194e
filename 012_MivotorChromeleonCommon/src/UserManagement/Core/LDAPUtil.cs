/*
 * Checks user passwords against Windows domains for the logon and signature paths. A single domain
 * is tried through a directory bind, and falls back to the local machine's account store when the
 * bind reports the domain as missing. A list of domains, given as a collection or as one string
 * split on newlines and semicolons, is tried either one domain after another or on parallel
 * workers, chosen by an app setting that is read once and cached. CheckLogonPassword and
 * CheckSignaturePassword choose between these checks and the user's own stored password, and they
 * write the failure reason into a LogonResult when one is passed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    /// <summary>
    /// The only state is the cached setting and the logger. A failed check returns false instead of
    /// throwing; the exceptions are argument errors and calling the LDAP logon check while LDAP
    /// logon is disabled.
    /// </summary>
    public static class LDAPUtil
    {
        #region UseThreadsForMultiLDAPVerification

        /// <summary>
        /// Tri-state cache codes: 0 means the setting has not been read yet, and YES or NO is the
        /// result once it has been read.
        /// </summary>
        private const int YES = 1;
        private const int NO = 2;
        private const int DEFAULT = 2; //SingleThread
        /// <summary>
        /// HRESULT compared with the COM error of a failed bind. Only this code leads to the local
        /// machine check; any other COM error counts as a wrong password.
        /// </summary>
        private const int LDAP_DOMAIN_DOESNT_EXIST = unchecked((int)0x8007054B);

        private static int m_UseThreadsForMultiLDAPVerification; // 0 => not read from config yet!

        // false (default) => single threaded verification of LDAP domains
        // true => multi threaded verification
        private static bool UseThreadsForMultiLDAPVerification
        {
            get
            {
                // The setting is read only on the first call and later calls reuse the cached YES
                // or NO, so this process does not pick up a changed value once it has been read.
                if (m_UseThreadsForMultiLDAPVerification == 0)
                {
                    string s = System.Configuration.ConfigurationManager.AppSettings.Get("UseThreadsForMultiLDAPVerification");
                    // A missing or empty setting selects single-threaded checks. Only Y, YES or 1
                    // in any letter case select threads: "yes" gives YES, while "true" gives NO.
                    if (string.IsNullOrEmpty(s)) m_UseThreadsForMultiLDAPVerification = NO;
                    else if (s.Equals("Y", StringComparison.InvariantCultureIgnoreCase) ||
                        s.Equals("YES", StringComparison.InvariantCultureIgnoreCase) ||
                        s.Equals("1", StringComparison.InvariantCultureIgnoreCase)) m_UseThreadsForMultiLDAPVerification = YES;
                    else m_UseThreadsForMultiLDAPVerification = NO;
                }
                return m_UseThreadsForMultiLDAPVerification == YES;
            }
        }

        #endregion UseThreadsForMultiLDAPVerification

        private static log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(LDAPUtil));

        public static bool VerifyLDAPPassword(string domain, string userName, string password)
        {
            Stopwatch stopwatch = null;

            try
            {
                // take some time to ensure that timing information asked for really works
                if (s_Log.IsDebugEnabled)
                {
                    // The stopwatch exists only when debug logging is on, so the null checks below
                    // also decide whether timing is logged at all.
                    stopwatch = new Stopwatch();
                    stopwatch.Start();
                }

                //The Active Directory Service Interface server to use. Leave blank for the default server. Server name prefixes are ignored.
                DirectoryEntry de = new DirectoryEntry("", domain + "\\" + userName, password);

                // causes LDAP connect exception for incorrect password
                string nameResult = de.Name;

                // Log lines show the domain but put a placeholder where the user name would be.
                if (null != stopwatch)
                    s_Log.DebugFormat("LDAP Password verification \"{0}\\<username>\" = {1} ms - Success", domain, stopwatch.ElapsedMilliseconds);

                return true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // The most frequently thrown exception is a LDAP connect exception (e.message="The server is not operational.\r\n")
                // This obviously happens when trying to use local users on machines not joined in any domain.
                // But exceptions of this type also get thrown when trying to verify passwords for non-domain users in a domain environment
                // or when trying to communicate with a domain that is not reachable (and so no time out to wait for network problems).

                if (null != stopwatch)
                    s_Log.DebugFormat("LDAP Password verification \"{0}\\<username>\" = {1} ms - Failed - {2}", domain, stopwatch.ElapsedMilliseconds, ex.Message);

                // Only a missing-domain error is retried as a local machine account through
                // VerifyLDAPPasswordLocally; every other COM error is a failed check.
                if (ex.HResult == LDAP_DOMAIN_DOESNT_EXIST)
                {
                    // This try is done when LDAP in local machine mode.
                    return VerifyLDAPPasswordLocally(domain, userName, password);
                }

                // This is the normal failure of password verification.
                return false;
            }
            catch (Exception ex)
            {
                // Errors that are not COM errors are reported as a failed check, without the local
                // retry.
                if (null != stopwatch)
                    s_Log.DebugFormat("LDAP Password verification \"{0}\\<username>\" = {1} ms - Failed - {2}", domain, stopwatch.ElapsedMilliseconds, ex.Message);

                return false;
            }
        }

        private static bool VerifyLDAPPasswordLocally(string domain, string userName, string password)
        {
            Stopwatch stopwatch = null;

            try
            {
                // take some time to ensure that timing information asked for really works
                if (s_Log.IsDebugEnabled)
                {
                    stopwatch = new Stopwatch();
                    stopwatch.Start();
                }

                using (PrincipalContext pc = new PrincipalContext(ContextType.Machine))
                {
                    bool validated = pc.ValidateCredentials(domain + "\\" + userName, password, ContextOptions.Negotiate);

                    if (null != stopwatch)
                        s_Log.DebugFormat("PrincipalContext Password verification \"{0}\\<username>\" = {1} ms - {2}", domain, stopwatch.ElapsedMilliseconds, validated ? "Success" : "Failed");

                    return validated;
                }
            }
            catch (Exception ex)
            {
                if (null != stopwatch)
                    s_Log.DebugFormat("LDAP Password verification \"{0}\\<username>\" = {1} ms - Failed - {2}", domain, stopwatch.ElapsedMilliseconds, ex.Message);

                return false;
            }
        }

        #region For All Domains

        /// <summary>
        /// Tries each non-empty domain in list order and stops at the first one that accepts the
        /// password. For "A;;B", A is checked, the empty entry is skipped, and B is checked only if
        /// A fails. A null list or one with only empty entries gives false.
        /// </summary>
        private static bool VerifyLDAPPasswordForAllDomains_SingleThreaded(IEnumerable<string> domainList, string userName, string password)
        {
            if (domainList == null) return false;

            // if multi-threading is not used, single threaded tests are done till first successful one
            foreach (string domain in domainList)
                if (!string.IsNullOrEmpty(domain))
                    if (VerifyLDAPPassword(domain, userName, password))
                        return true;

            return false;
        }

        private static bool VerifyLDAPPasswordForAllDomains_MultiThreaded(IEnumerable<string> domainList, string userName, string password)
        {
            if (domainList == null) return false;

            // Empty entries are removed first, so no worker is created for them.
            List<string> domains = new List<string>((from d in domainList.Cast<string>() where !string.IsNullOrEmpty(d) select d));

            if (domains.Count < 1) return false;

            // A single domain gains nothing from a worker, so it is checked on the calling thread.
            if (domains.Count == 1) return VerifyLDAPPasswordForAllDomains_SingleThreaded(domains, userName, password);

            // One event is handed to every worker, and after each wake-up all workers are polled
            // again.
            AutoResetEvent autoResetEvent = new AutoResetEvent(false);

            // create a (worker) thread for each domain to test
            List<VerifyLDAPPasswordForOneDomainThread> threads = new List<VerifyLDAPPasswordForOneDomainThread>();
            foreach (string domain in domains)
                threads.Add(new VerifyLDAPPasswordForOneDomainThread(domain, userName, password, autoResetEvent));

            // if multi-threading is used, multi-threaded tests are done till first successful one
            while (threads.Count > 0) // max. 10s per iteration, nothing to do if thread count is 0
            {
                // The 10000 ms timeout bounds the wait when no signal arrives, so workers are
                // re-polled at least every 10 s.
                autoResetEvent.WaitOne(10000);

                List<VerifyLDAPPasswordForOneDomainThread> stillWaitingThreads = new List<VerifyLDAPPasswordForOneDomainThread>();
                // A finished worker whose password was correct ends the wait with true. Finished
                // workers that failed are dropped and unfinished ones are kept for the next round,
                // so the result is false once none remain.
                foreach (VerifyLDAPPasswordForOneDomainThread thread in threads)
                    if (!thread.PasswordVerificationDone)
                        stillWaitingThreads.Add(thread);
                    else if (thread.PasswordCorrect)
                        return true;

                threads = stillWaitingThreads;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the cached setting. Both paths return true as soon as one domain accepts
        /// the password.
        /// </summary>
        public static bool VerifyLDAPPasswordForAllDomains(IEnumerable<string> domainList, string userName, string password)
        {
            if (domainList == null) return false;

            if (UseThreadsForMultiLDAPVerification) return VerifyLDAPPasswordForAllDomains_MultiThreaded(domainList, userName, password);

            return VerifyLDAPPasswordForAllDomains_SingleThreaded(domainList, userName, password);
        }

        public static bool VerifyLDAPPasswordForAllDomains(string domainList, string userName, string password)
        {
            if (string.IsNullOrEmpty(domainList)) return false;

            // Domains may be separated by newline or semicolon, so "DOM1;DOM2\nDOM3" yields three
            // entries.
            return VerifyLDAPPasswordForAllDomains(domainList.Split(new char[] { '\n', ';' }), userName, password);
        }

        /// <summary>
        /// Uses the same first-success loop as the single-threaded check, but every domain goes
        /// straight to the local machine store without a directory bind.
        /// </summary>
        public static bool VerifyLDAPPasswordLocallyForAllDomains(IEnumerable<string> domainList, string userName, string password)
        {
            if (domainList == null || !domainList.Any()) return false;

            foreach (string domain in domainList)
                if (!string.IsNullOrEmpty(domain))
                    if (VerifyLDAPPasswordLocally(domain, userName, password))
                        return true;

            return false;
        }

        public static bool VerifyLDAPPasswordLocallyForAllDomains(string domainList, string userName, string password)
        {
            if (string.IsNullOrEmpty(domainList)) return false;

            return VerifyLDAPPasswordLocallyForAllDomains(domainList.Split(new char[] { '\n', ';' }), userName, password);
        }

        /// <summary>
        /// Checks list membership only, case-insensitively with the invariant culture, so "dom1"
        /// matches "DOM1"; no directory is contacted. Empty list entries can never match, because
        /// an empty domainName is rejected first.
        /// </summary>
        public static bool IsValidLDAPDomain(IEnumerable<string> domainList, string domainName)
        {
            if (domainList == null) return false;
            if (string.IsNullOrEmpty(domainName)) return false;

            foreach (string domain in domainList)
                if (string.Compare(domain, domainName, true, System.Globalization.CultureInfo.InvariantCulture) == 0) return true;

            return false;
        }

        public static bool IsValidLDAPDomain(string domainList, string domainName)
        {
            if (string.IsNullOrEmpty(domainName)) return false;
            if (string.IsNullOrEmpty(domainList)) return false;

            return IsValidLDAPDomain(domainList.Split(new char[] { '\n', ';' }), domainName);
        }

        #endregion For All Domains

        /// <summary>
        /// In silent mode, when the policies allow it, only the domain name is matched against the
        /// configured list and no password is verified. Otherwise one of the configured domains
        /// must accept the password. Either failure sets Result to WrongPassword with the generic
        /// unknown-user-or-wrong-password message.
        /// </summary>
        private static bool CheckLDAPLogonPassword(UserDatabasePolicies policies, UserData user, LogonCommand command, LogonResult result)
        {
            if (!policies.LdapLogonEnabled) throw new InvalidOperationException("LDAP logon is not enabled.");

            if (policies.SilentLDAPLogonAllowed && command.SilentLdapLogon)
            {
                // If silent LDAP logon is allowed check only the LDAP domains for the given users.
                //
                // Note:
                // We check the domain rather than the whole LDAP password to allow users without Windows login to connect to a
                // instrument server from the PC the Analyst is runnging on in background, so no password,
                // but only that the users domain is known, is requested.
                // This is a major difference between checking the LDAP password in this silent mode or not.
                //
                if (!IsValidLDAPDomain(policies.LdapDomains, command.DomainName))
                {
                    if (result != null)
                    {
                        result.Result = "WrongPassword";
                        result.Message = UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD;
                    }
                    return false;
                }
                else
                    return true;
            }
            else
            {
                // If silent LDAP logon is allowed and not in silent mode or silent LDAP logon is not allowed
                // check the whole LDAP password and the LDAP domain for the given users.
                //
                // Note:
                // We check the LDAP password rather than the domain only because the current user is possibly
                // a Windows user and we want Chromeleon users with the same password only.
                // So we do obviously not that in silent mode from the same PC an instrument server is running at.
                if (!VerifyLDAPPasswordForAllDomains(policies.LdapDomains, command.UserName, command.Password))
                {
                    if (result != null)
                    {
                        result.Result = "WrongPassword";
                        result.Message = UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD;
                    }
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// The order of the checks decides the outcome. The instrument server and scheduler
        /// accounts pass without any password, LDAP users go to CheckLDAPLogonPassword, and
        /// local-password users are refused in silent mode before their password is compared.
        /// result may be null, and then only the returned bool reports the outcome.
        /// </summary>
        public static bool CheckLogonPassword(UserDatabasePolicies policies, UserData user, LogonCommand command, LogonResult result)
        {
            if (policies == null) throw new ArgumentNullException("policies");
            if (user == null) throw new ArgumentNullException("user");
            if (command == null) throw new ArgumentNullException("password");

            if (user.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER || user.Id == UserManagerConst.USER_ID_SCHEDULER)
            {
                return true;
            }
            else if (policies.LdapLogonEnabled && user.LogonPassword.UseLDAP)
            {
                return CheckLDAPLogonPassword(policies, user, command, result);
            }
            else
            {
                // Silent logon carries no usable password for a locally stored account, so it is
                // rejected outright with NotAllowed but with the same generic message used for
                // wrong passwords.
                if (command.SilentLdapLogon)
                {
                    // Don't allow Chromeleon internal user names for server to server communication!
                    if (result != null)
                    {
                        // Remote AUTHENTICATION/LOGIN privileged users should not be informed on whether a Chromeleon user exists
                        // at all or not when local logging is disabled (for security reasons).
                        result.Result = "NotAllowed";
                        result.Message = UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD;
                    }
                    return false;
                }
                else
                {
                    if (!user.VerifyLogonPassword(command.Password))
                    {
                        if (result != null)
                        {
                            result.Result = "WrongPassword";
                            result.Message = UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD;
                        }
                        return false;
                    }
                    else
                        return true;
                }
            }
        }

        /// <summary>
        /// Mirrors CheckLogonPassword for signatures, with two differences: the two service
        /// accounts are always refused, and there is no silent mode. LDAP users are checked against
        /// all configured domains under their stored user name, not a name supplied by the caller.
        /// </summary>
        public static bool CheckSignaturePassword(UserDatabasePolicies policies, UserData user, string password)
        {
            if (policies == null) throw new ArgumentNullException("policies");
            if (user == null) throw new ArgumentNullException("user");
            if (password == null) throw new ArgumentNullException("password");

            if (user.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER || user.Id == UserManagerConst.USER_ID_SCHEDULER)
            {
                // Don't allow ANY password for 'Instrument', 'Scheduler'
                return false;
            }
            else if (policies.LdapLogonEnabled && user.SignaturePassword.UseLDAP)
            {
                return VerifyLDAPPasswordForAllDomains(policies.LdapDomains, user.Name, password);
            }
            else
            {
                return user.VerifySignaturePassword(password);
            }
        }
    }
}
