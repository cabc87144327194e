/*
 * Opens a virtual instrument's status monitor window, a 3D viewer app and a terminal app, and
 * checks whether a configured instrument address can be reached. Each opener first reads the
 * virtual instrument status and shows an error box instead of opening when the server has failed
 * or is not connected. The status monitor and the terminal can each run on their own STA thread:
 * the OnNewThread methods copy their arguments into static fields and start a thread whose
 * parameterless method reads them back. The stored thread reference also acts as a busy flag,
 * blocking a second start until the thread method clears it. The viewer and terminal launchers are
 * built from a client configuration fetched through the service proxy, with a spinning progress
 * form shown meanwhile.
 */
using System;
using System.Net;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Security.Principal;
using System.ServiceModel;

using Ctc.Palplus.Integration.Controls.Base;
using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Apps;
using Ctc.Palplus.Integration.Driver.DataExchange;


namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Static-only helper. All of its state sits in static fields shared by every caller and every
    /// thread started here.
    /// </summary>
    public class UIUtility
    {
        /// <summary>
        /// Created lazily by ShowProgressUI and disposed and nulled by HideProgressUI, so each show
        /// that follows a hide builds a fresh form.
        /// </summary>
        private static TriPlusII.Views.SpinningProgressForm m_ProgressForm = null;

        /// <summary>
        /// Held by ShowStatusMonitorThread and ShowStatusMonitor for their whole run, including
        /// while a dialog is shown modally. A second caller therefore waits until the open dialog
        /// is closed.
        /// </summary>
        private static object m_Lock = new object();
        /// <summary>
        /// These fields carry the arguments from ShowStatusMonitorOnNewThread and
        /// ShowTerminalAppOnNewThread to the thread methods, because those methods take no
        /// parameters. Both OnNewThread methods write m_VirtualInstrumentManager, m_AppEnvironment
        /// and m_TriPlusType.
        /// </summary>
        private static IntPtr m_hParent = IntPtr.Zero;
        private static TriPlusII.Managers.VirtualInstrumentManager m_VirtualInstrumentManager = null;
        private static TriPlusII.DataObjects.AppEnvironment m_AppEnvironment = null;
        private static string m_ParentID;
        private static bool m_isModal = false;
        private static bool m_isSingleton = false;
        private static string m_RouterAddress;
        private static int m_TriPlusType = 0;

        /// <summary>
        /// Non-null while a status monitor thread is running. ShowStatusMonitorOnNewThread returns
        /// early while it is set, and ShowStatusMonitorThread clears it in its finally block.
        /// </summary>
        public static System.Threading.Thread m_StatusMonitorThread = null;
        /// <summary>
        /// The dialog owned by the status monitor thread. It is non-null only while that thread is
        /// building or showing it.
        /// </summary>
        public static TriPlusII.Views.StatusMonitorDialog m_statusMonitorDialogThread = null;
        /// <summary>
        /// The modeless dialog kept between ShowStatusMonitor calls so it can be reused while its
        /// control stays initialized and connected.
        /// </summary>
        private static TriPlusII.Views.StatusMonitorDialog m_StatusMonitorDialog = null;

        /// <summary>
        /// Handle of the running terminal app. It is set when the app starts, and closed and
        /// cleared once the app finishes or fails.
        /// </summary>
        private static IPalApp m_palApp = null;
        private static bool m_isConnected = false;
        private static bool m_isReadOnly = false;

        /// <summary>
        /// Busy flag for the terminal thread. The outer finally in ShowTerminalApp clears it, and
        /// that also happens when ShowTerminalApp is called directly.
        /// </summary>
        public static Thread m_ShowTerminalAppThread = null;

        /// <summary>
        /// Temporary instrument manager used only inside CheckAvailability. It is shut down and
        /// cleared in that method's finally block.
        /// </summary>
        private static TriPlusII.Instrument.TriPlusIIInstrumentManager m_instrument = null;

        /// <summary>
        /// Reuses the form if it is still alive. DoEvents pumps pending messages so the form paints
        /// before the caller starts blocking work on this same thread.
        /// </summary>
        public static void ShowProgressUI()
        {
            if (m_ProgressForm == null)
            {
                m_ProgressForm = new TriPlusII.Views.SpinningProgressForm();
                m_ProgressForm.StartPosition = FormStartPosition.CenterScreen;
            }
            m_ProgressForm.Enabled = true;
            m_ProgressForm.Show();
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Needs a prior ShowProgressUI, since it dereferences the form. Nulling the field at the
        /// end makes the next ShowProgressUI build a new form.
        /// </summary>
        public static void HideProgressUI()
        {
            m_ProgressForm.Enabled = false;
            m_ProgressForm.Hide();
            m_ProgressForm.Close();
            m_ProgressForm.Dispose();
            m_ProgressForm = null;
        }

        /// <summary>
        /// Does nothing if a status monitor thread is already set. Otherwise it stores every
        /// argument in the static fields and starts the thread.
        /// </summary>
        public static void ShowStatusMonitorOnNewThread(IntPtr hParent, TriPlusII.Managers.VirtualInstrumentManager VirtualInstrumentManager, TriPlusII.DataObjects.AppEnvironment AppEnvironment, string ParentID, bool isModal, bool isSingleton, string RouterAddress, int TriPlusType)
        {
            if (m_StatusMonitorThread != null)
            {
                return;
            }

            m_hParent = hParent;
            m_VirtualInstrumentManager = VirtualInstrumentManager;
            m_AppEnvironment = AppEnvironment;
            m_ParentID = ParentID;
            m_isModal = isModal;
            m_isSingleton = isSingleton;
            m_RouterAddress = RouterAddress;
            m_TriPlusType = TriPlusType;

            // STA is required because the thread creates WinForms dialogs and runs a modal message
            // loop on them.
            m_StatusMonitorThread = ThreadUtility.StartThread("ShowStatusMonitorThread", false, ApartmentState.STA, new ThreadUtility.ThreadMethod(ShowStatusMonitorThread));
        }

        /// <summary>
        /// Thread body for ShowStatusMonitorOnNewThread, reading the fields that method stored. It
        /// blocks in ShowDialog until the user closes the window, then disposes the dialog and
        /// clears both fields so a later call can open it again.
        /// </summary>
        public static void ShowStatusMonitorThread()
        {
            lock (m_Lock)
            {
                try
                {
                    // Second guard, checked inside the lock: it stops a new dialog from being
                    // built while another one is still shown.
                    if (m_statusMonitorDialogThread != null)
                        return;

                    string deviceName = "";
                    // Builds the caption for the error box. For example, InstanceID 3 gives the
                    // device name followed by " (3)", while an InstanceID of 1 or lower gives the
                    // plain name.
                    if (m_AppEnvironment.InstanceID >= 2)
                    {
                        deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)m_TriPlusType) + " (" + m_AppEnvironment.InstanceID + ")";
                    }
                    else
                    {
                        deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)m_TriPlusType);
                    }
                    // A null manager skips the status check, and the dialog opens regardless.
                    if (m_VirtualInstrumentManager != null)
                    {
                        Brimerel.GCMS.Xcalibur.VirInstStatus m_CurrentStatus = m_VirtualInstrumentManager.TriPlusIIStatusData.VirInstStatus;
                        if ((m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.ServerFailed) || (m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.NotConnected))
                        {
                            System.Windows.Forms.MessageBox.Show(ResourceUtility.GetString("Manager_CannotOpenStatusMonitor"),
                                deviceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    if (m_statusMonitorDialogThread == null)
                    {
                        m_statusMonitorDialogThread = new TriPlusII.Views.StatusMonitorDialog();
                        // The dialog is shown with no owner window, and TopMost keeps it above
                        // other windows.
                        m_statusMonitorDialogThread.TopMost = true;
                        m_statusMonitorDialogThread.StartPosition = FormStartPosition.CenterScreen;
                        m_statusMonitorDialogThread.MainControl.AppEnvironment = m_AppEnvironment;
                        m_statusMonitorDialogThread.MainControl.VirtualInstrumentManager = m_VirtualInstrumentManager;
                        m_statusMonitorDialogThread.MainControl.ParentID = m_ParentID;
                        m_statusMonitorDialogThread.MainControl.IsSingleton = m_isSingleton;
                        m_statusMonitorDialogThread.MainControl.RouterAddress = m_RouterAddress;
                        // DeviceName is the plain name, without the instance suffix used in the
                        // error caption.
                        m_statusMonitorDialogThread.MainControl.DeviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)m_TriPlusType);
                        m_statusMonitorDialogThread.MainControl.TriPlusType = m_TriPlusType;

                        // Initialize is called only after every MainControl property above has
                        // been assigned.
                        m_statusMonitorDialogThread.Initialize();

                    }
                    // Blocks this thread until the dialog closes, with m_Lock still held.
                    m_statusMonitorDialogThread.ShowDialog();

                    // A separate try makes sure a failure in Dispose is logged and the fields
                    // below are still cleared.
                    try
                    {
                        if (!m_statusMonitorDialogThread.IsDisposed)
                        {
                            LogUtility.LogMessage("UIUtility statusMonitorDialog.Dispose()");
                            m_statusMonitorDialogThread.Dispose();
                        }
                    }

                    catch (Exception ex)
                    {
                        LogUtility.LogError(ex);
                    }

                    m_statusMonitorDialogThread = null;
                    m_StatusMonitorThread = null;
                }
                catch (Exception ex)
                {
                    // After any failure the dialog reference is dropped, so the next call builds a
                    // new dialog.
                    LogUtility.LogError(ex);
                    m_statusMonitorDialogThread = null;
                }
                finally
                {
                    // Runs on every exit, including the early returns for an already shown dialog
                    // or a failed status. This lets a later ShowStatusMonitorOnNewThread start a
                    // thread again.
                    m_StatusMonitorThread = null;
                }
            }
        }

        /// <summary>
        /// Runs on the caller's thread. A modal call builds, shows and disposes its own dialog. A
        /// modeless call reuses or rebuilds the shared dialog and returns at once.
        /// </summary>
        public static void ShowStatusMonitor(IntPtr hParent, TriPlusII.Managers.VirtualInstrumentManager VirtualInstrumentManager, TriPlusII.DataObjects.AppEnvironment AppEnvironment, string ParentID, bool isModal, bool isSingleton, string RouterAddress, int TriPlusType)
        {
            lock (m_Lock)
            {
                // Local variable, so each modal call gets its own dialog and nothing outlives the
                // call.
                TriPlusII.Views.StatusMonitorDialog tmp_statusMonitorDialog = null;
                try
                {
                    string deviceName = "";
                    if (AppEnvironment.InstanceID >= 2)
                    {
                        deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType) + " (" + AppEnvironment.InstanceID + ")";
                    }
                    else
                    {
                        deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType);
                    }
                    if (VirtualInstrumentManager != null)
                    {
                        Brimerel.GCMS.Xcalibur.VirInstStatus m_CurrentStatus = VirtualInstrumentManager.TriPlusIIStatusData.VirInstStatus;
                        if ((m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.ServerFailed) || (m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.NotConnected)) //ServerFailed:13 NotConnected:10
                        {
                            System.Windows.Forms.MessageBox.Show(ResourceUtility.GetString("Manager_CannotOpenStatusMonitor"),
                                deviceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    // Modal path: ShowDialog blocks the caller until the dialog closes, then the
                    // dialog is disposed.
                    if (isModal)
                    {

                        if (tmp_statusMonitorDialog == null)
                        {

                            tmp_statusMonitorDialog = new TriPlusII.Views.StatusMonitorDialog();
                            tmp_statusMonitorDialog.StartPosition = FormStartPosition.CenterScreen;
                            tmp_statusMonitorDialog.MainControl.AppEnvironment = AppEnvironment;
                            tmp_statusMonitorDialog.MainControl.VirtualInstrumentManager = VirtualInstrumentManager;
                            tmp_statusMonitorDialog.MainControl.ParentID = ParentID;
                            tmp_statusMonitorDialog.MainControl.IsSingleton = isSingleton;
                            tmp_statusMonitorDialog.MainControl.RouterAddress = RouterAddress;
                            tmp_statusMonitorDialog.MainControl.DeviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType);
                            tmp_statusMonitorDialog.MainControl.TriPlusType = TriPlusType;

                            tmp_statusMonitorDialog.Initialize();
                        }

                        tmp_statusMonitorDialog.ShowDialog();

                        try
                        {
                            if (!tmp_statusMonitorDialog.IsDisposed)
                            {
                                LogUtility.LogMessage("UIUtility statusMonitorDialog.Dispose()");
                                tmp_statusMonitorDialog.Dispose();
                            }
                        }

                        catch (Exception ex)
                        {
                            LogUtility.LogError(ex);
                        }

                        tmp_statusMonitorDialog = null;
                    }
                    else
                    {
                        // Modeless path: the stored dialog is kept only if its control is
                        // initialized and connected and the form is not disposed. Otherwise it is
                        // torn down and rebuilt below.
                        if (m_StatusMonitorDialog != null)
                        {
                            if (!m_StatusMonitorDialog.MainControl.IsInit || !m_StatusMonitorDialog.MainControl.IsConnected() || m_StatusMonitorDialog.IsDisposed)
                            {
                                // Shutdown is called only on a control that was initialized;
                                // disposal follows only if the form is still alive.
                                if (m_StatusMonitorDialog.MainControl.IsInit)
                                {
                                    m_StatusMonitorDialog.MainControl.Shutdown();
                                }
                                if (!m_StatusMonitorDialog.IsDisposed)
                                {
                                    LogUtility.LogMessage("UIUtility m_StatusMonitorDialog.Dispose()");
                                    m_StatusMonitorDialog.Dispose();
                                }
                                m_StatusMonitorDialog = null;
                            }
                        }
                        if (m_StatusMonitorDialog == null)
                        {

                            m_StatusMonitorDialog = new TriPlusII.Views.StatusMonitorDialog();
                            m_StatusMonitorDialog.StartPosition = FormStartPosition.CenterScreen;
                            m_StatusMonitorDialog.MainControl.AppEnvironment = AppEnvironment;
                            m_StatusMonitorDialog.MainControl.VirtualInstrumentManager = VirtualInstrumentManager;
                            m_StatusMonitorDialog.MainControl.ParentID = ParentID;
                            m_StatusMonitorDialog.MainControl.IsSingleton = isSingleton;
                            m_StatusMonitorDialog.MainControl.RouterAddress = RouterAddress;
                            m_StatusMonitorDialog.MainControl.DeviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType);
                            m_StatusMonitorDialog.MainControl.TriPlusType = TriPlusType;

                            m_StatusMonitorDialog.Initialize();
                        }
                        // Hiding first lets an already visible reused dialog be shown again with
                        // the given owner. Control.FromHandle returns null when the handle belongs
                        // to no WinForms control in this process, and the dialog is then shown
                        // without an owner.
                        m_StatusMonitorDialog.Hide();
                        m_StatusMonitorDialog.Show(System.Windows.Forms.Control.FromHandle(hParent));
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the caller gets no signal that the dialog did
                    // not open.
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Starts the 3D viewer app through a launcher service built from the client configuration
        /// that the virtual instrument service provides. It returns once the app is ready for
        /// input, without waiting for it to exit, and skips the launch if the app is already
        /// running.
        /// </summary>
        public static void ShowPAL3DViewerApp(TriPlusII.Managers.VirtualInstrumentManager VirtualInstrumentManager, TriPlusII.DataObjects.AppEnvironment AppEnvironment, int TriPlusType)
        {
            try
            {
                string deviceName = "";
                if (AppEnvironment.InstanceID >= 2)
                {
                    deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType) + " (" + AppEnvironment.InstanceID + ")";
                }
                else
                {
                    deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType);
                }
                if (VirtualInstrumentManager != null)
                {
                    Brimerel.GCMS.Xcalibur.VirInstStatus m_CurrentStatus = VirtualInstrumentManager.TriPlusIIStatusData.VirInstStatus;
                    if ((m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.ServerFailed) || (m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.NotConnected))
                    {
                        System.Windows.Forms.MessageBox.Show(ResourceUtility.GetString("Manager_CannotOpenStatusMonitor"),
                            deviceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // The progress form and wait cursor cover only the configuration fetch and driver
                // creation below.
                ShowProgressUI();

                Cursor previousCursorState = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                IPalPlusAppsLauncherService clientLauncher = null;
                try
                {
                    // Data flow: configuration bytes from the service, then an exchange package,
                    // then a client driver, then its app launcher service.
                    byte[] buffer = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetClientConfiguration();
                    ExchangeDataPackage package = ExchangeDataPackage.FromByteArray(buffer);
                    IPalPlusDriver clientDriver = ScriptingFactory.CreateClientDriver(package);
                    clientLauncher = clientDriver.Services.GetService<IPalPlusAppsLauncherService>();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                finally
                {
                    // Restores the cursor and hides the progress form even when building the
                    // launcher throws.
                    Cursor.Current = previousCursorState;
                    HideProgressUI();
                }
                // A null launcher means creation failed (already logged) or the driver supplied no
                // launcher service. The method returns without telling the user.
                if (clientLauncher == null)
                {
                    return;
                }
                // An app that is already running is not started a second time.
                if (clientLauncher.IsStarted(Pal3DViewerAppInfo.Name))
                {
                    return;
                }

                string reason = string.Empty;
                // When the launcher reports an incompatibility, the reason is logged only; no
                // message box is shown.
                if (!clientLauncher.CheckCompatibility(out reason))
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "Pal3DViewerAppInfo - clientLauncher.CheckCompatibility - " + reason);
                    return;
                }

                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " Pal3DViewerAppInfo Launch Begin");
                using (new WaitCursorBlock())
                {
                    // WaitForInputIdle holds the wait cursor until the started app can accept
                    // input.
                    clientLauncher.Start(Pal3DViewerAppInfo.Name).WaitForInputIdle();
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " Pal3DViewerAppInfo Launch End");
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Returns with a log entry if a terminal thread is already set. Otherwise it stores the
        /// arguments for ShowTerminalAppThread and starts that thread as STA.
        /// </summary>
        public static void ShowTerminalAppOnNewThread(TriPlusII.Managers.VirtualInstrumentManager VirtualInstrumentManager, TriPlusII.DataObjects.AppEnvironment AppEnvironment, int TriPlusType, bool isConnected, bool isReadOnly)
        {
            if (m_ShowTerminalAppThread != null)
            {
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "m_ShowTerminalAppThread != null");
                return;
            }

            m_VirtualInstrumentManager = VirtualInstrumentManager;
            m_AppEnvironment = AppEnvironment;
            m_TriPlusType = TriPlusType;
            m_isConnected = isConnected;
            m_isReadOnly = isReadOnly;

            m_ShowTerminalAppThread = ThreadUtility.StartThread("ShowTerminalAppThread", false, ApartmentState.STA, new ThreadUtility.ThreadMethod(ShowTerminalAppThread));
        }

        /// <summary>
        /// Parameterless thread entry point that forwards the values stored by
        /// ShowTerminalAppOnNewThread.
        /// </summary>
        private static void ShowTerminalAppThread()
        {
            ShowTerminalApp(m_VirtualInstrumentManager, m_AppEnvironment, m_TriPlusType, m_isConnected, m_isReadOnly);
        }

        /// <summary>
        /// Starts the terminal app and blocks the calling thread until the app finishes. A writable
        /// session holds the maintenance lock, taken through SetVirtualTerminalConnected, for as
        /// long as the app runs.
        /// </summary>
        public static void ShowTerminalApp(TriPlusII.Managers.VirtualInstrumentManager VirtualInstrumentManager, TriPlusII.DataObjects.AppEnvironment AppEnvironment, int TriPlusType, bool isConnected, bool isReadOnly)
        {
            try
            {
                // A leftover handle is only logged; the launch still goes ahead.
                if (m_palApp != null)
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "TerminalAppInfo palApp != null");
                }

                string deviceName = "";
                if (AppEnvironment.InstanceID >= 2)
                {
                    deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType) + " (" + AppEnvironment.InstanceID + ")";
                }
                else
                {
                    deviceName = GenericUtilities.GetDeviceName((TriPlusII.DataObjects.eTriPlusType)TriPlusType);
                }
                if (VirtualInstrumentManager != null)
                {
                    Brimerel.GCMS.Xcalibur.VirInstStatus m_CurrentStatus = VirtualInstrumentManager.TriPlusIIStatusData.VirInstStatus;
                    if ((m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.ServerFailed) || (m_CurrentStatus == Brimerel.GCMS.Xcalibur.VirInstStatus.NotConnected))
                    {
                        System.Windows.Forms.MessageBox.Show(ResourceUtility.GetString("Manager_CannotOpenVirtualTerminal"),
                            deviceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // Same launcher setup as ShowPAL3DViewerApp, with the progress form and wait
                // cursor covering only the fetch.
                ShowProgressUI();

                Cursor previousCursorState = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                IPalPlusAppsLauncherService clientLauncher = null;
                try
                {
                    byte[] buffer = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetClientConfiguration();
                    ExchangeDataPackage package = ExchangeDataPackage.FromByteArray(buffer);
                    IPalPlusDriver clientDriver = ScriptingFactory.CreateClientDriver(package);
                    clientLauncher = clientDriver.Services.GetService<IPalPlusAppsLauncherService>();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                finally
                {
                    Cursor.Current = previousCursorState;
                    HideProgressUI();
                }
                if (clientLauncher == null)
                {
                    return;
                }

                if (clientLauncher.IsStarted(TerminalAppInfo.Name))
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "TerminalAppInfo clientLauncher.IsStarted(TerminalAppInfo.Name)");
                    return;
                }

                // When the caller passes isConnected as true, the method logs and returns before
                // the compatibility check and launch.
                if (isConnected)
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "TerminalAppInfo isConnected");
                    return;
                }

                string reason = string.Empty;
                if (!clientLauncher.CheckCompatibility(out reason))
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "TerminalAppInfo clientLauncher.CheckCompatibility - " + reason);
                    return;
                }

                string originalMessage;
                try
                {
                    // Read-only sessions skip the lock. A refused lock shows a message and
                    // returns, and the finally below still calls
                    // SetVirtualTerminalConnected(false) in that case.
                    if (!isReadOnly)
                    {
                        if (!VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetVirtualTerminalConnected(true))
                        {
                            originalMessage = ResourceUtility.GetString("Manager_CannotGetMaintenanceLock");

                            System.Windows.Forms.MessageBox.Show(originalMessage, deviceName);
                            return;
                        }
                    }

                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " TerminalAppInfo is opened");
                    using (new WaitCursorBlock())
                    {
                        m_palApp = clientLauncher.Start(TerminalAppInfo.Name);
                        m_palApp.WaitForInputIdle();
                    }

                    // Blocks until the terminal app finishes, which is why
                    // ShowTerminalAppOnNewThread runs this method on its own thread.
                    m_palApp.WaitForFinish();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                finally
                {
                    // Runs after success, failure or the refused-lock return: it releases the lock
                    // for writable sessions and closes and clears the app handle.
                    if (!isReadOnly)
                    {
                        VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetVirtualTerminalConnected(false);
                    }
                    if (m_palApp != null)
                    {
                        m_palApp.Close();
                        m_palApp = null;
                    }
                }

                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " TerminalAppInfo is closed");
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                // Clears the busy flag on every exit, so a later ShowTerminalAppOnNewThread can
                // start again.
                m_ShowTerminalAppThread = null;
            }
        }

        /// <summary>
        /// Returns whether the GC at the configured address and port is reachable. It returns true
        /// without probing when the service already has the same model connected, and false when
        /// any step throws.
        /// </summary>
        public static bool CheckAvailability(TriPlusII.DataObjects.AppEnvironment appEnvironment, TriPlusII.DataObjects.TriPlusIIConfigurationData configData, TriPlusII.Managers.VirtualInstrumentManager virtualInstrumentManager)
        {
            bool retValue = true;
            try
            {
                LogUtility.LogMessage("InstID:" + appEnvironment.InstID + " ViewID:" + appEnvironment.ViewID + " ConfigurationDialog:CheckAvailability - Try to check availability");
                string device = "";
                // Main mode checks the first GC; every other mode checks the second.
                if (configData.InstrumentMode == TriPlusII.DataObjects.eInstrumentMode.Main)
                {
                    device = "GC1";
                }
                else
                {
                    device = "GC2";
                }
                // With a proxy available there are three cases: the same model is already
                // connected, the proxy is connected to something else, or the proxy is not
                // connected.
                if ((virtualInstrumentManager != null) && (virtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy != null))
                {
                    LogUtility.LogMessage("InstID:" + appEnvironment.InstID + " ViewID:" + appEnvironment.ViewID + " Check using VirtualInstrumentManager");

                    // The same model already connected at this address counts as available without
                    // a new probe.
                    if (virtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.IsSameModelConnected(configData.IPAddress.ToString(), configData.TCPPort, device))
                    {
                        retValue = true;
                    }
                    else if (virtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.IsConnected())
                    {
                        m_instrument = new TriPlusII.Instrument.TriPlusIIInstrumentManager();
                        m_instrument.AppEnvironment = appEnvironment;
                        m_instrument.TriPlusType = (int)configData.TriPlusType;
                        m_instrument.Startup();

                        retValue = m_instrument.CheckAvailability(configData.IPAddress, configData.TCPPort, device);
                    }
                    else
                    {
                        // The proxy is not connected, so the service itself is asked to check the
                        // address.
                        retValue = virtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.CheckAvailability(configData.IPAddress.ToString(), configData.TCPPort, device);
                    }
                }
                else
                {
                    // Without a manager or proxy, a temporary local instrument manager does the
                    // probe.
                    LogUtility.LogMessage("InstID:" + appEnvironment.InstID + " ViewID:" + appEnvironment.ViewID + " Check using new TriPlusIIInstrumentManager instance");
                    m_instrument = new TriPlusII.Instrument.TriPlusIIInstrumentManager();
                    m_instrument.AppEnvironment = appEnvironment;
                    m_instrument.TriPlusType = (int)configData.TriPlusType;
                    m_instrument.Startup();

                    retValue = m_instrument.CheckAvailability(configData.IPAddress, configData.TCPPort, device);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from Startup, makes the result false. The message
                // is logged with the text ConnectToInstrument.
                retValue = false;
                LogUtility.LogMessage("InstID:" + appEnvironment.InstID + " ViewID:" + appEnvironment.ViewID + " ConfigurationDialog:ConnectToInstrument - " + ex.Message);
            }
            finally
            {
                // Shuts down and drops the temporary manager whether or not the probe succeeded.
                // The field stays null when the service path was used.
                if (m_instrument != null)
                {
                    m_instrument.Shutdown();
                    m_instrument = null;
                }
            }

            return retValue;
        }
    }
}
