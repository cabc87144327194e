using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Talrelor.Acquity.Common
{
    /// <summary>
    /// Provides common methods to Talrelor plug-ins concerning their Assemblies
    /// </summary>
    public class AssemblyHelper
    {
        //Required assemblies
        private const string TalrelorInstrumentSystemClientAssemblyName = "Talrelor.ACQUITY.InstrumentSystemClient";
        private const string TalrelorIInstrumentAssemblyName = "Talrelor.ACQUITY.IInstrumentSystem";

        // Required versions
        private const double RequiredAcquityVersion = 1.5;

        /// <summary>
        /// Verify if the version of the Acquity Framework required by the plugin is installed in the system, if so return true, otherwise false.
        /// </summary>
        /// <param name="isFrameworkInstalled">False, if Acquity Framework is not found in the system, otherwise it's True</param>
        /// <param name="isRequiredVersionInstalled">True or False if the required framework version is installed in the system</param>
        public void IsFrameworkInstalledWithSupportedVersion(out bool isFrameworkInstalled, out bool isRequiredVersionInstalled)
        {
            // -1 marks "not found"; any parsed version, including 0 from a failed parse, is
            // higher, so the highest loaded copy wins.
            double systemFrameworkMajor = -1;
            double systemInstrumentInterfaceMajor = -1;
            double parsedVersion;            

            // Only assemblies already loaded into this AppDomain are seen, not ones merely present
            // on disk.
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != null && !string.IsNullOrEmpty(a.FullName))
                {
                    // Substring match on the full name, so other assemblies whose names contain
                    // this text also count.
                    if (a.FullName.Contains(TalrelorInstrumentSystemClientAssemblyName))
                    {
                        parsedVersion = GetParsedVersionOfAssembly(a);
                        if (parsedVersion > systemFrameworkMajor) systemFrameworkMajor = parsedVersion;                      
                    }

                    else if (a.FullName.Contains(TalrelorIInstrumentAssemblyName))
                    {
                        parsedVersion = GetParsedVersionOfAssembly(a);
                        if (parsedVersion > systemInstrumentInterfaceMajor)
                            systemInstrumentInterfaceMajor = parsedVersion;                        
                    }
                }
            }

            // If Acquity Framework is not installed
            if (systemFrameworkMajor < 0)
            {
                // Without the framework, the version check is reported false whatever the
                // interface version is.
                isFrameworkInstalled = false;
                isRequiredVersionInstalled = false;
            }

            // If exists, check whether the required version is installed
            else
            {
                isFrameworkInstalled = true;
                // Both must reach the minimum; if the interface assembly is not loaded its -1
                // fails the check.
                double requiredVersion = GetRequiredVersionValue();
                isRequiredVersionInstalled = systemFrameworkMajor >= requiredVersion && systemInstrumentInterfaceMajor >= requiredVersion;
            }
        }

        /// <summary>
        /// This method gets the major and minor version info from dll
        /// and returns version as double
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        private double GetParsedVersionOfAssembly(Assembly assembly)
        {
            AssemblyName asmName = assembly.GetName();
            string parsedVersion = (asmName.Version.Major * 65536.0 + asmName.Version.Minor).ToString(CultureInfo.InvariantCulture);
            Trace.WriteLine("Found the following Talrelor Acquity dll in GAC: " + assembly.FullName);

            double version = 0;
            // Invariant culture keeps "." as the decimal separator; if parsing fails, 0 is
            // returned.
            double.TryParse(parsedVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out version);

            return version;
        }

        private static double GetRequiredVersionValue()
        {
            Version required = new Version(RequiredAcquityVersion.ToString("0.0##########", CultureInfo.InvariantCulture));
            return required.Major * 65536.0 + required.Minor;
        }
    }
}
