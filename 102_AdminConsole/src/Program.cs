using System;
using System.Windows.Forms;
using log4net;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole
{
    /// <summary>
    /// The admin console program (AdminConsole.exe, which the client's shell starts from its
    /// folder): the user logs on as the console's application, then the console shows the
    /// plug-ins AdminConsolePlugins.xml lists. When the window closes the console's services
    /// (the user service's access among them) shut down and the user is logged off.
    /// </summary>
    public static class Program
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(Program));

        [STAThread]
        public static int Main(string[] args)
        {
            // Without a log configuration of the program's, warnings and errors go to the console.
            var log = (log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository();
            if (!log.Configured)
            {
                log4net.Config.BasicConfigurator.Configure(log);
                log.Root.Level = log4net.Core.Level.Warn;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += (sender, e) => ChromeleonExceptionHandler.ReportError(e.Exception);

            // The user service tells the admin console's changes from those of other clients.
            LogonData.ApplicationType = UserManagementApplicationType.AdminConsole;
            try
            {
                if (!UserInterface.DoLogonDialog())
                {
                    return 1;
                }

                using (var form = new AdminConsoleForm())
                {
                    form.LoadPlugins();
                    Application.Run(form);
                }
                return 0;
            }
            catch (Exception ex)
            {
                s_Log.Error("The admin console failed", ex);
                ChromeleonExceptionHandler.ReportError(ex);
                return 1;
            }
            finally
            {
                AdminConsoleServices.ShutDown();
                if (LogonData.IsLoggedOn)
                {
                    LogonData.DoLogoff();
                }
            }
        }
    }
}
