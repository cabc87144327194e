/*
 * Reads and changes the account a Windows service runs under, and checks beforehand whether the
 * caller has the rights and whether a set of credentials is valid. A caller opens a manager handle
 * with OpenSCManager, passes it to QueryStartName or SetStartName, and finally releases it with
 * CloseServiceHandle. QueryStartName and SetStartName each open and close their own service
 * handle. Failures in that path throw Win32Exception with the last Win32 error, while the two
 * probe methods report any failure as false.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Mivotor.Chromeleon.ServicesManager
{
    /// <summary>
    /// Calls of the Windows service control manager and of the logon API that the service account
    /// settings need.
    /// </summary>
    public static class ServiceControlHelper
    {
        /// <summary>
        /// Access rights: query-config is used for reading the start name, change-config for
        /// setting it and for the rights probe, and connect for opening the manager in the probe.
        /// </summary>
        private const int ServiceQueryConfig = 0x0001;
        private const int ServiceChangeConfig = 0x0002;
        private const int ScManagerConnect = 0x0001;
        /// <summary>
        /// Passed for service type, start type and error control so that ChangeServiceConfig keeps
        /// their current values.
        /// </summary>
        private const uint ServiceNoChange = 0xFFFFFFFF;
        /// <summary>
        /// Network logon with the default provider, which checks the credentials without starting
        /// an interactive session.
        /// </summary>
        private const int Logon32LogonNetwork = 3;
        private const int Logon32ProviderDefault = 0;

        /// <summary>
        /// PtrToStructure fills the fields in declaration order, so their order and types must
        /// match the native service configuration record. The string fields are copied from
        /// pointers that lead into the same buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class QueryServiceConfigData
        {
            public int ServiceType;
            public int StartType;
            public int ErrorControl;
            public string BinaryPathName;
            public string LoadOrderGroup;
            public int TagId;
            public string Dependencies;
            public string ServiceStartName;
            public string DisplayName;
        }

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeOpenSCManager(string machineName, string databaseName, int desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeOpenService(IntPtr scmHandle, string serviceName, int desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle", SetLastError = true)]
        private static extern bool NativeCloseServiceHandle(IntPtr handle);

        [DllImport("advapi32.dll", EntryPoint = "QueryServiceConfigW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool NativeQueryServiceConfig(IntPtr serviceHandle, IntPtr buffer, int bufferSize, out int bytesNeeded);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfigW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool NativeChangeServiceConfig(IntPtr serviceHandle, uint serviceType, uint startType, uint errorControl,
            string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, IntPtr password, string displayName);

        [DllImport("advapi32.dll", EntryPoint = "LogonUserW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool NativeLogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool NativeCloseHandle(IntPtr handle);

        /// <summary>
        /// Opens the service control manager of a machine; throws when access is refused.
        /// </summary>
        public static IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess)
        {
            // The last error is read at once, before any other call can overwrite it; this is why
            // the import sets SetLastError.
            var handle = NativeOpenSCManager(machineName, databaseName, desiredAccess);
            if (handle == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return handle;
        }

        /// <summary>
        /// Closes a handle of the service control manager; a zero handle is ignored.
        /// </summary>
        public static void CloseServiceHandle(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                NativeCloseServiceHandle(handle);
        }

        /// <summary>
        /// Returns the account a service runs under.
        /// </summary>
        public static string QueryStartName(IntPtr scmHandle, string serviceName)
        {
            // The private OpenService throws, so the rest of the method can rely on a valid
            // handle, and the outer finally always closes it.
            IntPtr serviceHandle = OpenService(scmHandle, serviceName, ServiceQueryConfig);
            try
            {
                int bytesNeeded;
                // This first call has no buffer and only asks for the size. Its failure is
                // expected and its result is ignored; bytesNeeded receives the size the second
                // call needs.
                NativeQueryServiceConfig(serviceHandle, IntPtr.Zero, 0, out bytesNeeded);
                IntPtr buffer = Marshal.AllocHGlobal(bytesNeeded);
                try
                {
                    if (!NativeQueryServiceConfig(serviceHandle, buffer, bytesNeeded, out bytesNeeded))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    var config = new QueryServiceConfigData();
                    // The strings are copied out while the buffer is still allocated, so the
                    // returned start name stays valid after FreeHGlobal.
                    Marshal.PtrToStructure(buffer, config);
                    return config.ServiceStartName;
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            finally
            {
                CloseServiceHandle(serviceHandle);
            }
        }

        /// <summary>
        /// Sets the account and password a service runs under; everything else stays as it is.
        /// </summary>
        public static void SetStartName(IntPtr scmHandle, string serviceName, string accountName, SecureString password)
        {
            IntPtr serviceHandle = OpenService(scmHandle, serviceName, ServiceChangeConfig);
            // A null password is passed as a null pointer, which leaves the stored password
            // unchanged. Otherwise the plain text is copied to unmanaged memory for the call.
            IntPtr passwordPtr = password != null ? Marshal.SecureStringToGlobalAllocUnicode(password) : IntPtr.Zero;
            try
            {
                // The null strings and the no-change constants leave every other setting of the
                // service as it is.
                if (!NativeChangeServiceConfig(serviceHandle, ServiceNoChange, ServiceNoChange, ServiceNoChange,
                        null, null, IntPtr.Zero, null, accountName, passwordPtr, null))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                // The copy is zeroed before it is freed, so the plain-text password does not stay
                // in memory.
                if (passwordPtr != IntPtr.Zero)
                    Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
                CloseServiceHandle(serviceHandle);
            }
        }

        /// <summary>
        /// True when the current user may change the configuration of the service on that machine.
        /// </summary>
        public static bool ProofOfServiceControllerSecurity(string serviceName, string machineName)
        {
            // The native functions are called directly, so any failure (an unreachable machine, a
            // missing service or missing rights) gives false instead of an exception.
            IntPtr scmHandle = NativeOpenSCManager(machineName, null, ScManagerConnect);
            if (scmHandle == IntPtr.Zero)
                return false;
            try
            {
                // Asking for the change-config right is itself the test; the handle is never used
                // and is closed at once.
                IntPtr serviceHandle = NativeOpenService(scmHandle, serviceName, ServiceChangeConfig);
                if (serviceHandle == IntPtr.Zero)
                    return false;
                NativeCloseServiceHandle(serviceHandle);
                return true;
            }
            finally
            {
                NativeCloseServiceHandle(scmHandle);
            }
        }

        /// <summary>
        /// True when Windows accepts the account name and password.
        /// </summary>
        public static bool TryToImpersonate(string domain, string userName, string password)
        {
            IntPtr token;
            if (!NativeLogonUser(userName, domain, password, Logon32LogonNetwork, Logon32ProviderDefault, out token))
                return false;
            // The token only proves that the logon succeeded and is closed straight away; the
            // current thread's identity is not changed.
            NativeCloseHandle(token);
            return true;
        }

        /// <summary>
        /// Throwing counterpart of the native call, shared by QueryStartName and SetStartName.
        /// </summary>
        private static IntPtr OpenService(IntPtr scmHandle, string serviceName, int desiredAccess)
        {
            var handle = NativeOpenService(scmHandle, serviceName, desiredAccess);
            if (handle == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return handle;
        }
    }
}
