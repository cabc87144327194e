// The rest of InstrumentView that no file of the first commit holds, written from its callers in the other pieces
// (InstrumentView*.cs, the designer's event wiring, InstrumentViewForm and the console objects): the constructors
// and their event wiring, the connection to the instrument, the tab and toolbar visibility, the overlays, the
// menu managers and the handlers the designer names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class InstrumentView
    {
        private readonly InstrumentConnectionManager m_ConnectionManager;
        private readonly Dictionary<IInstrument, OverlayManager> m_Overlays = new Dictionary<IInstrument, OverlayManager>();
        private readonly List<TabPageAdv> m_SystemTabs = new List<TabPageAdv>();
        private readonly ToolStripMenuItemManager m_InstallationManager = new ToolStripMenuItemManager();
        private readonly ToolStripMenuItemManager m_TroubleshootingManager = new ToolStripMenuItemManager();
        private readonly ToolStripMenuItemManager m_DiagnosticsManager = new ToolStripMenuItemManager();
        private EnumSerializationAdapter<PanelSetType> m_LastUsedPanelSetType;
        private Guid m_MessageMaintenanceWindowId;
        private string m_MessageMaintenanceWindowLastText = string.Empty;
        private ToolbarVisibilityOptions m_ToolbarVisibility = ToolbarVisibilityOptions.All;
        private TabVisibilityOptions m_TabVisibility = TabVisibilityOptions.All;

        public InstrumentView()
        {
            InitializeComponent();
            m_ButtonMonitorBaselineOriginalText = m_ButtonMonitorBaseline.Text;
            m_MonitorBaselinePreferences = new MonitorBaselinePreferences();
            m_MonitorBaselinePreferences.DataChanged += OnMonitorBaselinePreferencesDataChanged;

            m_MessageBarController = new InstrumentMessageBarController(m_InstrumentMessageBar);
            m_MultiMessageBarLocalController = new InstrumentMultiMessageBarController(m_MessageBarLocal);
            m_MultiMessageBarLocalController.OnNotificationChanged += OnMultiMessageBarLocalControllerNotificationChanged;
            m_MultiMessageBarLocalController.OnLinkClicked += OnMultiMessageBarLocalControllerLinkClicked;
            m_MultiMessageBarLocalController.OnButtonClicked += OnMultiMessageBarLocalControllerButtonClicked;

            m_ConnectionManager = new InstrumentConnectionManager(components);
            m_ConnectionManager.ConnectionCompleted += OnConnectionCompleted;
            m_ConnectionControl.RetryRequested += OnRetryRequested;

            MonitorBaselineHelper.OnUpdateView += OnMonitorBaselineHelperUpdateView;
            MonitorBaselineHelper.DataSaved += OnMonitorBaselineHelperDataSaved;

            // The fixed tabs: those the view fills from its own sets (home, status, equilibration), the queue, the audit
            // trail, the filter view and the connection.
            m_SystemTabs.AddRange(new[] { m_TabPageHome, m_TabPageStatus, m_TabPageEquilibration, m_TabPageQueueView, m_TabPageAuditView, m_TabPageFilterView, m_TabPageConnectionView });
            m_LabelNoSelection.Visible = true;
        }

        /// <summary>The view of the console: it shows the instrument the console selects.</summary>
        public InstrumentView(IConsoleEnvironment consoleEnvironment) : this()
        {
            ConsoleEnvironment = consoleEnvironment;
            if (consoleEnvironment != null)
                Instrument = consoleEnvironment.SelectedInstrument;
        }

        /// <summary>The access the view reaches its instruments through.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrumentAccess InstrumentAccess
        {
            get { return m_InstrumentAccess ?? (m_InstrumentAccess = m_ConnectionManager.InstrumentAccess); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ToolbarVisibilityOptions ToolbarVisibility
        {
            get { return m_ToolbarVisibility; }
            set
            {
                m_ToolbarVisibility = value;
                UpdateToolbarVisibility();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TabVisibilityOptions TabVisibility
        {
            get { return m_TabVisibility; }
            set
            {
                m_TabVisibility = value;
                UpdateTabVisibility();
            }
        }

        /// <summary>The overlay (by its caption) a detached view opens with.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string OverlayName
        {
            get { return m_OverlayName; }
            set { m_OverlayName = value; }
        }

        /// <summary>Whether the view is in a window of its own (it keeps its instrument then).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsDetached { get; set; }

        /// <summary>The number of fixed tabs (no panel item in their Tag), the one before the panel tabs and those after them, hidden ones among them.</summary>
        private int SystemTabsCount
        {
            get { return m_TabInstrumentView.TabPages.Cast<TabPageAdv>().Count(tab => tab.Tag == null); }
        }

        /// <summary>The overlay shown on the current instrument, null when none is.</summary>
        private Mivotor.Common.Controls.FauxTranslucentPanel CurrentOverlay
        {
            get
            {
                OverlayManager manager;
                lock (m_Overlays)
                {
                    return Instrument != null && m_Overlays.TryGetValue(Instrument, out manager) && manager != null ? manager.Overlay : null;
                }
            }
        }

        /// <summary>Whether panels are scaled to their tab (a screen smaller than the panels were designed for).</summary>
        private static bool AutoscaleRequired
        {
            get
            {
                if (!m_AutoscaleRequired.HasValue)
                {
                    var screen = Screen.PrimaryScreen;
                    m_AutoscaleRequired = screen != null && (screen.WorkingArea.Width < 1024 || screen.WorkingArea.Height < 768);
                }
                return m_AutoscaleRequired.Value;
            }
        }

        /// <summary>Builds the tabs of the instrument again from its panel sets.</summary>
        public void RebuildView()
        {
            if (m_Disposed || Instrument == null)
                return;
            RemoveControlPanelTabs();
            ActivePanelSet = null;
            BuildView();
        }

        /// <summary>Stores the panel files given in the user's own panels and adds them to the current set.</summary>
        public void ImportPanel(string[] fileNames)
        {
            if (fileNames == null || CurrentPanelSet == null)
                return;
            foreach (string fileName in fileNames)
            {
                var document = new XmlDocument();
                document.Load(fileName);
                string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                PanelStorageManager.Local.SaveObject(name, document);
                IPanelItem item = PanelStorage.LoadPanelItem(PanelStorageManager.Local, name);
                if (item != null)
                {
                    item.InstrumentUrl = Instrument != null ? Instrument.ApplicationUri : null;
                    CurrentPanelSet.PanelItems.Add(item);
                }
            }
        }

        /// <summary>Writes the panel of the selected tab to a file the user picks.</summary>
        public void ExportPanel()
        {
            IPanelItem item = m_TabInstrumentView.SelectedTab == null ? null : m_TabInstrumentView.SelectedTab.Tag as IPanelItem;
            if (item == null)
                return;
            using (var dialog = new SaveFileDialog { FileName = item.Name + ".xml", Filter = "XML (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    item.Document.Save(dialog.FileName);
            }
        }

        private void OnConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (m_Disposed)
                return;
            if (e.Error != null)
            {
                m_QueueView.Instrument = null;
                m_ConnectionControl.Fail(e.Error.Message);
                return;
            }
            // The queue tab shows the queue of the instrument now connected (its queue is read: the connection
            // required it).
            m_QueueView.Instrument = Instrument;
            // The view is built while the connection tab is still shown: it shows the instrument's tabs in its place.
            BuildView();
        }

        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_Disposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(OnInstrumentPropertyChanged), sender, e);
                return;
            }
            switch (e.PropertyName)
            {
                case InstrumentPropertyNames.Connection:
                    if (Instrument != null && Instrument.Connection != Progress.Ready)
                        ShowConnectionControl(false);
                    break;
                case InstrumentPropertyNames.Controlled:
                case InstrumentPropertyNames.UserWithControl:
                    UpdateToolStripTakeOverControl();
                    break;
                default:
                    UpdateToolStripInstrumentControls();
                    break;
            }
        }

        private void OnInstrumentInjectionStarted(object sender, InjectionChangedEventArgs e)
        {
            if (m_Disposed)
                return;
            UpdateMonitorBaseline();
        }

        /// <summary>The command button opens the instrument's command dialog (its symbols) for the instrument.</summary>
        private void OnCommandClick(object sender, EventArgs e)
        {
            if (Instrument == null)
                return;
            using (var form = new InstrumentSelectorForm())
            {
                form.ShowDialog(this);
            }
        }

        private void OnAddPanelsClick(object sender, EventArgs e)
        {
            using (var dialog = new PanelItemManagerDialog(DiscoveryAccess) { MultiSelect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK && CurrentPanelSet != null)
                {
                    foreach (IPanelItem item in dialog.SelectedPanelItems)
                    {
                        item.InstrumentUrl = Instrument != null ? Instrument.ApplicationUri : null;
                        CurrentPanelSet.PanelItems.Add(item);
                    }
                }
            }
        }

        private void OnDesignPanelClick(object sender, EventArgs e)
        {
            IPanelItem item = m_TabInstrumentView.SelectedTab == null ? null : m_TabInstrumentView.SelectedTab.Tag as IPanelItem;
            if (item != null)
                DesignControlPanel(item);
        }

        /// <summary>The panel tab menu offers the panel commands on a panel tab only.</summary>
        private void OnContextMenuPanelTabsOpening(object sender, CancelEventArgs e)
        {
            bool panelTab = !IsSystemTabSelected && m_TabInstrumentView.SelectedTab != null && m_TabInstrumentView.SelectedTab.Tag is IPanelItem;
            m_MenuItemDesignPanel.Enabled = panelTab;
            m_MenuItemRemovePanel.Enabled = panelTab;
            m_MenuItemMoveTabLeft.Enabled = panelTab;
            m_MenuItemMoveTabRight.Enabled = panelTab;
            m_MenuItemAddPanels.Enabled = CurrentPanelSet != null;
        }

        /// <summary>A panel edited in the panel editor is shown again with its changes.</summary>
        private void OnEditorFormClosed(object sender, FormClosedEventArgs e)
        {
            PanelEditorFormManager.Instance.FormClosed -= OnEditorFormClosed;
            RebuildView();
        }

        private void ShowTroubleshootingOverlay(OverlayData data, string startUrl, Func<IPanelSet> panelSetProvider)
        {
            CloseOverlayViews();
            var view = new TroubleshootingView
            {
                Caption = data.Text,
                PanelSetProvider = panelSetProvider,
                BackgroundImageProvider = m_TabInstrumentView,
                Parent = this,
            };
            view.StartUrl = startUrl;
            lock (m_Overlays)
            {
                m_Overlays[Instrument] = new OverlayManager { Overlay = view, ShouldRestoreVisible = true };
            }
            view.BringToFront();
            view.Visible = true;
        }

        private void ShowConsumablesCheckOverlay()
        {
            CloseOverlayViews();
            var view = new ConsumableCheckView { BackgroundImageProvider = m_TabInstrumentView, Parent = this, Dock = DockStyle.Fill };
            lock (m_Overlays)
            {
                m_Overlays[Instrument] = new OverlayManager { Overlay = view, ShouldRestoreVisible = true };
            }
            view.ShowCheckResults(Instrument);
            view.BringToFront();
            view.Visible = true;
        }
    }
}
