/*
 * Starts the desktop shell process. If the command line parses as unattended options, a one-off
 * job runs and the process exits; otherwise profiling, visual styles and logon policies are set
 * up, and a named mutex keeps a single instance unless multi-user logon is enabled. The first
 * instance sets up add-ins, registers services in a shared service scope, initializes the SDK and
 * runs the application controller, unless the cached maintenance window is active. A later
 * instance forwards its arguments to the running one. The scopes and the mutex live in static
 * fields so that DisposeAll can release them from Main's finally block or on session end, before
 * an optional restart.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

using log4net;

using Mono.Addins;

using Brimerel.Chromeleon.Sdk.Addins;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.DataImport.Utilities;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.Addins;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.MaintenanceWindow;

using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Shell.Properties;

namespace Mivotor.Chromeleon.Shell
{
    static class ShellApplication
    {
        /// <summary>
        /// True only when user mode and the computer's multi-user logon policy are both enabled. In
        /// that case no mutex is created and every launch runs as a full instance.
        /// </summary>
        internal static bool MultiInstances { get; private set; }

        static ILog s_Log = LogManager.GetLogger(typeof(ShellApplication));

        /// <summary>
        /// Appended to the executing assembly's name to build the mutex name that all launches of
        /// this executable share.
        /// </summary>
        static readonly string s_SingleInstanceId = "F44525BB-9CAE-4b02-A732-97238E8DD601";

        /// <summary>
        /// Set only on the first-instance path, after the add-in registry step, and disposed in
        /// DisposeAll.
        /// </summary>
        static CmSdkScope s_CmSdkScope;

        /// <summary>
        /// Created eagerly so that services can be registered from the start. Once disposed it is
        /// set to null, after which AddService does nothing and GetService returns default.
        /// </summary>
        static ServiceLocatorScope s_ServiceScope = new ServiceLocatorScope();

        static System.Threading.Mutex s_ProcessSync;

        /// <summary>
        /// True only if this process created the mutex, which also means the constructor gave it
        /// initial ownership.
        /// </summary>
        static bool s_IsProcessSyncCreatedNew;

        /// <summary>
        /// When set, Main launches a fresh process after everything has been disposed.
        /// </summary>
        internal static bool RequiresRestart { get; set; }

        /// <summary> 
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(String[] args)
        {
            System.Threading.Thread.CurrentThread.Name = "Main Thread";

            if (args.Length > 0)
            {
                UnattendedArguments unattendedArgs = new UnattendedArguments();
                // If parsing fails, startup simply continues as a normal interactive launch with
                // the same arguments.
                if (CommandLine.Parser.ParseArgumentsWithUsage(args, unattendedArgs))
                {
                    DoUnattendedJob(unattendedArgs);
                    return;
                }
            }

            var cacheFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Chromeleon\Cache");
            // Records a multicore JIT profile under the common application data cache folder, so
            // that later starts can compile startup methods in the background.
            System.Runtime.ProfileOptimization.SetProfileRoot(cacheFolder);
            System.Runtime.ProfileOptimization.StartProfile("Chromeleon.profile"); 

            Application.ThreadException += OnThreadException;

            // Hint: Call this always before any user interface displays
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Handle session close (logout) event
            Microsoft.Win32.SystemEvents.SessionEnding += OnSystemEventsSessionEnding;
   
            try
            {
                // Once the Discovery server is initialized we can initialize the local computer settings.
                if (!LogonData.InitialisedComputerDefaultOrgUnit)
                {
                    // The computer's default org unit is taken from the discovery source only if
                    // it has not been initialized yet.
                    LogonData.InitComputerDefaultOrgUnit(DiscoveryAccess.Instance.Source.DefaultOrgUnit);
                }

                UriHelper.NamePolicy = LogonData.GlobalPolicies.NetworkNamePolicy;

                MultiInstances = LogonData.IsUserModeEnabled && LogonData.GlobalPoliciesOfComputer.AllowMultiUserLogon;

                // Example: with multi-user logon off, the first launch creates the mutex
                // (createdNew true) and continues. A second launch opens the same name, gets
                // createdNew false, and reaches CommandLineRedirector instead.
                s_ProcessSync = MultiInstances ? null : new System.Threading.Mutex(true, Assembly.GetExecutingAssembly().GetName().Name + s_SingleInstanceId, out s_IsProcessSyncCreatedNew);

                if (s_ProcessSync == null || s_IsProcessSyncCreatedNew)
                {
                    // now begin with the first instance
                    //***************************************************

                    // setup AddinManager for logging purpose
                    AddinManager.AddinLoaded += OnAddinManagerAddinLoaded;
                    // These add-in handlers only write log entries.
                    AddinManager.AddinLoadError += OnAddinManagerAddinLoadError;
                    AddinManager.AddinUnloaded += OnAddinManagerAddinUnloaded;




                    AddinManager.Initialize(@"[CommonApplicationData]/Mivotor/Chromeleon/Addins");

                    AddinManager.ExtensionChanged += OnAddinManagerExtensionChanged;



                    // Updating the add-in registry can be switched off. If Update reports an
                    // error, the configuration is reset and rebuilt using the same status object.
                    // Any exception is logged, and startup continues with the registry in whatever
                    // state it is in.
                    if (InstanceController.UpdateAddInRegistryDuringStartup())
                    {
                        try
                        {
                            s_Log.Info("Update add-in registry");

                            AddinProgressStatus status = new AddinProgressStatus();
                            AddinManager.Registry.Update(status);
                            if (status.ErrorOccured)
                            {
                                s_Log.Warn("It seems the add-in registry couldn't be updated. Try to rebuild from scratch");
                                AddinManager.Registry.ResetConfiguration();
                                AddinManager.Registry.Rebuild(status);
                            }
                        }
                        catch (Exception ex)
                        {
                            s_Log.Error("Failed to update the add-in registry", ex);
                        }
                    }
                    else
                    {
                        s_Log.Warn("Update add-in registry during startup is disabled!");
                    }

                    // Registered before the SDK scope is created and the controller runs, so that
                    // later GetService calls can find them.
                    ShellApplication.AddService<ILicenseClient>(new LicenseClient());
                    ShellApplication.AddService<IThirdPartyManager>(new ThirdPartyManager());
                    ShellApplication.AddService<ImportAddinManager>(new ImportAddinManager());

                    // Initialize CmSdk, which also initializes Registry
                    s_CmSdkScope = new CmSdkScope(System.IO.Path.GetDirectoryName(Application.ExecutablePath), false, false);

                    // Read maintenance window settings
                    XElement xMwSettings = DiscoveryAccess.GetMaintenanceWindowCachedSettings();
                    // If no cached settings exist, no maintenance check is made.
                    MaintenanceWindowSettings settings = xMwSettings != null ? MaintenanceWindowSettings.FromXml(xMwSettings) : null;

                    if (settings != null && MaintenanceWindowService.CalculateCurrentState(settings) == MaintenanceState.UnderMaintenance)
                    {
                        // During maintenance the user only sees this error box with the window's
                        // start and end dates; the application never runs, and Main goes on to
                        // cleanup.
                        string statement = MaintenanceWindowService.FormatMessageWithDates(Resources.MWLogInErrorDialogMessage, settings.Start, settings.End);
                        MessageBox.Show(statement, Resources.MWLogInErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                    }
                    else
                    {
                        // Let the SingleInstanceHelper deal with the application mode.
                        InstanceController.AppController.Run(args);
                    }
                }
                else
                {
                    // The running instance receives this launch's arguments; this process then
                    // only disposes its resources and ends.
                    CommandLineRedirector.SendCommandLine(args, false);
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                // UnauthorizedAccessException, which the named-mutex constructor raises when an
                // existing mutex cannot be opened, gets its own message box instead of the generic
                // error report.
                MessageBox.Show(Resources.StartAnotherChromeleon, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                // A WCF endpoint that cannot be reached during logon or discovery access produces
                // a dedicated message rather than an error report.
                MessageBox.Show(Resources.UserManagementNotAvailableError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Empty, ex);
                ChromeleonExceptionHandler.ReportError(ex);
            }
            finally
            {
                // make sure everything is disposed
                DisposeAll();
                if (RequiresRestart)
                {
                    // Runs only after DisposeAll has released and closed the mutex, so the new
                    // process creates it afresh instead of forwarding its arguments to this one.
                    Restart();
                }
            }
        }

        /// <summary>
        /// This can run twice, on session end and again in Main's finally block. The service scope
        /// and the mutex are set to null so that the second pass skips them.
        /// </summary>
        static void DisposeAll()
        {
            // Remove session close (logout) event handler
            Microsoft.Win32.SystemEvents.SessionEnding -= OnSystemEventsSessionEnding;

            if (s_CmSdkScope != null)
            {
                s_CmSdkScope.Dispose();
            }

            if (s_ServiceScope != null)
            {
                s_ServiceScope.Dispose();
                s_ServiceScope = null;
            }

            if (s_ProcessSync != null)
            {
                if (s_IsProcessSyncCreatedNew)
                {
                    // ReleaseMutex throws if the calling thread does not own the mutex, so the
                    // mutex is released only when this process created it with initial ownership.
                    s_ProcessSync.ReleaseMutex();
                }
                s_ProcessSync.Close();
                s_ProcessSync = null;
            }
        }

        /// <summary>
        /// Handles the SessionEnding event of the SystemEvents control.
        /// </summary>
        static void OnSystemEventsSessionEnding(Object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            // This is called if the Windows session is ending, we have to end our app here as well
            DisposeAll();
        }

        static void OnAddinManagerExtensionChanged(Object sender, ExtensionEventArgs args)
        {
            s_Log.InfoFormat("Extension changed: {0}", args.Path);
        }

        static void OnAddinManagerAddinUnloaded(Object sender, AddinEventArgs args)
        {
            s_Log.InfoFormat("Add-in unloaded: {0}", args.AddinId);
        }

        static void OnAddinManagerAddinLoadError(Object sender, AddinErrorEventArgs args)
        {
            s_Log.Error(args.Message, args.Exception);
        }

        static void OnAddinManagerAddinLoaded(Object sender, AddinEventArgs args)
        {
            s_Log.InfoFormat("Add-in loaded: {0}", args.AddinId);
        }

        /// <summary>
        /// After the scope has been disposed, registrations are silently dropped.
        /// </summary>
        internal static void AddService<T>(T serviceImpl)
        {
            if (s_ServiceScope != null)
            {
                s_ServiceScope.AddService<T>(serviceImpl);
            }
        }

        internal static T GetService<T>()
        {
            // Callers must allow for default(T), which comes back once the scope is gone and on
            // whatever the scope itself returns for unknown types.
            return s_ServiceScope == null ? default(T) : s_ServiceScope.GetService<T>();
        }

        static void Restart()
        {
            try
            {
                // Starts the same executable again with no arguments and the current working
                // directory. Any failure to start is swallowed so that shutdown finishes.
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(Application.ExecutablePath)
                {
                    UseShellExecute = true,
                    WorkingDirectory = Environment.CurrentDirectory
                };
                System.Diagnostics.Process.Start(psi);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every UI-thread exception is logged first. Unrecoverable ones only show a message box.
        /// Others show the error dialog unless they are ignorable or a dialog is already open, and
        /// choosing Abort exits the application. Exceptions inside the handler are swallowed so
        /// that it cannot throw itself.
        /// </summary>
        static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            try
            {
                s_Log.Error(@"Unhandled Exception", e.Exception);

                if (e.Exception != null)
                {
                    if (IsUnrecoverableException(e.Exception))
                    {
                        MessageBox.Show(Resources.UnrecoverableErrorText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                    else
                    {
                        // check if we are allowed to ignore this exception
                        if (!UnhandledExceptionForm.CanIgnoreException(e.Exception))
                        {
                            // ensure that only the error dialog of the latest unhandled exception is displayed
                            if (Application.OpenForms.OfType<UnhandledExceptionForm>().Any())
                            {
                                // do not show an additional error dialog
                                return;
                            }

                            DialogResult ret;
                            using (UnhandledExceptionForm dlg = new UnhandledExceptionForm())
                            {
                                dlg.UnhandledException = e.Exception;
                                ret = dlg.ShowDialog();
                            }

                            if (ret == DialogResult.Abort)
                            {
                                // Do not call restart inside this callback, because the callstack might still contain a folder handle
                                InstanceController.AppController.ExitApplication(false);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An OutOfMemoryException, or a Win32Exception whose native error code is 1406, counts as
        /// unrecoverable. Everything else goes through the normal error dialog path.
        /// </summary>
        static bool IsUnrecoverableException(System.Exception exception)
        {
            if (exception is System.OutOfMemoryException)
            {
                return true;
            }

            var extended = exception as System.ComponentModel.Win32Exception;
            if (extended != null && extended.NativeErrorCode == 1406)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An unattended run registers only the license client. It creates no mutex, SDK scope or
        /// add-in setup. Errors are logged only, and the service scope is disposed afterwards, so
        /// any later GetService call returns default.
        /// </summary>
        static void DoUnattendedJob(UnattendedArguments unattendedArgs)
        {
            try
            {
                // Provide licensing
                ILicenseClient licenseAdapter = new LicenseClient();
                ShellApplication.AddService<ILicenseClient>(licenseAdapter);

                UnattendedWorker job = new UnattendedWorker(unattendedArgs);
                job.DoWork();
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Empty, ex);
            }
            finally
            {
                if (s_ServiceScope != null)
                {
                    s_ServiceScope.Dispose();
                    s_ServiceScope = null;
                }
            }
        }
    }
}
