/*
 * Shows, for the procedure currently selected in the console environment, a grid of instruments it
 * can run on, with a start label and button that follow the grid's current record and open the
 * procedure wizard. A change of selection in the environment calls RefreshView. That pushes the
 * procedure to the status, files and grid controls, then posts UpdateView, which picks the error
 * panel or the main panel. CurrentInstrument is shared state: it is captured before every grid
 * rebuild and restored by reference afterwards. InstrumentAutoConnectState decides whether
 * collections of more than ten instruments are connected automatically, after a warning, or not at
 * all. Showing the control connects instruments and hiding it disconnects them.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Transactions;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Grouping;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  /// <summary>
  /// This view will be displayed in the Procedure Console and shows all instruments on which the procedure
  /// can be started.
  /// </summary>
  public class ProcedureConsoleView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="consoleEnvironment">the console environment object</param>
    public ProcedureConsoleView(IConsoleEnvironment consoleEnvironment)
    {
      // Assigned before InitializeComponent because the setter subscribes to
      // SelectedEworkflowChanged. The parameterless constructor passes null, so no subscription
      // happens and SelectedProcedure stays null.
      ConsoleEnvironment = consoleEnvironment;

      InitializeComponent();

      // The setter pushes the theme to the status control and the tools gradient, but only when
      // the value differs from the stored field.
      Office2007Theme = Office2007Theme.Default;

      m_AssociatedFilesControl.BackColor = Office2007Colors.Default.GroupBarItemColorLight;
      m_LabelProcedureStatusBorder.BackColor = Office2007Colors.Default.GroupBarBorderColor;
      m_LabelAssociatedFilesBorder.BackColor = Office2007Colors.Default.GroupBarBorderColor;
      m_LabelToolsBorder.BackColor = Office2007Colors.Default.GroupBarBorderColor;

      // The privilege is checked once here, so the edit button and its separator keep this
      // visibility for the control's lifetime.
      var hasEditPrivilege = LogonData.HasPrivilege("ModifyEWorkflow");
      m_ButtonEdit.Visible = hasEditPrivilege;
      m_LabelEditSeparator.Visible = hasEditPrivilege;

      // A response (ignore or dismiss) moves auto-connect to Ignore, and the "connect all" link
      // moves it to ConnectAll and connects every listed instrument.
      m_MessageBar.UserResponded += OnMessageBarUserResponded;
      m_MessageBar.LinkClicked += OnMessageBarLinkClicked;
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    public ProcedureConsoleView()
      : this(null)
    {
    }

    /// <summary>
    /// Refreshes this console view.
    /// </summary>
    internal void RefreshView()
    {
      // The order matters: controls and grid get the procedure first, then UpdateView (posted when
      // a handle exists) decides which panel shows and syncs the filter bar.
      UpdateControls(SelectedProcedure);
      UpdateView();
    }

    /// <summary>
    /// Override for dispose.
    /// </summary>
    /// <param name="disposing">true to dispose</param>
    protected override void Dispose(bool disposing)
    {
      // Setting the environment to null goes through the property setter, which detaches
      // OnSelectedEworkflowChanged so the environment stops calling into a disposed view.
      if (disposing)
      {
        ConsoleEnvironment = null;

        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #endregion // Construction and Destruction

    #region Overriden methods

    /// <summary>
    /// Called when the client size changed. Updates the shown instrument Status and keeps the
    /// control docked.
    /// </summary>
    /// <param name="e">the event args</param>
    protected override void OnClientSizeChanged(EventArgs e)
    {
      base.OnClientSizeChanged(e);

      // Resizing before the handle exists or before the instrument collection is initialized is
      // ignored, so UpdateView never runs on a half-built grid.
      if (IsHandleCreated && m_InstrumentGrid.InstrumentStatusCollection.IsInitialized)
      {
        UpdateView();
      }
    }

    /// <summary>
    /// Called when the visible state is changed.
    /// </summary>
    /// <param name="e">event args</param>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      // Uses the same guard as the resize handler, so visibility changes during construction or
      // loading neither connect nor disconnect.
      if (IsHandleCreated && m_InstrumentGrid.InstrumentStatusCollection.IsInitialized)
      {
        if (Visible)
        {
          // ConnectAllInstruments may only show the over-limit warning instead of connecting,
          // depending on the instrument count and the auto-connect state.
          ConnectAllInstruments();
          UpdateFilterBar();
        }
        else
        {
          // Hiding the view drops every instrument connection and clears the warning, so
          // connections exist only while the console page is visible.
          DisconnectAllInstruments();
        }
      }
    }

    /// <summary>
    /// Subscribes to the grid's list-changed event only at run time, so the designer never runs the
    /// restore logic.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      if (!DesignMode)
      {
        m_InstrumentGrid.SourceListListChangedCompleted += OnGridSourceListListChangedCompleted;
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // The filter bar gets the first chance at command keys; returning true stops the key from
      // reaching the rest of the form.
      if (m_FilterBar.ProcessCmdKey(keyData))
      {
        return true;
      }

      // call base class
      return base.ProcessCmdKey(ref msg, keyData);
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Called when the edit button is clicked.
    /// </summary>
    /// <param name="sender">the control that fires the event</param>
    /// <param name="e">the event args</param>
    private void OnEditClick(object sender, EventArgs e)
    {
      // Without a selected procedure the click does nothing.
      if (SelectedProcedure != null)
      {
        ProcedureEditorManager.Instance.ShowEditor(SelectedProcedure);
      }
    }

    /// <summary>
    /// Called when the source list list changed completely.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnGridSourceListListChangedCompleted(object sender, TableListChangedEventArgs e)
    {
      // When the instruments are loaded, the element depends on the current instrument are not updated correctly.
      // Add an extra update here to ensure to render all necessary information on the instruments.
      if (Visible)
      {
        // Posts the restore when possible so it runs after the grid has finished processing the
        // list change that raised this event.
        InvokeRestoreCurrentInstrument();
      }
    }

    /// <summary>
    /// Called when the current record changed in the instrument grid.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnGridCurrentRecordContextChange(object sender, CurrentRecordContextChangeEventArgs e)
    {
      // If user selects a new record, store the current instrument and update the start controls
      if (e.Action == CurrentRecordAction.Selected && e.Table.CurrentRecord != null)
      {
        // Records that are not InstrumentStatusItem give null here, which clears CurrentInstrument
        // and makes the start controls show the no-instrument text.
        var instrumentStatus = e.Table.CurrentRecord.GetData() as InstrumentStatusItem;
        CurrentInstrument = instrumentStatus != null ? instrumentStatus.Instrument : null;
        UpdateInstrumentStartControls(instrumentStatus);
      }
    }

    /// <summary>
    /// Called when the a record in the source list changed.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnGridSourceListRecordChanged(object sender, RecordChangedEventArgs e)
    {
      // If the selected record in the instrument grid was changed update the start controls
      if (e.Action == RecordChangedType.PropertyChanged && e.Record != null && e.Record.IsCurrent)
      {
        // Only property changes on the current record matter, for example its connection moving
        // from Started to Ready, which turns the button from Connect into Launch.
        UpdateInstrumentStartControls(e.Record.GetData() as InstrumentStatusItem);
      }
    }

    /// <summary>
    /// Called when the control cell was clicked.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
    {
      // Maps the clicked grid cell to its display element; only cells that belong to a record
      // (ParentRecord set) refresh the start controls, so header clicks are ignored.
      var styleInfo = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
      if (styleInfo != null && styleInfo.TableCellIdentity.DisplayElement != null &&
          styleInfo.TableCellIdentity.DisplayElement.ParentRecord != null)
      {
        UpdateInstrumentStartControls(styleInfo.TableCellIdentity.DisplayElement.ParentRecord.GetData() as
          InstrumentStatusItem);
      }
    }

    /// <summary>
    /// Called when a cell was double clicked.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event args.</param>
    private void OnTableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
    {
      // A double-click on a record cell starts the procedure on CurrentConnectedInstrument, the
      // instrument set by the selection handler, not on the row data read here.
      var styleInfo = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
      if (styleInfo != null && styleInfo.TableCellIdentity.DisplayElement != null &&
          styleInfo.TableCellIdentity.DisplayElement.ParentRecord != null)
      {
        StartProcedure();
      }
    }

    /// <summary>
    /// Callend when the return key is pressed in the instrument grid.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void OnTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
    {
      // If user presses Return then start the procedure.
      if (e.Inner.Modifiers == Keys.None && e.Inner.KeyCode == Keys.Return && e.TableControl.CurrentCell.HasCurrentCell)
      {
        // Only a plain Return with a current cell triggers the start; the same record check as the
        // click handlers rules out non-record rows.
        var styleInfo = e.TableControl.GetTableViewStyleInfo(e.TableControl.CurrentCell.RowIndex, e.TableControl.CurrentCell.ColIndex);
        if (styleInfo != null && styleInfo.TableCellIdentity.DisplayElement != null && styleInfo.TableCellIdentity.DisplayElement.ParentRecord != null)
        {
          StartProcedure();
        }
      }
    }

    /// <summary>
    /// Called when the selected procedure have changed.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnSelectedEworkflowChanged(object sender, EventArgs e)
    {
      // exit if disposed
      if (IsDisposed)
      {
        // The environment can still raise the event after disposal, and refreshing then would
        // touch disposed controls.
        return;
      }

      // Every new procedure selection resets the auto-connect choice to Warn, so the over-limit
      // warning can appear again even after the user answered it for an earlier procedure.
      InstrumentAutoConnectState = AutoConnectState.Warn;
      RefreshView();
    }

    /// <summary>
    /// Called when the instrument should be started or connected.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnLaunchInstrument(object sender, EventArgs e)
    {
      // If "Launch" is visible in the button start the procedure wizard
      if (m_ButtonStart.Text == Resources.LaunchButtonText)
      {
        // The button's text, set in UpdateInstrumentStartControls, is the only mode flag: Launch
        // text runs the wizard and Connect text connects. Any other text does nothing. The Launch
        // menu item also routes here.
        StartProcedure();
      }
      // if connection has to be established on the current instrument
      else if (m_ButtonStart.Text == Resources.ConnectButtonText)
      {
        ConnectCurrentInstrument();
      }
    }

    /// <summary>
    /// Called when the smart startup button is clicked.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnRunSmartStartup(object sender, EventArgs e)
    {
      // only allow smart startup with base method if state is ready and instrument is idle.
      if (SelectedProcedure != null && SelectedProcedure.SmartStartupBaseMethodAvailable &&
          ContainedObjectsHelper.HasUserPrivilege("QueueControl"))
      {
        // Reads the grid's current record, not CurrentInstrument, and goes on only for an idle
        // instrument; the procedure must offer a smart startup base method and the user needs
        // QueueControl.
        var instrumentStatus = m_InstrumentGrid.Table.CurrentRecord != null
          ? m_InstrumentGrid.Table.CurrentRecord.GetData() as InstrumentStatusItem
          : null;
        if (instrumentStatus != null && instrumentStatus.Instrument != null &&
            instrumentStatus.Instrument.RunState == InstrumentRunState.Idle)
        {
          // One parameter object serves both calls, which differ only in the final flag: false for
          // the pre-start ready check and true for the actual request.
          var parameters = new StartSmartXParameters(SmartXOperation.StartWithMethod,
            SelectedProcedure.GetSmartStartupBaseMethod());

          // define functions for pre-ready check and actual request
          Func<ReadyCheckResults> preStartFunc =
            () => instrumentStatus.Instrument.ExecuteSmartStartup(parameters, false);
          // Both delegates capture instrumentStatus, so the check and the request always target
          // the same instrument even if the grid selection changes while the dialog is open.
          Func<ReadyCheckResults> startFunc =
            () => instrumentStatus.Instrument.ExecuteSmartStartup(parameters, true);

          // perform pre-start ready check, then actual request.
          InstrumentRequestWrapper.ReadyCheckWithResultsDialog(preStartFunc, startFunc, AuditLevel.Warning);
        }
      }
    }

    /// <summary>
    /// Called when the open instrument button is clicked.
    /// </summary>
    /// <param name="sender">the sender.</param>
    /// <param name="e">The event args.</param>
    private void OnOpenInstrument(object sender, EventArgs e)
    {
      // Requires the current instrument to be in the Ready connection state; if no
      // IInstrumentViewer service is registered the click does nothing.
      if (CurrentConnectedInstrument != null)
      {
        // Open instrument view in a new document window
        IInstrumentViewer instrumentViewer = ServiceLocator.GetService<IInstrumentViewer>();
        if (instrumentViewer != null)
        {
          instrumentViewer.ShowInstrumentView(CurrentConnectedInstrument);
        }
      }
    }

    /// <summary>
    /// Called when the open context menu is opening.
    /// </summary>
    /// <param name="sender">the sender.</param>
    /// <param name="e">the event args.</param>
    private void OnInstrumentMenuOpening(object sender, CancelEventArgs e)
    {
      // Converts the mouse position into a grid range whose Top is used as an index into the
      // table's display elements.
      var cRange = m_InstrumentGrid.TableControl.PointToRangeInfo(
        m_InstrumentGrid.TableControl.PointToClient(MousePosition), -1);

      if (cRange.Top >= 0 && cRange.Top < m_InstrumentGrid.Table.DisplayElements.Count)
      {
        // Rows without a parent record, such as captions or headers, cancel the menu so it opens
        // only over instrument rows.
        e.Cancel = m_InstrumentGrid.Table.DisplayElements[cRange.Top].ParentRecord == null;

        if (!e.Cancel)
        {
          // Connect and its separator show only while the current instrument is not connected.
          // Launch and Open need a Ready connection. All of this reflects CurrentInstrument.
          m_MenuItemConnect.Visible = CurrentConnectedInstrument == null;
          m_MenuItemConnectSeparator.Visible = CurrentConnectedInstrument == null;

          m_MenuItemLaunch.Enabled = CurrentConnectedInstrument != null;
          m_MenuItemOpen.Enabled = CurrentConnectedInstrument != null;

          // Smart startup needs a connected, idle instrument that supports the feature. The
          // procedure must have a base method, and no pending transaction may touch the
          // procedure's URL, so unsaved edits block it.
          m_MenuItemSmartStartup.Enabled =
            CurrentConnectedInstrument != null &&
            CurrentConnectedInstrument.RunState == InstrumentRunState.Idle &&
            CurrentConnectedInstrument.SupportsFeature(InstrumentFeature.SmartStartup) &&
            SelectedProcedure != null &&
            SelectedProcedure.SmartStartupBaseMethodAvailable &&
            !IsProcedureModified(SelectedProcedure);
        }
      }
    }


    /// <summary>
    /// Called when the retry button is clicked.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnRetry(object sender, EventArgs e)
    {
      // Disabled to prevent repeated clicks while the retry runs; the finally block re-enables it
      // even when the retry throws.
      m_ButtonRetry.Enabled = false;
      try
      {
        // The retry is delegated to the navigator's procedure list control, found through the
        // console environment.
        IConsoleObject procedureListControlObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowNavigator);
        ProcedureListControl procedureListControl = procedureListControlObject.Control as ProcedureListControl;
        procedureListControl.RetrySelectedProcedure();
      }
      finally
      {
        m_ButtonRetry.Enabled = true;
      }
    }

    /// <summary>
    /// With Ignore, ConnectAllInstruments keeps the message bar empty for large collections and
    /// does not auto-connect them.
    /// </summary>
    private void OnMessageBarUserResponded(object sender, UserResponseEventArgs e)
    {
      // User ignored or dismissed warning about more than n instruments; don't show it again while this main window is open.
      InstrumentAutoConnectState = AutoConnectState.Ignore;
    }

    /// <summary>
    /// Other link IDs are ignored.
    /// </summary>
    private void OnMessageBarLinkClicked(object sender, NotificationLinkClickedEventArgs e)
    {
      // Note: we check for the expected link, not the undocumented String.Empty
      if (e.LinkId == m_ConnectAllInstrumentLinkId)
      {
        // User wants to connect all instruments; fulfill request then stop showing warning about more than n instruments
        InstrumentAutoConnectState = AutoConnectState.ConnectAll;
        // ConnectAll makes later ConnectAllInstruments calls connect whenever a procedure is
        // selected, whatever the instrument count, until the next procedure change resets the
        // state to Warn.
        m_InstrumentGrid.InstrumentStatusCollection.ConnectInstruments();
      }
    }

    /// <summary>
    /// Called when the connect menu item was clicked.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnConnectInstrument(object sender, EventArgs e)
    {
      // Same path as the Connect text on the start button.
      ConnectCurrentInstrument();
    }

    /// <summary>
    /// Called when the collection of Instrument status items was initialized.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event args</param>
    private void OnInstrumentStatusCollectionInitialized(object sender, EventArgs e)
    {
      // One-shot: the handler removes itself before doing the grid update that UpdateControls
      // deferred until the collection finished loading.
      m_InstrumentGrid.InstrumentStatusCollection.Initialized -= OnInstrumentStatusCollectionInitialized;
      UpdateInstrumentGrid(SelectedProcedure);
    }

    /// <summary>
    /// Called when a property of the filter bar has changed.
    /// </summary>
    /// <param name="sender">the sender.</param>
    /// <param name="e">the event args.</param>
    private void OnFilterBarPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Property names other than these two are ignored.
      switch (e.PropertyName)
      {
        case "ViewOption":
          // Filter instruments
          FilterInstruments(m_FilterBar.ViewOption);
          break;
        case "FilterText":
          // Filter instruments
          FilterInstruments(m_FilterBar.FilterText);

          // Check if all instruments were filtered out.
          m_FilterBar.FilterTextValid = m_InstrumentGrid.InstrumentStatusCollection.Any();
          break;
      }
    }

    #endregion Event handlers

    #region Helper methods

    /// <summary>
    /// Sets up an automatic connection to the instrument which is shown in the start controls.
    /// </summary>
    private void ConnectCurrentInstrument()
    {
      // Acts on the grid's current record, the one the start controls describe after a selection.
      var instrumentStatus = m_InstrumentGrid.Table.CurrentRecord != null
        ? m_InstrumentGrid.Table.CurrentRecord.GetData() as InstrumentStatusItem
        : null;

      // Connect/Reconnect if not already connected
      if (instrumentStatus != null && instrumentStatus.Instrument != null)
      {
        // An instrument in the NotConnected state is disconnected first so a failed earlier
        // attempt does not block the new ConnectAsync.
        if (instrumentStatus.Instrument.Connection == Progress.NotConnected)
        {
          // Disconnect first if previous connection has failed
          instrumentStatus.Instrument.DisconnectAsync(m_InstrumentGrid.InstrumentStatusCollection);
        }

        // Connect
        instrumentStatus.Instrument.ConnectAsync(m_InstrumentGrid.InstrumentStatusCollection);
      }
    }

    /// <summary>
    /// Starts the current procedure on the instrument shown in the start controls.
    /// </summary>
    private void StartProcedure()
    {
      // Read once so the checks and the wizard below use the same instrument even if selection
      // changes meanwhile.
      var instrument = CurrentConnectedInstrument;

      // return if run procedure is not enabled or instrument is currently not available
      if (!m_ButtonStart.Enabled || instrument == null || SelectedProcedure == null)
      {
        return;
      }

      // The instrument is non-null past the guard, so the host comes from its application URI and
      // is used as the discovery key.
      var serverHostName = instrument != null ? instrument.ApplicationUri.Host : UriHelper.NetworkAppropriateLocalHostName;

      // Check, if the application server is known to be in maintenance mode.
      var appServerData = DiscoveryAccess.Instance.GetServiceData(Discovery.Interfaces.ServiceType.ChromeleonServer, serverHostName);
      // When discovery has no data for the server, the maintenance check is skipped and the start
      // goes on.
      if (appServerData != null)
      {
        if (MaintenanceWindowService.GetState(appServerData) == MaintenanceState.UnderMaintenance)
        {
          // The error box is captioned with the entry assembly's name and the start is cancelled.
          MessageBox.Show(MaintenanceWindowService.GetNotification(appServerData, serverHostName), Assembly.GetEntryAssembly().GetName().Name,
            MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
      }

      // Returns the exception instead of throwing; non-null means the user lacks an execution
      // privilege, which is reported before aborting.
      var missingPrivilegeException = SelectedProcedure.CheckExecutionPrivilege();
      if (missingPrivilegeException != null)
      {
        UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(missingPrivilegeException);
        return;
      }

      // The wizard is modal and owned by the containing form; the using block disposes it after
      // its results are read.
      using (ProcedureWizard procedureWizard = new ProcedureWizard(SelectedProcedure, instrument))
      {
        procedureWizard.ShowDialog(FindForm());

        // Check, if the procedure created a worksheet
        if (procedureWizard.CreatedSequence != null && ConsoleEnvironment != null)
        {
          // If the created sequence carries redirect info with an original URL, that URL is used
          // for both navigation and start.
          Uri sequenceUri = procedureWizard.CreatedSequence.Url;
          if (procedureWizard.CreatedSequence.RedirectInfo != null &&
              procedureWizard.CreatedSequence.RedirectInfo.OriginalUrl != null)
          {
            sequenceUri = procedureWizard.CreatedSequence.RedirectInfo.OriginalUrl;
          }

          // First navigate to the new worksheet
          ConsoleEnvironment.NavigateToItem(sequenceUri);

          // Then execute the worksheet if requested.
          if (procedureWizard.RunSequenceAfterCreation)
          {
            // Requests the StartSequence feature of the DataView console object for the same URI.
            ConsoleHelper.LazyInvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataView,
              ConsoleFeatures.StartSequence, sequenceUri);
          }
        }
      }
    }

    /// <summary>
    /// Updates the procedure controls.
    /// </summary>
    /// <param name="procedure">The procedure.</param>
    private void UpdateControls(IProcedure procedure)
    {
      // update all sub-controls with current procedure
      m_ProcedureStatusControl.Procedure = procedure;
      // Both sub-controls take the procedure directly, even when it is null.
      m_AssociatedFilesControl.Procedure = procedure;

      // Do not update the grid before initialization was done - this would take ages
      if (!m_InstrumentGrid.InstrumentStatusCollection.IsInitialized)
      {
        // While the collection is still loading, the grid update is deferred to
        // OnInstrumentStatusCollectionInitialized.
        m_InstrumentGrid.InstrumentStatusCollection.Initialized += OnInstrumentStatusCollectionInitialized;
      }
      else
      {
        UpdateInstrumentGrid(procedure);
      }

      // Runs even before the grid is filled; with no items the start controls fall back to the
      // no-idle-instrument text.
      UpdateInstrumentStartControls();
    }

    /// <summary>
    /// Updates the instrument grid and connects to the instruments
    /// </summary>
    /// <param name="procedure">the procedure to connect instruments to</param>
    /// <remarks>
    /// The current instrument remains selected if it is still listed; otherwise the first instrument is selected.
    /// </remarks>
    private void UpdateInstrumentGrid(IProcedure procedure)
    {
      // Assigning Procedure inside the update action makes the grid rebuild while the current
      // instrument is preserved, and connecting afterwards targets the new list.
      UpdateInstrumentGrid(() =>
      {
        m_InstrumentGrid.InstrumentStatusCollection.Procedure = procedure;
      });
      ConnectAllInstruments();
    }

    /// <summary>
    /// Updates the instrument grid by performing a certain action and restoring current instrument selection afterwards.
    /// </summary>
    /// <param name="updateAction">The update action.</param>
    private void UpdateInstrumentGrid(Action updateAction)
    {
      // The current instrument is captured before the rebuild because ResetCurrentRecord below
      // clears the grid's current record.
      var instrumentStatus = m_InstrumentGrid.Table.CurrentRecord != null
        ? m_InstrumentGrid.Table.CurrentRecord.GetData() as InstrumentStatusItem
        : null;
      CurrentInstrument = instrumentStatus != null ? instrumentStatus.Instrument : null;

      // BeginUpdate/EndUpdate batch the collection change so the grid redraws once; TableDirty and
      // Update force it to rebuild from the changed source.
      m_InstrumentGrid.BeginUpdate();
      updateAction();
      m_InstrumentGrid.Table.SelectedRecords.Clear();
      m_InstrumentGrid.Table.ResetCurrentRecord();
      m_InstrumentGrid.EndUpdate(false);
      m_InstrumentGrid.Table.TableDirty = true;
      m_InstrumentGrid.Update();

      // Example: instrument B is current at index 3 and the filter removes instrument A; the
      // restore finds B by reference at index 2 and selects it again.
      InvokeRestoreCurrentInstrument();
    }

    /// <summary>
    /// Connects all instruments, issuing a warning if the count exceeds MaxAutoConnectInstruments and the user has not chosen to ignore that warning.
    /// </summary>
    private void ConnectAllInstruments()
    {
      // Example with 12 instruments: Warn shows the message with the connect-all link, Ignore
      // shows nothing and connects nothing, ConnectAll connects. With 10 or fewer, instruments are
      // connected whenever a procedure is selected.
      if (m_InstrumentGrid.InstrumentStatusCollection.Count > m_MaxAutoConnectInstruments &&
          InstrumentAutoConnectState != AutoConnectState.ConnectAll)
      {
        // Warn if automatically connecting will connect to an excessive number of instruments, but ignore if user says so.
        m_MessageBar.Message = (InstrumentAutoConnectState == AutoConnectState.Warn)
          ? string.Format(CultureInfo.CurrentCulture, Resources.MaxInstrumentConnectMessage, Resources.MaxAutoConnectInstrumentsText, m_ConnectAllInstrumentLinkId)
          : (string.Empty);
      }
      else
      {
        // Clearing the message also removes any filtered-out warning that UpdateView appended.
        m_MessageBar.Message = string.Empty;

        if (SelectedProcedure != null)
        {
          m_InstrumentGrid.InstrumentStatusCollection.ConnectInstruments();
        }
      }
    }

    /// <summary>
    /// Disconnects all instruments.
    /// </summary>
    private void DisconnectAllInstruments()
    {
      // Clears the warning too, so a stale over-limit message is not left while nothing is
      // connected.
      m_MessageBar.Message = string.Empty;
      m_InstrumentGrid.InstrumentStatusCollection.DisconnectInstruments();
    }

    /// <summary>
    /// Gets the Current Instrument.
    /// </summary>
    /// <value></value>
    internal IInstrument CurrentInstrument { get; set; }

    /// <summary>
    /// Gets the current connected instrument.
    /// </summary>
    /// <value>The current connected instrument.</value>
    private IInstrument CurrentConnectedInstrument
    {
      // Null unless the current instrument's connection is Ready; launching, opening and smart
      // startup all depend on this.
      get { return CurrentInstrument != null && CurrentInstrument.Connection == Progress.Ready ? CurrentInstrument : null; }
    }

    /// <summary>
    /// Gets the selected procedure.
    /// </summary>
    /// <value>The selected procedure.</value>
    private IProcedure SelectedProcedure
    {
      // Null when no environment is attached, as with the parameterless constructor or after
      // disposal.
      get { return ConsoleEnvironment == null ? null : ConsoleEnvironment.SelectedEworkflow; }
    }

    /// <summary>
    /// Gets or sets the instrument auto-connect state.
    /// </summary>
    /// <value>The instrument auto-connect state.</value>
    private AutoConnectState InstrumentAutoConnectState { get; set; }

    /// <summary>
    /// Updates the start controls shown on the top of this control to start the procedure on the instrument.
    /// </summary>
    private void UpdateInstrumentStartControls()
    {
      // Chooses the item in order: the one holding CurrentInstrument (by reference), then the
      // grid's current record, then the first item in the collection.
      var currentInstrumentItem = CurrentInstrument != null ? m_InstrumentGrid.InstrumentStatusCollection.
          FirstOrDefault(item => ReferenceEquals(item.Instrument, CurrentInstrument)) : null;

      if (currentInstrumentItem == null && m_InstrumentGrid.Table.CurrentRecord != null)
      {
        currentInstrumentItem = m_InstrumentGrid.Table.CurrentRecord.GetData() as InstrumentStatusItem;
      }

      if (currentInstrumentItem == null)
      {
        currentInstrumentItem = m_InstrumentGrid.InstrumentStatusCollection.FirstOrDefault();
      }

      UpdateInstrumentStartControls(currentInstrumentItem);
    }

    /// <summary>
    /// Updates the instrument start controls.
    /// </summary>
    /// <param name="instrumentStatus">The instrument status.</param>
    private void UpdateInstrumentStartControls(InstrumentStatusItem instrumentStatus)
    {
      if (SelectedProcedure != null && instrumentStatus != null && instrumentStatus.Instrument != null)
      {
        // Remote instruments get the resource word for "on" and the upper-cased server name; for
        // example an instrument named Pump1 on a remote server named srv becomes "Pump1 <On> SRV".
        // Local instruments show only the name.
        string instrumentAndServerName = instrumentStatus.Instrument.Name +
                                         (UriHelper.IsHostLocal(instrumentStatus.Instrument.ApplicationUri.Host)
                                            ? string.Empty
                                            : " " + Resources.On + " " + instrumentStatus.Instrument.ServerName.ToUpper());

        // Ready connection: the label names the procedure and instrument, and the button becomes
        // an enabled Launch.
        if (instrumentStatus.Instrument.Connection == Progress.Ready)
        {
          // update the start controls
          m_LabelProcedureStart.Text = string.Format(CultureInfo.CurrentCulture, Resources.RunProcedureOnInstrumentText,
            SelectedProcedure.Name, instrumentAndServerName);
          m_ButtonStart.Enabled = true;
          m_ButtonStart.Text = Resources.LaunchButtonText;
        }
        else
        {
          // Started means a connection is in progress, so the button is disabled; any other state
          // shows an enabled Connect button.
          m_LabelProcedureStart.Text = instrumentStatus.Instrument.Connection == Progress.Started
              ? string.Format(CultureInfo.CurrentCulture, Resources.ConnectingToInstrumentText, instrumentAndServerName)
              : string.Format(CultureInfo.CurrentCulture, Resources.ConnectToInstrumentText, instrumentAndServerName);

          m_ButtonStart.Enabled = !(instrumentStatus.Instrument.Connection == Progress.Started);
          m_ButtonStart.Text = Resources.ConnectButtonText;
        }
      }
      else
      {
        // no idle instrument available, set the start controls accordingly
        m_LabelProcedureStart.Text = Resources.NoIdleInstrumentSelectedText;
        // The no-procedure and no-instrument cases both end with a disabled Launch button.
        m_ButtonStart.Enabled = false;
        m_ButtonStart.Text = Resources.LaunchButtonText;
      }
    }

    /// <summary>
    /// Updates the Procedure Console view
    /// </summary>
    private void UpdateView()
    {
      if (IsHandleCreated)
      {
        // Posted to the message loop so it runs after the current event; SelectedProcedure is read
        // when the delegate runs, not when it is posted.
        this.BeginInvoke((Action)(() =>
          {
            UpdateView(SelectedProcedure);
          }));
      }
      else
      {
        // Handle is not yet created in designer
        UpdateView(SelectedProcedure);
      }
    }

    /// <summary>
    /// Updates the Procedure Console view
    /// </summary>
    /// <param name="procedure">the procedure to update view for</param>
    private void UpdateView(IProcedure procedure)
    {
      // Default: no error message
      var errorText = string.Empty;

      // The navigator's procedure list control supplies the procedure count, the inaccessible flag
      // and visibility under its filter.
      IConsoleObject pLCObj = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowNavigator);
      ProcedureListControl pLC = pLCObj.Control as ProcedureListControl;

      if (procedure == null || !AccessCheck.HasAccess(procedure))
      {
        // No procedures at all shows a message with no Retry, since there is nothing to retry.
        if (pLC.ProcedureCount == 0)
        {
          errorText = Resources.NoEWorkflowsFoundText;
          m_ButtonRetry.Visible = false;
        }
        else if (pLC.SelectedProcedureInaccessible)
        {
          // A selected procedure that cannot be reached offers Retry, which asks the navigator to
          // load it again.
          errorText = Resources.eWorkflowNotAvailableText;
          m_ButtonRetry.Visible = true;
        }
      }
      else if (!pLC.IsProcedureVisible(procedure.Url))
      {
        // The Contains check keeps the filtered-out warning from being appended twice when
        // UpdateView runs repeatedly for the same procedure.
        string selectedProcedureIsFilteredOutMessage = string.Format(Resources.SelectedEWorkflowIsFilteredOut, procedure.Name);
        if (!m_MessageBar.Message.Contains(selectedProcedureIsFilteredOutMessage))
        {
          // Show warning that current procedure is filtered out.
          if (m_MessageBar.Message != string.Empty)
          {
            // An existing message, such as the over-limit warning, is kept and the new warning
            // goes on its own line.
            m_MessageBar.Message += Environment.NewLine;
          }
          m_MessageBar.Message += selectedProcedureIsFilteredOutMessage;
        }
      }

      // this is the error text
      if (!string.IsNullOrEmpty(errorText))
      {
        m_PanelView.Visible = false;
        // The error text and the contact-administrator hint are separated by a blank line.
        m_LabelErrorText.Text = string.Format(CultureInfo.CurrentCulture, "{0}\n\n{1}", errorText, Resources.ContactAdministratorText);
        m_PanelError.Visible = true;
        m_PanelError.BringToFront();
      }
      else
      {
        // An empty errorText, including a null or inaccessible procedure that matches neither case
        // above, shows the main panel.
        m_PanelError.Visible = false;
        m_PanelView.Visible = true;
        m_PanelView.BringToFront();
      }

      // Update the Filter bar so that it's options reflect the instruments shown in the grid.
      UpdateFilterBar();

      // invalidate
      Invalidate();
    }

    /// <summary>
    /// Determines whether the procedure is modified in the threads current transaction.
    /// </summary>
    private static bool IsProcedureModified(IProcedure procedure)
    {
      // A case-insensitive prefix match counts any pending item at or under the procedure's URL;
      // for example a pending item at ".../wf1/method" marks procedure ".../wf1" as modified.
      var procedureUrl = procedure.Url.ToString();
      return TransactionHelper.PendingTransactions.Any(t =>
          TransactionHelper.PendingItems(t).Any(item => item.Url.ToString().StartsWith(procedureUrl, StringComparison.CurrentCultureIgnoreCase)));
    }

    /// <summary>
    /// Filters the instruments based on the a filter option.
    /// </summary>
    /// <param name="filterOption">The filter option.</param>
    private void FilterInstruments(FilterBarViewOption filterOption)
    {
      // Changing the filter option rebuilds the grid while keeping the current instrument, then
      // reconnects and refreshes the start label for the new list.
      UpdateInstrumentGrid(() =>
      {
        m_InstrumentGrid.InstrumentStatusCollection.FilterOption = filterOption;
      });
      ConnectAllInstruments();
      UpdateInstrumentStartControls();
    }

    /// <summary>
    /// Filters the instruments based on the filter text.
    /// </summary>
    /// <param name="filterText">The filter text.</param>
    private void FilterInstruments(string filterText)
    {
      // Same sequence as the view-option filter, driven by the filter text.
      UpdateInstrumentGrid(() =>
      {
        m_InstrumentGrid.InstrumentStatusCollection.FilterText = filterText;
      });
      ConnectAllInstruments();
      UpdateInstrumentStartControls();
    }

    /// <summary>
    /// Posts the restore when a handle exists so it runs after pending grid updates; without a
    /// handle it runs at once.
    /// </summary>
    private void InvokeRestoreCurrentInstrument()
    {
      if (IsHandleCreated)
      {
        this.BeginInvoke((Action)(RestoreCurrentInstrument));
      }
      else
      {
        RestoreCurrentInstrument();
      }
    }

    private void RestoreCurrentInstrument()
    {
      // If the current instrument was not selected, set it to the first available instrument in the list.
      if (m_InstrumentGrid.InstrumentStatusCollection.Count > 0)
      {
        // With no current instrument the first item is taken; otherwise the item whose Instrument
        // is the same reference.
        InstrumentStatusItem currentItem = CurrentInstrument == null
          ? m_InstrumentGrid.InstrumentStatusCollection.FirstOrDefault()
          : m_InstrumentGrid.InstrumentStatusCollection.FirstOrDefault(item => ReferenceEquals(item.Instrument, CurrentInstrument));

        int currentIndex;
        if (currentItem != null)
        {
          CurrentInstrument = currentItem.Instrument;
          currentIndex = m_InstrumentGrid.InstrumentStatusCollection.IndexOf(currentItem);
        }
        else
        {
          // The remembered instrument is no longer listed, so the selection falls back to the
          // first record and CurrentInstrument is cleared.
          CurrentInstrument = null;
          currentIndex = 0;
        }
        // The collection index is used directly on UnsortedRecords, which therefore must follow
        // the collection's order.
        m_InstrumentGrid.Table.CurrentRecord = m_InstrumentGrid.Table.UnsortedRecords[currentIndex];
        // Selection was cleared in UpdateInstrumentGrid, so the restored record is added back as
        // the single selected record.
        m_InstrumentGrid.Table.SelectedRecords.Add(m_InstrumentGrid.Table.CurrentRecord);
      }
      else
      {
        // An empty collection leaves no current record.
        m_InstrumentGrid.Table.ResetCurrentRecord();
      }
    }

    /// <summary>
    /// Updates the filter bar so that it's own options reflect the instruments shown in the grid.
    /// </summary>
    private void UpdateFilterBar()
    {
      // Uses AllInstruments, not the filtered list, so the Local and Favorites options stay
      // enabled even when the current filter hides those instruments.
      bool enableLocal = m_InstrumentGrid.InstrumentStatusCollection.AllInstruments.ToList().LocalInstruments().Any();
      m_FilterBar.EnableFilterOption(enableLocal, FilterBarViewOption.Local);
      bool enableFavoriteInstruments = m_InstrumentGrid.InstrumentStatusCollection.AllInstruments.ToList().FavoriteInstruments().Any();
      m_FilterBar.EnableFilterOption(enableFavoriteInstruments, FilterBarViewOption.Favorites);

      // Updating the view option of the filter bar when it says so
      if (m_FilterBar.ViewOption != m_InstrumentGrid.InstrumentStatusCollection.FilterOption)
      {
        try
        {
          // Detached so setting ViewOption below does not re-enter OnFilterBarPropertyChanged and
          // filter a second time.
          m_FilterBar.PropertyChanged -= OnFilterBarPropertyChanged;

          m_FilterBar.ViewOption = m_InstrumentGrid.InstrumentStatusCollection.FilterOption;
          // Filter again if the filter bar does not support the view option of the collection
          if (m_FilterBar.ViewOption != m_InstrumentGrid.InstrumentStatusCollection.FilterOption)
          {
            FilterInstruments(m_FilterBar.ViewOption);
          }
        }
        finally
        {
          // Reattached in finally so an exception during filtering cannot leave the filter bar
          // disconnected from this view.
          m_FilterBar.PropertyChanged += OnFilterBarPropertyChanged;
        }
      }
    }

    #endregion Helper methods

    #region Designer generated code

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// The grid's collection holds the instruments, their filters and their connections; selection
    /// and record events drive the start controls.
    /// </summary>
    private ProcedureInstrumentGrid m_InstrumentGrid;
    /// <summary>
    /// UpdateView shows either this panel or m_PanelError, never both.
    /// </summary>
    private Panel m_PanelView;
    private GradientPanel m_PanelTools;
    private Label m_LabelProcedureStart;
    /// <summary>
    /// Serves as both Launch and Connect; its Text is the mode that OnLaunchInstrument checks.
    /// </summary>
    private AlwaysSelectedButtonAdv m_ButtonStart;
    private Label m_LabelAssociatedFilesBorder;
    private AssociatedFilesControl m_AssociatedFilesControl;
    private Label m_LabelProcedureStatusBorder;
    private ProcedureStatusControl m_ProcedureStatusControl;
    private Label m_LabelToolsBorder;
    private ButtonAdv m_ButtonEdit;
    private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private ContextMenuStrip m_MenuInstrument;
    private ToolStripMenuItem m_MenuItemLaunch;
    private ToolStripMenuItem m_MenuItemOpen;
    private ToolStripMenuItem m_MenuItemSmartStartup;
    private TableLayoutPanel m_PanelError;
    private ButtonAdv m_ButtonRetry;
    private Label m_LabelErrorText;
    /// <summary>
    /// Shows the over-limit warning and the filtered-out warning.
    /// </summary>
    private Mivotor.Common.Controls.MessageBar m_MessageBar;
    private Label m_LabelEditSeparator;
    private ToolStripMenuItem m_MenuItemConnect;
    private ToolStripSeparator m_MenuItemConnectSeparator;
    private Mivotor.Common.Controls.FilterBar m_FilterBar;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureConsoleView));
      this.m_PanelView = new System.Windows.Forms.Panel();
      this.m_InstrumentGrid = new ProcedureInstrumentGrid();
      this.m_MenuInstrument = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.m_MenuItemConnect = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemConnectSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemLaunch = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MessageBar = new Mivotor.Common.Controls.MessageBar();
      this.m_LabelToolsBorder = new System.Windows.Forms.Label();
      this.m_PanelTools = new Syncfusion.Windows.Forms.Tools.GradientPanel();
      this.m_FilterBar = new Mivotor.Common.Controls.FilterBar();
      this.m_LabelEditSeparator = new System.Windows.Forms.Label();
      this.m_ButtonEdit = new Syncfusion.Windows.Forms.ButtonAdv();
      this.m_LabelProcedureStart = new System.Windows.Forms.Label();
      this.m_ButtonStart = new Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureConsoleView.AlwaysSelectedButtonAdv();
      this.m_LabelAssociatedFilesBorder = new System.Windows.Forms.Label();
      this.m_AssociatedFilesControl = new Mivotor.Chromeleon.VisualComponents.Procedures.AssociatedFilesControl();
      this.m_LabelProcedureStatusBorder = new System.Windows.Forms.Label();
      this.m_ProcedureStatusControl = new Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureStatusControl();
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.m_PanelError = new System.Windows.Forms.TableLayoutPanel();
      this.m_LabelErrorText = new System.Windows.Forms.Label();
      this.m_ButtonRetry = new Syncfusion.Windows.Forms.ButtonAdv();
      this.m_PanelView.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_InstrumentGrid)).BeginInit();
      this.m_MenuInstrument.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_PanelTools)).BeginInit();
      this.m_PanelTools.SuspendLayout();
      this.m_PanelError.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_PanelView
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelView, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_PanelView.Controls.Add(this.m_InstrumentGrid);
      this.m_PanelView.Controls.Add(this.m_MessageBar);
      this.m_PanelView.Controls.Add(this.m_LabelToolsBorder);
      this.m_PanelView.Controls.Add(this.m_PanelTools);
      this.m_PanelView.Controls.Add(this.m_LabelAssociatedFilesBorder);
      this.m_PanelView.Controls.Add(this.m_AssociatedFilesControl);
      this.m_PanelView.Controls.Add(this.m_LabelProcedureStatusBorder);
      this.m_PanelView.Controls.Add(this.m_ProcedureStatusControl);
      resources.ApplyResources(this.m_PanelView, "m_PanelView");
      this.m_PanelView.Name = "m_PanelView";
      // 
      // m_InstrumentGrid
      // 
      this.m_InstrumentGrid.AllowResetTableDescriptorWhenDataSourceSetNull = false;
      this.m_InstrumentGrid.AllowSetCurrentRecordOnFocus = true;
      this.m_InstrumentGrid.Appearance.AnyRecordFieldCell.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
      this.m_InstrumentGrid.Appearance.TopLeftHeaderCell.CellType = "Header";
      this.m_InstrumentGrid.Appearance.TopLeftHeaderCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
      this.m_InstrumentGrid.Appearance.TopLeftHeaderCell.Text = "#";
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_InstrumentGrid, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_InstrumentGrid.AutoPopulateRelations = false;
      this.m_InstrumentGrid.BackColor = System.Drawing.SystemColors.Window;
      this.m_InstrumentGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_InstrumentGrid.CacheRecordValues = false;
      this.m_InstrumentGrid.ContextMenuStrip = this.m_MenuInstrument;
      resources.ApplyResources(this.m_InstrumentGrid, "m_InstrumentGrid");
      this.m_InstrumentGrid.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Single;
      this.m_InstrumentGrid.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
      this.m_InstrumentGrid.Name = "m_InstrumentGrid";
      this.m_InstrumentGrid.Office2007ScrollBars = true;
      this.m_InstrumentGrid.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Default;
      this.m_InstrumentGrid.ShowNestedPropertiesFields = false;
      this.m_InstrumentGrid.ShowRelationFields = Syncfusion.Grouping.ShowRelationFields.Hide;
      this.m_InstrumentGrid.TableDescriptor.AllowEdit = false;
      this.m_InstrumentGrid.TableDescriptor.AllowNew = false;
      this.m_InstrumentGrid.TableDescriptor.AllowRemove = false;
      this.m_InstrumentGrid.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
      this.m_InstrumentGrid.TableDirtyOnSourceListReset = true;
      this.m_InstrumentGrid.TableOptions.AllowMultiColumnSort = false;
      this.m_InstrumentGrid.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.None;
      this.m_InstrumentGrid.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.UseTableCurrentCellColorOptions;
      this.m_InstrumentGrid.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
      this.m_InstrumentGrid.TableOptions.RecordRowHeight = 60;
      this.m_InstrumentGrid.TableOptions.RowHeaderWidth = 21;
      this.m_InstrumentGrid.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
      this.m_InstrumentGrid.TopLevelGroupOptions.ShowCaption = false;
      this.m_InstrumentGrid.VersionInfo = "1.0.0.0";
      this.m_InstrumentGrid.TableControlCurrentCellKeyDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlKeyEventHandler(this.OnTableControlCurrentCellKeyDown);
      this.m_InstrumentGrid.TableControlCellClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnTableControlCellClick);
      this.m_InstrumentGrid.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnTableControlCellDoubleClick);
      this.m_InstrumentGrid.CurrentRecordContextChange += new Syncfusion.Grouping.CurrentRecordContextChangeEventHandler(this.OnGridCurrentRecordContextChange);
      this.m_InstrumentGrid.SourceListRecordChanged += new Syncfusion.Grouping.RecordChangedEventHandler(this.OnGridSourceListRecordChanged);
      // 
      // m_MenuInstrument
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MenuInstrument, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_MenuInstrument.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemConnect,
            this.m_MenuItemConnectSeparator,
            this.m_MenuItemLaunch,
            this.m_MenuItemSmartStartup,
            this.m_MenuItemOpen});
      this.m_MenuInstrument.Name = "m_MenuInstrument";
      resources.ApplyResources(this.m_MenuInstrument, "m_MenuInstrument");
      this.m_MenuInstrument.Opening += new System.ComponentModel.CancelEventHandler(this.OnInstrumentMenuOpening);
      // 
      // m_MenuItemConnect
      // 
      this.m_MenuItemConnect.Name = "m_MenuItemConnect";
      resources.ApplyResources(this.m_MenuItemConnect, "m_MenuItemConnect");
      this.m_MenuItemConnect.Click += new System.EventHandler(this.OnConnectInstrument);
      // 
      // m_MenuItemConnectSeparator
      // 
      this.m_MenuItemConnectSeparator.Name = "m_MenuItemConnectSeparator";
      resources.ApplyResources(this.m_MenuItemConnectSeparator, "m_MenuItemConnectSeparator");
      // 
      // m_MenuItemLaunch
      // 
      resources.ApplyResources(this.m_MenuItemLaunch, "m_MenuItemLaunch");
      this.m_MenuItemLaunch.Name = "m_MenuItemLaunch";
      this.m_MenuItemLaunch.Click += new System.EventHandler(this.OnLaunchInstrument);
      // 
      // m_MenuItemSmartStartup
      // 
      this.m_MenuItemSmartStartup.Name = "m_MenuItemSmartStartup";
      resources.ApplyResources(this.m_MenuItemSmartStartup, "m_MenuItemSmartStartup");
      this.m_MenuItemSmartStartup.Click += new System.EventHandler(this.OnRunSmartStartup);
      // 
      // m_MenuItemOpen
      // 
      this.m_MenuItemOpen.Name = "m_MenuItemOpen";
      resources.ApplyResources(this.m_MenuItemOpen, "m_MenuItemOpen");
      this.m_MenuItemOpen.Click += new System.EventHandler(this.OnOpenInstrument);
      // 
      // m_MessageBar
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MessageBar, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_MessageBar.AutoHeight = true;
      this.m_MessageBar.AutoHideOnResponse = true;
      this.m_MessageBar.AutoShowOnNewMessage = true;
      resources.ApplyResources(this.m_MessageBar, "m_MessageBar");
      this.m_MessageBar.Message = null;
      this.m_MessageBar.Name = "m_MessageBar";
      // 
      // m_LabelToolsBorder
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelToolsBorder, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_LabelToolsBorder, "m_LabelToolsBorder");
      this.m_LabelToolsBorder.Name = "m_LabelToolsBorder";
      // 
      // m_PanelTools
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelTools, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_PanelTools.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_PanelTools.Controls.Add(this.m_FilterBar);
      this.m_PanelTools.Controls.Add(this.m_LabelEditSeparator);
      this.m_PanelTools.Controls.Add(this.m_ButtonEdit);
      this.m_PanelTools.Controls.Add(this.m_LabelProcedureStart);
      this.m_PanelTools.Controls.Add(this.m_ButtonStart);
      resources.ApplyResources(this.m_PanelTools, "m_PanelTools");
      this.m_PanelTools.Name = "m_PanelTools";
      // 
      // m_FilterBar
      // 
      resources.ApplyResources(this.m_FilterBar, "m_FilterBar");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_FilterBar, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_FilterBar.BackColor = System.Drawing.Color.Transparent;
      this.m_FilterBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.m_FilterBar.Name = "m_FilterBar";
      this.m_FilterBar.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnFilterBarPropertyChanged);
      // 
      // m_LabelEditSeparator
      // 
      resources.ApplyResources(this.m_LabelEditSeparator, "m_LabelEditSeparator");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelEditSeparator, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_LabelEditSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.m_LabelEditSeparator.Name = "m_LabelEditSeparator";
      // 
      // m_ButtonEdit
      // 
      resources.ApplyResources(this.m_ButtonEdit, "m_ButtonEdit");
      this.m_ButtonEdit.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonEdit, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_ButtonEdit.KeepFocusRectangle = false;
      this.m_ButtonEdit.Name = "m_ButtonEdit";
      this.m_ButtonEdit.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ButtonEdit.UseVisualStyle = true;
      this.m_ButtonEdit.Click += new System.EventHandler(this.OnEditClick);
      // 
      // m_LabelProcedureStart
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelProcedureStart, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_LabelProcedureStart, "m_LabelProcedureStart");
      this.m_LabelProcedureStart.BackColor = System.Drawing.Color.Transparent;
      this.m_LabelProcedureStart.Name = "m_LabelProcedureStart";
      this.m_LabelProcedureStart.UseMnemonic = false;
      // 
      // m_ButtonStart
      // 
      this.m_ButtonStart.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonStart, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_ButtonStart, "m_ButtonStart");
      this.m_ButtonStart.KeepFocusRectangle = false;
      this.m_ButtonStart.Name = "m_ButtonStart";
      this.m_ButtonStart.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ButtonStart.UseVisualStyle = true;
      this.m_ButtonStart.Click += new System.EventHandler(this.OnLaunchInstrument);
      // 
      // m_LabelAssociatedFilesBorder
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelAssociatedFilesBorder, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_LabelAssociatedFilesBorder, "m_LabelAssociatedFilesBorder");
      this.m_LabelAssociatedFilesBorder.Name = "m_LabelAssociatedFilesBorder";
      // 
      // m_AssociatedFilesControl
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_AssociatedFilesControl, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedureFilePanel);
      resources.ApplyResources(this.m_AssociatedFilesControl, "m_AssociatedFilesControl");
      this.m_AssociatedFilesControl.Name = "m_AssociatedFilesControl";
      // 
      // m_LabelProcedureStatusBorder
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelProcedureStatusBorder, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_LabelProcedureStatusBorder, "m_LabelProcedureStatusBorder");
      this.m_LabelProcedureStatusBorder.Name = "m_LabelProcedureStatusBorder";
      // 
      // m_ProcedureStatusControl
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ProcedureStatusControl, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_ProcedureStatusControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(146)))), ((int)(((byte)(206)))));
      resources.ApplyResources(this.m_ProcedureStatusControl, "m_ProcedureStatusControl");
      this.m_ProcedureStatusControl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(65)))), ((int)(((byte)(140)))));
      this.m_ProcedureStatusControl.Name = "m_ProcedureStatusControl";
      this.m_ProcedureStatusControl.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      // 
      // m_PanelError
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelError, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_PanelError, "m_PanelError");
      this.m_PanelError.Controls.Add(this.m_LabelErrorText, 0, 0);
      this.m_PanelError.Controls.Add(this.m_ButtonRetry, 0, 1);
      this.m_PanelError.Name = "m_PanelError";
      // 
      // m_LabelErrorText
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelErrorText, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      resources.ApplyResources(this.m_LabelErrorText, "m_LabelErrorText");
      this.m_LabelErrorText.Name = "m_LabelErrorText";
      // 
      // m_ButtonRetry
      // 
      resources.ApplyResources(this.m_ButtonRetry, "m_ButtonRetry");
      this.m_ButtonRetry.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonRetry, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedure);
      this.m_ButtonRetry.KeepFocusRectangle = false;
      this.m_ButtonRetry.Name = "m_ButtonRetry";
      this.m_ButtonRetry.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ButtonRetry.UseVisualStyle = true;
      this.m_ButtonRetry.Click += new System.EventHandler(this.OnRetry);
      // 
      // m_SimpleHelpManagerProvider
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.TaskWizardProcedureFilePanel);
      // 
      // ProcedureConsoleView
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.m_PanelView);
      this.Controls.Add(this.m_PanelError);
      this.Name = "ProcedureConsoleView";
      resources.ApplyResources(this, "$this");
      this.m_PanelView.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_InstrumentGrid)).EndInit();
      this.m_MenuInstrument.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_PanelTools)).EndInit();
      this.m_PanelTools.ResumeLayout(false);
      this.m_PanelTools.PerformLayout();
      this.m_PanelError.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion Designer generated code  

    #region Data members

    /// <summary>
    /// The Office2007 theme that we must use to draw the control.
    /// </summary>
    private Office2007Theme m_Theme;

    /// <summary>
    /// the console environment object
    /// </summary>
    private IConsoleEnvironment m_ConsoleEnvironment;

    internal static readonly string eWorkflowConsolePreferencesSection = "eWorkflowConsolePreferences";

    /// <summary>
    /// Sets the IConsoleEnvironment-references and subscribe/unsubscribes to its SelectedProcedureChanged event.
    /// </summary>
    private IConsoleEnvironment ConsoleEnvironment
    {
      // Backing field for the environment whose SelectedEworkflowChanged event drives every
      // refresh.
      get { return m_ConsoleEnvironment; }
      set
      {
        // Assigning the same instance is ignored, so the handler is never subscribed twice.
        if (value != m_ConsoleEnvironment)
        {
          if (m_ConsoleEnvironment != null)
          {
            // The old environment is detached before the swap so it no longer calls this view.
            m_ConsoleEnvironment.SelectedEworkflowChanged -= OnSelectedEworkflowChanged;
          }

          m_ConsoleEnvironment = value;

          if (m_ConsoleEnvironment != null)
          {
            m_ConsoleEnvironment.SelectedEworkflowChanged += OnSelectedEworkflowChanged;
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the Office2007 theme used for drawing the control.
    /// </summary>
    /// <value>An integer value as the Office2007 Theme color. the default value is Office2007Theme.Default.</value>
    [Category("Appearance"), Description("Gets or sets a value indicating the Office2007 theme used for drawing the control."), DefaultValue((int)Office2007Theme.Default)]
    public Office2007Theme Office2007Theme
    {
      get { return m_Theme; }
      set
      {
        if (value != m_Theme)
        {
          m_Theme = value;
          // The theme goes to the status control, and the tools panel gets a horizontal gradient
          // from the theme's dark to light group bar header colors.
          m_ProcedureStatusControl.Office2007Theme = m_Theme;
          Office2007Colors c = Office2007Colors.GetColorTable(m_Theme);
          m_PanelTools.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal,
            c.GroupBarHeaderColorDark, c.GroupBarHeaderColorLight);
        }
      }
    }

    /// <summary>
    /// max instruments in the collection for which auto-connect occurs; this is necessary
    /// because attempting to connect with excessive instruments (we have seen 150) has a negative 
    /// impact on Console start-up time (perhaps waiting for Discovery info), 
    /// and we've had complaints about a >50% dilution of connections.
    /// </summary>
    private static readonly int m_MaxAutoConnectInstruments = 10;

    /// <summary>
    /// The unique identifier used for the "Connect all instruments" HyperText link in the instrument status collection warning message.
    /// </summary>
    private static readonly string m_ConnectAllInstrumentLinkId = "ConnectAllInstruments";

    /// <summary>
    /// Controls how we respond when user requests procedure on more than m_MaxAutoConnectInstruments.
    /// </summary>
    private enum AutoConnectState
    {
      /// <summary>
      /// The warn state: when more than m_MaxAutoConnectInstruments are requested, warn the user not to auto-connect. 
      /// </summary>
      Warn = 0,
      /// <summary>
      /// The ignore state: when more than m_MaxAutoConnectInstruments are requested, ignore the warning condition and allow auto-connect.
      /// </summary>
      Ignore = 1,
      /// <summary>
      /// The connect all instruments state: when more than m_MaxAutoConnectInstruments are requested, connect to them all
      /// </summary>
      ConnectAll = 2
    }

    /// <summary>
    /// Button to start procedure.
    /// </summary>
    private class AlwaysSelectedButtonAdv : ButtonAdv
    {
      /// <summary>
      /// When enabled and hot, the state is painted as Selected instead, so an enabled button under
      /// the mouse still looks different from a disabled one.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
        // Workaround (Syncfusion 8.2 SP4, VS2013)
        //  When control lacks focus and the mouse is hovering over it, the button is drawn light blue, the same as if it were simply Selected.
        //  This removes a necessary visual cue that the control is enabled (empty and disabled buttons look identical).
        //  Only observed after SP4 fixes, may be due to some other VS problem?
        if (Enabled && ((State & ButtonAdvState.Hot) == ButtonAdvState.Hot))
        {
          State = ButtonAdvState.Selected;
        }

        // The base painter draws with the state as adjusted above.
        base.OnPaint(e);
      }
    }

    #endregion
  }
}
