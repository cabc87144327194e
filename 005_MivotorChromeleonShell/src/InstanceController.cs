/*
 * Acts as the shell's application object: it runs startup, locks the client, reacts to license
 * changes and handles shutdown. OnStartup shows the logon dialog on the main thread while an
 * "Initialization" thread sets up discovery. After logon, that thread checks the startup license
 * and prepares instruments. The two threads share a ManualResetEvent. DoLogon sets it once the
 * dialog closes, and the worker waits on it before reading logon state. After startup, monitors
 * and events post messages to the active shell window's message bar or lock the client. Command
 * lines redirected from other launches either open more shell windows or ask this session to lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Transactions;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.CommonControls;
using Mivotor.Chromeleon.CommonControls.InactivityMonitor;
using Mivotor.Chromeleon.CommonControls.MaintenanceWindow;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Caching;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Discovery.Interfaces.Storage;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews;
using Mivotor.Chromeleon.ProcessingMethodWizards;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.ObjectAuditTrail;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SpectralView.Models;
using Mivotor.Chromeleon.UserManager;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;
using Microsoft.VisualBasic.ApplicationServices;
using Brimerel.Chromeleon.NonTargetedMSProcessing;
using Brimerel.Chromeleon.SieveData;
using ShutdownMode = Microsoft.VisualBasic.ApplicationServices.ShutdownMode;
using Timer = System.Timers.Timer;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// Instance of the overall application
    /// </summary>
    internal partial class InstanceController : WindowsFormsApplicationBase, IThreadSwitcher, IConsoleEnvironmentProvider
    {
        /// <summary>
        /// Key of the appSettings entry read by UpdateAddInRegistryDuringStartup.
        /// </summary>
        private const string UpdateAddinRegistryDuringStartup = "UpdateAddinRegistryDuringStartup";
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(InstanceController));
        /// <summary>
        /// Backing field of the lazily created AppController singleton; creation is not
        /// synchronized, so the first access decides the instance.
        /// </summary>
        private static InstanceController m_AppController;

        /// <summary>
        /// Marker placed as the first argument of a redirected command line. It turns the message
        /// into a lock request instead of a window request. LockOtherSessions sends it and
        /// ProcessRedirectedCommandLine recognizes it.
        /// </summary>
        private static readonly string LockClientsCommandLineId =
            "BC952899-2881-44c5-AD95-09822F6C6D36";

        /// <summary>
        /// Maps a caller's setter id to the id the message bar returned for that caller's current
        /// message. Callers are a database monitor entry or a maintenance window pair. A later call
        /// can clear the old message before showing a new one.
        /// </summary>
        private readonly Dictionary<Guid, Guid> m_MessageBarControllerMessageList = new();

        /// <summary>
        /// One entry per host name that has had a maintenance window message, holding the last text
        /// shown and the stable setter id for that host.
        /// </summary>
        private readonly Dictionary<string, GuidMessagePair> m_MaintenanceWindowMessages = new();

        private readonly object m_SyncLock = new();
        private ILicenseClient m_LicenseClient;
        private ShellForm m_ActiveShellForm;
        private InactivityMonitor m_InactivityMonitor;
        private MouseWheelRedirectFilter m_MouseWheelRedirectFilter;
        private readonly string m_DiscoveryId = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
        private IDiscoveryAccess m_DiscoveryAccess;
        private static readonly string m_HostName = UriHelper.NetworkAppropriateLocalHostName;
        /// <summary>
        /// Written by CheckStartupLicense on the initialization thread and read by OnStartup after
        /// Join; an empty string means the startup license was fine, null means the check never
        /// ran.
        /// </summary>
        private string m_StartupLicenseError;
        /// <summary>
        /// License totals from the license server; stays null in demo mode or on error, and while
        /// null CheckGrantedLicenses skips every comparison except the DataClient check.
        /// </summary>
        private LicenseManagementInformation m_LicenseInformation;
        /// <summary>
        /// Set once by StartBackgroundMonitors and never reset, so repeated calls don't subscribe
        /// handlers or start monitors twice.
        /// </summary>
        private bool m_BackgroundMonitorsStarted;
        private Timer m_PublisherTimer;

        public InstanceController()
        {
            // Second launches are not forwarded by the base class; ProcessRedirectedCommandLine
            // builds StartupNextInstanceEventArgs itself and calls OnStartupNextInstance.
            IsSingleInstance = false;
            // The process keeps running while any form is open, so closing one shell window leaves
            // the others alive; OnMainFormClosed then picks a new MainForm.
            ShutdownStyle = ShutdownMode.AfterAllFormsClose;
        }

        /// <summary>
        /// Created on first use by OnStartup when it registers the filter; ShutDown checks the
        /// backing field so it only removes a filter that exists.
        /// </summary>
        private MouseWheelRedirectFilter MouseWheelRedirectFilter
        {
            get
            {
                if (m_MouseWheelRedirectFilter == null)
                {
                    m_MouseWheelRedirectFilter = new MouseWheelRedirectFilter();
                }

                return m_MouseWheelRedirectFilter;
            }
        }

        /// <summary>
        /// Created lazily with the policy's locking duration; its Inactive event locks the client
        /// with no cancel option. Only StartInactivityMonitor and StopInactivityMonitor reach it,
        /// and both require a duration above zero.
        /// </summary>
        private InactivityMonitor InactivityMonitor
        {
            get
            {
                if (m_InactivityMonitor == null)
                {
                    m_InactivityMonitor = new InactivityMonitor(LogonData.Policies.ClientLockingDuration);
                    m_InactivityMonitor.Inactive += OnClientInactive;
                }

                return m_InactivityMonitor;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a valid runtime license is available
        /// but doesn't claim this license for local use
        /// </summary>
        private bool IsLicenseValid
        {
            // Queries the grant for the logged-on identity and requested features; valid means
            // LicenseError.None, and a LicenseException counts as invalid instead of propagating.
            get
            {
                try
                {
                    var license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                        new FeatureSet(LogonData.RequestedLicenses));
                    return license.LicenseError == LicenseError.None;
                }
                catch (LicenseException)
                {
                    return false;
                }
            }
        }

        internal bool IsInstrumentOperation
        {
            // True only when the granted count for InstrumentOperation is above zero; a
            // LicenseException gives false, so instrument access is then neither initialized nor
            // reset.
            get
            {
                try
                {
                    var license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                        new FeatureSet(LogonData.RequestedLicenses));
                    return license.GrantedLicense["InstrumentOperation"] > 0;
                }
                catch (LicenseException)
                {
                    return false;
                }
            }
        }

        private ILicenseClient LicenseClient
        {
            // Resolved from ServiceLocator on first use; ShutDown and CancelStartup unsubscribe
            // and null the field, so a later access resolves the service again.
            get
            {
                if (m_LicenseClient == null)
                {
                    m_LicenseClient = ServiceLocator.GetService<ILicenseClient>();
                }

                return m_LicenseClient;
            }
        }

        internal static InstanceController AppController
        {
            get
            {
                if (m_AppController == null)
                {
                    m_AppController = new InstanceController();
                }

                return m_AppController;
            }
        }

        internal ShellForm ActiveShellForm
        {
            get
            {
                return m_ActiveShellForm;
            }

            // Assigns only on change; OnMainFormActivated calls this on every activation.
            private set
            {
                if (m_ActiveShellForm != value)
                {
                    m_ActiveShellForm = value;
                }
            }
        }

        /// <summary>
        /// True while LockClient shows its unlock dialog; during that time OnStartupNextInstance
        /// only requests the foreground and incoming lock requests are ignored.
        /// </summary>
        internal bool ClientLocked { get; private set; }

        public IConsoleEnvironment ConsoleEnvironment
        {
            get
            {
                // Null until a ShellForm has been activated, so callers must handle a missing
                // environment.
                return ActiveShellForm == null ? null : ActiveShellForm.ConsoleEnvironment;
            }
        }

        private Timer PublisherTimer
        {
            // Republishes the discovery entry with the logged-on user name every 60 minutes. As a
            // System.Timers.Timer with no synchronizing object, it raises Elapsed on a thread pool
            // thread. StartBackgroundMonitors starts it and ShutDown disposes it.
            get
            {
                if (m_PublisherTimer == null)
                {
                    m_PublisherTimer = new Timer(TimeSpan.FromMinutes(60).TotalMilliseconds);
                    m_PublisherTimer.Elapsed += (sender, e) =>
                        UpdateDiscovery(
                            true,
                            LogonData.LoggedOnUserName);
                }
                return m_PublisherTimer;
            }
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            UriHelper.AsyncCaching = true;
            // Shared with the initialization thread: DoLogon sets it after the logon dialog so the
            // worker can continue, and the finally block sets it again so the worker never waits
            // forever if DoLogon throws first.
            var initializationEvent = new ManualResetEvent(false);
            string licenseErrorText = null;
            try
            {
                // start initialization thread and create objects to be used on this thread
                var initializationThread = new Thread(Initialize) { Name = "Initialization" };
                initializationThread.Start(initializationEvent);

                // do logon on, show splash screen and create main windows
                if (DoLogon(initializationEvent) == false)
                {
                    // logon has been canceled
                    initializationThread.Join();
                    // The join comes first so the worker has finished with discovery and its cache
                    // before CancelStartup disposes and resets them.
                    CancelStartup();
                    return false;
                }

                ChromatogramCacheMode? initialCaching = ChromatogramCacheManager.TryGetModeFromAppConfig("ChromatogramCacheMode_Default");
                // A value in the app config key overrides the chromatogram cache default; when the
                // key is absent or unreadable the existing default stays.
                ChromatogramCacheManager.InitialDefaultCacheMode = initialCaching ?? ChromatogramCacheManager.InitialDefaultCacheMode;

                ObjectAudittrail.Instance.Initialize(new ObjectAudittrailViewManager());

                ShellApplication.AddService<IInstrumentViewer>(new InstrumentViewer());
                ShellApplication.AddService<IWizardFactory>(new WizardFactory());
                ShellApplication.AddService<IConsoleProxy>(new ConsoleProxy(this));
                ShellApplication.AddService<IUriHandler>(new UriHandler(DefaultUriHandlerSet.ChromeleonUris));
                ShellApplication.AddService<ISpectralPlotModelBuilder>(new MassSpectralPlotModelBuilder());
                ShellApplication.AddService<ISieveResultStatusEvaluator>(new SieveResultStatusEvaluator());
                ShellApplication.AddService<IGeneralReportInfoProvider>(new GeneralReportInfoProvider());
                ShellApplication.AddService<ITxpServiceCache>(new TxpServiceCache());
                ShellApplication.AddService<ICustomFormulasManagerCreator>(new CustomFormulasManagerCreator());

                // MainForm is created before the worker is joined, so window creation overlaps the
                // remaining initialization.
                MainForm = CreateMainWindow(CommandLineArgs);

                // The new cache gets this controller, which implements IThreadSwitcher, so its
                // work can be marshalled through SwitchThread.
                ItemCache.Current = new ItemCache(this);

                // wait for the initialization thread to complete
                initializationThread.Join();

                // Non-empty only when CheckStartupLicense ran and failed. If the worker threw
                // before that check, the field stays null and startup falls through to
                // CheckGrantedLicenses.
                if (string.IsNullOrEmpty(m_StartupLicenseError) == false)
                {
                    licenseErrorText = m_StartupLicenseError;
                    StationAuditTrailHelper.AddStationAudit(m_StartupLicenseError, "LicenseServiceError", EventLogEntryType.Error);
                    // The dialog cannot be canceled and startup is canceled whatever it returns;
                    // the error is also written to the station audit trail.
                    using (LicensesNotGrantedForm frmLicenseError = new LicensesNotGrantedForm())
                    {
                        frmLicenseError.CanCancel = false;
                        frmLicenseError.Message = string.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.NoValidLicenseFound,
                            m_StartupLicenseError);
                        frmLicenseError.ShowDialog(SplashScreen);
                    }

                    eventArgs.Cancel = true;
                }
                else
                {
                    // do license checks on this thread
                    eventArgs.Cancel = CheckGrantedLicenses(out string licenseGrantedError) == false;

                    if (eventArgs.Cancel)
                    {
                        licenseErrorText = licenseGrantedError;
                    }
                }

                if (eventArgs.Cancel)
                {
                    CancelStartup();
                    // Both license paths end here, logging off with the license error as the
                    // reason.
                    LogonData.DoLogoff(licenseErrorText);
                    return false;
                }

                // Runs only after the licenses pass, so other sessions are asked to lock only once
                // this session is sure to start.
                LockOtherSessions();

                Application.AddMessageFilter(MouseWheelRedirectFilter);

                MainForm.Activate();
                // Subscribed only after the startup checks, so a license change during startup
                // does not start a second check.
                LicenseClient.LicenseChanged += OnLicenseChanged;
                return base.OnStartup(eventArgs);
            }
            catch (Exception ex)
            {
                // Any failure is reported with the splash screen or main window as owner, then
                // handled like a canceled startup but logged off with the exception text.
                ChromeleonExceptionHandler.ReportError(ex, SplashScreen ?? MainForm);
                CancelStartup();
                LogonData.DoLogoff(ex.Message);
                return false;
            }
            finally
            {
                // Set before Close so a worker still waiting on the event is released before its
                // handle goes away.
                initializationEvent.Set();
                initializationEvent.Close();
            }
        }

        protected override void OnShutdown()
        {
            // Application cleanup runs before the base class finishes shutting down.
            ShutDown();
            base.OnShutdown();
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            // While the client is locked or the license is invalid, a new launch only brings this
            // process forward and opens no window.
            if (ClientLocked || !IsLicenseValid)
            {
                eventArgs.BringToForeground = true;
            }
            else if (ItemCache.Current != null)
            {
                // do nothing when User Mode has been disabled and the login form is open (which has no parent form)
                if (eventArgs.CommandLine == null
                    || eventArgs.CommandLine.Count == 0)
                {
                    // With no arguments and user mode enabled, the existing main window is
                    // restored if minimized and activated.
                    if (LogonData.IsUserModeEnabled && MainForm != null)
                    {
                        // bring to foreground
                        if (MainForm.WindowState == FormWindowState.Minimized)
                        {
                            MainForm.WindowState = FormWindowState.Normal;
                        }
                        MainForm.Activate();
                        MainForm.Refresh();
                    }
                }

                // A new window is requested even when there are no arguments;
                // ShellForm.CreateMainWindow may return null, which the null-conditional call
                // allows.
                var newForm = CreateMainWindow(eventArgs.CommandLine);
                newForm?.Show();
            }

            base.OnStartupNextInstance(eventArgs);
        }

        public void ProcessRedirectedCommandLine(string commandLine)
        {
            // Unpacks the redirected command line; the first argument decides between a lock
            // request and a window request.
            ReadOnlyCollection<string> args = new ReadOnlyCollection<string>(CommandLineRedirector.UnpackCommandLine(commandLine));
            if (args.Count > 0 && args[0] == LockClientsCommandLineId)
            {
                if (ClientLocked == false)
                {
                    // Missing arguments become empty strings, so a short lock request never
                    // matches a logged-on user and locks this client.
                    var loggedInUserId = args.ElementAtOrDefault(1) ?? string.Empty;
                    var orgUnitId = args.ElementAtOrDefault(2) ?? string.Empty;
                    var roleId = args.ElementAtOrDefault(3) ?? string.Empty;

                    string actualUser = LogonData.LoggedOnUser.Id.ToString();
                    string actualOrgUnit = LogonData.LoggedOnUser.OrgUnit.ToString();
                    // The role is empty when there is no logon role, the same rule
                    // LockOtherSessions uses when sending, so two role-less sessions still compare
                    // equal.
                    string actualRole = (LogonData.LogonUserData != null && LogonData.LogonUserData.LogonRole != null) ? LogonData.LogonUserData.LogonRole.Id.ToString() : string.Empty;

                    // Locks only when the user, org unit or role differs. For example, a sender
                    // with the same user and org unit but another role locks this client. A sender
                    // matching all three leaves it open.
                    if (loggedInUserId != actualUser || orgUnitId != actualOrgUnit || roleId != actualRole)
                    {
                        // The unlock dialog cannot be canceled here, so the user must unlock or
                        // leave the application.
                        LockClient(false);
                    }
                }
            }
            else
            {
                // Any other command line is handled like a new launch, without forcing this
                // process to the foreground.
                StartupNextInstanceEventArgs eventArgs = new StartupNextInstanceEventArgs(args, false);
                OnStartupNextInstance(eventArgs);
            }
        }

        public void AddMainForm(Form form)
        {
            // These handlers track the active shell window and choose the next MainForm on close;
            // OnMainFormClosed removes both again.
            form.Activated += OnMainFormActivated;
            form.FormClosed += OnMainFormClosed;
        }

        public void CloseSplashScreen()
        {
            if (SplashScreen != null
                && !SplashScreen.IsDisposed)
            {
                // When called from another thread, the call is posted to the splash screen's own
                // thread and this call returns; the posted call then closes the splash and clears
                // the reference.
                if (SplashScreen.InvokeRequired)
                {
                    SplashScreen.BeginInvoke(new Action(CloseSplashScreen));
                    return;
                }

                SplashScreen.Close();
                SplashScreen = null;
            }
        }

        public void ExitApplication(bool restart)
        {
            // raise exit request - the main thread loop will take care of shutting down
            ShellApplication.RequiresRestart = restart;
            ApplicationContext.ExitThread();
        }

        public void StartBackgroundMonitors()
        {
            if (!m_BackgroundMonitorsStarted)
            {
                // Starts database size monitoring, the modality reminder, inactivity locking (when
                // policy allows), the hourly discovery timer and maintenance window tracking;
                // ShutDown undoes these.
                DatabasesMonitor.DatabaseSizeThresholdReached += OnDatabaseSizeThresholdReached;
                DatabasesMonitor.Start();
                ModalityReminder.StartChecking();
                StartInactivityMonitor();
                PublisherTimer.Start();
                MaintenanceWindowMonitor.Instance.MaintenanceWindowChanged += OnMaintenanceWindowStatusChanged;
                m_BackgroundMonitorsStarted = true;
            }
        }

        protected override void OnCreateSplashScreen()
        {
            base.OnCreateSplashScreen();

            // Replaces whatever splash screen the base class created with this application's
            // splash form.
            SplashScreen = new SplashForm();
        }

        /// <summary>
        /// Does all required clean up work
        /// </summary>
        private void ShutDown()
        {
            try
            {
                // first release all objects that rely on database objects
                if (m_PublisherTimer != null)
                {
                    // The timer is stopped and disposed first so its handler stops republishing
                    // the discovery entry before the finally block unpublishes it.
                    m_PublisherTimer.Stop();
                    m_PublisherTimer.Dispose();
                    m_PublisherTimer = null;
                }

                DatabasesMonitor.Stop();

                if (m_MouseWheelRedirectFilter != null)
                {
                    // Removed only if OnStartup created and added the filter.
                    Application.RemoveMessageFilter(m_MouseWheelRedirectFilter);
                }

                if (m_InactivityMonitor != null)
                {
                    // The handler is detached before disposal so a late inactivity event cannot
                    // open the unlock dialog during shutdown.
                    m_InactivityMonitor.Inactive -= OnClientInactive;
                    m_InactivityMonitor.Dispose();
                }

                ModalityReminder.StopChecking();
                RunningSequencesTracker.Terminate();
                InjectionTaskMaster.Terminate();

                if (ItemCache.Current != null)
                {
                    // rollback all pending transactions (e.g. if logon dialog is canceled)
                    foreach (var pendingTransaction in TransactionHelper.PendingTransactions)
                    {
                        try
                        {
                            // Every pending transaction is rolled back; an exception from one that
                            // already finished is ignored so the others are still rolled back.
                            pendingTransaction.Rollback();
                        }
                        // apparently it is not possible to check whether a transaction
                        // has already been committed or rolled back
                        catch
                        {
                        }
                    }

                    // remove the reference from all threads
                    ItemCache.Current.Dispose();
                    // Cleared after disposal so later code sees no current cache.
                    ItemCache.Current = null;
                }

                MaintenanceWindowMonitor.Instance.MaintenanceWindowChanged -= OnMaintenanceWindowStatusChanged;

                SignalCache.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure above is only logged; the finally block still unpublishes, resets
                // access and logs off.
                s_Log.Error("error during shutdown", ex);
            }
            finally
            {
                // Unpublishes this client from discovery with no user name.
                UpdateDiscovery(false, string.Empty);

                CloseSplashScreen();
                // Must run before ResetDiscoveryAccess, which nulls the discovery field this step
                // passes to InstrumentAccess. It also runs before the logoff, because
                // IsInstrumentOperation queries the license for the logged-on identity.
                ResetInstrumentAccess();
                ResetDiscoveryAccess();

                ItemCache.TerminateAll();

                if (m_LicenseClient != null)
                {
                    // Detaches the license handler so no license check is posted to a closing
                    // window.
                    m_LicenseClient.LicenseChanged -= OnLicenseChanged;
                    m_LicenseClient = null;
                }

                // Logs off with no comment.
                LogonData.DoLogoff(null);
                ChromatogramPlotCache.Dispose();
                SignalCache.Dispose();
            }
        }

        private void ResetDiscoveryAccess()
        {
            // If discovery was never initialized, the singleton is used so Reset always runs; the
            // field is then cleared.
            if (m_DiscoveryAccess == null)
            {
                m_DiscoveryAccess = DiscoveryAccess.Instance;
            }

            m_DiscoveryAccess.Reset();
            m_DiscoveryAccess = null;
        }

        private void ResetInstrumentAccess()
        {
            // Mirrors InitializeInstrumentAccess: instrument access is reset only when
            // InstrumentOperation is granted.
            if (IsInstrumentOperation)
            {
                var instrumentAccess = new InstrumentAccess(m_DiscoveryAccess);
                instrumentAccess.Reset();
            }
        }

        private void OnClientInactive(object sender, EventArgs e)
        {
            LockClient(false);
        }

        public DialogResult LockClient(bool canCancel)
        {
            // The monitor is paused so it cannot fire again while the unlock dialog is open.
            StopInactivityMonitor();

            ClientLocked = true;
            // Republishes the discovery entry while ClientLocked is true, and again after
            // unlocking.
            UpdateDiscovery(true, LogonData.LoggedOnUserName);
            DialogResult lockReturnedDialogResult = DialogResult.None;
            using (UnlockClientForm frm = new UnlockClientForm())
            {
                frm.CanCancel = canCancel;
                lockReturnedDialogResult = frm.ShowDialog(MainForm);
                // OK always unlocks, and Cancel unlocks only when canceling was allowed. For
                // example, Cancel with canCancel false falls to the exit path.
                if (lockReturnedDialogResult == DialogResult.OK || (canCancel && lockReturnedDialogResult == DialogResult.Cancel))
                {
                    StartInactivityMonitor();
                    // After an unlock, other sessions on this computer are asked to lock again, as
                    // after startup.
                    LockOtherSessions();
                }
                else
                {
                    // Any other result ends the application with the dialog's logoff comment;
                    // Retry asks for a restart. On this path ClientLocked stays true.
                    LogonData.NextLogoffComment = frm.LogoffComment;
                    ExitApplication(lockReturnedDialogResult == DialogResult.Retry);
                    return lockReturnedDialogResult;
                }
            }

            ClientLocked = false;
            UpdateDiscovery(true, LogonData.LoggedOnUserName);
            return lockReturnedDialogResult;
        }

        private void StartInactivityMonitor()
        {
            // The monitor runs only with user mode on, a logged-on user and a locking duration
            // above zero. Otherwise it is never created.
            if (LogonData.IsUserModeEnabled && LogonData.IsLoggedOn && LogonData.Policies.ClientLockingDuration > 0)
            {
                InactivityMonitor.Start();
            }
        }

        private void StopInactivityMonitor()
        {
            // Uses the same condition as StartInactivityMonitor.
            if (LogonData.IsUserModeEnabled && LogonData.IsLoggedOn && LogonData.Policies.ClientLockingDuration > 0)
            {
                InactivityMonitor.Stop();
            }
        }

        private bool CheckStartupLicense()
        {
            string errorMessage = string.Empty;

            try
            {
                // Runs on the initialization thread and requests the license with an extra true
                // argument that the other queries omit.
                var license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                    new FeatureSet(LogonData.RequestedLicenses), true);

                // With user mode off on a single computer, the request is frozen to whatever was
                // granted and then asked again. A partial grant therefore does not show up later
                // as missing licenses.
                if (LogonData.IsUserModeEnabled == false &&
                    IsSingleComputer() &&
                    license.GrantedLicense.LicenseIds.Any())
                {
                    LogonData.FreezeLicenseRequest(license.GrantedLicense);
                    license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                        new FeatureSet(LogonData.RequestedLicenses));
                }

                if (license.LicenseError != LicenseError.None)
                {
                    // The error text is the localized error, a period, a blank line, then its
                    // description with the final period trimmed.
                    errorMessage = string.Format(CultureInfo.CurrentCulture,
                        "{0}.\n\n{1}",
                        license.LicenseError.ToLocalizedString(),
                        license.LicenseError.GetLocalizedDescription().TrimEnd('.'));
                }
                else if (license.Mode != LicenseMode.Demo)
                {
                    m_LicenseInformation = LicenseClient.GetInformation(
                        new LicenseManagementInformationRequest
                        {
                            RequestLicenseTotal = true
                        });
                }
            }
            catch (LicenseException e)
            {
                s_Log.Error(string.Empty, e);
                // A license exception is logged, and its message becomes the startup error.
                errorMessage = e.Message;
            }

            m_StartupLicenseError = errorMessage;
            // True exactly when no error message was recorded.
            return string.IsNullOrEmpty(m_StartupLicenseError);
        }

        private bool IsSingleComputer()
        {
            // True when the computer name discovery reports refers to this host.
            return UriHelper.IsHostLocal(DiscoveryAccess.Instance.ComputerName);
        }

        private void CheckRuntimeLicense()
        {
            // Runs on the UI thread via OnLicenseChanged. If the license is invalid, the
            // InvalidLicenseForm is shown with inactivity locking paused.
            if (!IsLicenseValid)
            {
                using (InvalidLicenseForm frm = new InvalidLicenseForm())
                {
                    StopInactivityMonitor();
                    if (frm.ShowDialog(MainForm) == DialogResult.Abort)
                    {
                        // Abort ends the application; any other result resumes locking and
                        // re-initializes discovery and instrument access.
                        ExitApplication(false);
                    }
                    else
                    {
                        StartInactivityMonitor();
                        InitializeDiscoveryAccess();
                        InitializeInstrumentAccess();
                    }
                }
            }
            else if (m_LicenseInformation == null)
            {
                // A valid license with no totals yet, as after demo mode, fetches them once and
                // runs the granted-license check. Its result is not used here.
                m_LicenseInformation = LicenseClient.GetInformation(
                    new LicenseManagementInformationRequest
                    {
                        RequestLicenseTotal = true
                    });

                CheckGrantedLicenses();
            }
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            // Marshalled to the main window's thread; a change that arrives while no window with a
            // live handle exists is not checked.
            if (MainForm != null && MainForm.IsDisposed == false && MainForm.IsHandleCreated)
            {
                MainForm.BeginInvoke(new Action(CheckRuntimeLicense));
            }
        }

        internal static bool UpdateAddInRegistryDuringStartup()
        {
            // Defaults to true. Only a setting that parses as a bool replaces it, so "false"
            // disables the update and an unreadable value is ignored.
            var result = true;
            string SkipUpdateConfig = ConfigurationManager.AppSettings[UpdateAddinRegistryDuringStartup];
            if (string.IsNullOrEmpty(SkipUpdateConfig) == false &&
                bool.TryParse(SkipUpdateConfig, out bool config))
            {
                result = config;
            }
            return result;
        }

        private ShellForm CreateMainWindow(ReadOnlyCollection<string> arguments)
        {
            // Copies the arguments into an array for ShellForm.CreateMainWindow, which may return
            // null.
            return ShellForm.CreateMainWindow(arguments.ToArray());
        }

        private void OnMainFormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaches this controller's handlers from the closed window first.
            var form = sender as Form;
            form.Activated -= OnMainFormActivated;
            form.FormClosed -= OnMainFormClosed;

            // Only closing the current MainForm while other forms remain needs handling. The first
            // remaining ShellForm becomes MainForm. If only non-shell forms remain, they are all
            // disposed so none of them keeps the process running.
            if (ReferenceEquals(form, MainForm) && OpenForms.Count > 0)
            {
                Form nextForm = OpenForms.OfType<ShellForm>().FirstOrDefault();
                if (nextForm != null)
                {
                    MainForm = nextForm;
                }
                else
                {
                    OpenForms.OfType<Form>().ToList().ForEach(item => item.Dispose());
                }
            }
        }

        private void OnMainFormActivated(object sender, EventArgs e)
        {
            // Every activation of a tracked window makes it both the active shell form and
            // MainForm, so dialogs and message bar posts follow the last focused window.
            ActiveShellForm = sender as ShellForm;
            MainForm = ActiveShellForm;
        }

        private bool CheckGrantedLicenses()
        {
            // Overload for callers that ignore the message.
            return CheckGrantedLicenses(out string message);
        }

        private bool CheckGrantedLicenses(out string message)
        {
            message = string.Empty;
            // Becomes false only when DataClient is missing; it is passed to the dialog's
            // CanCancel, so that dialog offers no cancel.
            bool licenseRequiredToContinue = true;

            var license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                new FeatureSet(LogonData.RequestedLicenses));

            // A granted DataClient count of zero is reported first and takes priority over every
            // other check.
            if (license.GrantedLicense["DataClient"] == 0)
            {
                message = Properties.Resources.DataClientMissingText;
                licenseRequiredToContinue = false;
            }
            else if (m_LicenseInformation != null)
            {
                // indicates that a new license has been assigned and InstrumentOperation
                // should have been granted but it wasn't
                if (LogonData.RequestedLicenses["InstrumentOperation"] > 0
                    && LogonData.RequestedLicenses["InstrumentOperation"] != license.GrantedLicense["InstrumentOperation"]
                    && m_LicenseInformation.LicenseTotal["InstrumentOperation"] > 0)
                {
                    message = Properties.Resources.InstrumentOperationMissingText;
                }
                else
                {
                    // ComplianceTools is left out of the comparison, so a missing ComplianceTools
                    // license is never reported.
                    var optionalLicenses = new List<string>
                    {
                        "ComplianceTools"
                    };

                    var requestedLicenses = LogonData.RequestedLicenses.LicenseIds.Except(optionalLicenses);
                    var grantedLicenses = license.GrantedLicense.LicenseIds.Except(optionalLicenses);

                    // check whether all licenses that have been requested could be met
                    // total licenses != 0 indicates that a license is available but there weren't enough granted licenses for the settings of the local client
                    // total licenses = 0 indicates that a requested product license is not available (due to uninstall)
                    if (requestedLicenses.Except(grantedLicenses).Any(id => m_LicenseInformation.LicenseTotal[id] > 0))
                    {
                        message = Properties.Resources.RequestedLicensesMissingText;
                    }
                }
            }

            if (!string.IsNullOrEmpty(message))
            {
                using (LicensesNotGrantedForm frmLicenseError = new LicensesNotGrantedForm())
                {
                    frmLicenseError.CanCancel = licenseRequiredToContinue;
                    frmLicenseError.Message = message;
                    // With a message, the result is whether the user confirmed with OK; with no
                    // message the check passes without a dialog.
                    return frmLicenseError.ShowDialog(SplashScreen) == DialogResult.OK;
                }
            }

            return true;
        }

        private void InitializeInstrumentAccess()
        {
            // Instrument access is only initialized when InstrumentOperation is granted.
            if (IsInstrumentOperation)
            {
                var instrumentAccess = new InstrumentAccess(m_DiscoveryAccess);
                instrumentAccess.Initialize();
            }
        }

        private void InitializeDiscoveryAccess()
        {
            // Uses the discovery singleton, initializes it with false and registers it as a
            // service. Both the initialization thread and the runtime license recovery call this.
            m_DiscoveryAccess = DiscoveryAccess.Instance;
            m_DiscoveryAccess.Initialize(false);
            ShellApplication.AddService(m_DiscoveryAccess);
        }

        private bool DoLogon(ManualResetEvent logonCompletedEvent)
        {
            // while waiting for the initialization thread we can do the login
            bool isLogonSuccessful = UserManager.UserInterface.UserInterface.DoLogonDialog(SplashScreen);

            if (isLogonSuccessful &&
                LogonData.IsUserModeEnabled &&
                LogonData.AreUserProfilesSupported)
            {
                // The user profile configurator is installed only after a successful logon in user
                // mode where profiles are supported.
                CmConfiguration.SetUserProfileConfigurator(new UserProfileConfigurator());
            }

            if (logonCompletedEvent != null)
            {
                // Set even when logon was canceled, so the waiting worker wakes, sees no logged-on
                // user and skips the license check.
                logonCompletedEvent.Set();
            }

            return isLogonSuccessful;
        }

        private void CancelStartup()
        {
            // Unlike ShutDown, this path neither resets instrument access nor logs off. The
            // license and error paths log off themselves, and the logon-cancel path does not.
            UpdateDiscovery(false, string.Empty);
            // Close SplashScreen if it wasn't already closed
            CloseSplashScreen();

            if (ItemCache.Current != null)
            {
                ItemCache.Current.Dispose();
                ItemCache.Current = null;
            }

            ItemCache.TerminateAll();

            ResetDiscoveryAccess();

            if (m_LicenseClient != null)
            {
                m_LicenseClient.LicenseChanged -= OnLicenseChanged;
                m_LicenseClient = null;
            }
        }

        private void Initialize(object parameter)
        {
            try
            {
                // Registers fixed host names for the panel storage and custom storage ids and the
                // panel address host, before discovery is initialized.
                UriHelper.AddFixedHostNames(
                    PanelStorageManager.Cache.Id,
                    PanelStorageManager.Default.Id,
                    PanelStorageManager.Domain.Id,
                    PanelStorageManager.Local.Id,
                    CustomStorageManager.CustomId,
                    new Uri(SinglePanelData.PanelAddress("name")).Host);

                // Discovery is initialized before waiting, so it overlaps the logon dialog on the
                // main thread.
                InitializeDiscoveryAccess();

                // A separate cache is used for this thread's work and is always disposed at the
                // end, whatever path is taken.
                ItemCache itemCache = new ItemCache();
                try
                {
                    // With no event, waiting and license checks are skipped and only the discovery
                    // entry is published.
                    var initializationEvent = parameter as ManualResetEvent;
                    if (initializationEvent != null)
                    {
                        initializationEvent.WaitOne();

                        // The startup license is checked only after a successful logon. After a
                        // canceled logon the error field stays null, and OnStartup returns before
                        // reading it.
                        if (LogonData.IsLoggedOn && CheckStartupLicense())
                        {
                            // This cache is current only while instrument presetups run and the
                            // data vault list is cached.
                            ItemCache.Current = itemCache;

                            // Do presetups for drivers that support presetups
                            // Note we can do that only after login because LicenseCheckFormatter fetches data from Chromeleon
                            var instrumentAccess = new InstrumentAccess(m_DiscoveryAccess);
                            instrumentAccess.Initialize();

                            // Cache of DataVaults
                            InitializeDataVaultList(m_DiscoveryAccess);
                        }
                    }

                    // Published whether or not the license check passed, with the user name known
                    // at this point.
                    UpdateDiscovery(true, LogonData.LoggedOnUserName);
                }
                finally
                {
                    (itemCache as IDisposable)?.Dispose();
                }

                ItemCache.Current = null;
            }
            catch (Exception ex)
            {
                // Errors are only logged. OnStartup then goes on with whatever
                // m_StartupLicenseError holds, which is null if the check was never reached.
                s_Log.Error("error during initialization", ex);
            }
        }

        private void OnDatabaseSizeThresholdReached(object sender, DataEventArgs<DatabaseCapacityInfo> e)
        {
            var data = e.Data;

            // Local databases are named alone, remote ones through a resource template that adds
            // the host name.
            var dbName = data.IsLocal
                ? data.DatabaseName
                : string.Format(CultureInfo.CurrentCulture, Properties.Resources.DatabaseOnHost, data.DatabaseName, data.HostName);

            var message = string.Format(
                CultureInfo.CurrentCulture,
                Properties.Resources.DatabaseSizeLimitReached,
                data.MessageImportanceText,
                dbName,
                data.UsedSpacePercent,
                data.PossibleAction);

            // The database entry's id is the setter id, so each database keeps one message that is
            // replaced on every threshold event.
            SetMessageToMessageBar(data.Id, message, data.MessageImportance);
        }

        private void OnMaintenanceWindowStatusChanged(object sender, EventArgs e)
        {
            // The host of the active window's selected instrument, or empty when there is no
            // window, environment or instrument.
            var acticeHostName = ActiveShellForm == null || ActiveShellForm.ConsoleEnvironment == null || ActiveShellForm.ConsoleEnvironment.SelectedInstrument == null
                ? string.Empty
                : ActiveShellForm.ConsoleEnvironment.SelectedInstrument.ApplicationUri.Host;

            var instrumentAccess = new InstrumentAccess(m_DiscoveryAccess);
            var hostnames = new List<string>();

            // Ready instruments each refresh their host's message once, skipping the active host,
            // which is handled last.
            foreach (var instrument in instrumentAccess.Instruments.Where((i) => i.Connection == Progress.Ready))
            {
                var hostName = instrument.ApplicationUri.Host;
                if (!hostnames.Contains(hostName) && !UriHelper.IsHostMatch(hostName, acticeHostName))
                {
                    SetMaintenanceWindowNotificationMessage(hostName);
                    hostnames.Add(hostName);
                }
            }

            // The local host is always covered, unless it was already handled or is itself the
            // active host.
            if (!hostnames.Contains(UriHelper.LocalHostName) && !UriHelper.IsHostLocal(acticeHostName))
            {
                SetMaintenanceWindowNotificationMessage(UriHelper.LocalHostName);
                hostnames.Add(UriHelper.LocalHostName);
            }

            if (!string.IsNullOrEmpty(acticeHostName))
            {
                // The active host is added without a Contains check; a duplicate in the list does
                // not change the Except below.
                SetMaintenanceWindowNotificationMessage(acticeHostName);
                hostnames.Add(acticeHostName);
            }

            // Hosts that had a message but are no longer covered get that message cleared and
            // their entry removed. For example, after A and B with only A still ready, B's message
            // is cleared.
            var keysToBeDeleted = m_MaintenanceWindowMessages.Keys.Except(hostnames).ToList();

            foreach (var key in keysToBeDeleted)
            {
                SetMessageToMessageBar(m_MaintenanceWindowMessages[key].id, string.Empty, MessageImportance.Hidden);
                m_MaintenanceWindowMessages.Remove(key);
            }
        }

        internal void SetMaintenanceWindowNotificationMessage(string hostName, bool alwaysRefresh = false)
        {
            // Without workstation service data for the host, the message stays empty and hidden,
            // which clears any message shown before.
            var txpData = DiscoveryAccess.Instance.GetServiceData(ServiceType.Workstation, hostName);
            var messageFromScheue = string.Empty;
            var messageImportance = MessageImportance.Hidden;

            if (txpData != null)
            {
                messageFromScheue = MaintenanceWindowService.GetNotification(txpData, hostName);

                // A host under maintenance gets a Warning; any other state with data gets a
                // Notification.
                if (MaintenanceWindowService.GetState(txpData) == MaintenanceState.UnderMaintenance)
                {
                    messageImportance = MessageImportance.Warning;
                }
                else
                {
                    messageImportance = MessageImportance.Notification;
                }
            }

            // Updates only for a new host, changed text or a forced refresh; a change of
            // importance with the same text is not pushed.
            if (!m_MaintenanceWindowMessages.ContainsKey(hostName) ||
                m_MaintenanceWindowMessages[hostName].message != messageFromScheue ||
                alwaysRefresh)
            {
                if (!m_MaintenanceWindowMessages.ContainsKey(hostName))
                {
                    // A new pair creates the host's setter id, which stays the same for as long as
                    // the entry exists.
                    m_MaintenanceWindowMessages.Add(hostName, new GuidMessagePair());
                }

                m_MaintenanceWindowMessages[hostName].message = messageFromScheue;
                SetMessageToMessageBar(m_MaintenanceWindowMessages[hostName].id, messageFromScheue, messageImportance);
            }
        }

        private void SetMessageToMessageBar(Guid setterId, string message, MessageImportance importance)
        {
            // PopUpForm doesn't have anything like a MessageBarController. Don't do anything there.
            var environment = ActiveShellForm == null ? null : ActiveShellForm.ConsoleEnvironment;
            var messageBarController = environment == null ? null : environment.MessageBarController;
            if (messageBarController == null)
            {
                return;
            }

            // Any earlier message from this setter is removed first, so each setter has at most
            // one message on the bar.
            if (m_MessageBarControllerMessageList.ContainsKey(setterId))
            {
                messageBarController.ClearMessage(m_MessageBarControllerMessageList[setterId]);
                m_MessageBarControllerMessageList.Remove(setterId);
            }

            // An empty message only clears; callers use this to hide a setter's message.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            var id = messageBarController.AddMessage(message, importance);
            m_MessageBarControllerMessageList.Add(setterId, id);
        }

        private static void LockOtherSessions()
        {
            // Sent only when several instances may run and the computer policy asks to lock other
            // sessions.
            if (ShellApplication.MultiInstances && LogonData.GlobalPoliciesOfComputer.LockOtherSessions)
            {
                var loggedInUserId = LogonData.LoggedOnUser.Id.ToString();
                var orgUnitId = LogonData.LoggedOnUser.OrgUnit.ToString();
                // The role is empty when there is no logon role, matching the rule
                // ProcessRedirectedCommandLine uses when comparing.
                var roleId = (LogonData.LogonUserData == null || LogonData.LogonUserData.LogonRole == null) ? string.Empty : LogonData.LogonUserData.LogonRole.Id.ToString();

                // The marker comes first, then the user, org unit and role; receiving instances
                // compare these in ProcessRedirectedCommandLine.
                CommandLineRedirector.SendCommandLine(new string[] { LockClientsCommandLineId, loggedInUserId, orgUnitId, roleId }, true);
            }
        }

        /// <summary>
        /// Verifies that result file directories are kept in cache until the application is closed.
        /// It also verify that panel storage directories are kept in cache because they
        /// might be required to update the panel storage tree
        /// </summary>
        private static void InitializeDataVaultList(IDiscoveryAccess discoveryAccess)
        {
            try
            {
                // Discovery data is cached only while the binding list is built. The list instance
                // is not kept, so it is created for the side effects of its constructor.
                DataDiscoveryClient.CacheDiscoveryData(discoveryAccess);

                new DataVaultBindingList();
            }
            finally
            {
                // The discovery cache is cleared even if building the list fails.
                DataDiscoveryClient.ClearDiscoveryDataCache();
            }
        }

        // you may only access database objects (and Chromeleon objects) from within this method
        public void SwitchThread(Action code, ItemCache cache)
        {
            try
            {
                // The code is queued asynchronously on the active shell window's thread; with no
                // live window handle it is dropped with a warning.
                if (ActiveShellForm != null && !ActiveShellForm.IsDisposed && ActiveShellForm.IsHandleCreated)
                {
                    ActiveShellForm.BeginInvoke(code);
                }
                else
                {
                    s_Log.Warn("No ActiveForm found or no handle available");
                }
            }
            catch (Exception ex)
            {
                // Only failures of queuing are caught here; exceptions thrown later by the queued
                // code are not.
                s_Log.Error(string.Empty, ex);
            }
        }

        /// <summary>
        /// Holds a host's last maintenance text and the setter id used on the message bar; the id
        /// is fixed when the pair is created.
        /// </summary>
        private class GuidMessagePair
        {
            public string message;
            public readonly Guid id = Guid.NewGuid();
        }
    }
}
