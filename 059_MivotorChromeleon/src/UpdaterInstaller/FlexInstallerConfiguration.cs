/*
 * Describes the conditions an installer package requires of the host (computer type, processor
 * architecture, minimum Windows version), along with the program to run, its options, exit code
 * mappings and a list of secured file paths. It answers whether the current machine meets those
 * conditions. The checks are read-only properties evaluated on each access: the computer type
 * check reads the registry, the architecture check asks whether the OS is 64-bit by loading
 * IsWow64Process from kernel32 at run time, and the version check compares Environment.OSVersion.
 * The constructor's defaults require x64, any computer type and a version above 6.4.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Mivotor.Chromeleon.InstallExeDriver;
using Mivotor.UpdaterInterfaces;
using Microsoft.Win32;

namespace Mivotor.Chromeleon.UpdaterInstaller
{
    public class FlexInstallerConfiguration : SignableConfigurationXml<FlexInstallerConfiguration>
    {
        public enum Architecture : int
        {
            Any = 0,
            x86 = 1,
            x64 = 2,
        }
  
        /// <summary>
        /// Bit flags: Any sets every bit so it includes every type, and Unknown is zero. The
        /// XmlEnum name makes XML spell TwoFourSeven as 247IC, and the Display name gives the same
        /// text for display.
        /// </summary>
        [Flags]
        public enum ComputerType : uint
        {
            Unknown = 0,

            [Display(Name = "247IC")]
            [System.Xml.Serialization.XmlEnum(Name = "247IC")]
            TwoFourSeven = 1,

            Any = UInt32.MaxValue
        }

        #region Win32 API Stuff

        /// <summary>
        /// Matches the native IsWow64Process signature, so the function pointer found at run time
        /// can be called as a managed delegate.
        /// </summary>
        private delegate bool IsWow64ProcessDelegate([In] IntPtr handle, out bool isWow64Process);

        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string libraryName);

        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hwnd, string procedureName);

        #endregion // Win32 API Stuff

        #region Constructors

        /// <summary>
        /// XmlSerializer runs this constructor before filling properties, so a file that omits an
        /// element keeps these defaults.
        /// </summary>
        public FlexInstallerConfiguration()
        {
            this.MinimumOsVersionMajor = 6;
            this.MinimumOsVersionMinor = 4;
            this.RequiredArchitecture = Architecture.x64;
            this.RequiredComputerType = ComputerType.Any;
        }

        public class SecuredFile
        {
            /// <summary>
            /// The full path to a file that requires it's repository to be secured (full control by admin only)
            /// </summary>
            public string Path;
        }

        #endregion // Constructors

        #region Properties

        public ComputerType RequiredComputerType { get; set; }
        public Architecture RequiredArchitecture { get; set; }
        public int MinimumOsVersionMajor { get; set; }
        public int MinimumOsVersionMinor { get; set; }
        public string ProductName { get; set; }
        public bool ChromeleonResponseFileIsRequired { get; set; }
        public bool ChromeleonServiceManagementIsRequired { get; set; }

        public string ProgramName { get; set; }
        public string ProgramArguments { get; set; }
        public string ProgramWorkingFolder { get; set; }

        public List<UpdaterInstallationOption> InstallationOptionsList { get; set; }
        public List<ExitCodeResponseMapping> ExitCodeResponseList { get; set; }
        public List<SecuredFile> SecuredFilesList { get; set; }

        public string ChromeleonProductName
        {
            get
            {
                var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                return string.Format("{0} {1}.{2}.{3} ({4})",
                    version.ProductName,
                    version.ProductMajorPart,
                    version.ProductMinorPart,
                    version.ProductBuildPart,
                    version.ProductPrivatePart);
            }
        }

        /// <summary>
        /// Static fields, so XmlSerializer does not write these tokens to the configuration file.
        /// </summary>
        public static readonly string CmProductNameToken = "%CmProductName%";
        public static readonly string CmResponseFileToken = "%CmResponseFile%";
        public static readonly string CmUpdateMappedDriveToken = "%CmUpdateMappedDrive%";

        #endregion // Properties

        #region Utilities

        /// <summary>
        /// True only when the key exists under HKLM and has a Version value; a missing key, a
        /// missing value or any exception such as denied access yields false. A 32-bit process on
        /// 64-bit Windows reads the redirected 32-bit registry view.
        /// </summary>
        public bool IsHostComputer247IC
        {
            get
            {
                var is247ic = false;

                try
                {
                    using (var registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brimerel\247IC"))
                    {
                        // Check for the version value of the '247IC' key
                        if (registryKey != null)
                        {
                            if (registryKey.GetValue("Version") != null)
                            {
                                is247ic = true;
                            }
                        }
                    }
                }
                catch
                {
                    is247ic = false;
                }

                return is247ic;
            }
        }

        /// <summary>
        /// Any short-circuits to true without touching the registry; otherwise a type containing
        /// the TwoFourSeven bit defers to the registry check. Example: Unknown (0) lacks that bit
        /// and so never matches.
        /// </summary>
        public bool ComputerMatchesRequiredType
        {
            get
            {
                var matches = RequiredComputerType == ComputerType.Any;

                if (!matches && RequiredComputerType.HasFlag(ComputerType.TwoFourSeven))
                {
                    matches = IsHostComputer247IC;
                }

                return matches;
            }
        }

        /// <summary>
        /// Any accepts every OS; otherwise the required value must agree with the OS bitness.
        /// Example: the default x64 on 32-bit Windows gives false, and x86 on 64-bit Windows also
        /// gives false.
        /// </summary>
        public bool OsMatchesRequiredArchitecture
        {
            get
            {
                bool isOk = true;
                Architecture requiredOsArchitecture = this.RequiredArchitecture;

                if (requiredOsArchitecture != Architecture.Any)
                {
                    isOk = IsOs64Bit() ? (requiredOsArchitecture == Architecture.x64) : (requiredOsArchitecture == Architecture.x86);
                }

                return isOk;
            }
        }

        /// <summary>
        /// Compares the major version first and looks at the minor version only when the majors are
        /// equal, where the minor must be strictly greater. Example with the 6.4 defaults: 10.0
        /// passes on major, 6.5 passes on minor, and 6.4 and 6.3 fail. The build number is ignored.
        /// </summary>
        public bool OsVersionExceedsMinimum
        {
            get
            {
                bool isOk = false;
                OperatingSystem currentEnvironment = Environment.OSVersion;

                if (currentEnvironment.Version.Major > this.MinimumOsVersionMajor)
                {
                    isOk = true;
                }
                else if (currentEnvironment.Version.Major == this.MinimumOsVersionMajor)
                {
                    isOk = (currentEnvironment.Version.Minor > this.MinimumOsVersionMinor);
                }

                return isOk;
            }
        }

        /// <summary>
        /// A 64-bit process implies a 64-bit OS; a 32-bit process asks IsWow64Process whether it is
        /// running under WOW64.
        /// </summary>
        public static bool IsOs64Bit()
        {
            return (IntPtr.Size == 8 || (IntPtr.Size == 4 && Is32BitProcessOn64BitProcessor()));
        }

        /// <summary>
        /// Looks the function up at run time instead of importing it directly, so a kernel32
        /// without IsWow64Process yields null instead of a load failure.
        /// </summary>
        private static IsWow64ProcessDelegate GetIsWow64ProcessDelegate()
        {
            IntPtr handle = LoadLibrary("kernel32");

            if (handle != IntPtr.Zero)
            {
                IntPtr fnPtr = GetProcAddress(handle, "IsWow64Process");

                if (fnPtr != IntPtr.Zero)
                {
                    return (IsWow64ProcessDelegate)Marshal.GetDelegateForFunctionPointer(fnPtr, typeof(IsWow64ProcessDelegate));
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false when the function is unavailable or the call itself fails, so such systems
        /// are treated as 32-bit.
        /// </summary>
        private static bool Is32BitProcessOn64BitProcessor()
        {
            bool retVal = false;
            IsWow64ProcessDelegate fnDelegate = GetIsWow64ProcessDelegate();
            bool isProcessorWow64;

            if (fnDelegate != null && fnDelegate(Process.GetCurrentProcess().Handle, out isProcessorWow64))
            {
                retVal = isProcessorWow64;
            }

            return retVal;
        }

        #endregion // Utilities
    }
}
