/*
 * Builds the launch data for an elevated helper process. Each of three factory methods fixes the
 * action word: Stop, Start or ChangeUserAccount. The constructor reads the executable path from
 * ChromeleonServiceStarter.Default, and the caller's exeDirectory is used only as the startup
 * path. GetArguments joins the service name, a remote flag and the action into one command line.
 */
using System;

namespace Mivotor.Chromeleon.Common.Services
{
    /// <summary>
    /// Use this class to setup up the settings for a new elevated process.
    /// </summary>
    public class ElevatedServiceSettings
    {
        private readonly bool m_Local;
        private readonly string m_Servicename;
        private readonly string m_Action;
        private readonly string m_ExecutablePath;
        private readonly string m_StartupPath;

        /// <summary>
        /// Private, so within this code instances come only from the three factories below, and the
        /// action is always one of their fixed strings.
        /// </summary>
        private ElevatedServiceSettings(string serviceName, bool local, string action, string exeDirectory)
        {
            m_Servicename = serviceName;
            m_Local = local;
            m_Action = action;

            // The executable path is read from ChromeleonServiceStarter.Default when the object is
            // built and is not taken from exeDirectory.
            m_ExecutablePath = ChromeleonServiceStarter.Default.ApplicationPath;
            m_StartupPath = exeDirectory;
        }

        public string ExecutablePath
        {
            get { return m_ExecutablePath; }
        }

        public string StartupPath
        {
            get { return m_StartupPath; }
        }

        public static ElevatedServiceSettings GetStopSettings(string serviceName, bool local, string exeDirectory)
        {
            return new ElevatedServiceSettings(serviceName, local, "Stop", exeDirectory);
        }

        public static ElevatedServiceSettings GetStartSettings(string serviceName, bool local, string exeDirectory)
        {
            return new ElevatedServiceSettings(serviceName, local, "Start", exeDirectory);
        }

        public static ElevatedServiceSettings GetChangeSettings(string serviceName, bool local, string exeDirectory)
        {
            return new ElevatedServiceSettings(serviceName, local, "ChangeUserAccount", exeDirectory);
        }

        public string GetArguments()
        {
            // The local flag is inverted: GetStartSettings("X", true, dir) yields "Service=X
            // DomainController=False Action=Start", because bool formats as True or False.
            return String.Format("Service={0} DomainController={1} Action={2}", m_Servicename, !m_Local, m_Action);
        }
    }
}
