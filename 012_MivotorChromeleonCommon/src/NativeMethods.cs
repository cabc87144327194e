/*
 * Reads the installation profile from the application settings, checks the registry for user
 * account control being off, grants an account right through the local security policy, and turns
 * strings into read-only secure strings. Granting a right follows a fixed order: the account name
 * is looked up as a SID, the local policy is opened, the right is added and the policy handle is
 * closed again. Failures are returned as Windows error codes rather than thrown, and NTSTATUS
 * results are converted to those codes first.
 */
namespace Mivotor.Chromeleon.Common
{
    using System;
    using System.Configuration;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    /// <summary>
    /// Calls into Windows that the licence and service code needs.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The kind of installation, from the "Profile" application setting.
        /// </summary>
        internal enum ProfileType
        {
            /// <summary>
            /// Unknown stays first, so a default ProfileType is Unknown; GetProfile also returns it
            /// when the setting is missing or names no member.
            /// </summary>
            Unknown,
            Development,
            Validation,
            Production
        }

        internal static ProfileType GetProfile()
        {
            ProfileType profile;
            var setting = ConfigurationManager.AppSettings["Profile"];
            // The parse ignores case, so "production" or "PRODUCTION" gives Production; a missing
            // setting is null, fails to parse and yields Unknown.
            return Enum.TryParse(setting, true, out profile) ? profile : ProfileType.Unknown;
        }

        /// <summary>
        /// True when user account control is switched off (EnableLUA is 0).
        /// </summary>
        internal static bool UacIsDisabled()
        {
            // A missing key gives null, which ends in false rather than an exception.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System"))
            {
                var value = key != null ? key.GetValue("EnableLUA") : null;
                // Only a DWORD value of 0 counts as switched off; a missing value or one of
                // another registry type gives false.
                return value is int && (int)value == 0;
            }
        }

        /// <summary>
        /// LsaOpenPolicy takes this structure by reference; SetRight passes it with every field
        /// left zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LsaObjectAttributes
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public int Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        /// <summary>
        /// Length and MaximumLength count bytes, not characters, and Buffer is marshalled as a
        /// pointer to UTF-16 text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LsaUnicodeString
        {
            public ushort Length;
            public ushort MaximumLength;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Buffer;
        }

        /// <summary>
        /// Access bits combined for LsaOpenPolicy so that the policy handle may add account rights.
        /// </summary>
        private const int PolicyCreateAccount = 0x00000010;
        private const int PolicyLookupNames = 0x00000800;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref int sidSize,
            System.Text.StringBuilder domainName, ref int domainNameSize, out int use);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LsaObjectAttributes objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LsaUnicodeString[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        /// <summary>
        /// Grants a privilege (e.g. SeServiceLogonRight) to an account on this computer. Returns 0
        /// on success, else a Windows error code.
        /// </summary>
        internal static int SetRight(string accountName, string privilegeName)
        {
            int sidSize = 0, domainSize = 0, use;
            // This first call passes no buffers and only reports the needed SID and domain sizes,
            // so its failure is expected and its result is ignored.
            LookupAccountName(null, accountName, null, ref sidSize, null, ref domainSize, out use);
            var sid = new byte[sidSize];
            var domain = new System.Text.StringBuilder(domainSize);
            // The second call fills the buffers sized by the first; its failure code is read at
            // once, before another call can overwrite it.
            if (!LookupAccountName(null, accountName, sid, ref sidSize, domain, ref domainSize, out use))
                return Marshal.GetLastWin32Error();

            var attributes = new LsaObjectAttributes();
            IntPtr policy;
            // IntPtr.Zero as system name opens the policy of the local computer.
            uint status = LsaOpenPolicy(IntPtr.Zero, ref attributes, PolicyCreateAccount | PolicyLookupNames, out policy);
            // A non-zero NTSTATUS means no handle was opened, so the method returns before the try
            // block and LsaClose is not reached.
            if (status != 0)
                return LsaNtStatusToWinError(status);
            try
            {
                // Both lengths are in bytes: "SeServiceLogonRight" has 19 characters, so Length is
                // 38 and MaximumLength 40, counting the terminating null.
                var right = new LsaUnicodeString
                {
                    Buffer = privilegeName,
                    Length = (ushort)(privilegeName.Length * 2),
                    MaximumLength = (ushort)((privilegeName.Length + 1) * 2)
                };
                status = LsaAddAccountRights(policy, sid, new[] { right }, 1);
                return status == 0 ? 0 : LsaNtStatusToWinError(status);
            }
            finally
            {
                // The handle is closed whether adding the right succeeded or not.
                LsaClose(policy);
            }
        }
    }

    /// <summary>
    /// Turns strings into read-only secure strings.
    /// </summary>
    internal static class SecureStringExtensions
    {
        /// <summary>
        /// Each character is appended and the result is then made read-only, so callers can't
        /// change it; text must not be null, since the loop reads it.
        /// </summary>
        internal static System.Security.SecureString MakeSecureString(this string text)
        {
            var result = new System.Security.SecureString();
            foreach (char c in text)
                result.AppendChar(c);
            result.MakeReadOnly();
            return result;
        }
    }
}
