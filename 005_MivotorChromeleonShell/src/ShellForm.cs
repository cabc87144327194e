/*
 * Main console window. It hosts a console view that also serves as the console environment, a
 * status strip, and a menu bar whose items mostly forward to features of the currently selected
 * console object. It also has back and forward buttons with history drop-downs. The constructor
 * builds the views. OnLoad registers the window and restores saved settings and add-in tool
 * commands. OnShown applies command-line arguments or the saved default category and finishes
 * startup. Closing asks frames and console objects to close, then saves settings. Each menu
 * recomputes its enabled items as it opens, and command lines sent from other processes arrive as
 * WM_COPYDATA messages and are handed on asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.QualificationSetup;
using Mivotor.Chromeleon.Shell.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.AboutForm;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.Qualification;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.Shell {
  public partial class ShellForm : Office2007Form, IConsoleEnvironmentProvider {
    /// <summary>
    /// Shared logger; the catch blocks below log here and mostly swallow the error so the window
    /// keeps running.
    /// </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(ShellForm));
    /// <summary>
    /// Backup extensions are used twice by OnRestore: as arguments of the dialog filter format and
    /// as switch labels on the lowercased extension of the chosen file, so they must stay lowercase
    /// to match.
    /// </summary>
    public const string DataBackupFileExtension = ".cmbx";
    public const string CM6DataBackupFileExtension = ".cmb";
    public const string PanelBackupFileExtension = ".panx";
    public const string eWorkflowBackupFileExtension = ".ewfx";

    /// <summary>
    /// Lower limits applied when restoring saved bounds in OnLoad; they also bound how far right
    /// and down the window's top-left corner may be placed.
    /// </summary>
    private static readonly int m_MinWidth = 600;
    private static readonly int m_MinHeight = 400;

    /// <summary>
    /// Static, so shared by every console window in the process; OnLoad raises it in
    /// single-instance mode to number window titles.
    /// </summary>
    private static int s_ConsoleWindowCount;
    private IConsoleEnvironment m_ConsoleEnvironment;
    /// <summary>
    /// Created on first use by the CommandContext property and then kept for the life of the form.
    /// </summary>
    private SimpleCommandContext m_SimpleCommandContext;

    /// <summary>
    /// The MainConsole built in CreateViews; the same object is assigned to ConsoleEnvironment, so
    /// both names refer to one instance.
    /// </summary>
    private MainConsole ConsoleView { get; set; }
    /// <summary>
    /// The setter moves the PropertyChanged subscription from the old environment to the new one,
    /// so navigation buttons track whichever environment is current; setting null in Dispose only
    /// unsubscribes.
    /// </summary>
    public IConsoleEnvironment ConsoleEnvironment {
      get { return m_ConsoleEnvironment; }
      private set {
        // Skipping equal values keeps the handler from being attached twice to the same
        // environment.
        if (value != m_ConsoleEnvironment) {
          if (m_ConsoleEnvironment != null) ((INotifyPropertyChanged)m_ConsoleEnvironment).PropertyChanged -= OnConsoleEnvironmentPropertyChanged;
          m_ConsoleEnvironment = value;
          if (m_ConsoleEnvironment != null) ((INotifyPropertyChanged)m_ConsoleEnvironment).PropertyChanged += OnConsoleEnvironmentPropertyChanged;
          // Reading CommandContext may create the context here; m_ConsoleEnvironment is already
          // assigned by then, so a new context starts with the new environment.
          CommandContext.ConsoleEnvironment = value;
        }
      }
    }

    private MainStatus StatusView { get; set; }
    /// <summary>
    /// Set only by CreateMainWindow when a new first window gets arguments; OnShown reads them
    /// once.
    /// </summary>
    private string[] CommandLineArgs { get; set; }

    internal MessageBar MessageBar {
      get { return m_MessageBar; }
    }

		/// <summary>
		/// Filled from saved settings in OnLoad and applied in OnShown only when no command-line
		/// arguments were accepted.
		/// </summary>
		ConsoleCategory DefaultConsoleCategory { get; set; }

    /// <summary>
    /// The order matters: colors and the renderer come before InitializeComponent, and CreateViews
    /// runs after it so the console view is added to the controls the designer created.
    /// </summary>
    public ShellForm() {
      ChromeleonColors.Apply(this);

      // ToolStripManager.Renderer is application-wide, so every tool strip using the manager's
      // render mode, not just this menu, gets this renderer.
      ToolStripManager.Renderer = new ShellToolStripRenderer(new CustomProfessionalColors());

      InitializeComponent();

      Icon = Resources.ChromLach;
      CreateViews();

      // Shortcut keys are assigned in code rather than through the resource file.
      m_MenuItemUndo.ShortcutKeys = Keys.Z | Keys.Control;
      m_MenuItemRedo.ShortcutKeys = Keys.Y | Keys.Control;
      m_MenuItemInstrumentView.ShortcutKeys = Keys.I | Keys.Control;
      m_MenuItemDataView.ShortcutKeys = Keys.D | Keys.Control;
      m_MenuItemEworkflowView.ShortcutKeys = Keys.W | Keys.Control;
    }

    /// <summary>
    /// Checks whether the plugins can be enabled and updates its enabled state
    /// accordingly.
    /// </summary>
    private void EnablePlugins() {
      // Only items whose Tag is an add-in command info are touched; those are the items
      // LoadPlugins added. Built-in items carry no such tag and keep their state.
      foreach (object item in this.m_MenuItemTools.DropDownItems) {
        var toolStripMenuItem = item as ToolStripMenuItem;
        if (toolStripMenuItem != null) {
          var menuInfo = (toolStripMenuItem.Tag as Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo);
          if (menuInfo != null)  {
            string disableReason;
            // The tooltip shows the add-in's description when enabled, otherwise the reason it
            // returned for being disabled.
            toolStripMenuItem.Enabled = menuInfo.IsEnabled(out disableReason);
            toolStripMenuItem.ToolTipText = toolStripMenuItem.Enabled ? menuInfo.Description : disableReason;
          }
        }
      }
    }

    /// <summary>
    /// Lazily builds one command context around the current environment; every add-in command
    /// receives this same instance in LoadPlugins.
    /// </summary>
    private SimpleCommandContext CommandContext {
      get {
        if (m_SimpleCommandContext == null) {
          m_SimpleCommandContext = new SimpleCommandContext(ConsoleEnvironment);
        }
        return m_SimpleCommandContext;
      }
    }

    /// <summary>
    /// Runs once from OnLoad. It asks the service locator for the add-in manager and appends one
    /// menu item per console tools command to the Tools menu, after a single separator that is
    /// added only when there is at least one command. ConfigureMainMenu later appends after these.
    /// Any failure is logged and ignored, so the console still loads without add-ins.
    /// </summary>
    private void LoadPlugins() {
      try {
        var manager = ServiceLocator.GetService<Brimerel.Chromeleon.Sdk.Addins.IThirdPartyManager>();
        var menuItems = new List<ToolStripMenuItem>();
        foreach (var commandInfo in manager.GetConsoleToolsCommands()) {
          commandInfo.AssignCommandContext(CommandContext);
          // The command info kept in Tag is how EnablePlugins and the click handler find the
          // command again.
          var menuItem = new ToolStripMenuItem(commandInfo.Name){ Tag = commandInfo, Image = commandInfo.Image, ToolTipText = commandInfo.Description };
          menuItems.Add(menuItem);
        }

        if (menuItems.Count > 0) {
          m_MenuItemTools.DropDownItems.Add(new ToolStripSeparator());
        }

        foreach (var item in menuItems) {
          item.Click += OnExtensionToolStripMenuItemClick;
          m_MenuItemTools.DropDownItems.Add(item);
        }
      } catch (Exception e) {
        s_Log.Error("", e);
      }
    }

    /// <summary>
    /// Collects the URIs the add-in should act on from the current category, then runs the command
    /// stored on the clicked item. For Data it appends, in order, the view's listed URIs, its
    /// selected URIs and the selected data item's URL, without removing duplicates, so one URI can
    /// appear more than once. Unsupported categories pass an empty list.
    /// </summary>
    private void OnExtensionToolStripMenuItemClick(object sender, EventArgs e) {
      try	{
        if (ConsoleEnvironment == null) {
          s_Log.Warn("No console environment available, failed to execute third party command");
          return;
        }

        var uris = new List<Uri>();
        switch (ConsoleEnvironment.SelectedCategory) {
          case ConsoleCategory.Instrument:
            if (ConsoleEnvironment.SelectedInstrument != null) {
              uris.Add(ConsoleEnvironment.SelectedInstrument.ApplicationUri);
            }
            break;
          case ConsoleCategory.Data:
            // Injection queries have their own view, so status is asked from that view when the
            // selected item is an injection query, otherwise from the data view.
            var objectId = (ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem) ? ConsoleObjectId.InjectionQueryView : ConsoleObjectId.DataView;

            var enabledUris = ConsoleHelper.QueryObjectStatus<IEnumerable<Uri>>(ConsoleEnvironment, objectId, ConsoleObjectStatus.List);
            if (enabledUris != null) {
              uris.AddRange(enabledUris);
            }

            var selectedUris = ConsoleHelper.QueryObjectStatus<IEnumerable<Uri>>(ConsoleEnvironment, objectId, ConsoleObjectStatus.SelectedItemUris);
            if (selectedUris != null) {
              uris.AddRange(selectedUris);
            }

            if (ConsoleEnvironment.SelectedDataItem != null) {
              uris.Add(ConsoleEnvironment.SelectedDataItem.Url);
            }
            break;
          case ConsoleCategory.eWorkflow:
            var selectedEworkflowUris = ConsoleHelper.QueryObjectStatus<IEnumerable<Uri>>(ConsoleEnvironment, ConsoleObjectId.eWorkflowView, ConsoleObjectStatus.SelectedItemUris);
            if (selectedEworkflowUris != null) {
              uris.AddRange(selectedEworkflowUris);
            }

            if (ConsoleEnvironment.SelectedEworkflow != null) {
              uris.Add(ConsoleEnvironment.SelectedEworkflow.Url);
            }
            break;
          default:
            s_Log.Warn("Add-In execution: Console category not supported. No selected urls available.");
            break;
        }

        // The handler is shared by all add-in items, so the sender's Tag tells which command to
        // run.
        var item = sender as ToolStripMenuItem;
        if (item != null) {
          var commandInfo = item.Tag as Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo;
          if (commandInfo != null) {
            // Execute receives the list even when it is empty.
            commandInfo.Instance.Execute(uris);
          }
        }
      } catch (Exception ex) {
        // Errors are logged and reported to the user instead of reaching the message loop.
        s_Log.Error(ex);
        ChromeleonExceptionHandler.ReportError(ex);
      }
    }

    /// <summary>
    /// With no arguments a new console is always created. With arguments, a new console is created
    /// only if none is active and it processes them in OnShown; otherwise the active console is
    /// brought forward, processes them at once, and null is returned, so callers must handle a null
    /// result.
    /// </summary>
    public static ShellForm CreateMainWindow(params string[] arguments) {
      if (arguments.Length == 0) {
        return CreateNewConsole();
      } else {
        if (InstanceController.AppController.ActiveShellForm == null) {
          var result = CreateNewConsole();
          result.CommandLineArgs = arguments;
          return result;
        } else {
          InstanceController.AppController.ActiveShellForm.Activate();
          InstanceController.AppController.ActiveShellForm.ConsoleView.ProcessArguments(arguments);
          return null;
        }
      }
    }

    private static ShellForm CreateNewConsole() {
      return new ShellForm();
    }

    /// <summary>
    /// Application.EnterThreadModal is a static event, so the handler has to be removed or the
    /// application keeps a reference to this form. Clearing ConsoleEnvironment also drops the
    /// PropertyChanged subscription. The base call is in finally so it runs even if a step throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        if (disposing) {
          Application.EnterThreadModal -= OnApplicationEnterThreadModal;

          ConsoleEnvironment = null;

          if (components != null) {
            components.Dispose();
          }
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Skipped entirely in the designer. It registers the window and its handle for command-line
    /// redirection, sets the title, loads add-ins and restores window and layout settings before
    /// the Load event is raised by the base call.
    /// </summary>
    protected override void OnLoad(EventArgs e)	{
      if (!this.DesignMode) {
        InstanceController.AppController.AddMainForm(this);

        CommandLineRedirector.RegisterConsole(Handle);

        if (ShellApplication.MultiInstances) {
          // In multi-instance mode the title starts with the logged-on user's name, or nothing if
          // no user is logged on.
          var titlePrefix = LogonData.LoggedOnUser != null ? LogonData.LoggedOnUser.Name + " - " : string.Empty;
          this.Text = titlePrefix + Resources.ConsoleWindowTitle;
        } else {
          s_ConsoleWindowCount++;
          // In single-instance mode later windows are numbered: the third window loaded gets the
          // base title plus " #3", the first gets the bare title.
          Text = s_ConsoleWindowCount > 1 ? Resources.ConsoleWindowTitle + " #" + s_ConsoleWindowCount : Resources.ConsoleWindowTitle;
        }

        LoadPlugins();

        var settings = new ConsoleSettings();
        settings.Load();
        // Saved bounds are clamped to the virtual screen. Example with a 1920x1080 screen and
        // saved X=1800, Y=-50, size 500x300: X becomes min(1320, 1800)=1320, Y becomes 0, and the
        // size grows to 600x400.
        if (settings.DefaultBounds.IsEmpty == false) {
          var screenRect = SystemInformation.VirtualScreen;
          var bounds = settings.DefaultBounds;
          bounds.X = Math.Max(0, bounds.X);
          bounds.Y = Math.Max(0, bounds.Y);
          bounds.X = Math.Min(screenRect.Right - m_MinWidth, bounds.X);
          bounds.Y = Math.Min(screenRect.Bottom - m_MinHeight, bounds.Y);
          bounds.Width = Math.Max(m_MinWidth, bounds.Width);
          bounds.Height = Math.Max(m_MinHeight, bounds.Height);
          Bounds = bounds;
        }
        // Bounds are applied first and the window is maximized afterwards.
        if (settings.IsMaximized) WindowState = FormWindowState.Maximized;
        // A saved width of zero or less leaves the navigator at its default width.
        if (settings.NavigatorWidth > 0) {
          ConsoleView.NavigatorWidth = settings.NavigatorWidth;
        }

        ConsoleView.GroupBarControl.Collapsed = settings.IsCategoryBarCollapsed;
        DefaultConsoleCategory = settings.SelectedCategory;

        // Unsubscribed again in Dispose.
        Application.EnterThreadModal += OnApplicationEnterThreadModal;
      }
      base.OnLoad(e);
    }

    /// <summary>
    /// Runs once the window is first visible. Update paints it before the slower steps. Arguments
    /// are tried first, falling back to the saved category, and the navigation history is then
    /// reset so those startup steps do not appear in the back list. The splash screen closes only
    /// after menus are configured.
    /// </summary>
    protected override void OnShown(EventArgs e) {
      base.OnShown(e);

      Update();

      // ProcessArguments is called only when there are arguments; its false result also falls back
      // to the default category.
      var argumentsAccepted = CommandLineArgs != null && CommandLineArgs.Length > 0 && ConsoleView.ProcessArguments(CommandLineArgs);
      if (!argumentsAccepted) {
        ConsoleEnvironment.SelectedCategory = DefaultConsoleCategory;
      }
      // When startup lands on a data item whose data source is not accessible, the vault status
      // view is shown instead.
      if (ConsoleEnvironment.SelectedCategory == ConsoleCategory.Data &&
          ConsoleEnvironment.SelectedDataItem != null &&
          ConsoleEnvironment.SelectedDataItem.DataSource != null &&
          !DataVaultStatusManagerHelper.IsAccessible(ConsoleEnvironment.SelectedDataItem.DataSource)) {
        ConsoleView.ShowVaultStatusView(ConsoleEnvironment.SelectedDataItem.DataSource);
      }

      // Must come after the category and argument handling above, and UpdateNavigationButtons must
      // follow it so both buttons start from the cleared history.
      ConsoleView.ResetNavigationHistory();
      UpdateNavigationButtons();

      ConfigureMainMenu();

      InstanceController.AppController.CloseSplashScreen();

      Activate();

      ConsoleView.ConsoleLoaded = true;

      InstanceController.AppController.StartBackgroundMonitors();
    }

    /// <summary>
    /// A locked client cancels every close. Otherwise, when this is the last console window and the
    /// close does not come from Application.Exit, open frames, console objects and audit trail
    /// views are closed in that order, each step only if the one before did not cancel.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e) {
      if (InstanceController.AppController.ClientLocked) {
        e.Cancel = true;
      } else if (NativeMethods.OpenForms.OfType<ShellForm>().Count() == 1 && e.CloseReason != CloseReason.ApplicationExitCall) {
        e.Cancel = !FrameManager.CloseAllOpenFrames(e.CloseReason);
        if (!e.Cancel) {
          e.Cancel = !ConsoleView.CloseAllConsoleObjects(e.CloseReason);
        }
        if (!e.Cancel) {
          ObjectAudittrail.Instance.CloseAllOpenViews();
        }
      }

      // The base call raises FormClosing, whose subscribers may still cancel, so settings are
      // saved and the handle unregistered only after it returns without a cancel.
      base.OnFormClosing(e);

      if (!e.Cancel) {
        SaveSettings();
        CommandLineRedirector.UnregisterConsole(Handle);
      }
    }

    /// <summary>
    /// Handles two Win32 messages before default processing: activation hand-back to a closing
    /// presentation frame, and command lines forwarded from other processes.
    /// </summary>
    protected override void WndProc(ref Message m) {
      const int WM_ACTIVATE = 0x6;
      const int WM_COPYDATA = 0x4a;
      const int WA_ACTIVE = 0x1;

      if (m.Msg == WM_ACTIVATE) {
        // Per Win32, when wParam is WA_ACTIVE the lParam of WM_ACTIVATE is the window losing
        // activation; a zero lParam means that window is not in this thread, and the check is
        // skipped.
        if (NativeMethods.LoWord(m.WParam) == WA_ACTIVE && m.LParam != IntPtr.Zero) {
 					var activatedForm = Control.FromHandle(m.LParam) as Form;
					if (activatedForm != null && !activatedForm.Disposing && activatedForm.IsHandleCreated && activatedForm is IDataPresentationFrameControls && !FrameManager.IsFrameLoaded(activatedForm)) {
						// Invoke callback to activate window since this can only happen during Close()
						// call in window's OnFormClosing method which does not allow to refuse activation
            activatedForm.BeginInvoke(new Action(activatedForm.Activate));
            // Returning without calling base means this form does not process the activation.
            return;
					}
				}
      } else if (m.Msg == WM_COPYDATA) {
        // WM_COPYDATA is only handled when its wParam marks it as a redirected command line; other
        // copy-data messages just go to base.
        if (CommandLineRedirector.IsRedirectedMessage(m.WParam.ToInt32())) {
          try {
            var copyDataStruct = (NativeMethods.COPYDATASTRUCT)m.GetLParam(typeof(NativeMethods.COPYDATASTRUCT));
            // The data block is only valid while the message is being handled, so the UTF-16 text
            // is copied out now and processing is queued with BeginInvoke to run after the message
            // returns.
            var commandLine = Marshal.PtrToStringUni(copyDataStruct.lpData);
            BeginInvoke(new Action<string>(InstanceController.AppController.ProcessRedirectedCommandLine), commandLine);
          } catch (Exception e) {
            s_Log.Error(string.Empty, e);
          }
        }
      }
      base.WndProc(ref m);
    }

    /// <summary>
    /// Records the window, category and layout state that OnLoad restores on the next start, then
    /// writes user profiles.
    /// </summary>
    private void SaveSettings() {
      var settings = new ConsoleSettings {
        DefaultBounds = Bounds,
        SelectedCategory = ConsoleEnvironment.SelectedCategory,
        IsCategoryBarCollapsed = ConsoleView.GroupBarControl.Collapsed,
        IsMaximized = (WindowState == FormWindowState.Maximized),
        NavigatorWidth = ConsoleView.NavigatorWidth,
      };
      settings.Save();
      UserProfiles.WriteUserProfiles();
    }

    /// <summary>
    /// Any property change of the environment refreshes the back and forward buttons; the
    /// IsDisposed check covers notifications that arrive after the form is gone.
    /// </summary>
    private void OnConsoleEnvironmentPropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (!IsDisposed)
        UpdateNavigationButtons();
    }

    /// <summary>
    /// ConsoleView is assigned before ConsoleEnvironment, so the environment setter subscribes to
    /// it and StatusView can be built around it.
    /// </summary>
    private void CreateViews() {
      SuspendLayout();

      ConsoleView = new MainConsole();
      ConsoleEnvironment = ConsoleView;
      ConsoleView.SuspendLayout();
      ConsoleView.Dock = DockStyle.Fill;
      ConsoleView.TabIndex = 0;
      ConsoleView.TabStop = true;
      Controls.Add(ConsoleView);
      // Docking lays out controls from the back of the z-order to the front, so bringing the
      // fill-docked console view to the front gives it only the space left by the menu, message
      // bar and status strip.
      ConsoleView.BringToFront();

      StatusView = new MainStatus(ConsoleEnvironment);
      StatusView.SuspendLayout();
      StatusView.Dock = DockStyle.Bottom;
      StatusView.TabIndex = 1;
      StatusView.TabStop = false;
      // Added after the console view, so it sits behind it in z-order and claims the bottom edge
      // before the fill is computed.
      Controls.Add(StatusView);

      ConsoleView.ResumeLayout(false);
      StatusView.ResumeLayout(false);

      ResumeLayout(false);
      PerformLayout();
    }

    /// <summary>
    /// Called once from OnShown, after LoadPlugins, so the qualification import item lands after
    /// any add-in items. Errors are logged and the menu is left as it is.
    /// </summary>
    private void ConfigureMainMenu() {
      try {
        if (QualificationSetupDlg.IsImportEnabled()) {
          m_MenuItemTools.DropDownItems.Add(new ToolStripSeparator());
          var menuItem = new ToolStripMenuItem(Resources.QualificationImportMenuItem);
          menuItem.Click += new EventHandler(OnQualificationImport);
          m_MenuItemTools.DropDownItems.Add(menuItem);
        }

        // Locking the client needs user mode enabled and a logged-on user.
        m_MenuItemLockClient.Enabled = LogonData.IsUserModeEnabled && LogonData.IsLoggedOn;
      } catch (Exception e) {
        s_Log.Error("", e);
      }
    }

    /// <summary>
    /// KeyPreview is set in the designer, so the form sees keys before the focused control. F6
    /// alone previews and Shift+F6 opens the selected object, except while the vault status view is
    /// showing; other modifiers do nothing. Alt+Left and Alt+Right navigate only when history
    /// allows.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e) {
      bool handled = false;
      if (e.KeyCode == Keys.F6 && !ConsoleView.VaultStatusViewVisible) {
        ConsoleFeatures feature;
        if (e.Modifiers == Keys.Shift)
          feature = ConsoleFeatures.OpenStudio;
        else if (e.Modifiers == Keys.None)
          feature = ConsoleFeatures.Preview;
        else
          feature = ConsoleFeatures.None;

        if (feature != ConsoleFeatures.None) {
          InvokeSelectedObjectFeature(feature);
          handled = true;
        }
      } else if (e.KeyCode == Keys.Left && e.Modifiers == Keys.Alt && ConsoleView.CanNavigateBack) {
        NavigateBack();
        handled = true;
      } else if (e.KeyCode == Keys.Right && e.Modifiers == Keys.Alt && ConsoleView.CanNavigateForward) {
        NavigateForward();
        handled = true;
      }

      // Brings SuppressKeyPress in line with handled, writing only when the value differs; setting
      // it true also marks the key as handled so the focused control never receives it.
      if (e.SuppressKeyPress != handled) {
        e.SuppressKeyPress = handled;
      }
    }

    /// <summary>
    /// Fires when any modal dialog starts on this thread. If this window is disabled and not
    /// active, and the modal form is not owned by it, the window is re-enabled through a queued
    /// call, so this console stays usable while a dialog belonging to another window is open.
    /// </summary>
    private void OnApplicationEnterThreadModal(object sender, EventArgs e) {
      if (!IsDisposed && IsHandleCreated && ActiveForm != this && !NativeMethods.IsWindowEnabled(Handle)) {
        var modalForm = NativeMethods.OpenForms.FirstOrDefault(form => form.Modal);
        if (modalForm != null && modalForm.Owner != this) {
          // Invoke callback only if modal form does not belong to this form
          // to allow activation while enter-thread-modal on behalf of this window
          BeginInvoke(new Action(() => NativeMethods.EnableWindow(Handle, true)));
        }
      }
    }

    private void OnExit(object sender, EventArgs e) {
      Close();
    }

    /// <summary>
    /// Stopping the timer first drops any pending long-press from an earlier press. A left press
    /// starts the delay timer (250 ms, set in the designer); the drop-down opens only if the button
    /// is still held when it ticks.
    /// </summary>
    private void OnNavigationButtonMouseDown(object sender, MouseEventArgs e) {
      m_TimerNavigate.Stop();
      var button = sender as MenuStripNavigationButton;
      if (e.Button == MouseButtons.Right) {
        // Drop-down immediately 
        button.ShowDropDown();
      } else if (e.Button == MouseButtons.Left) {
        // Drop-down after some time if still pressed
        button.HideDropDown();
        // The timer's Tag carries the pressed button to OnTimerNavigateTick.
        m_TimerNavigate.Tag = button;
        m_TimerNavigate.Start();
      }    
    }

    private void OnNavigationButtonMouseUp(object sender, MouseEventArgs e) {
      // A timer that is still running means the tick has not happened yet, so the press was a
      // short click and navigates instead of opening the list.
      if (m_TimerNavigate.Enabled) {
        // Button was clicked

        m_TimerNavigate.Stop();

        var button = sender as MenuStripNavigationButton;
        if (button == m_ButtonNavigateBack)
          NavigateBack();
        else if (button == m_ButtonNavigateForward)
          NavigateForward();
      }
    }

    /// <summary>
    /// Acts as a one-shot timer: it stops itself and opens the drop-down only if the left button is
    /// still down, then clears the stored button.
    /// </summary>
    private void OnTimerNavigateTick(object sender, EventArgs e) {
      if (!IsDisposed) {
        m_TimerNavigate.Stop();
        if (MouseButtons == MouseButtons.Left) {
          var button = m_TimerNavigate.Tag as MenuStripNavigationButton;
          button.ShowDropDown();
        }
        m_TimerNavigate.Tag = null;
      }
    }

    /// <summary>
    /// Rebuilt on every opening from the current history of the matching button. Items are added
    /// only when a mouse button is held, so an opening without mouse buttons held shows an empty
    /// list. URLs for which no title can be built are left out.
    /// </summary>
    private void OnNavigationDropDownOpening(object sender, EventArgs e) {
      var button = sender as MenuStripNavigationButton;      
      button.DropDownItems.Clear();

      if (MouseButtons == MouseButtons.Left || MouseButtons == MouseButtons.Right) {
        var history = (button == m_ButtonNavigateBack) ? ConsoleView.BackNavigationHistory : ConsoleView.ForwardNavigationHistory;
        foreach (var url in history) {
          ToolStripMenuItem item;
          if (TryCreateNavigationDropDownItem(url, out item)) {
            button.DropDownItems.Add(item);
          }
        }
      }
    }

    /// <summary>
    /// Items are cleared on close so no stale history entries remain between openings.
    /// </summary>
    private void OnNavigationDropDownClosed(object sender, EventArgs e) {
      var button = sender as MenuStripNavigationButton;
      button.DropDownItems.Clear();
    }

    /// <summary>
    /// Only items carrying a URL in Tag navigate; after navigating, the buttons are updated to the
    /// new history.
    /// </summary>
    private void OnNavigationDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
      var dropDownItem = e.ClickedItem as ToolStripMenuItem;
      if (dropDownItem != null && dropDownItem.Tag != null) {
        var url = dropDownItem.Tag as Uri;
        ConsoleView.NavigateToUrl(url);
        UpdateNavigationButtons();
      }
    }

    /// <summary>
    /// Holding Ctrl and Shift turns the About command into a service-mode log-in; service mode
    /// controls whether the Tools menu shows the discovery manager.
    /// </summary>
    private void OnAbout(object sender, EventArgs e) {
      if ((ModifierKeys & Keys.Control) == Keys.Control && (ModifierKeys & Keys.Shift) == Keys.Shift) {
        UserProfiles.ServiceModeLogIn();
      } else {
        using (var aboutForm = new AboutForm()) {
          aboutForm.ShowDialog();
        }
      }
    }

    /// <summary>
    /// Passed to MethodWrapper.Invoke by the Create menu handlers so failures are logged and
    /// reported in one place.
    /// </summary>
    private void GeneralExceptionHandler(Exception ex) {
      s_Log.Error("", ex);
      ChromeleonExceptionHandler.ReportError(ex);
    }

    /// <summary>
    /// Without the instrument operation capability a warning is shown instead, with the wizard name
    /// and object type filled into the resource message.
    /// </summary>
    private void OnNewSequence(object sender, EventArgs e) {
      if (!InstanceController.AppController.IsInstrumentOperation) {
        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.NoInstrumentOperationLicenseWarning, Resources.SequenceWizardText, Resources.SequencesText), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      } else {
        MethodWrapper.Invoke(ConsoleView.CreateSequence, GeneralExceptionHandler);
      }
    }

    private void OnNewSequenceFromWorklist(object sender, EventArgs e) {
      MethodWrapper.Invoke(() => {ConsoleView.CreateSequenceFromWorklist();}, GeneralExceptionHandler);
    }

    private void OnNewProcessingMethod(object sender, EventArgs e) {
      MethodWrapper.Invoke(ConsoleView.CreateProcessingMethod, GeneralExceptionHandler);
    }

    private void OnNewInstrumentMethod(object sender, EventArgs e) {
      if (!InstanceController.AppController.IsInstrumentOperation) {
        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.NoInstrumentOperationLicenseWarning, Resources.InstrumentMethodWizardText, Resources.InstrumentMethodsText), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      } else {
        MethodWrapper.Invoke(ConsoleView.CreateInstrumentMethod, GeneralExceptionHandler);
      }
    }

    private void OnNewReportDefinition(object sender, EventArgs e) {
      MethodWrapper.Invoke(ConsoleView.CreateReportTemplate, GeneralExceptionHandler);
    }

    /// <summary>
    /// Creates the report, then asks the data view to refresh.
    /// </summary>
    private void OnNewElectronicReport(object sender, EventArgs e) {
      MethodWrapper.Invoke(ConsoleView.CreateElectronicReport, GeneralExceptionHandler);

      // The selected object should be the data list view
      ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataView, ConsoleFeatures.Refresh);
    }

    /// <summary>
    /// If the navigation pane is collapsed, it is marked as previously collapsed and expanded
    /// before the navigator creates the folder.
    /// </summary>
    private void OnNewFolder(object sender, EventArgs e) {
      if (ConsoleEnvironment.NavigationPaneNowCollapsed) {
        ConsoleEnvironment.NavigationPaneWasCollapsed = true;
        ConsoleEnvironment.NavigationPaneNowCollapsed = false;
      }
      // Switches to the Data category and selects the data navigator before asking it to create
      // the folder.
      InvokeConsoleObjectFeature(ConsoleCategory.Data, ConsoleObjectId.DataNavigator, ConsoleFeatures.CreateFolder);
    }

    /// <summary>
    /// Expands a collapsed navigation pane, recording that it was collapsed, as OnNewFolder does,
    /// then has the data navigator create the query.
    /// </summary>
    private void OnNewInjectionQuery(object sender, EventArgs e) { 
      if (ConsoleEnvironment.NavigationPaneNowCollapsed) {
        ConsoleEnvironment.NavigationPaneWasCollapsed = true;
        ConsoleEnvironment.NavigationPaneNowCollapsed = false;
      }

      InvokeConsoleObjectFeature(ConsoleCategory.Data, ConsoleObjectId.DataNavigator, ConsoleFeatures.CreateInjectionQuery);
    }

    private void OnNewSpectralLibrary(object sender, EventArgs e) {
      InvokeConsoleObjectFeature(ConsoleCategory.Data, ConsoleObjectId.DataView, ConsoleFeatures.CreateSpectralLibrary);
    }

    /// <summary>
    /// The view settings go to the injection query view when the selected item is an injection
    /// query, otherwise to the data view.
    /// </summary>
    private void OnNewViewSettings(object sender, EventArgs e) {
      if (ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
        InvokeConsoleObjectFeature(ConsoleCategory.Data, 
                                   ConsoleObjectId.InjectionQueryView, 
                                   ConsoleFeatures.CreateViewSettings);
      else
        InvokeConsoleObjectFeature(ConsoleCategory.Data, 
                                   ConsoleObjectId.DataView, 
                                   ConsoleFeatures.CreateViewSettings);
    }

    /// <summary>
    /// Same capability check as new sequences; otherwise the eWorkflow navigator creates the
    /// workflow.
    /// </summary>
    private void OnNewEworkflow(object sender, EventArgs eventArgs) {
      if (!InstanceController.AppController.IsInstrumentOperation) {
        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.NoInstrumentOperationLicenseWarning, Resources.EworkflowEditorText, Resources.EworkflowsText), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      } else {
        InvokeConsoleObjectFeature(ConsoleCategory.eWorkflow, ConsoleObjectId.eWorkflowNavigator, ConsoleFeatures.CreateEworkflow);
      }
    }

    /// <summary>
    /// The Edit commands act on whichever console object is currently selected;
    /// OnEditMenuDropDownOpening enables each one based on that object's support.
    /// </summary>
    private void OnRename(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Rename);
    }

    private void OnUndo(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Undo);
    }

    private void OnRedo(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Redo);
    }

    private void OnDelete(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Delete);
    }

    private void OnCut(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Cut);
    }

    private void OnCopy(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Copy);
    }

    private void OnPaste(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.Paste);
    }

    /// <summary>
    /// Clearing the selection before the refresh and putting it back afterwards is what keeps the
    /// refresh from dropping it. Only data and eWorkflow objects save a selection; other objects
    /// are refreshed without any save.
    /// </summary>
    private void OnRefresh(object sender, EventArgs e) {
      // don't refresh the selected data item (which will lose the current selection)
      var selectedObject = ConsoleEnvironment.SelectedObject;
      IDataItem selectedDataItem = null;
      IProcedure selectedEworkflow = null;
      switch (selectedObject.ObjectId) {
        case ConsoleObjectId.DataNavigator:
        case ConsoleObjectId.DataView:
          selectedDataItem = ConsoleEnvironment.SelectedDataItem;
          ConsoleEnvironment.SelectedDataItem = null;
          break;

        case ConsoleObjectId.eWorkflowNavigator:
        case ConsoleObjectId.eWorkflowView:
          selectedEworkflow = ConsoleEnvironment.SelectedEworkflow;
          ConsoleEnvironment.SelectedEworkflow = null;
          break;
      }
      selectedObject.InvokeFeature(ConsoleFeatures.Refresh);
      // The saved item is restored only if the refresh left the selection empty, so a selection
      // made during the refresh is kept.
      if (ConsoleEnvironment.SelectedDataItem == null && selectedDataItem != null) {
        ConsoleEnvironment.SelectedDataItem = selectedDataItem;
      } else if (ConsoleEnvironment.SelectedEworkflow == null && selectedEworkflow != null) {
        ConsoleEnvironment.SelectedEworkflow = selectedEworkflow;
      }
    }

    /// <summary>
    /// The View menu category commands, reached also through Ctrl+I, Ctrl+D and Ctrl+W.
    /// </summary>
    private void OnInstrumentCategory(object sender, EventArgs e) {
      ConsoleEnvironment.SelectedCategory = ConsoleCategory.Instrument;
    }

    private void OnDataCategory(object sender, EventArgs e) {
      ConsoleEnvironment.SelectedCategory = ConsoleCategory.Data;
    }

    private void OnEworkflowsCategory(object sender, EventArgs e) {
      ConsoleEnvironment.SelectedCategory = ConsoleCategory.eWorkflow;
    }

    #region ToolsMenu

    /// <summary>
    /// Each Edit item is enabled by asking whether the object selected at the moment the menu opens
    /// supports the feature.
    /// </summary>
    private void OnEditMenuDropDownOpening(object sender, EventArgs e) {
			var selectedObject = ConsoleEnvironment.SelectedObject;
      m_MenuItemUndo.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Undo);
      m_MenuItemRedo.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Redo);
      m_MenuItemCut.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Cut);
      m_MenuItemRename.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Rename);
      m_MenuItemDelete.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Delete);
      m_MenuItemPaste.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Paste);
      m_MenuItemCopy.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Copy);
      SetEditDeleteText(selectedObject);
    }

    /// <summary>
    /// Adds "..." to the Delete text and the confirmation hint to its tooltip when deleting from
    /// the data view or injection query view with a non-folder or the recycle bin selected. For the
    /// data view this applies only when the active pane is the data browser. Previous additions are
    /// stripped first, so repeated openings do not pile them up.
    /// </summary>
    private void SetEditDeleteText(IConsoleObject selectedObject) {
      var baseText = m_MenuItemDelete.Text;
      var baseToolTip = m_MenuItemDelete.ToolTipText ?? string.Empty;
      var assistanceText = Resources.UponConfirmation;
      // Example: tooltip "Delete item" gives ", " plus the hint, stripped or appended as "Delete
      // item, " plus the hint. An empty tooltip, or one equal to the hint from an earlier opening,
      // uses the bare hint so it ends empty or exactly the hint.
      if (baseToolTip != assistanceText) {
        assistanceText = ((baseToolTip == string.Empty) ? string.Empty : ", ") + assistanceText;
      }
      var deleteFromRecycleBin = (selectedObject.ObjectId == ConsoleObjectId.DataView || selectedObject.ObjectId == ConsoleObjectId.InjectionQueryView) && (!(ConsoleEnvironment.SelectedDataItem is IFolder) || RecycleBin.IsRecycleBin(ConsoleEnvironment.SelectedDataItem));
      if (deleteFromRecycleBin && selectedObject.ObjectId == ConsoleObjectId.DataView) {
        // Anything else than Data Browser will start back-up/restore etc
        var specializationName = selectedObject.QueryStatus(ConsoleObjectStatus.ActivePane);
        if (specializationName == null || specializationName.ToString() != typeof(DataBrowser).Name) {
          deleteFromRecycleBin = false;
        }
      }

      baseText = baseText.Replace("...", string.Empty);
      baseToolTip = baseToolTip.Replace(assistanceText, string.Empty);

      if (deleteFromRecycleBin) {
        baseText += "...";
        baseToolTip += assistanceText;
      }

      m_MenuItemDelete.Text = baseText;
      m_MenuItemDelete.ToolTipText = baseToolTip;
    }

    /// <summary>
    /// Custom variables and formulas are enabled only in the Data category for an editable item.
    /// The instrument qualification item is updated only in the Data branch and keeps its last
    /// state in other categories.
    /// </summary>
    private void OnToolsMenuDropDownOpening(object sender, EventArgs e) {
      if (ConsoleEnvironment.SelectedCategory == ConsoleCategory.Data) {
        m_MenuItemCustomVariables.Enabled = ConsoleHelper.IsDataEditable(ConsoleEnvironment.SelectedDataItem);
        m_MenuItemCustomFormulas.Enabled = ConsoleHelper.IsDataEditable(ConsoleEnvironment.SelectedDataItem);
        m_MenuItemInstrumentQualification.Enabled = InstanceController.AppController.IsInstrumentOperation;
      } else {
        m_MenuItemCustomVariables.Enabled = false;
        m_MenuItemCustomFormulas.Enabled = false;
      }

      // The discovery manager item appears only in service mode; it is kept in its field while
      // removed and reinserted just before the admin console item, its designer position.
      if (!UserProfiles.ServiceMode && m_MenuItemTools.DropDownItems.Contains(m_MenuItemDiscoveryManager)) {
        m_MenuItemTools.DropDownItems.Remove(m_MenuItemDiscoveryManager);
      } else if (UserProfiles.ServiceMode && !m_MenuItemTools.DropDownItems.Contains(m_MenuItemDiscoveryManager)) {
        m_MenuItemTools.DropDownItems.Insert(m_MenuItemTools.DropDownItems.IndexOf(m_MenutItemAdminConsole), m_MenuItemDiscoveryManager);
      }

      EnablePlugins();
    }

    /// <summary>
    /// Does nothing without a selected data item and its data source; the formulas handler below
    /// uses the same guard.
    /// </summary>
    private void OnCustomVariables(object sender, EventArgs e) {
      if (ConsoleEnvironment.SelectedDataItem != null && ConsoleEnvironment.SelectedDataItem.DataSource != null)
        ConsoleHelper.ShowCustomVariableEditor(ConsoleEnvironment.SelectedDataItem.DataSource, this);
    }

    private void OnMenuItemCustomFormulasClick(object sender, EventArgs e) {
      if (ConsoleEnvironment.SelectedDataItem != null && ConsoleEnvironment.SelectedDataItem.DataSource != null)
        ConsoleHelper.ShowCustomFormulasEditor(ConsoleEnvironment.SelectedDataItem.DataSource, this);
    }

    /// <summary>
    /// Also wired to the help button at the right of the menu bar.
    /// </summary>
    private void OnHelpIndex(object sender, EventArgs e) {
      m_SimpleHelpManagerProvider.Manager.DisplayIndex(this);
    }

    /// <summary>
    /// Wired to the Export item; export goes through the selected object's SendTo feature.
    /// </summary>
    private void OnBackup(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.SendTo);
    }

    /// <summary>
    /// The filter is built from a resource format taking the data, old data, eWorkflow and panel
    /// extensions in that order. FilterIndex is one-based and the values 2, 5 and 6 refer to
    /// entries of that resource string, so reordering it means changing them. Only instrument
    /// panels allow several files. A category outside the three throws before the dialog opens.
    /// </summary>
    private void OnRestore(object sender, EventArgs e) {
      using (var dlg = new OpenFileDialog()) {
        dlg.Filter = string.Format(CultureInfo.CurrentCulture, Resources.ImportDialogFilterFormat,
          DataBackupFileExtension, CM6DataBackupFileExtension, eWorkflowBackupFileExtension, PanelBackupFileExtension);
        dlg.CheckFileExists = true;

        switch (ConsoleEnvironment.SelectedCategory) {
          case ConsoleCategory.Data:
            dlg.DefaultExt = DataBackupFileExtension;
            dlg.FilterIndex = 2;
            dlg.Multiselect = false;
            break;

          case ConsoleCategory.eWorkflow:
            dlg.DefaultExt = eWorkflowBackupFileExtension;
            dlg.FilterIndex = 5;
            dlg.Multiselect = false;
            break;

          case ConsoleCategory.Instrument:
            dlg.DefaultExt = PanelBackupFileExtension;
            dlg.FilterIndex = 6;
            dlg.Multiselect = true;
            break;

          default:
            throw new InvalidOperationException(ConsoleEnvironment.SelectedCategory.ToString());
        }

        if (dlg.ShowDialog(this) == DialogResult.OK && dlg.FileNames.Length > 0) {
          // The target is chosen from the first file's extension alone; every selected file is
          // passed on. An extension matching no constant throws.
          var fileType = Path.GetExtension(dlg.FileNames[0]).ToLower();
          switch (fileType) {
            case DataBackupFileExtension:
            case CM6DataBackupFileExtension:
              InvokeConsoleObjectFeature(ConsoleCategory.Data, ConsoleObjectId.DataNavigator, ConsoleFeatures.ImportFrom, dlg.FileNames);
              break;

            case PanelBackupFileExtension:
              InvokeConsoleObjectFeature(ConsoleCategory.Instrument, ConsoleObjectId.InstrumentView, ConsoleFeatures.ImportFrom, dlg.FileNames);
              break;

            case eWorkflowBackupFileExtension:
              InvokeConsoleObjectFeature(ConsoleCategory.eWorkflow, ConsoleObjectId.eWorkflowNavigator, ConsoleFeatures.ImportFrom, dlg.FileNames);
              break;

            default:
              throw new InvalidOperationException(fileType);
          }
        }
      }
    }

    #endregion

    #region File Menu

    /// <summary>
    /// Each File item is enabled by the selected object's support for the matching feature at the
    /// moment the menu opens.
    /// </summary>
    private void OnFileMenuOpening(object sender, EventArgs e) {
      var selectedObject = ConsoleEnvironment.SelectedObject;
      m_MenuItemExport.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.SendTo);
      m_MenuItemImport.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.ImportFrom);
      m_MenuItemSaveAs.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.SaveAs);
      m_MenuItemImportExternalData.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.ImportExternalData);
    }

    /// <summary>
    /// All Create items start enabled and are then narrowed. isDataOpen means the Data category
    /// with a selected vault that is not a controller vault; hasDataSource only needs the Data
    /// category and some vault. Items not set below, such as sequence and report definition, stay
    /// enabled.
    /// </summary>
    private void OnCreateMenuOpening(object sender, CancelEventArgs e) {
      foreach (ToolStripItem item in m_ContextMenuCreate.Items) {
        item.Enabled = true;
      }

      IDataSource dataSource = null;
      var isDataOpen = (ConsoleEnvironment.SelectedCategory == ConsoleCategory.Data);
      var hasDataSource = isDataOpen;
      if (isDataOpen) {
        var consoleObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.DataNavigator);
        // The vault comes from the data navigator's status even when another object is selected.
        dataSource = consoleObject.QueryStatus(ConsoleObjectStatus.SelectedDataVault) as IDataSource;
        isDataOpen = dataSource != null && !dataSource.IsControllerVault;
        hasDataSource = dataSource != null;
      }

      var selectedObject = ConsoleEnvironment.SelectedObject;
      m_MenuItemNewFolder.Enabled = isDataOpen && ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.CreateFolder);

      var folder = ConsoleEnvironment.SelectedDataItem as IFolder;

      // Injection queries are allowed in a controller vault too, but need an editable data source
      // and, when a folder is selected, an editable folder.
      m_MenuItemNewInjectionQuery.Enabled = hasDataSource &&
                                            ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.CreateInjectionQuery) &&
                                            ConsoleHelper.IsDataEditable(dataSource) &&
                                            (folder == null || ConsoleHelper.IsDataEditable(folder));
      m_MenuItemNewSpectralLibrary.Enabled = isDataOpen && ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.CreateSpectralLibrary);
      m_MenuItemNewViewSettings.Enabled = isDataOpen && ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.CreateViewSettings);

      // Reports
      var sequence = ConsoleEnvironment.SelectedDataItem as ISequence;
      // An electronic report needs an open sequence; its name goes into the tooltip.
      if (isDataOpen && sequence != null) {
        m_MenuItemNewElectronicReport.Enabled = true;
        m_MenuItemNewElectronicReport.ToolTipText = string.Format(CultureInfo.CurrentCulture, Resources.CreateElectronicReportToolTip, ConsoleEnvironment.SelectedDataItem.Name);

        // Must not create a new file based on imported results
        m_MenuItemNewProcessingMethod.Enabled = !sequence.DisplayingImportedResults;
        m_MenuItemNewInstrumentMethod.Enabled = !sequence.DisplayingImportedResults;
      } else {
        m_MenuItemNewElectronicReport.Enabled = false;
        m_MenuItemNewElectronicReport.ToolTipText = string.Empty;
      }

      // Hidden rather than disabled without the instrument operation capability.
      m_MenuItemNeweWorkFlow.Visible = InstanceController.AppController.IsInstrumentOperation;
    }
    
    #endregion

    #region Qualification Menu

    /// <summary>
    /// Switches to Data first; a selected item must agree to deselection before the qualification
    /// runs. The item-generated handler is removed in finally, and the navigator is refreshed
    /// lazily on every path, including a refused deselection or an error.
    /// </summary>
    private void OnStationQualification(object sender, EventArgs e) {
      StationQualification sq = null;
      try {
        ConsoleEnvironment.SelectedCategory = ConsoleCategory.Data;
        if (ConsoleEnvironment.SelectedDataItem == null || ConsoleHelper.PrepareDeselection(ConsoleEnvironment.SelectedDataItem)) {
          sq = new StationQualification(this);
          sq.DataItemGenerated += OnQualificationDataItemGenerated;
          sq.PerformQualification();
        }
      } catch (Exception ex) {
        s_Log.Error("", ex);
        ChromeleonExceptionHandler.ReportError(ex);
      } finally {
        if (sq != null) {
          sq.DataItemGenerated -= OnQualificationDataItemGenerated;
        }
        ConsoleHelper.LazyInvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh);
      }
    }

    /// <summary>
    /// Like station qualification but without the category switch, the deselection check or the
    /// final refresh.
    /// </summary>
    private void OnInstrumentQualificationMenuItemClick(object sender, EventArgs e) {
      InstrumentQualification iq = null;
      try {
        iq = new InstrumentQualification(this);
        iq.DataItemGenerated += OnQualificationDataItemGenerated;
        iq.PerformQualification();
      } catch (Exception ex) {
        s_Log.Error("", ex);
        ChromeleonExceptionHandler.ReportError(ex);
      } finally {
        if (iq != null) {
          iq.DataItemGenerated -= OnQualificationDataItemGenerated;
        }
      }
    }

    private void OnQualificationDataItemGenerated(object sender, DataItemEventArgs e) {
      // Goes through ControlHelper.SafeInvoke with this form as the control instead of navigating
      // directly inside the event.
      ControlHelper.SafeInvoke<DataItemEventArgs>(this, NavigateToDataItem, e);
    }

    /// <summary>
    /// A null URI is ignored; otherwise the item is reloaded before navigating so the console shows
    /// its current content.
    /// </summary>
    private void NavigateToDataItem(DataItemEventArgs e) {
      Uri dataItemUri = e.DataItemUri;

      if (dataItemUri != null) {
        InstrumentQualification.ReloadDataItem(e.DataItemUri);
        ConsoleEnvironment.NavigateToItem(e.DataItemUri);
      }
    }

    #endregion // Qualification Menu

    #region Preferences

    private void OnShowPreferences(object sender, EventArgs e) {
      using (PreferencesForm preferencesForm = new PreferencesForm()) {
        preferencesForm.ShowDialog();
      }
    }

    /// <summary>
    /// Opened modeless with no owner; each click opens another form.
    /// </summary>
    private void OnShowVirtualColumn(object sender, EventArgs e) {
      Chromeleon.VirtualColumn.VirtualColumnForm virtualColumnForm = new Chromeleon.VirtualColumn.VirtualColumnForm();
      virtualColumnForm.Show();
    } // OnShowVirtualColumn

    #endregion

    #region Plugins

    private void OnLaunchAdminConsole(object sender, EventArgs e) {
      ApplicationLaunchHelper.TryLaunchApplication("AdminConsole.exe", false, true);
    }

    /// <summary>
    /// The discovery manager is loaded by reflection from the application folder. GetType is asked
    /// to throw when the type is missing, so that case reaches the catch; every failure is only
    /// logged, with no message to the user.
    /// </summary>
    private void OnShowDiscoveryManager(object sender, EventArgs e) {
      try {
        var discoveryAssemblyLocation = Path.Combine(Application.StartupPath, "Mivotor.DiscoveryControls.dll");
        var discoveryAssembly = Assembly.LoadFrom(discoveryAssemblyLocation);
        var discoveryForm = discoveryAssembly.GetType("Mivotor.Chromeleon.UserInterface.DiscoveryControls.ManagerForm", true);
        using (var form = Activator.CreateInstance(discoveryForm) as Form)
        {
          form.ShowDialog();
        }
      }
      catch (Exception ex)
      {
        s_Log.Error("", ex);
      }
    }
      #endregion

      #region Help Menu

      /// <summary>
      /// Locks the client; while locked, OnFormClosing refuses to close.
      /// </summary>
      private void OnLockClient(object sender, EventArgs e) {
      InstanceController.AppController.LockClient(false);
    }

    private void OnSaveAs(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.SaveAs);
    }

    private void OnQualificationImport(object sender, EventArgs e) {
      using (QualificationSetupDlg dlg = new QualificationSetupDlg()) {
        dlg.ShowDialog(this);
      }
    }

    /// <summary>
    /// Instrument and eWorkflow views need the instrument operation capability; Refresh follows the
    /// selected object's support.
    /// </summary>
    private void OnViewMenuOpening(object sender, EventArgs e) {
      var isOperationMode = InstanceController.AppController.IsInstrumentOperation;
      m_MenuItemInstrumentView.Enabled = isOperationMode;
      m_MenuItemEworkflowView.Enabled = isOperationMode;

      var selectedObject = ConsoleEnvironment.SelectedObject;
      m_MenuItemRefresh.Enabled = ConsoleHelper.IsFeatureSupported(selectedObject, ConsoleFeatures.Refresh);
    }

    #endregion

    /// <summary>
    /// Acts on the current selection without switching category, unlike InvokeConsoleObjectFeature.
    /// </summary>
    private void InvokeSelectedObjectFeature(ConsoleFeatures feature) {
      var selectedObject = ConsoleEnvironment.SelectedObject;
      selectedObject.InvokeFeature(feature);
    }

    /// <summary>
    /// Switches the category, selects the named console object and invokes the feature on it,
    /// passing any arguments such as OnRestore's file names.
    /// </summary>
    private void InvokeConsoleObjectFeature(ConsoleCategory category, ConsoleObjectId objectId, ConsoleFeatures feature, params object [] arguments) {
      ConsoleEnvironment.SelectedCategory = category;
      ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(objectId);
      ConsoleEnvironment.SelectedObject.InvokeFeature(feature, arguments);
    }

    /// <summary>
    /// Builds a drop-down entry with a title, an image and the URL in Tag. Instrument URLs use the
    /// instrument name, prefixed by the short server name when the host is not local. The recycle
    /// bin uses its display name. Other URLs use the cached item type's image and the URL's file
    /// name without extension. Returns false when no title results.
    /// </summary>
    private static bool TryCreateNavigationDropDownItem(Uri url, out ToolStripMenuItem dropDownItem) {
      string title = string.Empty;
      Image image = null;

      if (InstrumentUri.IsValidApplicationUri(url)) {
        var names = InstrumentUri.NamesFromApplicationUri(url);
        if (names != null) {
          // Example: a remote instrument "Pump1" on server "alpha.beta" is titled "alpha/Pump1".
          title = UriHelper.IsHostLocal(url) ? names.Instrument : string.Format(CultureInfo.CurrentCulture, "{0}/{1}", GetServerName(names.Server), names.Instrument);
        }
        image = Resources.InstrumentOnline_16x16;
      } else if (RecycleBin.IsRecycleBin(url)) {
        image = ContainedObjectType.ImageList.Images[ContainedObjectType.DefaultRecycleBinFolderImageKey];
        title = RecycleBin.DisplayName;
      } else {
        var itemType = ItemCache.GetItemTypeFromUri(url);
        if (itemType != null) {
          int imageIndex = ContainedObjectType.GetNormalImageIndex(itemType.ItemTypeId);
          if (imageIndex > -1) image = ContainedObjectType.ImageList.Images[imageIndex];
          title = Path.GetFileNameWithoutExtension(url.ToString());
        }
      }

      dropDownItem = !string.IsNullOrEmpty(title) ? new ToolStripMenuItem(title, image) { Tag = url } : null;
      return dropDownItem != null;
    }

    /// <summary>
    /// Returns the first dot-separated part, skipping empty parts, so "alpha.beta" gives "alpha"
    /// and ".alpha" also gives "alpha"; a string with no parts, such as "..", is returned
    /// unchanged.
    /// </summary>
    private static string GetServerName(string server) {
      var names = server.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
      if (names.Length <= 0) return server;
      return names[0];
    }
    
    /// <summary>
    /// Keeps the button state in step with the console's history; called after every navigation and
    /// every environment property change.
    /// </summary>
    private void UpdateNavigationButtons() {
      m_ButtonNavigateBack.Enabled = ConsoleView.CanNavigateBack;
      m_ButtonNavigateForward.Enabled = ConsoleView.CanNavigateForward;
    }

    private void NavigateForward() {
      ConsoleView.NavigateForward();
      UpdateNavigationButtons();
    }

    private void NavigateBack() {
      ConsoleView.NavigateBack();
      UpdateNavigationButtons();
    }

    private void OnImportExternalData(object sender, EventArgs e) {
      InvokeSelectedObjectFeature(ConsoleFeatures.ImportExternalData);
    }

    /// <summary>
    /// Grey gradients the shell renderer uses for the menu strip, pressed menu items and drop-down
    /// image margins.
    /// </summary>
    private class CustomProfessionalColors : ProfessionalColorTable {
      public override Color MenuItemPressedGradientBegin {
        get { return Color.WhiteSmoke; }
      }
      public override Color MenuItemPressedGradientEnd {
        get { return Color.Gainsboro; }
      }
      public override Color MenuItemPressedGradientMiddle {
        get { return Color.WhiteSmoke; }
      }
      public override Color MenuStripGradientBegin {
        get { return Color.LightGray; }
      }
      public override Color MenuStripGradientEnd {
        get { return Color.Gainsboro; }
      }
      public override Color ImageMarginGradientBegin { 
        get { return Color.WhiteSmoke; } 
      }
      public override Color ImageMarginGradientEnd {
        get { return Color.Gainsboro; } 
      }
      public override Color ImageMarginGradientMiddle { 
        get { return Color.WhiteSmoke; } 
      }
    }

    /// <summary>
    /// Adds a pressed look to the navigation buttons while the left mouse button is held over them,
    /// the state during the long-press delay when the item is not marked Pressed.
    /// </summary>
    private class ShellToolStripRenderer : ToolStripProfessionalRenderer {

      /// <summary>
      /// Falls back to a solid highlight when the table asks for system colors or visual styles are
      /// off.
      /// </summary>
      private bool UseSystemColors {
        get {
          return ColorTable.UseSystemColors || !ToolStripManager.VisualStylesEnabled;
        }
      }

      public ShellToolStripRenderer(ProfessionalColorTable colorTable) : base(colorTable) { }

      protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
        
        base.OnRenderMenuItemBackground(e);

        if (MouseButtons == MouseButtons.Left) {
          if (e.Item is MenuStripNavigationButton && !e.Item.Pressed && e.Item.Enabled) {
            // MousePosition is in screen coordinates; converting it to the tool strip's client
            // space makes it comparable with the item's Bounds.
            var position = e.ToolStrip.PointToClient(MousePosition);
            if (e.Item.Bounds.Contains(position)) {
                // The rectangle starts at the item's own top-left corner.
                var itemRect = new Rectangle(Point.Empty, e.Item.Size);

                if (UseSystemColors == false) {
                  using (var brush = new LinearGradientBrush(itemRect, ColorTable.ButtonPressedGradientBegin, ColorTable.ButtonPressedGradientEnd, LinearGradientMode.Vertical)) {
                    e.Graphics.FillRectangle(brush, itemRect);
                  }
                } else {
                  using (var brush = new SolidBrush(ColorTable.ButtonPressedHighlight)) {
                    e.Graphics.FillRectangle(brush, itemRect);
                  }
                }
               
                using (var pen = new Pen(ColorTable.ButtonSelectedBorder)) {
                  // Width and height are reduced by one so the border's right and bottom edges
                  // stay inside the item.
                  e.Graphics.DrawRectangle(pen, itemRect.X, itemRect.Y, itemRect.Width - 1, itemRect.Height - 1);
                }
            }
          }
        }
      }     
    }
  }
}
