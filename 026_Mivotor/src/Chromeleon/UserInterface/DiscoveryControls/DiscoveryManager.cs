/*
 * Shows discovered resources in a tabbed set of grouping grids, one grid per resource kind, and
 * offers a fixed set of actions on whatever is selected. GridInfoList builds one DiscoveryGridInfo
 * per grid on first use. All of them share the same DiscoveryAccess, image list and event
 * handlers. CurrentGrid turns the selected tab into its grid. The action API works in three steps:
 * IsActionVisible decides by the current grid, IsActionEnabled first requires visibility and then
 * checks the selection, online state and privileges, and ExecuteAction dispatches to the handler
 * for the action. Tab visibility, the org unit filter and the offline indicator are properties
 * that only push changes to the controls when their value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.EventsHelper;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  /// <summary>
  /// Implements Chromeleon 7 Discovery Manager as a user control
  /// </summary>
  public partial class DiscoveryManager : UserControl
  {
    #region Fields

    /// <summary>
    /// Holds the DataUpdated subscribers; the same instance is also the lock object that guards
    /// lazy creation of the grid info list.
    /// </summary>
    private readonly EventManager m_DataUpdated = new EventManager();
    private readonly EventManager m_SelectionChanged = new EventManager();
    /// <summary>
    /// Stays null until the GridInfoList getter first runs; after that the list is never rebuilt.
    /// </summary>
    private List<DiscoveryGridInfo> m_GridInfo;
    /// <summary>
    /// Backing value for Offline; the setter mirrors it into the visibility of the picture box.
    /// </summary>
    private bool m_Offline;
    /// <summary>
    /// Starts as All, and the setter only touches tab pages on a change, so assigning All before
    /// any other value leaves the pages as the designer created them.
    /// </summary>
    private TabVisibilities m_TabVisibility = TabVisibilities.All;
    /// <summary>
    /// Explicitly assigned access; while null, the DiscoveryAccess getter replaces it with the
    /// ambient instance.
    /// </summary>
    private IDiscoveryAccess m_DiscoveryAccess;
    /// <summary>
    /// The LicenseClient setter keeps the LicenseChanged subscription attached to whatever instance
    /// is stored here.
    /// </summary>
    private ILicenseClient m_LicenseClient;
    /// <summary>
    /// Last filter string pushed to every grid info by the OrgUnitFilter setter.
    /// </summary>
    private string m_OrgUnitFilter;

    private IContainer components;
    private ImageList m_ImageList;
    private TabControlAdv m_TabControlAdv;
    private TabPageAdv m_TabPageAdvInstrumentControllers;
    private TabPageAdv m_TabPageAdvDataServers;
    private TabPageAdv m_TabPageAdvInstruments;
    private GridGroupingControl m_GridInstruments;
    private GridGroupingControl m_GridInstrumentControllers;
    private GridGroupingControl m_GridDataServers;
    private PictureBox m_PictureBox;
    private TabPageAdv m_TabPageAdvDataVaults;
    private GridGroupingControl m_GridDataVaults;
    private TabPageAdv m_TabPageAdvConsoles;
    private GridGroupingControl m_GridConsoles;
    private ContextMenuStrip m_ContextMenu;
    private System.Windows.Forms.Timer m_Timer;
    private TabPageAdv m_TabPageAllResources;
    private GridGroupingControl m_GridAllResources;
    private TabPageAdv m_TabPageComputers;
    private GridGroupingControl m_GridComputers;
    private GridGroupingControl m_GridPrinters;
    private ToolStripMenuItem m_MenuItemManageDataVaults;
    private ToolStripMenuItem m_MenuItemDataVaultProperties;
    private ToolStripMenuItem m_MenuItemRemove;
    private ToolStripMenuItem m_MenuItemConvertToDataVaults;
    private ToolStripMenuItem m_MenuItemConvertToXvaults;
    private ToolStripMenuItem m_MenuItemConfigureInstrument;
    private ToolStripMenuItem m_MenuItemConfigureInstrumentController;
    private ToolStripMenuItem m_MenuItemManageMaintenanceWindow;
    private ToolStripMenuItem m_MenuItemShowRawServiceData;
    private ToolStripMenuItem m_MenuItemShowInstrumentConfigurationAuditTrail;
    private ToolStripMenuItem m_MenuItemShowDataVaultManagerAuditTrail;
    private ToolStripMenuItem m_MenuItemShowStationAuditTrail;
    private TabPageAdv m_TabPageAdvUpdaters;
    private GridGroupingControl m_GridUpdaters;
    private ToolStripMenuItem m_MenuItemUpdaterRepository;
    private TabPageAdv m_TabPageAdvPrintServers;
    private GridGroupingControl m_GridPrintServers;
    private TabPageAdv m_TabPageAdvPrinters;
    private ToolStripMenuItem m_MenuItemAddPrinter;
    private ToolStripMenuItem m_MenuItemEditPrinter;

    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    public DiscoveryManager()
    {
      // Must run first, because the tab pages whose images are set below are created inside it.
      InitializeComponent();

      // initialize images
      m_TabPageAdvInstruments.Image =
          Resources.Instrument.ToBitmap();
      m_TabPageAdvInstrumentControllers.Image =
          Resources.InstrumentController.ToBitmap();
      m_TabPageAdvDataVaults.Image =
          Resources.Data.ToBitmap();
      m_TabPageAdvDataServers.Image =
          Resources.DataServer.ToBitmap();
      m_TabPageAdvConsoles.Image =
          Resources.Console.ToBitmap();
      m_TabPageAllResources.Image =
          Resources.AllResources.ToBitmap();
      m_TabPageComputers.Image =
          Resources.Computer.ToBitmap();
      m_TabPageAdvUpdaters.Image =
          Resources.Updater.ToBitmap();
      // The print server and printer pages share the Print_32x32 resource as is, while the other
      // pages convert their resource with ToBitmap.
      m_TabPageAdvPrintServers.Image =
          Resources.Print_32x32;
      m_TabPageAdvPrinters.Image =
          Resources.Print_32x32;
    }

    #region Public Events

    /// <summary>
    /// An event raised when data was saved successfully.
    /// </summary>
    /// <remarks>Must be called from within the GUI context</remarks>
    public event EventHandler DataUpdated
    {
      add
      {
        // Subscriptions are kept in the EventManager rather than in a plain delegate field;
        // removal goes through the same instance.
        m_DataUpdated.Add(value);
      }
      remove
      {
        m_DataUpdated.Remove(value);
      }
    }

    /// <summary>
    /// An event raised when the selection has changed in the discovery manager.
    /// </summary>
    /// <remarks>Must be called from within the GUI context</remarks>
    public event EventHandler SelectionChanged
    {
      add
      {
        m_SelectionChanged.Add(value);
      }
      remove
      {
        m_SelectionChanged.Remove(value);
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// A value indicating whether we are currently updating resource data.
    /// </summary>
    public bool Offline
    {
      get
      {
        return m_Offline;
      }
      set
      {
        // Assigning the current value again is a no-op, so callers may set this freely.
        if ( value != m_Offline )
        {
          m_Offline = value;
          // The picture box is the offline indicator and is visible exactly while Offline is true.
          m_PictureBox.Visible = m_Offline;
        }
      }
    }

    /// <summary>
    /// Gets the visibility setting for the tabs/pages in this DM.
    /// </summary>
    public TabVisibilities TabVisibility
    {
      get
      {
        return m_TabVisibility;
      }
      set
      {
        if ( value != m_TabVisibility )
        {
          m_TabVisibility = value;

          // Each page reads its own flag; for example, a value of Instrument | Printer shows only
          // those two pages and hides the other eight.
          m_TabPageAdvInstruments.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.Instrument );
          m_TabPageAdvDataVaults.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.DataVault );
          m_TabPageAdvInstrumentControllers.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.InstrumentController );
          m_TabPageAdvDataServers.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.DataServer );
          m_TabPageAdvConsoles.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.Console );
          m_TabPageAllResources.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.AllResources );
          m_TabPageComputers.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.Computers );
          m_TabPageAdvUpdaters.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.Updater );
          m_TabPageAdvPrintServers.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.PrintServer );
          m_TabPageAdvPrinters.TabVisible = FastHasFlag ( m_TabVisibility, TabVisibilities.Printer );
        }
      }
    }

    private static bool FastHasFlag ( TabVisibilities value, TabVisibilities flag )
    {
      // Bitwise test with the same meaning as Enum.HasFlag: true only when every bit of flag is
      // set in value, so a flag made of several bits needs all of them, and a zero flag always
      // yields true.
      return ( value & flag ) == flag;
    }

    #region LicenseClient

    private ILicenseClient LicenseClient
    {
      get
      {
        return m_LicenseClient;
      }
      set
      {
        if ( value != m_LicenseClient )
        {
          // Detach from the old client first, so a replaced client no longer calls
          // OnLicenseClientLicenseChanged on this control.
          if ( m_LicenseClient != null )
          {
            m_LicenseClient.LicenseChanged -= OnLicenseClientLicenseChanged;
          }

          m_LicenseClient = value;

          // Null is accepted and simply leaves the control without a license subscription.
          if ( m_LicenseClient != null )
          {
            m_LicenseClient.LicenseChanged += OnLicenseClientLicenseChanged;
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Gets or sets the <see cref="IDiscoveryAccess"/> used.
    /// </summary>
    /// <value>The <see cref="IDiscoveryAccess"/>.</value>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IDiscoveryAccess DiscoveryAccess
    {
      get
      {
        // The first read with nothing assigned takes the ambient instance and calls
        // Initialize(true) on it. Later reads return the cached reference, and assigning null
        // makes the next read fall back to the ambient instance again.
        if ( m_DiscoveryAccess == null )
        {
          // nothing explicitly set? use the ambient version
          m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
          m_DiscoveryAccess.Initialize ( true );
        }

        return m_DiscoveryAccess;
      }
      set
      {
        // Assigning does not call Initialize, and grid infos that were already built keep the
        // access they were constructed with, because the list is not recreated here.
        m_DiscoveryAccess = value;
      }
    }

    private List<DiscoveryGridInfo> GridInfoList
    {
      get
      {
        // Locking makes sure that only one caller builds the list, so the handlers below are never
        // attached twice to two different lists.
        lock ( m_DataUpdated )
        {
          if ( m_GridInfo == null )
          {
            // Attention: The container has to be initialized before any data is loaded
            m_GridInfo = new List<DiscoveryGridInfo> 
            {
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.Instrument, m_GridInstruments, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.InstrumentController, m_GridInstrumentControllers, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.DataServer, m_GridDataServers, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.DataVault, m_GridDataVaults, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.Console, m_GridConsoles, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.AllResources, m_GridAllResources, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.Computers, m_GridComputers, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.Updater, m_GridUpdaters, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.PrintServer, m_GridPrintServers, UpdateOffline ),
              new DiscoveryGridInfo ( DiscoveryAccess, TabVisibilities.Printer, m_GridPrinters, UpdateOffline ),
            };

            // Every grid info gets the shared image list, and every one reports loading and
            // selection changes to the same handlers on this control.
            m_GridInfo.ForEach ( item =>
                {
                  item.ImageList = m_ImageList;
                  item.GridLoaded += OnGridLoaded;
                  item.GridSelectedRecordsChanged += OnGridSelectedRecordsChanged;
                } );
          }
        }

        // Returned outside the lock; every caller receives the same list instance.
        return m_GridInfo;
      }
    }

    private GridGroupingControl CurrentGrid
    {
      get
      {
        // Maps the selected tab page to its grid. It returns null when the selected tab is none of
        // the ten known pages, and callers compare that null against specific grids.
        if ( m_TabControlAdv.SelectedTab == m_TabPageAdvDataServers )
        {
          return m_GridDataServers;
        }

        if ( m_TabControlAdv.SelectedTab == m_TabPageAdvInstruments )
        {
          return m_GridInstruments;
        }

        else if ( m_TabControlAdv.SelectedTab == m_TabPageAdvInstrumentControllers )
        {
          return m_GridInstrumentControllers;
        }

        else if ( m_TabControlAdv.SelectedTab == m_TabPageAdvDataVaults )
        {
          return m_GridDataVaults;
        }

        else if ( m_TabControlAdv.SelectedTab == m_TabPageAdvConsoles )
        {
          return m_GridConsoles;
        }

        else if ( m_TabControlAdv.SelectedTab == m_TabPageAllResources )
        {
          return m_GridAllResources;
        }

        else if ( m_TabControlAdv.SelectedTab == m_TabPageComputers )
        {
          return m_GridComputers;
        }
        else if ( m_TabControlAdv.SelectedTab == m_TabPageAdvUpdaters )
        {
          return m_GridUpdaters;
        }
        else if ( m_TabControlAdv.SelectedTab == m_TabPageAdvPrintServers )
        {
          return m_GridPrintServers;
        }
        else if ( m_TabControlAdv.SelectedTab == m_TabPageAdvPrinters )
        {
          return m_GridPrinters;
        }
        // With a null result, IsActionVisible still shows RemoveResource, because null differs
        // from the computers grid. It also shows ShowRawResourceData in service mode, but hides
        // GenerateReport.
        return null;
      }
    }

    /// <summary>
    /// This method returns true if the specified control is hosted inside the
    /// design time environment or not.
    /// </summary>
    /// <param name="control">The control within the design time environment.</param>
    private static bool IsControlDesignerHosted ( Control control )
    {
      // Walks up the parent chain and returns true as soon as any ancestor's site is in design
      // mode, so a control nested inside a designed form also counts as hosted; the loop ends at
      // the top-level control, whose Parent is null.
      while ( control != null )
      {
        if ( control.Site != null && control.Site.DesignMode )
        {
          return true;
        }

        control = control.Parent;
      }
      return false;
    }

    /// <summary>
    /// This criteria returns true if the current component is hosted inside the
    /// design time environment or not.
    /// </summary>
    private bool IsDesignerHosted
    {
      get
      {
        return IsControlDesignerHosted ( this );
      }
    }

    /// <summary>
    /// A value determining whether a save operation is required.
    /// </summary>
    public bool HasPendingUserModifications
    {
      get
      {
        // True as soon as one grid reports pending edits; reading this also forces the grid info
        // list to be built.
        return GridInfoList.Any ( info => info.HasPendingUserModifications );
      }
    }

    public string OrgUnitFilter
    {
      get
      {
        return m_OrgUnitFilter;
      }
      set
      {
        // Only a changed value is propagated, and every grid info receives the same string,
        // including null.
        if ( value != m_OrgUnitFilter )
        {
          m_OrgUnitFilter = value;

          // re-apply on all grids
          GridInfoList.ForEach ( info => info.OrgUnitFilter = m_OrgUnitFilter );
        }
      }
    }

    /// <summary>
    /// A value determining whether removal of selected resources is possible.
    /// </summary>
    public bool CanRemoveSelectedItems
    {
      get
      {
        var selectedServices = SelectedServices ( CurrentGrid );
        // An empty selection returns false at once, without working out a service type or asking
        // RemoveAllowed.
        if ( selectedServices.Any() )
        {
          // may remove mixed entries for "all" case
          ServiceType currentServiceType = GetServiceType ( CurrentGrid, selectedServices );
          // Removal also requires the control to be online; while Offline is true, the answer is
          // false whatever is selected.
          return ( Offline == false && RemoveAllowed ( currentServiceType, selectedServices ) );
        }

        return false;
      }
    }

    #endregion

    #region Methods

    /// <summary>Determines whether the specified action item is visible based on DM's current state.</summary>
    /// <param name="action">The action item to check.</param>
    /// <returns>Returns if the specified action item is visible</returns>
    public bool IsActionVisible ( SupportedAction action )
    {
      // A disposed control reports every action as hidden, and IsActionEnabled and ExecuteAction
      // follow the same guard.
      if ( IsDisposed )
      {
        return false;
      }

      // Read once, so every comparison in the switch sees the same grid even if the tab changes in
      // between.
      GridGroupingControl currentGrid = CurrentGrid;
      switch ( action )
      {
        case SupportedAction.ConfigureInstrument:
          return currentGrid == m_GridInstruments || currentGrid == m_GridAllResources;
        case SupportedAction.ConfigureInstrumentController:
          return currentGrid == m_GridInstrumentControllers || currentGrid == m_GridAllResources || currentGrid == m_GridComputers;
        case SupportedAction.ShowInstrumentConfigurationAuditTrail:
          return currentGrid == m_GridInstrumentControllers || currentGrid == m_GridInstruments || currentGrid == m_GridAllResources || currentGrid == m_GridComputers;
        case SupportedAction.ManageDataVaults:
        case SupportedAction.ShowDataVaultManagerAuditTrail:
          return currentGrid == m_GridDataServers || currentGrid == m_GridDataVaults || currentGrid == m_GridAllResources || currentGrid == m_GridComputers;
        case SupportedAction.ManageComputerActivity:
          return currentGrid == m_GridComputers;
        case SupportedAction.ShowVaultProperties:
          return currentGrid == m_GridDataVaults || currentGrid == m_GridAllResources;
        case SupportedAction.ConvertToControllerVault:
        case SupportedAction.ConvertToDataVault:
          // Vault conversions appear only in service mode and only on the data vaults tab, not on
          // the all-resources or computers tabs.
          return UserProfiles.ServiceMode && currentGrid == m_GridDataVaults;
        case SupportedAction.ShowRawResourceData:
          // In service mode, raw data is offered on every tab except all resources and computers,
          // including when no known tab is selected.
          return UserProfiles.ServiceMode && currentGrid != m_GridAllResources && currentGrid != m_GridComputers;
        case SupportedAction.RemoveResource:
          return currentGrid != m_GridComputers;
        case SupportedAction.GenerateReport:
          return currentGrid != null;
        case SupportedAction.SaveChanges:
        case SupportedAction.RollbackChanges:
        case SupportedAction.ShowDiscoveryAuditTrail:
        case SupportedAction.ShowStationAuditTrail:
          // These four actions are visible on every tab, whatever the selection.
          return true;
        case SupportedAction.ManageUpdaterRepository:
          return currentGrid == m_GridUpdaters || currentGrid == m_GridComputers || currentGrid == m_GridAllResources;
        case SupportedAction.CreateImportUpdaterPackage:
          return currentGrid == m_GridUpdaters || currentGrid == m_GridComputers;
        case SupportedAction.AddPrinter:
          return currentGrid == m_GridAllResources;
        case SupportedAction.EditPrinter:
          return currentGrid == m_GridAllResources || currentGrid == m_GridPrinters;
        // Any action not listed above is hidden.
        default:
          return false;
      }
    }

    /// <summary>Determines whether the specified action item is enabled</summary>
    /// <param name="action">The action item to check.</param>
    /// <returns>A value indicating if the specified action item is enabled.</returns>
    public bool IsActionEnabled ( SupportedAction action )
    {
      // Enabled implies visible, so each case below only adds its own conditions on top of the tab
      // check; for example, ConfigureInstrument on the consoles tab is false before the instrument
      // selection is even looked at.
      if ( IsDisposed || !IsActionVisible ( action ) )
      {
        return false;
      }

      switch ( action )
      {
        case SupportedAction.ConfigureInstrument:
          return SingleSelectedInstrument != null;
        case SupportedAction.ConfigureInstrumentController:
          return SingleSelectedInstrumentController != null;
        case SupportedAction.ManageDataVaults:
          // The data vault manager depends on the SingleSelectedDataServer value, not on any
          // console property.
          var selectedConsole = SingleSelectedDataServer;
          return !( null == selectedConsole );
        case SupportedAction.ManageComputerActivity:
          // Needs the computers tab, at least one selected computer and the
          // ManageMaintenanceWindow privilege; the tab test repeats what visibility already
          // required.
          return CurrentGrid == m_GridComputers && SelectedComputers ( m_GridComputers ).Any() && LogonData.HasPrivilege ( "ManageMaintenanceWindow" );
        case SupportedAction.ShowVaultProperties:
          var selectedDataVault = SingleSelectedDataVault;
          return !( null == selectedDataVault );
        case SupportedAction.ConvertToControllerVault:
          // Only a DataVaultData that is not yet an Xvault can be converted; any other selected
          // vault type fails the cast and disables the action.
          var dataVault = SingleSelectedDataVault as DataVaultData;
          return ( dataVault != null ) && !dataVault.IsXvault;
        case SupportedAction.ConvertToDataVault:
          // The mirror of the case above: only a DataVaultData that already is an Xvault can be
          // converted back.
          var xvault = SingleSelectedDataVault as DataVaultData;
          return ( xvault != null ) && xvault.IsXvault;
        case SupportedAction.ShowRawResourceData:
        case SupportedAction.ShowDiscoveryAuditTrail:
          // Once visible, these two actions are always enabled.
          return true;
        case SupportedAction.RemoveResource:
          return CanRemoveSelectedItems;
        case SupportedAction.SaveChanges:
        case SupportedAction.RollbackChanges:
          // Save and rollback need pending edits, while report generation needs none, so a report
          // is never produced from unsaved changes.
          return HasPendingUserModifications;
        case SupportedAction.GenerateReport:
          return !HasPendingUserModifications;
        case SupportedAction.ShowInstrumentConfigurationAuditTrail:
          return ( SingleSelectedInstrument != null || null != SingleSelectedInstrumentController );
        case SupportedAction.ShowDataVaultManagerAuditTrail:
          return ( SingleSelectedDataServer != null || null != SingleSelectedDataVault );
        case SupportedAction.ShowStationAuditTrail:
          // Enabled when any one of the eight single-selection properties yields a resource;
          // evaluation stops at the first one that is not null.
          return ( SingleSelectedConsole != null || SingleSelectedDataServer != null ||
            SingleSelectedDataVault != null || SingleSelectedInstrument != null ||
            SingleSelectedInstrumentController != null || SingleSelectedComputer != null ||
            SingleSelectedPrintService != null || null != SingleSelectedPrinter );
        case SupportedAction.ManageUpdaterRepository:
          // Needs both a single selected updater service and the repository privilege; either one
          // alone leaves the action disabled.
          return ( SingleSelectedUpdaterService != null && LogonData.HasPrivilege ( "ManageUpdaterServiceAndRepository" ) );
        case SupportedAction.CreateImportUpdaterPackage:
          // Besides the privilege, the computer's default org unit must pass IsVisibleOrgUnit; the
          // current selection plays no part.
          return ( LogonData.HasPrivilege ( "ManageUpdaterServiceAndRepository" ) && IsVisibleOrgUnit(LogonData.ComputerDefaultOrgUnit) );
        case SupportedAction.AddPrinter:
          var printerServer = SingleSelectedPrintService;
          // Adding a printer requires a single selected print service that is online; an offline
          // server disables the action.
          return ( printerServer != null && printerServer.Online );
        case SupportedAction.EditPrinter:
          var printer = SingleSelectedPrinter;
          // Editing requires the selected printer itself to be online.
          return ( printer != null && printer.Online );
        default:
          return false;
      }
    }

    /// <summary>Executes the requested action item</summary>
    /// <param name="action">The action item requested</param>
    public void ExecuteAction ( SupportedAction action )
    {
      // Only disposal is checked here; visibility and enabled state are not re-evaluated, so
      // callers decide whether to invoke an action at all.
      if ( IsDisposed )
      {
        return;
      }

      // An action without a case below falls through the switch and does nothing.
      switch ( action )
      {
        case SupportedAction.ConfigureInstrument:
          ConfigureInstrument();
          break;
        case SupportedAction.ConfigureInstrumentController:
          ConfigureInstrumentController();
          break;
        case SupportedAction.ManageDataVaults:
          ManageDataVaults();
          break;
        case SupportedAction.ManageComputerActivity:
          ManageMaintenanceWindow();
          break;
        case SupportedAction.ShowVaultProperties:
          ShowVaultProperties();
          break;
        case SupportedAction.ConvertToControllerVault:
          ConvertToControllerVault();
          break;
        case SupportedAction.ConvertToDataVault:
          ConvertToDataVault();
          break;
        case SupportedAction.ShowRawResourceData:
          ShowRawResourceData();
          break;
        case SupportedAction.RemoveResource:
          RemoveSelectedItems();
          break;
        case SupportedAction.SaveChanges:
          Apply ( true );
          break;
        case SupportedAction.RollbackChanges:
          Reset();
          break;
        case SupportedAction.GenerateReport:
          GenerateReport();
          break;
        case SupportedAction.ShowDiscoveryAuditTrail:
          ShowDiscoveryAuditTrail();
          break;        
        case SupportedAction.ShowInstrumentConfigurationAuditTrail:
          ShowInstrumentConfigurationAuditTrail();
          break;
        case SupportedAction.ShowStationAuditTrail:
          ShowStationAuditTrail();
          break;
        case SupportedAction.ShowDataVaultManagerAuditTrail:
          ShowDataVaultManagerAuditTrail();
          break;
        case SupportedAction.ManageUpdaterRepository:
          ManageUpdaterRepository();
          break;
        case SupportedAction.CreateImportUpdaterPackage:
          CreateImportUpdaterPackage();
          break;
        case SupportedAction.AddPrinter:
          AddPrinter();
          break;
        case SupportedAction.EditPrinter:
          EditPrinter();
          break;
      }
    }

    #endregion 
  }
}
