using System;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.UserManager.UserInterface.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.Common.Controls;
using System.ServiceModel;

namespace Mivotor.Chromeleon.UserManager.UserInterface
{
    /// <summary>
    /// <para>The main class for handling logon at the CLIENT PC.</para>
    /// </summary>
    public static class UserInterface
    {
        #region Primitives

        /// <summary>
        /// Name under which this process logs on when the caller passes no application name. The
        /// first AssemblyTitleAttribute found on the entry assembly wins; "Chromeleon" is used when
        /// there is no entry assembly (for example, when hosted from unmanaged code) or no title
        /// attribute.
        /// </summary>
        private static string DefaultApplicationName
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                if (assembly != null)
                {
                    object[] customAttributes = assembly.GetCustomAttributes(true);
                    foreach (object customAttribute in customAttributes)
                    {
                        var titleAttribute = customAttribute as AssemblyTitleAttribute;
                        if (titleAttribute != null)
                        {
                            string title = titleAttribute.Title;
                            return title;
                        }
                    }
                }
                return "Chromeleon";
            }
        }

        /// <summary>
        /// Initialize the default OU of the computer from the DiscoveryAccess service.
        /// </summary>
        private static void InitComputerDefaultOrgUnit()
        {
            // Failures are only reported, never rethrown, so logon carries on without a computer
            // default org unit instead of aborting.
            try
            {
                IDiscoveryAccess discoveryAccess = DiscoveryAccess.Instance;
                DiscoveryLocation discoveryLocation = discoveryAccess.Source;

                // Use the information stored in the default location
                LogonData.InitComputerDefaultOrgUnit(discoveryLocation.DefaultOrgUnit);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// <para>Performs an Dialog-based logon of the current user.</para>
        /// <para>The application is logged on with the default application enabling impersonalised logon, ie the LDAP domain user as provided by Windows.</para>
        /// <para>The function does nothing if both the current AppDomain and the current thread identity have already been logged on.</para>
        /// <para><b>Return Value:</b> <c>true</c> if the user has been logged on, <c>false</c> if the user refused logon or another, fatal error occurred. Another fatal error is indicated when an exception is displayed to the user directly.</para>
        /// </summary>
        /// <returns><c>true</c> if <b>DoLogonDialog</b> succeeded, <c>false</c> if it failed.</returns>
        static public bool DoLogonDialog()
        {
            // Passes a null options value, so (options & AllowSilentLdapLogon) is zero and no
            // silent directory logon is attempted. The overload taking only an application name is
            // the one that enables it.
            return DoLogonDialog(null, null);
        }

        /// <summary>
        /// <para>Performs an Dialog-based logon of the current user.</para>
        /// <para>The application is logged on with the default application enabling impersonalised logon, ie the LDAP domain user as provided by Windows.</para>
        /// <para>The function does nothing if both the current AppDomain and the current thread identity have already been logged on.</para>
        /// <para><b>Return Value:</b> <c>true</c> if the user has been logged on, <c>false</c> if the user refused logon or another, fatal error occurred. Another fatal error is indicated when an exception is displayed to the user directly.</para>
        /// </summary>
        /// <param name="owner">The owner form.</param>
        /// <returns><c>true</c> if <b>DoLogonDialog</b> succeeded, <c>false</c> if it failed.</returns>
        static public bool DoLogonDialog(IWin32Window owner)
        {
            // Silent directory logon is not attempted here, because options is null in the full
            // overload.
            return DoLogonDialog(owner, null);
        }

        /// <summary>
        /// <para>Performs an Dialog-based logon of the current user.</para>
        /// <para>The application is logged on with the default application enabling impersonalised logon, ie the LDAP domain user as provided by Windows.</para>
        /// <para>The function does nothing if both the current AppDomain and the current thread identity have already been logged on.</para>
        /// <para><b>Return Value:</b> <c>true</c> if the user has been logged on, <c>false</c> if the user refused logon or another, fatal error occurred. Another fatal error is indicated when an exception is displayed to the user directly.</para>
        /// </summary>
        /// <param name="owner">The owner form.</param>
        /// <param name="options">The <see cref="LogonOptions"/> object.</param>
        /// <returns><c>true</c> if <b>DoLogonDialog</b> succeeded, <c>false</c> if it failed.</returns>
        static public bool DoLogonDialog(IWin32Window owner, LogonOptions options)
        {
            // A null application makes the full overload fall back to DefaultApplicationName.
            return DoLogonDialog(owner, null, options);
        }

        /// <summary>
        /// <para>Performs an Dialog-based logon of the current user.</para>
        /// <para>The function does nothing if both the current AppDomain and the current thread identity have already been logged on.</para>
        /// <para><b>Return Value:</b> <c>true</c> if the user has been logged on, <c>false</c> if the user refused logon or another, fatal error occurred. Another fatal error is indicated when an exception is displayed to the user directly.</para>
        /// </summary>
        /// <param name="owner">The owner form.</param>
        /// <param name="application">The application name as used in the global security configuration.</param>
        /// <returns><c>true</c> if <b>DoLogonDialog</b> succeeded, <c>false</c> if it failed.</returns>
        static public bool DoLogonDialog(IWin32Window owner, string application)
        {
            // This is the only convenience overload that turns silent directory logon on by
            // default.
            return DoLogonDialog(owner, application, LogonOptions.AllowSilentLdapLogon);
        }

        /// <summary>
        /// <para>Performs an Dialog-based logon of the current user.</para>
        /// <para>The function does nothing if both the current AppDomain and the current thread identity have already been logged on.</para>
        /// <para><b>Return Value:</b> <c>true</c> if the user has been logged on, <c>false</c> if the user refused logon or another, fatal error occurred. Another fatal error is indicated when an exception is displayed to the user directly.</para>
        /// </summary>
        /// <param name="owner">The owner form.</param>
        /// <param name="application">The application name as used in the global security configuration.</param>
        /// <param name="options">The <see cref="LogonOptions"/> object.</param>
        /// <returns><c>true</c> if <b>DoLogonDialog</b> succeeded, <c>false</c> if it failed.</returns>
        static public bool DoLogonDialog(IWin32Window owner, string application, LogonOptions options)
        {
            // The order of steps matters. Old logon data is cleared first, then the computer's
            // default org unit is set, then the application name is set, and only then is user
            // mode checked and logon attempted, so every logon path sees fresh state.
            try
            {
                // Perform any necessary cleanups
                // This ensures that no stale logon data is left behind by previous logons.
                LogonData.DoLogoff(null);

                // This runs before any logon attempt so that the silent and dialog logons can use
                // the computer's default org unit.
                InitComputerDefaultOrgUnit();

                // Use the default application if none has been specified.
                if (application == null)
                {
                    application = DefaultApplicationName;
                }

                // This must be set before TrySilentLDAPLogon or the dialog runs, because the
                // application name selects the entry in the global security configuration.
                LogonData.ApplicationName = application;

                if (LogonData.IsUserModeEnabled)       // User management is switched ON
                {
                    // The flag is tested by masking, so other bits in options do not disable
                    // silent logon.
                    bool trySilent = (options & LogonOptions.AllowSilentLdapLogon) == LogonOptions.AllowSilentLdapLogon;
                    if (trySilent)
                    {
                        // A successful TrySilentLDAPLogon is not trusted on its own; IsLoggedOn
                        // must also be true. If either check fails, the code falls through to the
                        // interactive dialog instead of returning false.
                        if (LogonData.TrySilentLDAPLogon() && LogonData.IsLoggedOn)
                        {
                            return true;
                        }
                    }

                    // The user has to logon to the CM explicitly.
                    using (LogonDialog logonForm = new LogonDialog())
                    {
                        logonForm.LogonOptions = options;
                        // Any result other than OK, including Cancel and closing the window,
                        // counts as a refused logon. No cleanup is done on that path.
                        DialogResult result = logonForm.ShowDialog(owner);

                        if (result != DialogResult.OK)
                        {
                            return false;
                        }
                    }
                }
                else // User management is switched OFF
                {
                    // Impersonalise this thread using the Windows account.
                    LogonData.DoOperatingSystemLogon();
                }

                // This is reached after a dialog OK or after the operating-system logon. Neither
                // path here checks IsLoggedOn again.
                return true;
            }
            catch (EndpointNotFoundException)
            {
                // This uses DefaultDesktopOnly so the message is not tied to owner, which may be
                // null or not yet shown during startup.
                MessageBox.Show(Resources.ERR_USER_MANAGEMENT_SERVICE_NOT_RUNNING, 
                    Application.ProductName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error, 
                    MessageBoxDefaultButton.Button1, 
                    MessageBoxOptions.DefaultDesktopOnly);

                return false;
            }
            catch (Exception ex)
            {
                // Partial logon state left by the failed attempt is cleared before the error is
                // reported, so the caller never sees a half-logged-on session.
                LogonData.DoLogoff(null);

                string msg = String.Format(Resources.ERR_LOGON_2, application, ex.Message);

                // The owner is passed to the error report only if it is a Form. Any other
                // IWin32Window, or null, becomes null.
                var ownerForm = owner as Form;

                ChromeleonExceptionHandler.ReportError(ex, ownerForm, msg);

                return false;
            }
        }

        #endregion Methods
    }
}
