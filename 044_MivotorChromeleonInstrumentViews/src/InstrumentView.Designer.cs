using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class InstrumentView : UserControl
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentView));
            m_ToolStripInstrumentView = new Mivotor.Chromeleon.InstrumentViews.ToolStripClickThrough();
            m_ButtonEworkflow = new System.Windows.Forms.ToolStripDropDownButton();
            m_ButtonSmartStartup = new System.Windows.Forms.ToolStripDropDownButton();
            m_MenuItemQueueSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemInstrumentMethodSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemSmartShutdown = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemSmartStandby = new System.Windows.Forms.ToolStripMenuItem();
            m_ButtonStopStartup = new System.Windows.Forms.ToolStripButton();
            m_ButtonStopShutdown = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            m_ButtonReleaseControl = new System.Windows.Forms.ToolStripButton();
            m_ButtonTakeOverControl = new System.Windows.Forms.ToolStripButton();
            m_ButtonMonitorBaseline = new System.Windows.Forms.ToolStripSplitButton();
            m_MonitorBaselineStartMenu = new System.Windows.Forms.ToolStripMenuItem();
            m_MonitorBaselineMenuSeperator1 = new System.Windows.Forms.ToolStripSeparator();
            m_MonitorBaselineStopMenu = new System.Windows.Forms.ToolStripMenuItem();
            m_MonitorBaselineStopAndSaveMenu = new System.Windows.Forms.ToolStripMenuItem();
            m_MonitorBaselineStopAndSaveAsMenu = new System.Windows.Forms.ToolStripMenuItem();
            m_MonitorBaselineMenuSeperator2 = new System.Windows.Forms.ToolStripSeparator();
            m_MonitorBaselinePreferencesMenu = new System.Windows.Forms.ToolStripMenuItem();
            m_ButtonConsumables = new System.Windows.Forms.ToolStripDropDownButton();
            m_MenuItemCheck = new System.Windows.Forms.ToolStripMenuItem();
            m_SeparatorConsumables = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            m_DropDownButtonPanelSets = new System.Windows.Forms.ToolStripDropDownButton();
            m_ButtonNewWindow = new System.Windows.Forms.ToolStripButton();
            m_ButtonCommand = new System.Windows.Forms.ToolStripButton();
            m_ButtonTroubleshooting = new System.Windows.Forms.ToolStripDropDownButton();
            m_MenuItemTroubleshoot = new System.Windows.Forms.ToolStripMenuItem();
            m_SeparatorTroubleshooting = new System.Windows.Forms.ToolStripSeparator();
            m_MenuItemDiagnosticsSequence = new System.Windows.Forms.ToolStripMenuItem();
            m_TabInstrumentView = new Mivotor.Chromeleon.InstrumentViews.IgnoreExceptionsTabControlAdv();
            m_ContextMenuPanelTabs = new System.Windows.Forms.ContextMenuStrip(this.components);
            m_MenuItemAddPanels = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemRemovePanel = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemDesignPanel = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            m_MenuItemOpenNewWindow = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemManagePanels = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            m_MenuItemMoveTabLeft = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemMoveTabRight = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemCleanupProfile = new System.Windows.Forms.ToolStripMenuItem();
            m_TabPageHome = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_TableLayoutHomeTop = new System.Windows.Forms.TableLayoutPanel();
            m_TabPageStatus = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_TableLayoutMini = new System.Windows.Forms.TableLayoutPanel();
            m_TabPageFilterView = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_OnlineExtractsView = new UserInterface.InstrumentControls.OnlineExtractsView();
            m_TabPageAuditView = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_InstrumentLogControl = new Mivotor.Chromeleon.InstrumentViews.InstrumentLogControl();
            m_TabPageEquilibration = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_TableLayoutEquilibration = new System.Windows.Forms.TableLayoutPanel();
            m_TabPageQueueView = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_QueueView = new Mivotor.Chromeleon.InstrumentViews.QueueViewExtended();
            m_TabPageConnectionView = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            m_ConnectionControl = new UserInterface.InstrumentControls.InstrumentConnectionControl();
            m_LabelNoSelection = new System.Windows.Forms.Label();
            m_LabelToolStripBottomBorder = new System.Windows.Forms.Label();
            m_LabelToolStripTopBorder = new System.Windows.Forms.Label();
            m_LabelToolStripLeftBorder = new System.Windows.Forms.Label();
            m_PanelLoadProgress = new System.Windows.Forms.Panel();
            m_LabelLoadProgress = new System.Windows.Forms.Label();
            m_LabelPanelNotFound = new System.Windows.Forms.Label();
            m_SimpleHelpManagerProvider = new SimpleHelpManagerProvider(this.components);
            m_InstrumentMessageBar = new MessageBar();
            m_MessageBarLocal = new MessageBar();
            m_ToolStripInstrumentView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TabInstrumentView)).BeginInit();
            m_TabInstrumentView.SuspendLayout();
            m_ContextMenuPanelTabs.SuspendLayout();
            m_TabPageHome.SuspendLayout();
            m_TabPageStatus.SuspendLayout();
            m_TabPageFilterView.SuspendLayout();
            m_TabPageAuditView.SuspendLayout();
            m_TabPageEquilibration.SuspendLayout();
            m_TabPageQueueView.SuspendLayout();
            m_TabPageConnectionView.SuspendLayout();
            m_PanelLoadProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ToolStripInstrumentView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ToolStripInstrumentView, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ToolStripInstrumentView.ForeColor = Color.MidnightBlue;
            this.m_ToolStripInstrumentView.Image = null;
            this.m_ToolStripInstrumentView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonEworkflow,
            this.m_ButtonSmartStartup,
            this.m_ButtonStopStartup,
            this.m_ButtonStopShutdown,
            toolStripSeparator1,
            this.m_ButtonReleaseControl,
            this.m_ButtonTakeOverControl,
            this.m_ButtonMonitorBaseline,
            this.m_ButtonConsumables,
            toolStripSeparator2,
            this.m_DropDownButtonPanelSets,
            this.m_ButtonNewWindow,
            this.m_ButtonCommand,
            this.m_ButtonTroubleshooting});
            resources.ApplyResources(this.m_ToolStripInstrumentView, "m_ToolStripInstrumentView");
            this.m_ToolStripInstrumentView.Name = "m_ToolStripInstrumentView";
            this.m_ToolStripInstrumentView.ShowCaption = false;
            this.m_ToolStripInstrumentView.ShowItemToolTips = true;
            this.m_ToolStripInstrumentView.ShowLauncher = false;
            // 
            // m_ButtonEworkflow
            // 
            this.m_ButtonEworkflow.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Procedure_16x16;
            resources.ApplyResources(this.m_ButtonEworkflow, "m_ButtonEworkflow");
            this.m_ButtonEworkflow.Name = "m_ButtonEworkflow";
            this.m_ButtonEworkflow.DropDownOpening += OnLaunchEworkflowOpening;
            this.m_ButtonEworkflow.DropDownItemClicked += OnDropDownEworkflowItemClicked;
            // 
            // m_ButtonSmartStartup
            // 
            this.m_ButtonSmartStartup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemQueueSmartStartup,
            this.m_MenuItemInstrumentMethodSmartStartup,
            this.m_MenuItemSmartShutdown,
            this.m_MenuItemSmartStandby});
            this.m_ButtonSmartStartup.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.SmartStartup_16x16;
            resources.ApplyResources(this.m_ButtonSmartStartup, "m_ButtonSmartStartup");
            this.m_ButtonSmartStartup.Name = "m_ButtonSmartStartup";
            this.m_ButtonSmartStartup.DropDownOpening += OnSmartStartupDropDownOpening;
            // 
            // m_MenuItemQueueSmartStartup
            // 
            this.m_MenuItemQueueSmartStartup.Name = "m_MenuItemQueueSmartStartup";
            resources.ApplyResources(this.m_MenuItemQueueSmartStartup, "m_MenuItemQueueSmartStartup");
            this.m_MenuItemQueueSmartStartup.Click += OnQueueSmartStartup;
            // 
            // m_MenuItemInstrumentMethodSmartStartup
            // 
            this.m_MenuItemInstrumentMethodSmartStartup.Name = "m_MenuItemInstrumentMethodSmartStartup";
            resources.ApplyResources(this.m_MenuItemInstrumentMethodSmartStartup, "m_MenuItemInstrumentMethodSmartStartup");
            this.m_MenuItemInstrumentMethodSmartStartup.Click += OnInstrumentMethodSmartStartup;
            // 
            // m_MenuItemSmartShutdown
            // 
            this.m_MenuItemSmartShutdown.Name = "m_MenuItemSmartShutdown";
            resources.ApplyResources(this.m_MenuItemSmartShutdown, "m_MenuItemSmartShutdown");
            this.m_MenuItemSmartShutdown.Click += OnSmartShutdown;
            // 
            // m_MenuItemSmartStandby
            // 
            this.m_MenuItemSmartStandby.Name = "m_MenuItemSmartStandby";
            resources.ApplyResources(this.m_MenuItemSmartStandby, "m_MenuItemSmartStandby");
            this.m_MenuItemSmartStandby.Click += OnSmartStandby;
            // 
            // m_ButtonStopStartup
            // 
            this.m_ButtonStopStartup.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.SmartStartupStop_16x16;
            resources.ApplyResources(this.m_ButtonStopStartup, "m_ButtonStopStartup");
            this.m_ButtonStopStartup.Name = "m_ButtonStopStartup";
            this.m_ButtonStopStartup.Click += OnStopInstrument;
            // 
            // m_ButtonStopShutdown
            // 
            this.m_ButtonStopShutdown.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.SmartShutdownStop_16x16;
            resources.ApplyResources(this.m_ButtonStopShutdown, "m_ButtonStopShutdown");
            this.m_ButtonStopShutdown.Name = "m_ButtonStopShutdown";
            this.m_ButtonStopShutdown.Click += OnStopInstrument;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_ButtonReleaseControl
            // 
            this.m_ButtonReleaseControl.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.ReleaseControl_16x16;
            resources.ApplyResources(this.m_ButtonReleaseControl, "m_ButtonReleaseControl");
            this.m_ButtonReleaseControl.Name = "m_ButtonReleaseControl";
            this.m_ButtonReleaseControl.Click += OnReleaseControl;
            // 
            // m_ButtonTakeOverControl
            // 
            this.m_ButtonTakeOverControl.AutoToolTip = false;
            resources.ApplyResources(this.m_ButtonTakeOverControl, "m_ButtonTakeOverControl");
            this.m_ButtonTakeOverControl.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.TakeControl_16x16;
            this.m_ButtonTakeOverControl.Name = "m_ButtonTakeOverControl";
            this.m_ButtonTakeOverControl.Click += OnTakeControl;
            // 
            // m_ButtonMonitorBaseline
            // 
            this.m_ButtonMonitorBaseline.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MonitorBaselineStartMenu,
            this.m_MonitorBaselineMenuSeperator1,
            this.m_MonitorBaselineStopMenu,
            this.m_MonitorBaselineStopAndSaveMenu,
            this.m_MonitorBaselineStopAndSaveAsMenu,
            this.m_MonitorBaselineMenuSeperator2,
            this.m_MonitorBaselinePreferencesMenu});
            this.m_ButtonMonitorBaseline.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.MonitorBaseline_16x16;
            this.m_ButtonMonitorBaseline.Name = "m_ButtonMonitorBaseline";
            resources.ApplyResources(this.m_ButtonMonitorBaseline, "m_ButtonMonitorBaseline");
            this.m_ButtonMonitorBaseline.ButtonClick += OnMonitorBaseline;
            this.m_ButtonMonitorBaseline.DropDownOpening += OnBaselineDropDownOpening;
            // 
            // m_MonitorBaselineStartMenu
            // 
            this.m_MonitorBaselineStartMenu.Name = "m_MonitorBaselineStartMenu";
            resources.ApplyResources(this.m_MonitorBaselineStartMenu, "m_MonitorBaselineStartMenu");
            this.m_MonitorBaselineStartMenu.Click += OnMonitorBaseline;
            // 
            // m_MonitorBaselineMenuSeperator1
            // 
            this.m_MonitorBaselineMenuSeperator1.Name = "m_MonitorBaselineMenuSeperator1";
            resources.ApplyResources(this.m_MonitorBaselineMenuSeperator1, "m_MonitorBaselineMenuSeperator1");
            // 
            // m_MonitorBaselineStopMenu
            // 
            this.m_MonitorBaselineStopMenu.Name = "m_MonitorBaselineStopMenu";
            resources.ApplyResources(this.m_MonitorBaselineStopMenu, "m_MonitorBaselineStopMenu");
            this.m_MonitorBaselineStopMenu.Click += OnMonitorBaselineStop;
            // 
            // m_MonitorBaselineStopAndSaveMenu
            // 
            this.m_MonitorBaselineStopAndSaveMenu.Name = "m_MonitorBaselineStopAndSaveMenu";
            resources.ApplyResources(this.m_MonitorBaselineStopAndSaveMenu, "m_MonitorBaselineStopAndSaveMenu");
            this.m_MonitorBaselineStopAndSaveMenu.Click += OnMonitorBaselineStopAndSave;
            // 
            // m_MonitorBaselineStopAndSaveAsMenu
            // 
            this.m_MonitorBaselineStopAndSaveAsMenu.Name = "m_MonitorBaselineStopAndSaveAsMenu";
            resources.ApplyResources(this.m_MonitorBaselineStopAndSaveAsMenu, "m_MonitorBaselineStopAndSaveAsMenu");
            this.m_MonitorBaselineStopAndSaveAsMenu.Click += OnMonitorBaselineStopAndSaveAs;
            // 
            // m_MonitorBaselineMenuSeperator2
            // 
            this.m_MonitorBaselineMenuSeperator2.Name = "m_MonitorBaselineMenuSeperator2";
            resources.ApplyResources(this.m_MonitorBaselineMenuSeperator2, "m_MonitorBaselineMenuSeperator2");
            // 
            // m_MonitorBaselinePreferencesMenu
            // 
            this.m_MonitorBaselinePreferencesMenu.Name = "m_MonitorBaselinePreferencesMenu";
            resources.ApplyResources(this.m_MonitorBaselinePreferencesMenu, "m_MonitorBaselinePreferencesMenu");
            this.m_MonitorBaselinePreferencesMenu.Click += OnMonitorBaselinePreferences;
            // 
            // m_ButtonConsumables
            // 
            this.m_ButtonConsumables.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemCheck,
            this.m_SeparatorConsumables});
            this.m_ButtonConsumables.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Consumables_16x16;
            resources.ApplyResources(this.m_ButtonConsumables, "m_ButtonConsumables");
            this.m_ButtonConsumables.Name = "m_ButtonConsumables";
            // 
            // m_MenuItemCheck
            // 
            this.m_MenuItemCheck.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Consumables_16x16;
            this.m_MenuItemCheck.Name = "m_MenuItemCheck";
            resources.ApplyResources(this.m_MenuItemCheck, "m_MenuItemCheck");
            this.m_MenuItemCheck.Click += OnCheckConsumables;
            // 
            // m_SeparatorConsumables
            // 
            this.m_SeparatorConsumables.Name = "m_SeparatorConsumables";
            resources.ApplyResources(this.m_SeparatorConsumables, "m_SeparatorConsumables");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_DropDownButtonPanelSets
            // 
            this.m_DropDownButtonPanelSets.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.PanelTabset_16x16;
            resources.ApplyResources(this.m_DropDownButtonPanelSets, "m_DropDownButtonPanelSets");
            this.m_DropDownButtonPanelSets.Name = "m_DropDownButtonPanelSets";
            this.m_DropDownButtonPanelSets.DropDownOpening += OnPanelSetsDropDownOpening;
            this.m_DropDownButtonPanelSets.DropDownItemClicked += OnPanelSetsDropDownItemClicked;
            // 
            // m_ButtonNewWindow
            // 
            this.m_ButtonNewWindow.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.DetachPanel_16x16;
            resources.ApplyResources(this.m_ButtonNewWindow, "m_ButtonNewWindow");
            this.m_ButtonNewWindow.Name = "m_ButtonNewWindow";
            this.m_ButtonNewWindow.Click += OnNewWindowClick;
            // 
            // m_ButtonCommand
            // 
            this.m_ButtonCommand.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Command_16x16;
            resources.ApplyResources(this.m_ButtonCommand, "m_ButtonCommand");
            this.m_ButtonCommand.Name = "m_ButtonCommand";
            this.m_ButtonCommand.Click += OnCommandClick;
            // 
            // m_ButtonTroubleshooting
            // 
            this.m_ButtonTroubleshooting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ButtonTroubleshooting.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemTroubleshoot,
            this.m_SeparatorTroubleshooting,
            this.m_MenuItemDiagnosticsSequence});
            this.m_ButtonTroubleshooting.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16;
            resources.ApplyResources(this.m_ButtonTroubleshooting, "m_ButtonTroubleshooting");
            this.m_ButtonTroubleshooting.Name = "m_ButtonTroubleshooting";
            // 
            // m_MenuItemTroubleshoot
            // 
            this.m_MenuItemTroubleshoot.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16;
            this.m_MenuItemTroubleshoot.Name = "m_MenuItemTroubleshoot";
            resources.ApplyResources(this.m_MenuItemTroubleshoot, "m_MenuItemTroubleshoot");
            // 
            // m_SeparatorTroubleshooting
            // 
            this.m_SeparatorTroubleshooting.Name = "m_SeparatorTroubleshooting";
            resources.ApplyResources(this.m_SeparatorTroubleshooting, "m_SeparatorTroubleshooting");
            // 
            // m_MenuItemDiagnosticsSequence
            // 
            this.m_MenuItemDiagnosticsSequence.Name = "m_MenuItemDiagnosticsSequence";
            resources.ApplyResources(this.m_MenuItemDiagnosticsSequence, "m_MenuItemDiagnosticsSequence");
            this.m_MenuItemDiagnosticsSequence.Click += OnViewDiagnosticsSequence;
            // 
            // m_TabInstrumentView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabInstrumentView, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_TabInstrumentView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_TabInstrumentView.ContextMenuStrip = this.m_ContextMenuPanelTabs;
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageHome);
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageStatus);
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageFilterView);
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageAuditView);
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageEquilibration);
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageQueueView);
            this.m_TabInstrumentView.Controls.Add(this.m_TabPageConnectionView);
            resources.ApplyResources(this.m_TabInstrumentView, "m_TabInstrumentView");
            this.m_TabInstrumentView.FixedSingleBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(141)))), ((int)(((byte)(178)))), ((int)(((byte)(227)))));
            this.m_TabInstrumentView.HotTrack = true;
            this.m_TabInstrumentView.Name = "m_TabInstrumentView";
            this.m_TabInstrumentView.TabPanelBackColor = System.Drawing.Color.Transparent;
            this.m_TabInstrumentView.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererVS2008);
            this.m_TabInstrumentView.UserMoveTabs = true;
            this.m_TabInstrumentView.SelectedIndexChanged += OnTabSelectedIndexChanged;
            this.m_TabInstrumentView.TabsOrderChanged += OnTabsOrderChanged;
            this.m_TabInstrumentView.KeyDown += OnTabKeyDown;
            // 
            // m_ContextMenuPanelTabs
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContextMenuPanelTabs, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ContextMenuPanelTabs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemAddPanels,
            this.m_MenuItemRemovePanel,
            this.m_MenuItemDesignPanel,
            toolStripMenuItem1,
            this.m_MenuItemOpenNewWindow,
            this.m_MenuItemManagePanels,
            toolStripMenuItem2,
            this.m_MenuItemMoveTabLeft,
            this.m_MenuItemMoveTabRight,
            this.m_MenuItemCleanupProfile});
            this.m_ContextMenuPanelTabs.Name = "m_ContextMenuPanelTabs";
            resources.ApplyResources(this.m_ContextMenuPanelTabs, "m_ContextMenuPanelTabs");
            this.m_ContextMenuPanelTabs.Opening += OnContextMenuPanelTabsOpening;
            // 
            // m_MenuItemAddPanels
            // 
            this.m_MenuItemAddPanels.Name = "m_MenuItemAddPanels";
            resources.ApplyResources(this.m_MenuItemAddPanels, "m_MenuItemAddPanels");
            this.m_MenuItemAddPanels.Click += OnAddPanelsClick;
            // 
            // m_MenuItemRemovePanel
            // 
            this.m_MenuItemRemovePanel.Name = "m_MenuItemRemovePanel";
            resources.ApplyResources(this.m_MenuItemRemovePanel, "m_MenuItemRemovePanel");
            this.m_MenuItemRemovePanel.Click += OnRemovePanelClick;
            // 
            // m_MenuItemDesignPanel
            // 
            this.m_MenuItemDesignPanel.Name = "m_MenuItemDesignPanel";
            resources.ApplyResources(this.m_MenuItemDesignPanel, "m_MenuItemDesignPanel");
            this.m_MenuItemDesignPanel.Click += OnDesignPanelClick;
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // m_MenuItemOpenNewWindow
            // 
            this.m_MenuItemOpenNewWindow.Name = "m_MenuItemOpenNewWindow";
            resources.ApplyResources(this.m_MenuItemOpenNewWindow, "m_MenuItemOpenNewWindow");
            this.m_MenuItemOpenNewWindow.Click += OnNewWindowClick;
            // 
            // m_MenuItemManagePanels
            // 
            this.m_MenuItemManagePanels.Name = "m_MenuItemManagePanels";
            resources.ApplyResources(this.m_MenuItemManagePanels, "m_MenuItemManagePanels");
            this.m_MenuItemManagePanels.Click += OnManagePanelsClick;
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // m_MenuItemMoveTabLeft
            // 
            this.m_MenuItemMoveTabLeft.Name = "m_MenuItemMoveTabLeft";
            resources.ApplyResources(this.m_MenuItemMoveTabLeft, "m_MenuItemMoveTabLeft");
            this.m_MenuItemMoveTabLeft.Click += OnMoveTabLeft;
            // 
            // m_MenuItemMoveTabRight
            // 
            this.m_MenuItemMoveTabRight.Name = "m_MenuItemMoveTabRight";
            resources.ApplyResources(this.m_MenuItemMoveTabRight, "m_MenuItemMoveTabRight");
            this.m_MenuItemMoveTabRight.Click += OnMoveTabRight;
            // 
            // m_MenuItemCleanupProfile
            // 
            this.m_MenuItemCleanupProfile.Name = "m_MenuItemCleanupProfile";
            resources.ApplyResources(this.m_MenuItemCleanupProfile, "m_MenuItemCleanupProfile");
            this.m_MenuItemCleanupProfile.Click += OnCleanupProfile;
            // 
            // m_TabPageHome
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageHome, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TabPageHome, "m_TabPageHome");
            this.m_TabPageHome.Controls.Add(this.m_TableLayoutHomeTop);
            this.m_TabPageHome.Image = null;
            this.m_TabPageHome.ImageSize = new System.Drawing.Size(16, 16);
            this.m_TabPageHome.Name = "m_TabPageHome";
            this.m_TabPageHome.ShowCloseButton = true;
            this.m_TabPageHome.ThemesEnabled = false;
            // 
            // m_TableLayoutHomeTop
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutHomeTop, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TableLayoutHomeTop, "m_TableLayoutHomeTop");
            this.m_TableLayoutHomeTop.Name = "m_TableLayoutHomeTop";
            // 
            // m_TabPageStatus
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageStatus, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_TabPageStatus.Controls.Add(this.m_TableLayoutMini);
            this.m_TabPageStatus.Image = null;
            this.m_TabPageStatus.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageStatus, "m_TabPageStatus");
            this.m_TabPageStatus.Name = "m_TabPageStatus";
            this.m_TabPageStatus.ShowCloseButton = true;
            this.m_TabPageStatus.ThemesEnabled = false;
            // 
            // m_TableLayoutMini
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutMini, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TableLayoutMini, "m_TableLayoutMini");
            this.m_TableLayoutMini.Name = "m_TableLayoutMini";
            // 
            // m_TabPageFilterView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageFilterView, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TabPageFilterView, "m_TabPageFilterView");
            this.m_TabPageFilterView.Controls.Add(this.m_OnlineExtractsView);
            this.m_TabPageFilterView.Image = null;
            this.m_TabPageFilterView.ImageSize = new System.Drawing.Size(16, 16);
            this.m_TabPageFilterView.Name = "m_TabPageFilterView";
            this.m_TabPageFilterView.ShowCloseButton = true;
            this.m_TabPageFilterView.ThemesEnabled = false;
            // 
            // m_OnlineExtractsView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_OnlineExtractsView, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_OnlineExtractsView, "m_OnlineExtractsView");
            this.m_OnlineExtractsView.Name = "m_OnlineExtractsView";
            this.m_OnlineExtractsView.OnlineExtracts = null;
            this.m_OnlineExtractsView.Spectra = null;
            // 
            // m_TabPageAuditView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageAuditView, Mivotor.Chromeleon.Help.HelpTopicId.TabPages_Instrument_Configuration_Log);
            resources.ApplyResources(this.m_TabPageAuditView, "m_TabPageAuditView");
            this.m_TabPageAuditView.Controls.Add(this.m_InstrumentLogControl);
            this.m_TabPageAuditView.Image = null;
            this.m_TabPageAuditView.ImageSize = new System.Drawing.Size(16, 16);
            this.m_TabPageAuditView.Name = "m_TabPageAuditView";
            this.m_TabPageAuditView.ShowCloseButton = true;
            this.m_TabPageAuditView.ThemesEnabled = false;
            // 
            // m_InstrumentLogControl
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_InstrumentLogControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_InstrumentLogControl, "m_InstrumentLogControl");
            this.m_InstrumentLogControl.Name = "m_InstrumentLogControl";
            // 
            // m_TabPageEquilibration
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageEquilibration, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TabPageEquilibration, "m_TabPageEquilibration");
            this.m_TabPageEquilibration.Controls.Add(this.m_TableLayoutEquilibration);
            this.m_TabPageEquilibration.Image = null;
            this.m_TabPageEquilibration.ImageSize = new System.Drawing.Size(16, 16);
            this.m_TabPageEquilibration.Name = "m_TabPageEquilibration";
            this.m_TabPageEquilibration.ShowCloseButton = true;
            this.m_TabPageEquilibration.ThemesEnabled = false;
            // 
            // m_TableLayoutEquilibration
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutEquilibration, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TableLayoutEquilibration, "m_TableLayoutEquilibration");
            this.m_TableLayoutEquilibration.Name = "m_TableLayoutEquilibration";
            // 
            // m_TabPageQueueView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageQueueView, Mivotor.Chromeleon.Help.HelpTopicId.AcquisitionQueue);
            resources.ApplyResources(this.m_TabPageQueueView, "m_TabPageQueueView");
            this.m_TabPageQueueView.Controls.Add(this.m_QueueView);
            this.m_TabPageQueueView.Image = null;
            this.m_TabPageQueueView.ImageSize = new System.Drawing.Size(16, 16);
            this.m_TabPageQueueView.Name = "m_TabPageQueueView";
            this.m_TabPageQueueView.ShowCloseButton = true;
            this.m_TabPageQueueView.ThemesEnabled = false;
            // 
            // m_QueueView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_QueueView, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_QueueView.BackColor = System.Drawing.Color.LightCyan;
            resources.ApplyResources(this.m_QueueView, "m_QueueView");
            this.m_QueueView.Name = "m_QueueView";
            // 
            // m_TabPageConnectionView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabPageConnectionView, Mivotor.Chromeleon.Help.HelpTopicId.TabPages_Instrument_Startup_Connection);
            resources.ApplyResources(this.m_TabPageConnectionView, "m_TabPageConnectionView");
            this.m_TabPageConnectionView.Controls.Add(this.m_ConnectionControl);
            this.m_TabPageConnectionView.Image = null;
            this.m_TabPageConnectionView.ImageSize = new System.Drawing.Size(16, 16);
            this.m_TabPageConnectionView.Name = "m_TabPageConnectionView";
            this.m_TabPageConnectionView.ShowCloseButton = true;
            this.m_TabPageConnectionView.ThemesEnabled = false;
            // 
            // m_ConnectionControl
            // 
            this.m_ConnectionControl.AllowWorkOffline = false;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ConnectionControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_ConnectionControl, "m_ConnectionControl");
            this.m_ConnectionControl.Name = "m_ConnectionControl";
            this.m_ConnectionControl.RetryWhenInstrumentAdded = false;
            this.m_ConnectionControl.Uri = null;
            // 
            // m_LabelNoSelection
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelNoSelection, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelNoSelection, "m_LabelNoSelection");
            this.m_LabelNoSelection.Name = "m_LabelNoSelection";
            // 
            // m_LabelToolStripBottomBorder
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelToolStripBottomBorder, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelToolStripBottomBorder, "m_LabelToolStripBottomBorder");
            this.m_LabelToolStripBottomBorder.Name = "m_LabelToolStripBottomBorder";
            // 
            // m_LabelToolStripTopBorder
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelToolStripTopBorder, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelToolStripTopBorder.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.m_LabelToolStripTopBorder, "m_LabelToolStripTopBorder");
            this.m_LabelToolStripTopBorder.Name = "m_LabelToolStripTopBorder";
            // 
            // m_LabelToolStripLeftBorder
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelToolStripLeftBorder, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelToolStripLeftBorder.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.m_LabelToolStripLeftBorder, "m_LabelToolStripLeftBorder");
            this.m_LabelToolStripLeftBorder.Name = "m_LabelToolStripLeftBorder";
            // 
            // m_PanelLoadProgress
            // 
            resources.ApplyResources(this.m_PanelLoadProgress, "m_PanelLoadProgress");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelLoadProgress, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PanelLoadProgress.Controls.Add(this.m_LabelLoadProgress);
            this.m_PanelLoadProgress.Name = "m_PanelLoadProgress";
            // 
            // m_LabelLoadProgress
            // 
            resources.ApplyResources(this.m_LabelLoadProgress, "m_LabelLoadProgress");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelLoadProgress, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelLoadProgress.Name = "m_LabelLoadProgress";
            // 
            // m_LabelPanelNotFound
            // 
            resources.ApplyResources(this.m_LabelPanelNotFound, "m_LabelPanelNotFound");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelPanelNotFound, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelPanelNotFound.ForeColor = System.Drawing.Color.Red;
            this.m_LabelPanelNotFound.Name = "m_LabelPanelNotFound";
            // 
            // m_InstrumentMessageBar
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_InstrumentMessageBar, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_InstrumentMessageBar.AutoHideOnResponse = true;
            this.m_InstrumentMessageBar.AutoShowOnNewMessage = true;
            this.m_InstrumentMessageBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_InstrumentMessageBar.ButtonStyle = Mivotor.Common.Controls.ButtonStyle.None;
            resources.ApplyResources(this.m_InstrumentMessageBar, "m_InstrumentMessageBar");
            this.m_InstrumentMessageBar.Message = null;
            this.m_InstrumentMessageBar.Name = "m_InstrumentMessageBar";
            // 
            // m_MessageBarLocal
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MessageBarLocal, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_MessageBarLocal.AutoHideOnResponse = true;
            this.m_MessageBarLocal.AutoShowOnNewMessage = true;
            this.m_MessageBarLocal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_MessageBarLocal.ButtonStyle = Mivotor.Common.Controls.ButtonStyle.None;
            resources.ApplyResources(this.m_MessageBarLocal, "m_MessageBarLocal");
            this.m_MessageBarLocal.Message = null;
            this.m_MessageBarLocal.Name = "m_MessageBarLocal";
            // 
            // $this
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(242)))), ((int)(((byte)(253)))));
            this.Controls.Add(this.m_LabelNoSelection);
            this.Controls.Add(this.m_TabInstrumentView);
            this.Controls.Add(this.m_PanelLoadProgress);
            this.Controls.Add(this.m_LabelPanelNotFound);
            this.Controls.Add(this.m_InstrumentMessageBar);
            this.Controls.Add(this.m_MessageBarLocal);
            this.Controls.Add(this.m_LabelToolStripLeftBorder);
            this.Controls.Add(this.m_LabelToolStripBottomBorder);
            this.Controls.Add(this.m_ToolStripInstrumentView);
            this.Controls.Add(this.m_LabelToolStripTopBorder);
            this.Name = "InstrumentView";
            this.m_ToolStripInstrumentView.ResumeLayout(false);
            this.m_ToolStripInstrumentView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TabInstrumentView)).EndInit();
            this.m_TabInstrumentView.ResumeLayout(false);
            this.m_TabInstrumentView.PerformLayout();
            this.m_ContextMenuPanelTabs.ResumeLayout(false);
            this.m_TabPageHome.ResumeLayout(false);
            this.m_TabPageStatus.ResumeLayout(false);
            this.m_TabPageFilterView.ResumeLayout(false);
            this.m_TabPageAuditView.ResumeLayout(false);
            this.m_TabPageEquilibration.ResumeLayout(false);
            this.m_TabPageQueueView.ResumeLayout(false);
            this.m_TabPageConnectionView.ResumeLayout(false);
            this.m_PanelLoadProgress.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
