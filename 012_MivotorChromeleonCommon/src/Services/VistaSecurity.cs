using System;
using System.Diagnostics;
using System.Security.Principal;

using Mivotor.Common;

namespace Mivotor.Chromeleon.Common.Services
{
    public static class VistaSecurity
    {
        /// <summary>
        /// Use this function to determine if the user account control is disabled on your machine.
        /// </summary>
        /// <returns>
        /// Returns true, if the user account control is disable. In the other case the return is false.
        /// </returns>
        public static bool IsUacDisabled()
        {
            return NativeMethods.UacIsDisabled();
        }

        /// <summary>
        /// Use this function to determine if this version of Windows is Vista (or higher in advance).
        /// </summary>
        /// <returns>
        /// Returns true, if this version of Windows is Vista (or higher). In the other case the return is false.
        /// </returns>
        public static bool IsVistaOrHigher()
        {
            // Major version 6 is Vista, so Windows 7 and later also count.
            return Environment.OSVersion.Version.Major >= 6;
        }

        /// <summary>
        /// Use this function to determine if the current user is a member of the operating system administrator group.
        /// </summary>
        /// <returns>
        /// Returns true, if the user is an member of the admin group. In the other case the return is false.
        /// </returns>
        public static bool IsAdmin()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            // If there is no identity, the user is treated as not being an administrator.
            if (id != null)
            {
                var p = new WindowsPrincipal(id);
                return p.IsInRole(WindowsBuiltInRole.Administrator);
            }
            return false;
        }

        /// <summary>
        /// Use this function to start a new executable with administrator rights.
        /// </summary>
        /// <remarks>
        /// If the user has enabled the UAC within the control panel, a UAC prompt should
        /// appear to ask the user for administrator consent. This prompt can be suppressed by disabling the UAC
        /// within the control panel. You can verify the state of UAC by means of the function VistaSecurity.IsUacDisabled().
        /// </remarks>
        /// <param name="elevatedServiceSettings">
        /// The required setting for the new elevated process.
        /// </param>
        public static void StartElevated(ElevatedServiceSettings elevatedServiceSettings)
        {
            var serviceProcessStartInfo = new ProcessStartInfo
            {
                CreateNoWindow = false,
                UseShellExecute = true,
                WorkingDirectory = elevatedServiceSettings.StartupPath,
                FileName = elevatedServiceSettings.ExecutablePath,
                Arguments = elevatedServiceSettings.GetArguments(),
                Verb = "runas"
            };

            try
            {
                using (var p = Process.Start(serviceProcessStartInfo))
                {
                    // Blocks until the elevated helper exits. Process.Start can return null when
                    // no new process is started, in which case this line throws.
                    p.WaitForExit();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }
    }
}
