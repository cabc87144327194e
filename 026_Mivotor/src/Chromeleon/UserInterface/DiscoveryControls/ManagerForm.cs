/*
 * Hosts a DiscoveryManager control under a toolbar and turns toolbar clicks into calls on that
 * control, mostly ExecuteAction with the matching SupportedAction. OnLoad subscribes to the
 * manager's DataUpdated and SelectionChanged events and to UserProfiles.PropertyChanged. The
 * manager handlers call UpdateButtons, which asks the manager, action by action, whether each
 * button should be visible and enabled. The profile handler toggles the clean-up button. Pending
 * edits live in the manager: Save and OK commit them through Apply(true), and Roll Back discards
 * them through Reset. The DiscoveryAccess property only passes through to the manager, so the form
 * keeps no discovery state of its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Help;
using Syncfusion.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  /// <summary>
  /// The Discovery manager.
  /// </summary>
  public partial class ManagerForm : Form
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ManagerForm"/> class.
    /// </summary>
    public ManagerForm()
    {
      // InitializeComponent must run first because it creates every control field that the lines
      // below assign images to.
      InitializeComponent();
      DoubleBuffered = true;
      // ToBitmap converts each of these resources into the Image that a ToolStripButton displays;
      // the other buttons get their images in InitializeComponent.
      m_ButtonManageComputerActivity.Image = Resources.Computer.ToBitmap();
      m_ButtonManageDataVaults.Image = Resources.DataServer.ToBitmap();
      m_ButtonConfigureInstrument.Image = Resources.Instrument.ToBitmap();
      m_ButtonConfigureInstrumentController.Image = Resources.InstrumentController.ToBitmap();
      m_ButtonShowVaultProperties.Image = Resources.Data.ToBitmap();
    }

    #region Public Properties

    /// <summary>
    /// Gets or sets the Discovery access object used by the manager.
    /// </summary>
    public IDiscoveryAccess DiscoveryAccess
    {
      // Both accessors forward to the hosted manager, so reading this before the manager has one
      // returns whatever the manager holds.
      get { return m_DiscoveryManager.DiscoveryAccess; }
      set { m_DiscoveryManager.DiscoveryAccess = value; }
    }

    /// <summary>
    /// Gets a value indicating whether changes are pending.
    /// </summary>
    public bool HasPendingUserModifications
    {
      // Expose the status to user who may want to programmatically handle the rollback 
      // sequence should a pending change be detected.
      get { return m_DiscoveryManager.HasPendingUserModifications; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Updates buttons.
    /// </summary>
    /// <param name="modificationsPending">if set to <c>true</c> [modifications pending].</param>
    internal void UpdateButtons(bool modificationsPending)
    {
      // Only Save depends on the caller's flag. Every other button's state is queried from the
      // manager, so it follows the manager's selection and rules. Report and Clean Up Subscribers
      // are never changed here.
      m_ButtonSave.Enabled = modificationsPending;
      m_ButtonRollBack.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.RollbackChanges);
      m_ButtonRollBack.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.RollbackChanges);
      m_ButtonRemove.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.RemoveResource);
      m_ButtonRemove.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.RemoveResource);
      m_ButtonConfigureInstrument.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.ConfigureInstrument);
      m_ButtonConfigureInstrument.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.ConfigureInstrument);
      m_ButtonManageDataVaults.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.ManageDataVaults);
      m_ButtonManageDataVaults.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.ManageDataVaults);
      m_ButtonManageComputerActivity.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.ManageComputerActivity);
      m_ButtonManageComputerActivity.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.ManageComputerActivity);
      m_ButtonShowVaultProperties.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.ShowVaultProperties);
      m_ButtonShowVaultProperties.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.ShowVaultProperties);
      m_ButtonConfigureInstrumentController.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.ConfigureInstrumentController);
      m_ButtonConfigureInstrumentController.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.ConfigureInstrumentController);

      m_ButtonUpdaterRepository.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.ManageUpdaterRepository);
      m_ButtonUpdaterRepository.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.ManageUpdaterRepository);

      m_ButtonCreateImportUpdaterPackage.Visible = m_DiscoveryManager.IsActionVisible(DiscoveryManager.SupportedAction.CreateImportUpdaterPackage);
      m_ButtonCreateImportUpdaterPackage.Enabled = m_DiscoveryManager.IsActionEnabled(DiscoveryManager.SupportedAction.CreateImportUpdaterPackage);
    }

    /// <summary>
    /// Applies the user modifications.
    /// </summary>
    public void Apply()
    {
      // The manager's result is negated to give the Save state. If Apply returns true,
      // UpdateButtons(false) disables Save; if it returns false, Save stays enabled.
      bool only_disabled_modified = m_DiscoveryManager.Apply(true);

      // Button status updated
      UpdateButtons(!only_disabled_modified);
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset()
    {
      // Rollback user modifications
      m_DiscoveryManager.Reset();
      UpdateButtons(false); // No change now, so save is disabled as well
    }
    #endregion

    #region Protected Overrides

    /// <summary>
    /// Implements the logic that needs to be performed once the form has become visible.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs" /> object that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Offline is read once at load, so a later change to it does not re-enable or disable OK.
      m_ButtonOK.Enabled = !m_DiscoveryManager.Offline;
      // Skipping the event hookups in design mode keeps the designer from wiring live discovery
      // events.
      if (!DesignMode)
      {
        m_DiscoveryManager.DataUpdated += OnDiscoveryManagerDataUpdated;
        m_DiscoveryManager.SelectionChanged += OnDiscoveryManagerSelectionChanged;
        UserProfiles.PropertyChanged += OnUserProfilesPropertyChanged;

        // Each assignment replaces the previous value. Only the combined value at the end remains:
        // Instrument, DataVault, Console, AllResources, Computers and Printer. That set drops
        // InstrumentController and DataServer from the designer's value and adds Printer.
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.Computers;
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.Instrument;
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.DataVault;
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.Console;
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.Printer;
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.AllResources;
        m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.Instrument |
                                         DiscoveryManager.TabVisibilities.DataVault |
                                         DiscoveryManager.TabVisibilities.Console |
                                         DiscoveryManager.TabVisibilities.AllResources |
                                         DiscoveryManager.TabVisibilities.Computers |
                                         DiscoveryManager.TabVisibilities.Printer;
      }
    }

    /// <summary>
    /// See <see cref="Form.OnHelpRequested" />.
    /// </summary>
    /// <param name="hevent"></param>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      // The help topic is copied from the manager just before the base call, so the provider uses
      // the manager's current HelpTopic rather than the one set at design time.
      m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_DiscoveryManager, m_DiscoveryManager.HelpTopic);
      base.OnHelpRequested(hevent);
    }
    #endregion

    #region Private Events Management

    private void OnOK(object sender, EventArgs e)
    {
      // Unlike Apply(), this ignores the manager's return value because the form closes right
      // after.
      m_DiscoveryManager.Apply(true);
      DialogResult = DialogResult.OK;
      Close();
    }

    private void OnCancel(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void OnConfigure(object sender, EventArgs e)
    {
      // A form shown with ShowDialog is not disposed when it closes, so the using block releases
      // it after the dialog returns.
      using (LocatorForm form = new LocatorForm())
      {
        form.ShowDialog(this);
      }
    }

    private void OnDeleteItems(object sender, EventArgs e)
    {
      // Same call as the Remove toolbar button.
      m_DiscoveryManager.RemoveSelectedItems();
    }

    private void OnShowDomainItems(object sender, EventArgs e)
    {
      using (DomainItemsForm form = new DomainItemsForm())
      {
        form.ShowDialog(this);
      }
    }
    private void OnDiscoveryManagerDataUpdated(object sender, EventArgs e)
    {
      // Layout is suspended while many buttons change visibility, so the toolbar re-lays out once
      // in ResumeLayout rather than after each change.
      SuspendLayout();
      UpdateButtons(HasPendingUserModifications);
      // The loading panel covers the manager until the first data update arrives. Nothing shown
      // makes it visible again.
      m_PanelLoading.Visible = false;
      ResumeLayout(true);
    }

    private void OnDiscoveryManagerSelectionChanged(object sender, EventArgs e)
    {
      SuspendLayout();
      // A selection change can change which actions apply, so all button states are recomputed.
      // The pending flag is re-read from the manager rather than kept in the form.
      UpdateButtons(HasPendingUserModifications);
      ResumeLayout(true);
    }

    private void OnUserProfilesPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // This runs on every profile property change, whatever the property. Until the first change,
      // the button keeps its designer state.
      m_ButtonCleanUpSubscribers.Visible = UserProfiles.ServiceMode;
    }

    private void OnSave(object sender, EventArgs e)
    {
      Apply();
    }

    private void OnRollBack(object sender, EventArgs e)
    {
      Reset();
    }

    private void OnReport(object sender, EventArgs e)
    {
      // Report has no visibility or enabled checks in UpdateButtons, so this can be clicked
      // whenever the toolbar is usable.
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.GenerateReport);
    }

    private void OnManageDataVaults(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.ManageDataVaults);
    }

    private void OnShowVaultProperties(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.ShowVaultProperties);
    }
    private void OnConfigureInstrument(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.ConfigureInstrument);
    }

    private void OnConfigureInstrumentController(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.ConfigureInstrumentController);
    }

    private void OnManageComputerActivity(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.ManageComputerActivity);
    }

    private void OnCleanupSubscribers(object sender, EventArgs e)
    {
      // This goes through the DiscoveryAccess pass-through rather than the manager's
      // ExecuteAction, so the manager's action checks do not apply to it.
      DiscoveryAccess.CleanupSubscribers();
    }

    private void OnRemove(object sender, EventArgs e)
    {
      // Removal acts on the manager's current selection; the button's enabled state comes from
      // IsActionEnabled(RemoveResource).
      m_DiscoveryManager.RemoveSelectedItems();
    }
    private void OnUpdaterRepository(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.ManageUpdaterRepository);
    }
    private void OnCreateUpdaterPackage(object sender, EventArgs e)
    {
      m_DiscoveryManager.ExecuteAction(DiscoveryManager.SupportedAction.CreateImportUpdaterPackage);
    }    
    #endregion
  }
}
