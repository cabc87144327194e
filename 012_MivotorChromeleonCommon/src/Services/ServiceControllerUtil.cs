/*
 * Reads and changes Windows service state through the Service Control Manager, either on this
 * machine or on the computer named by the IDiscoveryAccessProvider obtained from ServiceLocator.
 * GetComputerName picks the target machine, and controller lookups list every service there and
 * match on name. Reading an account queries the service's start name, decides between LocalSystem
 * and a domain user, and splits the domain from the user name. Writing an account validates the
 * setting (a domain user by impersonating with the password), grants the logon-as-service right
 * for local changes, composes the account name and sets it as the start name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.ServiceProcess;
using System.IO;

using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Chromeleon.ServicesManager;
using Mivotor.Common;

using Microsoft.Win32.SafeHandles;

namespace Mivotor.Chromeleon.Common.Services
{
    /// <summary>
    /// All members used here are static, and the public constructor holds no state.
    /// </summary>
    public class ServiceControllerUtil
    {
        /// <summary>
        /// Win32 SCM access masks passed to OpenSCManager: connect access for reading start names
        /// in GetStartname, create-service access for changing them in SetStartname.
        /// </summary>
        private const int ScManagerConnect = 0x0001;
        private const int ScManagerCreateService = 0x0002;

        public ServiceControllerUtil()
        {
        }

        /// <summary>
        /// GetServiceController - gets an instance ServiceController for the given ServiceName.
        /// The service could run on a remote machine, the default is the local machine.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns>Return null - service is not installed.</returns>
        public static ServiceController GetServiceController(string serviceName)
        {
            String computerName;
            try
            {
                // GetComputerName(false) dereferences the provider from ServiceLocator and its
                // ComputerName, so a null there surfaces as NullReferenceException and is replaced
                // by one carrying the ErrorDiscoverServiceProviderUnavailable text.
                computerName = GetComputerName(false);
            }
            catch (NullReferenceException)
            {
                throw new NullReferenceException(Resources.ErrorDiscoverServiceProviderUnavailable);
            }

            return GetServiceControllerInstance(serviceName, computerName);
        }

        /// <summary>
        /// Gets an instance ServiceController for the given ServiceName.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="computerName"></param>
        /// <returns>Return null - service is not installed.</returns>
        private static ServiceController GetServiceControllerInstance(string serviceName, string computerName)
        {
            ServiceController serviceController = null;
            try
            {
                // Lists every service on the target machine and compares ServiceName with
                // case-sensitive ordinal equality; with no match the result is null, which callers
                // read as not installed.
                ServiceController[] services = ServiceController.GetServices(computerName);
                serviceController = services.FirstOrDefault(x => x.ServiceName == serviceName);
                return serviceController;
            }
            catch (InvalidOperationException)
            {
                if (serviceController != null)
                    serviceController.Dispose();
            }

            // Reached only after GetServices or the search threw InvalidOperationException; that
            // failure is reported as a NullReferenceException with the ErrorEmptyServiceName text
            // rather than as a null result.
            throw new NullReferenceException(Resources.ErrorEmptyServiceName);
        }

        public static ServiceController GetLocalServiceController(string serviceName)
        {
            // The local variant uses Environment.MachineName directly and so does not need the
            // discovery provider.
            var computerName = GetComputerName(true);
            return GetServiceControllerInstance(serviceName, computerName);
        }

        public static bool IsLocalServiceControllerInstalled(string sericeName)
        {
            bool serviceControllerInstalled;
            // A null controller means not installed; a using block accepts null, and a found
            // controller is disposed before returning.
            using (ServiceController controller = GetLocalServiceController(sericeName))
            {
                serviceControllerInstalled = !(controller == null);
            }
            return serviceControllerInstalled;
        }

        public static IServiceAccountSetting GetLocalServiceAccount(string serviceName)
        {
            // Placeholder result kept when the service name is empty or a caught lookup error
            // occurs: Unknown type, "---" for domain and name, and Message set to the reason.
            IServiceAccountSetting serviceAccountSetting = new ServiceAccountSetting
            {AccountType = ServiceAccountType.Unknown, Domain = "---", Name = "---", Message = string.Empty};

            string startname = string.Empty;
            string machineName = string.Empty;

            if (!string.IsNullOrEmpty(serviceName))
            {
                try
                {
                    // This variant always queries the local machine, and the machine name also
                    // serves as the default domain below.
                    machineName = Environment.MachineName;
                    startname = GetStartname(machineName, serviceName);
                    bool isSystem = false;

                    // Case local System
                    try
                    {
                        // Enum.Parse is case-sensitive here, so only the exact name "LocalSystem"
                        // takes this branch; a null or unknown name throws, the exception is
                        // swallowed, and the SID check below decides instead.
                        var serviceAccount = (ServiceAccount) Enum.Parse(typeof (ServiceAccount), startname);
                        if (serviceAccount == ServiceAccount.LocalSystem)
                        {
                            isSystem = true;
                        }
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }

                    if (!isSystem)
                    {
                        // Resolves the start name to a SID and treats it as system when that SID
                        // is the well-known LocalSystem SID, so a name like NT AUTHORITY\SYSTEM is
                        // also detected; an unmappable name throws IdentityNotMappedException,
                        // caught below.
                        var ntAccount = new NTAccount(startname);
                        var sid = (SecurityIdentifier) ntAccount.Translate(typeof (SecurityIdentifier));
                        isSystem = sid.IsWellKnown(WellKnownSidType.LocalSystemSid);
                    }

                    string domain;
                    string userName;

                    // Example: "CORP\svc" gives domain "CORP" and user "svc", while "LocalSystem"
                    // gives an empty domain and user "LocalSystem".
                    SplitAccountNameFormat(startname, out domain, out userName);
                    // System accounts keep the split domain, even if empty; any other account
                    // without a domain prefix gets the machine name, so "svc" on PC1 becomes
                    // DomainUser PC1 and svc.
                    serviceAccountSetting = new ServiceAccountSetting
                    {
                        AccountType = isSystem ? ServiceAccountType.LocalSystem : ServiceAccountType.DomainUser,
                        Domain = isSystem ? domain : String.IsNullOrEmpty(domain) ? machineName : domain,
                        Name = userName,
                        Message = string.Empty
                    };
                }
                catch (ApplicationException appException)
                {
                    // Only ApplicationException and IdentityNotMappedException become a message,
                    // formatted with the error text, machine name and start name; any other
                    // exception propagates to the caller.
                    serviceAccountSetting.Message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMessageAccountSettings, appException.Message, machineName, startname);
                }
                catch (IdentityNotMappedException idException)
                {
                    serviceAccountSetting.Message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMessageAccountSettings, idException.Message, machineName, startname);
                }
            }
            else
            {
                // An empty or null name never reaches the SCM; the placeholder is returned with
                // only this message set.
                serviceAccountSetting.Message = Resources.ErrorMessageEmptyServiceName;
            }
            return serviceAccountSetting;
        }

        public static IServiceAccountSetting GetServiceAccount(string serviceName)
        {
            IServiceAccountSetting serviceAccountSetting = new ServiceAccountSetting
            {AccountType = ServiceAccountType.Unknown, Domain = "---", Name = "---", Message = string.Empty};

            var startname = string.Empty;
            var machineName = string.Empty;

            if (!string.IsNullOrEmpty(serviceName))
            {
                // The provider is fetched outside the try; a null provider or ComputerName raises
                // NullReferenceException, which neither catch below handles.
                var provider = ServiceLocator.GetService<IDiscoveryAccessProvider>();
                try
                {
                    machineName = provider.ComputerName;
                    // Any casing of "localhost" is replaced by the real machine name, and that
                    // name is what the SCM query and the default domain receive.
                    if (machineName.ToLower().CompareTo("localhost") == 0)
                        machineName = Environment.MachineName;

                    startname = GetStartname(machineName, serviceName);
                    var isSystem = false;

                    // Case local System
                    try
                    {
                        var serviceAccount = (ServiceAccount) Enum.Parse(typeof (ServiceAccount), startname);
                        if (serviceAccount == ServiceAccount.LocalSystem)
                        {
                            isSystem = true;
                        }
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }

                    if (!isSystem)
                    {
                        var ntAccount = new NTAccount(startname);
                        var sid = (SecurityIdentifier) ntAccount.Translate(typeof (SecurityIdentifier));
                        isSystem = sid.IsWellKnown(WellKnownSidType.LocalSystemSid);
                    }

                    string domain;
                    string userName;

                    SplitAccountNameFormat(startname, out domain, out userName);
                    serviceAccountSetting = new ServiceAccountSetting
                    {
                        AccountType = isSystem ? ServiceAccountType.LocalSystem : ServiceAccountType.DomainUser,
                        Domain = isSystem ? domain : String.IsNullOrEmpty(domain) ? machineName : domain,
                        Name = userName,
                        Message = string.Empty
                    };
                }
                catch (ApplicationException appException)
                {
                    serviceAccountSetting.Message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMessageAccountSettings, appException.Message, machineName, startname);
                }
                catch (IdentityNotMappedException idException)
                {
                    serviceAccountSetting.Message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMessageAccountSettings, idException.Message, machineName, startname);
                }
            }
            else
            {
                serviceAccountSetting.Message = Resources.ErrorMessageEmptyServiceName;
            }
            return serviceAccountSetting;
        }

        /// <summary>
        /// Path.DirectorySeparatorChar is a backslash on Windows. Only the first two parts are
        /// kept, so "A\B\C" gives domain A and user B, and "A\" gives an empty user. A null input
        /// throws from IndexOf.
        /// </summary>
        public static void SplitAccountNameFormat(string ntAccountName, out string domain, out string userName)
        {
            domain = string.Empty;

            if (ntAccountName.IndexOf(Path.DirectorySeparatorChar) != -1)
            {
                domain = ntAccountName.Split(Path.DirectorySeparatorChar)[0];
                userName = ntAccountName.Split(Path.DirectorySeparatorChar)[1];
                return;
            }

            userName = ntAccountName;
        }

        private static string GetStartname(string machineName, string serviceName)
        {
            // Starts as IntPtr.Zero so the finally block has a defined value to pass if
            // OpenSCManager throws.
            IntPtr scmHandle = IntPtr.Zero;
            try
            {
                // Open service manager with SC_MANAGER_CONNECT, which is required for QueryStartName
                scmHandle = ServiceControlHelper.OpenSCManager(machineName, null, ScManagerConnect);
                // The result is whatever QueryStartName reports for the service; callers parse it
                // as an account name.
                return ServiceControlHelper.QueryStartName(scmHandle, serviceName);
            }
            finally
            {
                ServiceControlHelper.CloseServiceHandle(scmHandle);
            }
        }

        public static bool SetLocalServiceAccount(string serviceName, IServiceAccountSetting serviceAccountSetting)
        {
            return SetServiceAccountOfService(serviceName, serviceAccountSetting, true);
        }

        public static bool SetServiceAccount(string serviceName, IServiceAccountSetting serviceAccountSetting)
        {
            return SetServiceAccountOfService(serviceName, serviceAccountSetting, false);
        }

        /// <summary>
        /// Returns false without changes for a null or empty service name, or when
        /// ProofOfServiceControllerSecurity declines; invalid settings and failed steps throw
        /// instead.
        /// </summary>
        private static bool SetServiceAccountOfService(string serviceName, IServiceAccountSetting serviceAccountSetting, bool isLocal)
        {
            var success = false;

            // Validate parameters
            if (!string.IsNullOrEmpty(serviceName))
            {
                // Validate
                ValidateServiceAccountSettings(serviceAccountSetting);

                // Composed after validation, because validation rewrites a LocalSystem setting to
                // an empty domain and the name "LocalSystem", giving the account name
                // "LocalSystem".
                var accountName = GetAccountName(serviceAccountSetting);

                // Grant service logon right
                if ((isLocal) && (serviceAccountSetting.AccountType == ServiceAccountType.DomainUser))
                {
                    // Only for local changes to a domain user. A non-zero return from SetRight
                    // counts as failure, and the last Win32 error becomes the inner exception.
                    var returnValue = NativeMethods.SetRight(accountName, "SeServiceLogonRight");
                    if (returnValue != 0)
                    {
                        var error = Marshal.GetLastWin32Error();
                        var innerException = new Win32Exception(error);
                        throw new ApplicationException(Resources.ErrorMessageSetPrivilegeLogOnAsService, innerException);
                    }
                }

                // Change service start name
                var computerName = GetComputerName(isLocal);
                // An empty machine or account name aborts with ApplicationException; these checks
                // run after the logon-right step, so a right already granted stays granted.
                if (string.IsNullOrEmpty(computerName))
                    throw new ApplicationException(Resources.InvalidMachineName);

                if (string.IsNullOrEmpty(accountName))
                    throw new ApplicationException(Resources.InvalidLoginData);

                // The start name is changed only when this check passes, and the password travels
                // on as the SecureString.
                if (ServiceControlHelper.ProofOfServiceControllerSecurity(serviceName, computerName))
                {
                    SetStartname(computerName, serviceName, accountName, serviceAccountSetting.Password);
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// With isLocal set, returns Environment.MachineName. Otherwise returns the provider's
        /// ComputerName, with "LocalHost" in any case mapped to the local name, while a name such
        /// as "LABSERVER" is returned unchanged.
        /// </summary>
        private static String GetComputerName(bool isLocal)
        {
            String computerName;
            if (isLocal)
            {
                computerName = Environment.MachineName;
            }
            else
            {
                var provider = ServiceLocator.GetService<IDiscoveryAccessProvider>();
                computerName = provider.ComputerName;
                if (computerName.ToLower().CompareTo("localhost") == 0)
                    computerName = Environment.MachineName;
            }

            return computerName;
        }

        /// <summary>
        /// A backslash is inserted only for DomainUser: "CORP" and "svc" give "CORP\svc". Other
        /// types concatenate directly, so a validated LocalSystem setting yields "LocalSystem".
        /// </summary>
        private static string GetAccountName(IServiceAccountSetting serviceAccountSetting)
        {
            // Composing accoun name
            var accountName = serviceAccountSetting.Domain;
            if (serviceAccountSetting.AccountType == ServiceAccountType.DomainUser)
            {
                accountName += "\\";
            }
            accountName += serviceAccountSetting.Name;
            return accountName;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null setting; account types other than DomainUser and
        /// LocalSystem pass through unchanged.
        /// </summary>
        public static void ValidateServiceAccountSettings(IServiceAccountSetting serviceAccountSetting)
        {
            // Validate the arguments
            if (serviceAccountSetting == null)
                throw new ArgumentNullException("serviceAccountSetting");

            // Service identity must be valid or an exception is thrown
            switch (serviceAccountSetting.AccountType)
            {
                case ServiceAccountType.DomainUser:
                    // A domain user must carry a password, and it is checked by attempting to
                    // impersonate Domain and Name with it.
                    if (serviceAccountSetting.Password != null)
                    {
                        // The SecureString is copied into an unmanaged BSTR to obtain plain text
                        // for TryToImpersonate; the finally block zeroes and frees that BSTR
                        // whether or not the login succeeds.
                        var passworPtr = Marshal.SecureStringToBSTR(serviceAccountSetting.Password);
                        try
                        {
                            if (!ServiceControlHelper.TryToImpersonate(serviceAccountSetting.Domain, serviceAccountSetting.Name, Marshal.PtrToStringBSTR(passworPtr)))
                            {
                                // After a failed login the password is cleared unless it is
                                // read-only; strings from CreateSecureString are read-only and
                                // stay intact.
                                if (!serviceAccountSetting.Password.IsReadOnly())
                                {
                                    // Dispose password
                                    serviceAccountSetting.Password.Clear();
                                }
                                // Thrown when impersonation fails, after any clearing, so the
                                // caller sees InvalidLoginData and its setting may now hold an
                                // empty password.
                                throw new ApplicationException(Resources.InvalidLoginData);
                            }
                        }
                        finally
                        {
                            if (IntPtr.Zero != passworPtr)
                                Marshal.ZeroFreeBSTR(passworPtr);
                        }
                    }
                    else
                    {
                        throw new ApplicationException(Resources.InvalidLoginData);
                    }

                    break;

                case ServiceAccountType.LocalSystem:
                    // Case service account type is "local system"
                    // - domain is unused
                    serviceAccountSetting.Domain = string.Empty;
                    // Mutates the caller's object: LocalSystem becomes an empty domain, the name
                    // "LocalSystem" and no password, which GetAccountName then turns into the
                    // start name.
                    serviceAccountSetting.Name = ServiceAccount.LocalSystem.ToString();
                    serviceAccountSetting.Password = null;
                    break;
            }
        }

        /// <summary>
        /// Opens the SCM on the target machine with create-service access and passes the composed
        /// account name and password to SetStartName; the handle is closed in finally even if the
        /// change throws.
        /// </summary>
        private static void SetStartname(string machineName, string serviceName, string accountName, SecureString password)
        {
            IntPtr scmHandle = IntPtr.Zero;
            try
            {
                // Open service manager with SC_MANAGER_CREATE_SERVICE access
                scmHandle = ServiceControlHelper.OpenSCManager(machineName, null, ScManagerCreateService);
                ServiceControlHelper.SetStartName(scmHandle, serviceName, accountName, password);
            }
            finally
            {
                ServiceControlHelper.CloseServiceHandle(scmHandle);
            }
        }

        /// <summary>
        /// A null reader yields null; otherwise every remaining character is appended, so an empty
        /// reader gives an empty string.
        /// </summary>
        public static SecureString CreateSecureString(StringReader stringReader)
        {
            if (stringReader == null)
                return null;

            var secureString = new SecureString();
            // Peek returns -1 at end of input, so the loop stops after the last character.
            while (stringReader.Peek() >= 0)
            {
                var passwordChar = (char) stringReader.Read();
                secureString.AppendChar(passwordChar);
            }
            // Made read-only so the validation step cannot clear it after a failed login.
            secureString.MakeReadOnly();
            
            return secureString;
        }
    }
}
