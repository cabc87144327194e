/*
 * Holds the state of a user control that shows one instrument through tabs of panel sets, a queue,
 * an audit log, a connection view and extract plots. Storage providers, the discovery client, the
 * panel set cache and several panel items are created on first use and then kept. Each panel set
 * property moves its ListChanged subscription from the old set to the new one and clears the
 * matching table layout or tabs, so at most one set per slot is wired to a handler. The Instrument
 * setter moves the instrument event subscriptions and the extract data to the new instrument, and
 * pushes it into the message bar, baseline preferences and log control. Panel set lookups go
 * through PanelSetCache keyed by the current Instrument, so Instrument should be set before those
 * lookups are used.
 */
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces.Storage;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
namespace Mivotor.Chromeleon.InstrumentViews
{
 /// <summary>
 /// Represents a user control containing the Chromeleon instrument views.
 /// </summary>
 public partial class InstrumentView : UserControl
 {
  private static bool? m_AutoscaleRequired;

  private InstrumentMultiMessageBarController m_MultiMessageBarLocalController;
  private IConsoleEnvironment m_ConsoleEnvironment;
  private Uri m_InstrumentUri;
  private IInstrumentAccess m_InstrumentAccess;
  private IInstrument m_Instrument;
  private IPanelSet m_CurrentPanelSet;
  private PanelSetCache m_PanelSetCache;
  private IPanelSet m_ActivePanelSet;
  private IPanelItem m_StartupPlotPanelItem;
  private OnlineInstrumentLogView m_StartupLogView;
  private IPanelItem m_StartupGeneralPanelItem;
  private bool m_Disposed;
  private IPanelSet m_EquilibrationPanelSet;
  private IPanelSet m_StatusPanelSet;
  private bool m_PendingEquilibrationTabChanges;
  private bool m_PendingStatusTabChanges;
  private IDiscoveryAccess m_DiscoveryAccess;
  private IPanelSet m_HomePanelSet;
  private bool m_PendingHomeTabChanges;
  private IPanelItem m_HomePlotPanelItem;
  private IPanelItem m_HomeGeneralPanelItem;
  private IStorageManagerProvider m_PanelStorageManagerProvider;
  private IStorageManagerProvider m_PanelSetStorageManagerProvider;
  private readonly string m_ButtonMonitorBaselineOriginalText;
  private readonly MonitorBaselinePreferences m_MonitorBaselinePreferences;
  private string m_OverlayName;

  private IContainer components;
  private ToolStripClickThrough m_ToolStripInstrumentView;
  private ToolStripSplitButton m_ButtonMonitorBaseline;
  private ToolStripButton m_ButtonCommand;
  private ToolStripButton m_ButtonNewWindow;
  private IgnoreExceptionsTabControlAdv m_TabInstrumentView;
  private TabPageAdv m_TabPageQueueView;
  private ContextMenuStrip m_ContextMenuPanelTabs;
  private ToolStripMenuItem m_MenuItemAddPanels;
  private ToolStripMenuItem m_MenuItemDesignPanel;
  private ToolStripDropDownButton m_DropDownButtonPanelSets;
  private ToolStripSeparator toolStripMenuItem1;
  private ToolStripMenuItem m_MenuItemOpenNewWindow;
  private ToolStripMenuItem m_MenuItemManagePanels;
  private ToolStripMenuItem m_MenuItemRemovePanel;
  private QueueViewExtended m_QueueView;
  private TabPageAdv m_TabPageAuditView;
  private InstrumentLogControl m_InstrumentLogControl;
  private InstrumentConnectionControl m_ConnectionControl;
  private Label m_LabelNoSelection;
  private Label m_LabelToolStripBottomBorder;
  private Label m_LabelToolStripTopBorder;
  private Label m_LabelToolStripLeftBorder;
  private Panel m_PanelLoadProgress;
  private Label m_LabelPanelNotFound;
  private TabPageAdv m_TabPageConnectionView;
  private ToolStripButton m_ButtonTakeOverControl;
  private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
  private ToolStripSeparator toolStripMenuItem2;
  private ToolStripMenuItem m_MenuItemMoveTabLeft;
  private ToolStripMenuItem m_MenuItemMoveTabRight;
  private TabPageAdv m_TabPageEquilibration;
  private TableLayoutPanel m_TableLayoutEquilibration;
  private ToolStripDropDownButton m_ButtonSmartStartup;
  private ToolStripMenuItem m_MenuItemQueueSmartStartup;
  private ToolStripMenuItem m_MenuItemInstrumentMethodSmartStartup;
  private ToolStripMenuItem m_MenuItemSmartShutdown;
  private ToolStripMenuItem m_MenuItemSmartStandby;
  private ToolStripButton m_ButtonStopStartup;
  private ToolStripButton m_ButtonStopShutdown;
  private MessageBar m_InstrumentMessageBar;
  private Label m_LabelLoadProgress;
  private ToolStripDropDownButton m_ButtonEworkflow;
  private ToolStripSeparator toolStripSeparator1;
  private ToolStripSeparator toolStripSeparator2;
  private ToolStripButton m_ButtonReleaseControl;
  private TabPageAdv m_TabPageHome;
  private TableLayoutPanel m_TableLayoutHomeTop;
  private ToolStripMenuItem m_MonitorBaselineStopMenu;
  private ToolStripMenuItem m_MonitorBaselineStopAndSaveMenu;
  private ToolStripMenuItem m_MonitorBaselineStopAndSaveAsMenu;
  private ToolStripSeparator m_MonitorBaselineMenuSeperator2;
  private ToolStripMenuItem m_MonitorBaselinePreferencesMenu;
  private ToolStripMenuItem m_MonitorBaselineStartMenu;
  private ToolStripSeparator m_MonitorBaselineMenuSeperator1;
  private MessageBar m_MessageBarLocal;
  private TabPageAdv m_TabPageFilterView;
  private OnlineExtractsView m_OnlineExtractsView;
  private TabPageAdv m_TabPageStatus;
  private TableLayoutPanel m_TableLayoutMini;
  private ToolStripDropDownButton m_ButtonConsumables;
  private ToolStripMenuItem m_MenuItemCheck;
  private ToolStripSeparator m_SeparatorConsumables;
  private ToolStripDropDownButton m_ButtonTroubleshooting;
  private ToolStripMenuItem m_MenuItemTroubleshoot;
  private ToolStripSeparator m_SeparatorTroubleshooting;
  private ToolStripMenuItem m_MenuItemDiagnosticsSequence;
  private ToolStripMenuItem m_MenuItemCleanupProfile;

  public static string QueueTabName
  {
   // The string is the name of the m_TabPageQueueView field, not a display caption, so it matches
   // the tab page's control name.
   get { return "m_TabPageQueueView"; }
  }

  public static string AuditTabName
  {
   // Matches the name of the m_TabPageAuditView field in the same way.
   get { return "m_TabPageAuditView"; }
  }

  private static CmConfigurationDictionary<Uri, string> PreferredPanels
  {
   // Static, so every instance shares one dictionary from instrument Uri to a string; each access
   // reads through m_PreferredPanels.Value.
   get { return m_PreferredPanels.Value; }
  }

  private IDiscoveryAccess DiscoveryAccess
  {
   get
   {
    // Each InstrumentView fetches the shared Instance and calls Initialize(true) on its own first
    // access; later accesses reuse the cached reference without initializing again.
    if (m_DiscoveryAccess == null)
    {
     m_DiscoveryAccess = Discovery.Client.DiscoveryAccess.Instance;
     m_DiscoveryAccess.Initialize(true);
    }
    return m_DiscoveryAccess;
   }
  }

  private IStorageManagerProvider PanelStorageManagerProvider
  {
   get
   {
    // Built from DiscoveryAccess on first read; assigning null through the setter makes the next
    // read build a fresh provider.
    if (m_PanelStorageManagerProvider == null)
    {
     m_PanelStorageManagerProvider = new PanelStorageManagerProvider(DiscoveryAccess);
    }
    return m_PanelStorageManagerProvider;
   }
   set { m_PanelStorageManagerProvider = value; }
  }

  private IStorageManagerProvider PanelSetStorageManagerProvider
  {
   get
   {
    if (m_PanelSetStorageManagerProvider == null)
    {
     m_PanelSetStorageManagerProvider = new PanelSetStorageManagerProvider(DiscoveryAccess);
    }
    return m_PanelSetStorageManagerProvider;
   }
   set
   {
    // The comparison only skips an identical assignment, so this behaves like a plain store; null
    // again causes a rebuild on the next read.
    if (value != m_PanelSetStorageManagerProvider)
    {
     m_PanelSetStorageManagerProvider = value;
    }
   }
  }

  private PanelSetCache PanelSetCache
  {
   get
   {
    // The cache captures the two providers current at its first use; replacing either provider
    // afterwards does not reach a cache that already exists.
    if (m_PanelSetCache == null)
    {
     m_PanelSetCache = new PanelSetCache(PanelSetStorageManagerProvider, PanelStorageManagerProvider);
    }
    return m_PanelSetCache;
   }
  }

  private IPanelSet HomePanelSet
  {
   get { return m_HomePanelSet; }
   set
   {
    if (value != m_HomePanelSet)
    {
     // Tears down the old set only: unsubscribes, clears layout styles, detaches the tab while its
     // controls are still present, then disposes every child except ControlPanel instances, which
     // are only removed. Nothing for the new set is built here; only its ListChanged handler is
     // attached.
     if (m_HomePanelSet != null)
     {
      m_HomePanelSet.PanelItems.ListChanged -= OnHomePanelItemsChanged;
      m_TableLayoutHomeTop.SuspendLayout();
      m_TableLayoutHomeTop.RowStyles.Clear();
      m_TableLayoutHomeTop.ColumnStyles.Clear();
      DetachHomeTab(m_HomePanelSet);
      // ToList takes a snapshot because disposing a control removes it from its parent's Controls
      // collection, which would break a live enumeration.
      foreach (Control control in m_TableLayoutHomeTop.Controls.Cast<Control>().ToList())
      {
       if (!(control is ControlPanel))
       {
        control.Dispose();
       }
      }
      m_TableLayoutHomeTop.Controls.Clear();
      // false skips an immediate layout pass on the now empty table.
      m_TableLayoutHomeTop.ResumeLayout(false);
     }
     m_HomePanelSet = value;
     if (m_HomePanelSet != null)
     {
      m_HomePanelSet.PanelItems.ListChanged += OnHomePanelItemsChanged;
     }
    }
   }
  }

  private IPanelSet EquilibrationPanelSet
  {
   get { return m_EquilibrationPanelSet; }
   set
   {
    if (value != m_EquilibrationPanelSet)
    {
     if (m_EquilibrationPanelSet != null)
     {
      m_EquilibrationPanelSet.PanelItems.ListChanged -= OnEquilibrationPanelItemsChanged;
      m_TableLayoutEquilibration.SuspendLayout();
      // Unlike the home tab, controls are removed before DetachEquilibrationTab runs, and none of
      // them are disposed here.
      m_TableLayoutEquilibration.Controls.Clear();
      m_TableLayoutEquilibration.RowStyles.Clear();
      m_TableLayoutEquilibration.ColumnStyles.Clear();
      DetachEquilibrationTab(m_EquilibrationPanelSet);
      m_TableLayoutEquilibration.ResumeLayout(false);
     }
     m_EquilibrationPanelSet = value;
     if (m_EquilibrationPanelSet != null)
     {
      m_EquilibrationPanelSet.PanelItems.ListChanged += OnEquilibrationPanelItemsChanged;
     }
    }
   }
  }

  private IPanelSet StatusSet
  {
   get { return m_StatusPanelSet; }
   set
   {
    if (value != m_StatusPanelSet)
    {
     if (m_StatusPanelSet != null)
     {
      m_StatusPanelSet.PanelItems.ListChanged -= OnStatusPanelItemsChanged;
      m_TableLayoutMini.SuspendLayout();
      // Same teardown order as the equilibration tab: controls removed without disposal, styles
      // cleared, then the tab detached.
      m_TableLayoutMini.Controls.Clear();
      m_TableLayoutMini.RowStyles.Clear();
      m_TableLayoutMini.ColumnStyles.Clear();
      DetachStatusTab(m_StatusPanelSet);
      m_TableLayoutMini.ResumeLayout(false);
     }
     m_StatusPanelSet = value;
     if (m_StatusPanelSet != null)
     {
      m_StatusPanelSet.PanelItems.ListChanged += OnStatusPanelItemsChanged;
     }
    }
   }
  }

  private OnlineInstrumentLogView StartupLogView
  {
   get
   {
    if (m_StartupLogView == null)
    {
     m_StartupLogView = new OnlineInstrumentLogView();
    }
    return m_StartupLogView;
   }
  }

  private IPanelItem HomePlotPanelItem
  {
   get
   {
    // Loaded by fixed name from the default storage manager; if the load returns null the field
    // stays null and the next read tries again.
    if (m_HomePlotPanelItem == null)
    {
     m_HomePlotPanelItem = PanelStorage.LoadPanelItem(PanelStorageManager.Default, "HomePlot");
    }
    return m_HomePlotPanelItem;
   }
  }

  private IPanelItem HomeGeneralPanelItem
  {
   get
   {
    // Same lazy load as the home plot item, under the name "HomeGeneral".
    if (m_HomeGeneralPanelItem == null)
    {
     m_HomeGeneralPanelItem = PanelStorage.LoadPanelItem(PanelStorageManager.Default, "HomeGeneral");
    }
    return m_HomeGeneralPanelItem;
   }
  }

  private IPanelItem StartupPlotPanelItem
  {
   get
   {
    if (m_StartupPlotPanelItem == null)
    {
     // The startup items use their own names ("PlotOnly", "Startup_General"), separate from the
     // home items.
     m_StartupPlotPanelItem = PanelStorage.LoadPanelItem(PanelStorageManager.Default, "PlotOnly");
    }
    return m_StartupPlotPanelItem;
   }
  }

  private IPanelItem StartupGeneralPanelItem
  {
   get
   {
    if (m_StartupGeneralPanelItem == null)
    {
     m_StartupGeneralPanelItem = PanelStorage.LoadPanelItem(PanelStorageManager.Default, "Startup_General");
    }
    return m_StartupGeneralPanelItem;
   }
  }

  private IPanelSet ActivePanelSet
  {
   get { return m_ActivePanelSet; }
   set
   {
    if (value != m_ActivePanelSet)
    {
     // The old set's tabs are removed and its handler detached before the new set is stored, so no
     // event from the old list reaches OnPanelItemsChanged afterwards.
     if (m_ActivePanelSet != null)
     {
      m_ActivePanelSet.PanelItems.ListChanged -= OnPanelItemsChanged;
      RemoveControlPanelTabs();
     }
     m_ActivePanelSet = value;
     if (m_ActivePanelSet != null)
     {
      // Fixed sets keep their own panel provider; only other sets are pointed at this view's panel
      // storage provider.
      if (!PanelStorage.IsFixed(m_ActivePanelSet))
      {
       m_ActivePanelSet.PanelProvider = PanelStorageManagerProvider;
      }
      // Tabs are built before subscribing, so only later edits of the item list reach
      // OnPanelItemsChanged.
      CreateControlPanelTabs(m_ActivePanelSet);
      m_ActivePanelSet.PanelItems.ListChanged += OnPanelItemsChanged;
     }
    }
   }
  }

  private IPanelSet AutogeneratedPanelSet
  {
   get
   {
    // With no instrument there is nothing to key the cache on, so null is returned instead of
    // asking PanelSetCache.
    if (Instrument == null)
    {
     return null;
    }
    return PanelSetCache.GetAutogeneratedPanelSet(Instrument);
   }
  }

  private static string AutogeneratedPanelSetName
  {
   get { return UserInterface.VisualComponents.PanelManagement.AutogeneratedPanelSet.DisplayName; }
  }

  private IPanelSet InstallationPanelSet
  {
   get
   {
    if (Instrument == null)
    {
     return null;
    }
    return PanelSetCache.GetInstallationPanelSet(Instrument);
   }
  }

  private IPanelSet DiagnosticsPanelSet
  {
   get
   {
    if (Instrument == null)
    {
     return null;
    }
    return PanelSetCache.GetDiagnosticsPanelSet(Instrument);
   }
  }

  private IPanelSet TroubleshootingPanelSet
  {
   get
   {
    if (Instrument == null)
    {
     return null;
    }
    return PanelSetCache.GetTroubleshootingPanelSet(Instrument);
   }
  }

  private IPanelSet GeneralTroubleshootingPanelSet
  {
   get
   {
    if (Instrument == null)
    {
     return null;
    }
    return PanelSetCache.GetGeneralTroubleshootingPanelSet(Instrument);
   }
  }

  private List<IPanelSet> DeviceTroubleshootingPanelSets
  {
   get
   {
    // Returns a new empty list rather than null, so callers can enumerate device sets without a
    // null check; a fresh list is made on each read.
    if (Instrument == null)
    {
     return new List<IPanelSet>();
    }
    return PanelSetCache.GetDeviceTroubleshootingPanelSets(Instrument);
   }
  }

  private List<IPanelSet> DeviceDiagnosticsPanelSets
  {
   get
   {
    if (Instrument == null)
    {
     return new List<IPanelSet>();
    }
    return PanelSetCache.GetDeviceDiagnosticsPanelSets(Instrument);
   }
  }

  private IConsoleEnvironment ConsoleEnvironment
  {
   get { return m_ConsoleEnvironment; }
   set
   {
    if (value != m_ConsoleEnvironment)
    {
     // Moves the SelectedInstrumentChanged subscription so only the current environment notifies
     // this view.
     if (m_ConsoleEnvironment != null)
     {
      m_ConsoleEnvironment.SelectedInstrumentChanged -= OnSelectedInstrumentChanged;
     }
     m_ConsoleEnvironment = value;
     if (m_ConsoleEnvironment != null)
     {
      m_ConsoleEnvironment.SelectedInstrumentChanged += OnSelectedInstrumentChanged;
     }
    }
   }
  }

  private IPanelSet CurrentPanelSet
  {
   get { return m_CurrentPanelSet; }
   set
   {
    if (value != m_CurrentPanelSet)
    {
     m_CurrentPanelSet = value;
     // Only non-null sets update LastUsedPanelSetType; setting null keeps the type of the previous
     // set.
     if (m_CurrentPanelSet != null)
     {
      LastUsedPanelSetType = m_CurrentPanelSet.PanelSetType;
     }
    }
   }
  }

  /// <summary>
  /// The default tab to be activated when the user control's constructor is complete.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string DefaultTabName { get; set; }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public IInstrument Instrument
  {
   [DebuggerStepThrough]
   get { return m_Instrument; }
   set
   {
    // All steps up to the end of this block run only when the instrument actually changes; the log
    // control and the no-selection label below are updated on every assignment.
    if (m_Instrument != value)
    {
     IInstrument oldInstrument = m_Instrument;

     if (m_Instrument != null)
     {
      // The tab preference is saved for the old instrument before it is replaced; during disposal
      // this step is skipped.
      if (!m_Disposed)
       SaveTabPreference();

      m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
      m_Instrument.InjectionStarted -= OnInstrumentInjectionStarted;
      m_Instrument.InjectionEnded -= OnInstrumentInjectionEnded;
      m_Instrument.QueueItems.ListChanged -= OnQueueItemsListChanged;
      m_OnlineExtractsView.OnlineExtracts = null;
      m_OnlineExtractsView.Spectra = null;
     }

     // The connection manager is disconnected on every change, including a change from no
     // instrument to the first one.
     if (m_ConnectionManager != null)
     {
      m_ConnectionManager.Disconnect();
     }

     // Called with the old instrument, which is null on the first assignment, before m_Instrument
     // is replaced.
     MonitorBaselineHelper.InstrumentSavingDataListHideMessages(m_Instrument);

     m_Instrument = value;
     // The message bar controller and baseline preferences receive the new value even when it is
     // null.
     m_MessageBarController.Instrument = value;
     m_MonitorBaselinePreferences.Instrument = value;
     if (m_Instrument != null)
     {
      // The connection control is shown while the instrument connects (an instrument connected
      // already completes at once); one that could not be reached shows its error.
      ShowConnectionControl(m_Instrument.Connection != Progress.NotConnected);
      m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
      m_Instrument.InjectionStarted += OnInstrumentInjectionStarted;
      m_Instrument.InjectionEnded += OnInstrumentInjectionEnded;
      m_Instrument.QueueItems.ListChanged += OnQueueItemsListChanged;

      MonitorBaselineHelper.InstrumentSavingDataListShowMessages(m_Instrument);

      m_OnlineExtractsView.OnlineExtracts = m_Instrument.OnlineExtracts;
      m_OnlineExtractsView.Spectra = m_Instrument.Spectra;
     }
     // Receives the previous instrument so the overlay views can be switched from it to the one
     // now stored.
     SwitchOverlayViews(oldInstrument);
     // Called with null sender and arguments to refresh maintenance window state for the new
     // instrument.
     OnMaintenanceWindowStatusChanged(null, null);
    }

    m_InstrumentLogControl.Instrument = value;
    // The no-selection label is shown exactly when no instrument is assigned.
    m_LabelNoSelection.Visible = m_Instrument == null;
   }
  }

  /// <summary>
  /// Check if the currently assigned instrument has a valid application URI or not.
  /// </summary>
  private bool IsValidInstrument
  {
   // The null check comes first, so ApplicationUri is never read from a missing instrument.
   get { return m_Instrument != null && Instruments.Client.InstrumentUri.IsValidApplicationUri(m_Instrument.ApplicationUri); }
  }

  private IPanelSet LastUsedPanelSet
  {
   // Both get and set key on the current Instrument, so the stored set follows whichever
   // instrument is assigned when they run.
   get { return PanelSetCache.GetLastUsedPanelSet(Instrument); }
   set { PanelSetCache.SetLastUsedPanelSet(Instrument, value); }
  }
 }
}
