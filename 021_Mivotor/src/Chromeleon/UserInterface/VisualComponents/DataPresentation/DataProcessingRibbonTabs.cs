/*
 * Builds the data-processing Home ribbon tab from a designer-made form and keeps its buttons in
 * step with whichever command target is linked in. Clicks on the clipboard, navigation,
 * layout-gallery and pane-toggle buttons become commands or status queries. Apart from the
 * clipboard commands, these go through one shared ChangeCommandTargetLink, whose StatusChanged
 * event drives the refresh of enabled and checked states. The host sets Environment, which wires
 * the accelerator keys and two event subscriptions, and CommandTarget, which fills the layout
 * gallery and refreshes every ribbon item; the tab itself is read from HomeRibbonTab. Pane-toggle
 * buttons carry comma-separated pane ids in their Tag, and every show, hide and checked-state
 * decision matches those ids against the current pane layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.Utilities;
using Mivotor.Common.LogicUtil.Commands;
using Microsoft.Win32;
using Syncfusion.Windows.Forms.Tools;
using System.Runtime.CompilerServices;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation
{
    /// <summary>
    /// The Form holds the ribbon panel built by InitializeComponent. HomeRibbonTab lends that panel
    /// to a ToolStripTabItem, and Dispose detaches it again and passes the ribbon structure
    /// memorized at construction to RibbonDisposeHelper.
    /// </summary>
    internal class DataProcessingRibbonTabs : Form
    {
        /// <summary>
        /// The registry location and value name are read once, in the constructor; a non-zero value
        /// adds a debug toolstrip with one extra pane-toggle button.
        /// </summary>
        private const string PeakDetectionDebugViewRegistryKey = @"HKEY_CURRENT_USER\SOFTWARE\Mivotor\Chromeleon\7";
        private const string PeakDetectionDebugViewRegistryValue = "EnableCobraPeakDetectionDebugger";

        /// <summary>
        /// Shared by all instances and loaded lazily by DefaultPaneLayoutGalleryImage, so every
        /// gallery item without its own image reuses the same resource image.
        /// </summary>
        private static Image m_DefaultPaneLayoutGalleryImage;

        /// <summary>
        /// Null until HomeRibbonTab is first read; Dispose checks it before detaching the panel.
        /// </summary>
        private ToolStripTabItem m_ToolStripTabItemDataProcessingHome;
        /// <summary>
        /// Created with no target and, being readonly, never replaced. Status queries, layout
        /// changes and navigation commands all go through this link. The link toolstrip control is
        /// handed the same instance, so assigning CommandTarget redirects both at once.
        /// </summary>
        private readonly ChangeCommandTargetLink m_CommandTargetLink = new ChangeCommandTargetLink(null);
        private GeneralChromatogramLinkRibbonToolStripControl m_GeneralLinkSettingsRibbonToolStripControl;
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Built lazily by ContextHelper from the environment's context. It is cleared whenever
        /// Environment is reassigned, so the next read rebuilds it for the new context.
        /// </summary>
        private DataPresentationContextHelper m_ContextHelper;
        /// <summary>
        /// Cut, copy and paste appearance captured from the designer buttons on first use;
        /// Environment_Notify starts from these each time it asks the active object for its current
        /// command UI.
        /// </summary>
        private CommonUICommandInfo m_DefaultCutCommandUI;
        private CommonUICommandInfo m_DefaultCopyCommandUI;
        private CommonUICommandInfo m_DefaultPasteCommandUI;
        /// <summary>
        /// Snapshot of the Home panel's contents, taken in the constructor after the added strips
        /// are in place and handed back to RibbonDisposeHelper in Dispose.
        /// </summary>
        private readonly RibbonDisposeHelper.RibbonTabDescription m_OriginalHomeRibbonTabStructure;
        /// <summary>
        /// Both stay null unless the registry switch was set at construction, which is why the
        /// pane-toggle update code checks the debug button for null.
        /// </summary>
        private ToolStripEx m_toolStripExDebug;
        private ToolStripButton m_ToolStripButtonShowPeakDetectionWindow;

        /// <summary>
        /// Assigning the same target again does nothing. A new non-null target refills the gallery
        /// from its layout manager and refreshes every ribbon item. Null only clears the link and
        /// leaves the buttons as they were.
        /// </summary>
        internal IChangeCommandTarget CommandTarget
        {
            set
            {
                if (m_CommandTargetLink.CommandTarget == value)
                {
                    return;
                }
                m_CommandTargetLink.CommandTarget = value;
                if (m_CommandTargetLink.CommandTarget != null)
                {
                    FillGallery();
                    UpdateAllRibbonItems();
                }
            }
        }

        /// <summary>
        /// The getter creates the tab once, around the designer's merge container panel and its
        /// text, and returns that same tab on every later read. InitAcceleratorKeys reads it, so
        /// assigning an Environment also creates the tab.
        /// </summary>
        internal ToolStripTabItem HomeRibbonTab
        {
            get
            {
                // Create the merged DataProcessingHome tab only the first time it is needed
                if (m_ToolStripTabItemDataProcessingHome == null)
                {
                    m_ToolStripTabItemDataProcessingHome = new ToolStripTabItem { Panel = ribbonPanelMergeContainerDataProcessingHome, Text = ribbonPanelMergeContainerDataProcessingHome.Text };
                    m_ToolStripTabItemDataProcessingHome.FixTabItemAssignment();
                }
                return m_ToolStripTabItemDataProcessingHome;
            }
        }

        /// <summary>
        /// Set this property to tell the tabs about their environment
        /// </summary>
        internal IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
            set
            {
                // The previous environment is unhooked before the swap so its events stop reaching
                // this object, and the cached context helper built on the old context is
                // discarded.
                if (m_Environment != null)
                {
                    m_Environment.Notify -= Environment_Notify;
                    m_Environment.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
                    m_ContextHelper = null;
                }
                m_Environment = value;
                if (m_Environment != null)
                {
                    // Accelerators are bound for the new environment's active category before the
                    // subscriptions are made; InitAcceleratorKeys returns early if the frame
                    // controls, the active category or that category's accelerator object is
                    // missing.
                    InitAcceleratorKeys();
                    m_Environment.Notify += Environment_Notify;
                    m_Environment.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;
                }
            }
        }

        internal DataPresentationLayoutManager LayoutManager
        {
            get
            {
                // The layout manager is looked up by status id through the link rather than held
                // in a field, so each read reflects the currently linked target; FillGallery and
                // the show-pane paths rely on it.
                return m_CommandTargetLink.QueryStatusObject<DataPresentationLayoutManager>("PaneLayoutManager");
            }
        }

        internal PaneLayoutItem CurrentPaneLayout
        {
            get
            {
                // Null when the target reports no current layout or returns something that is not
                // a PaneLayoutItem; callers treat null as "no layout active".
                var layout = m_CommandTargetLink.QueryStatus("CurrentPaneLayout") as PaneLayoutItem;
                return layout;
            }
        }

        internal DataPresentationContextHelper ContextHelper
        {
            get
            {
                // Stays null while Environment is null, so any caller reaching SampleCount or
                // CurrentChannelName needs an environment assigned first.
                if ((m_ContextHelper == null) && (Environment != null))
                {
                    m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }
                return m_ContextHelper;
            }
        }

        internal int ContextInjectionCount
        {
            get { return ContextHelper.SampleCount; }
        }

        internal bool ChangingPaneLayoutAllowed
        {
            get
            {
                // Returns true, so UpdateGallery and UpdateAllPaneToggleButtons always take their
                // enabled branches.
                return true;
            }
        }

        private CommonUICommandInfo DefaultCutCommandUI
        {
            get
            {
                // Built on first read from the Cut button's text, image and tooltip. The first
                // read happens in Environment_Notify before that method writes to the buttons, so
                // the captured values are the designer's.
                if (m_DefaultCutCommandUI == null)
                {
                    m_DefaultCutCommandUI = CreateCommandInfoFromButton(CommonUICommandType.Cut, toolStripButtonCut);
                }
                return m_DefaultCutCommandUI;
            }
        }

        private CommonUICommandInfo DefaultCopyCommandUI
        {
            get
            {
                if (m_DefaultCopyCommandUI == null)
                {
                    m_DefaultCopyCommandUI = CreateCommandInfoFromButton(CommonUICommandType.Copy, toolStripButtonCopy);
                }
                return m_DefaultCopyCommandUI;
            }
        }

        private CommonUICommandInfo DefaultPasteCommandUI
        {
            get
            {
                if (m_DefaultPasteCommandUI == null)
                {
                    m_DefaultPasteCommandUI = CreateCommandInfoFromButton(CommonUICommandType.Paste, toolStripButtonPaste);
                }
                return m_DefaultPasteCommandUI;
            }
        }

        /// <summary>
        /// Called from the constructor before the ribbon structure is memorized, so the optional
        /// debug strip is already present in that snapshot.
        /// </summary>
        private void InitializePeakDetectionDebugViewIfEnabled()
        {
            if (IsPeakDetectionDebugViewEnabled())
            {
                InitializePeakDetectionDebugView();
            }
        }

        private bool IsPeakDetectionDebugViewEnabled()
        {
            bool isEnabled = false;

            // Registry.GetValue returns the default 0 when the value is absent and null when the
            // key is absent; Convert.ToInt32 turns null into 0, so both cases leave the view off.
            // A stored 1 gives 1 and enables it.
            var registryResult = Convert.ToInt32(Registry.GetValue(PeakDetectionDebugViewRegistryKey, PeakDetectionDebugViewRegistryValue, 0));
            isEnabled = isEnabled || (registryResult != 0);

            return isEnabled;
        }

        /// <summary>
        /// Builds the debug toolstrip and its single button in code, styled like the designer
        /// toolstrips but with a table layout.
        /// </summary>
        private void InitializePeakDetectionDebugView()
        {
            m_toolStripExDebug = new Syncfusion.Windows.Forms.Tools.ToolStripEx();

            m_toolStripExDebug.CollapsedDropDownButtonText = "Debug";
            m_toolStripExDebug.ForeColor = System.Drawing.Color.MidnightBlue;
            m_toolStripExDebug.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            m_toolStripExDebug.Image = null;
            m_toolStripExDebug.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            m_toolStripExDebug.Name = "toolStripExDebug";
            m_toolStripExDebug.ShowLauncher = false;
            m_toolStripExDebug.Text = "Debug";
            // Added directly to the Home merge container, next to the designer toolstrips and the
            // link toolstrip.
            ribbonPanelMergeContainerDataProcessingHome.Controls.Add(m_toolStripExDebug);

            m_ToolStripButtonShowPeakDetectionWindow = new System.Windows.Forms.ToolStripButton();
            m_ToolStripButtonShowPeakDetectionWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            m_ToolStripButtonShowPeakDetectionWindow.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ShowChromatogram16x16;
            m_ToolStripButtonShowPeakDetectionWindow.ImageTransparentColor = Color.Magenta;
            m_ToolStripButtonShowPeakDetectionWindow.Name = "toolStripButtonShowPeakDetectionWindow";
            m_ToolStripButtonShowPeakDetectionWindow.Size = new System.Drawing.Size(99, 20);
            // The tag is the pane id, matched by the same toggle and checked-state logic as the
            // designer buttons.
            m_ToolStripButtonShowPeakDetectionWindow.Tag = "peakdetectiondebugview";
            m_ToolStripButtonShowPeakDetectionWindow.Text = "Peak Detection";
            // Wired here rather than in SubscribeToPaneToggleEvents because the button exists only
            // when the debug view is enabled.
            m_ToolStripButtonShowPeakDetectionWindow.Click += new EventHandler(TogglePaneButton_Click);
            m_toolStripExDebug.Items.Add(m_ToolStripButtonShowPeakDetectionWindow);
        }

        private void ExecuteCommand(IChangeCommand command)
        {
            m_CommandTargetLink.TryExecuteCommand(command);
        }

        private void ChangeLayoutTo(PaneLayoutItem newLayout)
        {
            // The command carries the requested layout together with the current one, read at this
            // moment; every layout change made from this tab passes through here.
            var command = new ChangeCommand<PaneLayoutItem>("ChangeLayout", "ChangeLayout", "Change Layout", "Change Layout", newLayout, CurrentPaneLayout);
            ExecuteCommand(command);
        }

        /// <summary>
        /// Refreshes the navigation buttons first, then the pane toggles, then the gallery; this
        /// runs whenever a new non-null command target is set.
        /// </summary>
        private void UpdateAllRibbonItems()
        {
            UpdateSampleContextButtons();
            UpdateChannelContextButtons();
            UpdatePeakContextButtons();
            UpdateAllPaneToggleButtons();
            UpdateGallery();
        }

        /// <summary>
        /// Binds key sequences to the tab, the clipboard, navigation, gallery and pane-toggle
        /// items. It uses the accelerator object that the frame controls keep for the active
        /// category's object type id.
        /// </summary>
        private void InitAcceleratorKeys()
        {
            if ((Environment == null) || (Environment.FrameControls == null) || (Environment.ActiveCategory == null))
            {
                return;
            }
            SuperAccelerator sa = Environment.FrameControls.GetKeyAccelerator(Environment.ActiveCategory.ObjectTypeID);
            if (sa == null)
            {
                return;
            }
            sa.SetAccelerator(HomeRibbonTab, "TH");
            sa.SetAccelerator(toolStripButtonCopy, "C");
            sa.SetAccelerator(toolStripButtonCut, "X");
            sa.SetAccelerator(toolStripButtonPaste, "V");

            sa.SetAccelerator(toolStripButtonNextInjection, "IN");
            sa.SetAccelerator(toolStripButtonPreviousInjection, "IP");
            sa.SetAccelerator(toolStripButtonNextChannel, "LN");
            sa.SetAccelerator(toolStripButtonPreviousChannel, "LP");
            sa.SetAccelerator(toolStripButtonNextComponent, "MN");
            sa.SetAccelerator(toolStripButtonPreviousComponent, "MP");
            sa.SetAccelerator(toolStripGalleryPresets, "R");

            sa.SetAccelerator(toolStripButtonShowChromatogram, "PH");
            sa.SetAccelerator(toolStripButtonShowCalibration, "PB");
            sa.SetAccelerator(toolStripButtonShowReport, "PR");
            sa.SetAccelerator(toolStripButtonShowProcessingMethod, "PM");
            sa.SetAccelerator(toolStripButtonShowPeakPropertyWindow, "PK");
            sa.SetAccelerator(toolStripButtonShowIsoPlot, "PU");
            sa.SetAccelerator(toolStripButtonShowSpectralPlot, "PS");
            sa.SetAccelerator(toolStripButtonShowFlSpectralPlot, "PF");
            sa.SetAccelerator(toolStripButtonShowMsSpectralPlot, "PA");
            sa.SetAccelerator(toolStripButtonShowAmpSpectralPlot, "IT");
            sa.SetAccelerator(toolStripButtonShowDataTrending, "PC");
            sa.SetAccelerator(toolStripButtonShowInjectionRackView, "PV");
            sa.SetAccelerator(toolStripButtonShowComponentTraces, "PT");
            sa.SetAccelerator(toolStripButtonShowMassAutoFilters, "MA");
            sa.SetAccelerator(toolStripButtonShowFractionTrayView, "PW");
            sa.SetAccelerator(toolStripButtonShowTentativePeaks, "PX");
            // The link toolstrip sets the accelerator on its own button; its field is assigned in
            // the constructor, before Environment can be set.
            m_GeneralLinkSettingsRibbonToolStripControl.SetLinkButtonAcceleratorKey(sa, "LL");
        }

        private void QueryAndExecuteCommand(string commandStatusQueryId)
        {
            // Navigation commands are fetched from the target as status objects by id; a null
            // result means the target offers no such command, and nothing runs.
            var command = m_CommandTargetLink.QueryStatusObject<IChangeCommand>(commandStatusQueryId);
            if (command == null)
            {
                return;
            }
            ExecuteCommand(command);
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public DataProcessingRibbonTabs()
        {
            // Order matters here. The designer controls come first, then the link toolstrip and
            // the optional debug strip are added to the Home panel. Only then is the panel
            // memorized, so the added strips are in the snapshot. Pane clicks and status changes
            // are wired last.
            InitializeComponent();
            m_GeneralLinkSettingsRibbonToolStripControl = new GeneralChromatogramLinkRibbonToolStripControl();
            // The link toolstrip shares this object's command target link, so later CommandTarget
            // assignments reach it too.
            m_GeneralLinkSettingsRibbonToolStripControl.ChangeCommandTarget = m_CommandTargetLink;
            ribbonPanelMergeContainerDataProcessingHome.Controls.Add(m_GeneralLinkSettingsRibbonToolStripControl.ToolStrip);

            InitializePeakDetectionDebugViewIfEnabled();

            m_OriginalHomeRibbonTabStructure = RibbonDisposeHelper.MemorizeRibbonTabStructure(ribbonPanelMergeContainerDataProcessingHome);
            SubscribeToPaneToggleEvents();
            // From here on, the status ids raised by the linked target drive the button refresh in
            // CommandTarget_StatusChanged.
            m_CommandTargetLink.StatusChanged += CommandTarget_StatusChanged;
        }

        public static Image DefaultPaneLayoutGalleryImage
        {
            get
            {
                if (m_DefaultPaneLayoutGalleryImage == null)
                {
                    m_DefaultPaneLayoutGalleryImage = Resources.Preset_Default;
                }
                return m_DefaultPaneLayoutGalleryImage;
            }
        }

        /// <summary>
        /// Clipboard commands bypass the command target link and go to the environment's active
        /// category; with no environment or no active category, a click does nothing.
        /// </summary>
        private void ExecuteCommonUICommand(CommonUICommandType command)
        {
            if (Environment == null)
            {
                return;
            }
            if (Environment.ActiveCategory == null)
            {
                return;
            }
            Environment.ActiveCategory.ExecuteCommonUICommand(command);
        }

        /// <summary>
        /// Fill the ribbon gallery with the existing pane layouts
        /// </summary>
        private void FillGallery()
        {
            // Clearing first drops the four placeholder items from the designer and any items from
            // a previous target, so the gallery lists only the current manager's layouts.
            toolStripGalleryPresets.Items.Clear();
            IList<ExistingLayoutItem> layoutList = LayoutManager.Items;
            foreach (ExistingLayoutItem p in layoutList)
            {
                string name = p.Name;
                var image = p.Image;

                // Layouts without their own image fall back to the shared default preset image.
                if (image == null)
                {
                    image = DefaultPaneLayoutGalleryImage;
                }
                var galleryItem = new ToolStripGalleryItem();
                galleryItem.Image = image;
                galleryItem.Text = name;
                // The layout item kept in Tag is read back when this gallery item is clicked.
                galleryItem.Tag = p;
                toolStripGalleryPresets.Items.Add(galleryItem);
            }
        }

        /// <summary>
        /// Update the ribbon gallery according to the current presetcontext.
        /// </summary>
        private void UpdateGallery()
        {
            // With ChangingPaneLayoutAllowed true, the gallery stays enabled with the double
            // horizontal scroller; a false value would disable it and remove the scroller.
            bool allowChange = ChangingPaneLayoutAllowed;
            toolStripGalleryPresets.Enabled = allowChange;
            if (allowChange)
            {
                toolStripGalleryPresets.ScrollerType = ToolStripGalleryScrollerType.HorzDouble;
            }
            else
            {
                toolStripGalleryPresets.ScrollerType = ToolStripGalleryScrollerType.None;
            }
        }

        /// <summary>
        /// Handle a click on an item in the gallery.
        /// Start the appropriate command.
        /// </summary>
        private void toolStripGalleryPresets_GalleryItemClicked(object sender, ToolStripGalleryItemEventArgs args)
        {
            if (args.GalleryItem == null)
            {
                return;
            }
            // Gallery items whose Tag is not an ExistingLayoutItem, such as the designer
            // placeholders, are ignored.
            var layoutItem = args.GalleryItem.Tag as ExistingLayoutItem;
            if (layoutItem == null)
            {
                return;
            }
            // The chosen layout is sent as a ChangeLayout command; the toggle buttons' checked
            // states are refreshed when the target raises a Layout status change.
            ChangeLayoutTo(layoutItem.Layout);
        }

        /// <summary>
        /// Update the display state of the button used to toggle a pane display.
        /// Determines the current pane layout and delegates to <see cref="UpdatePaneToggleButton(System.Windows.Forms.ToolStripButton,PaneLayoutItem)"/>
        /// </summary>
        private void UpdatePaneToggleButton(ToolStripButton button)
        {
            // Reads the current layout on each call; UpdateAllPaneToggleButtons instead reads it
            // once and passes it to the overload for every button.
            UpdatePaneToggleButton(button, CurrentPaneLayout);
        }

        /// <summary>
        /// Update the display state of the button used to toggle a pane display.
        /// </summary>
        private void UpdatePaneToggleButton(ToolStripButton button, PaneLayoutItem layout)
        {
            // Buttons without a tag string are left untouched.
            var paneIdString = button.Tag as string;
            if (string.IsNullOrEmpty(paneIdString))
            {
                return;
            }
            // With no current layout no pane is shown, so the button is unchecked.
            if (layout == null)
            {
                button.Checked = false;
                return;
            }
            // The button is checked when any listed id is in the layout. For example, Tag
            // "isoplot,isospectralplot" splits into two ids, and a layout holding only
            // "isospectralplot" still checks the button.
            string[] paneIds = paneIdString.Split(',');
            button.Checked = layout.ContainsPaneWithOneOfTheIds(paneIds);
        }

        /// <summary>
        /// Update the display state of all buttons used to toggle pane displays.
        /// Determines the current pane layout and delegates to <see cref="UpdatePaneToggleButton(System.Windows.Forms.ToolStripButton,PaneLayoutItem)"/>
        /// </summary>
        private void UpdateAllPaneToggleButtons()
        {
            // All pane-toggle buttons are enabled or disabled together. Their checked states are
            // recomputed only when changes are allowed, and all against the one layout read below.
            bool allowChange = ChangingPaneLayoutAllowed;
            toolStripButtonShowCalibration.Enabled = allowChange;
            toolStripButtonShowReport.Enabled = allowChange;
            toolStripButtonShowProcessingMethod.Enabled = allowChange;
            toolStripButtonShowChromatogram.Enabled = allowChange;
            toolStripButtonShowPeakPropertyWindow.Enabled = allowChange;
            toolStripButtonShowSpectralPlot.Enabled = allowChange;
            toolStripButtonShowFlSpectralPlot.Enabled = allowChange;
            toolStripButtonShowMsSpectralPlot.Enabled = allowChange;
            toolStripButtonShowAmpSpectralPlot.Enabled = allowChange;
            toolStripButtonShowIsoPlot.Enabled = allowChange;
            toolStripButtonShowDataTrending.Enabled = allowChange;
            toolStripButtonShowInjectionRackView.Enabled = allowChange;
            toolStripButtonShowComponentTraces.Enabled = allowChange;
            toolStripButtonShowMassAutoFilters.Enabled = allowChange;
            toolStripButtonShowFractionTrayView.Enabled = allowChange;
            toolStripButtonShowTentativePeaks.Enabled = allowChange;

            // The debug button exists only when the registry switch was on at construction.
            if (m_ToolStripButtonShowPeakDetectionWindow != null)
            {
                m_ToolStripButtonShowPeakDetectionWindow.Enabled = allowChange;
            }

            if (allowChange)
            {
                PaneLayoutItem layout = CurrentPaneLayout;
                UpdatePaneToggleButton(toolStripButtonShowCalibration, layout);
                UpdatePaneToggleButton(toolStripButtonShowReport, layout);
                UpdatePaneToggleButton(toolStripButtonShowProcessingMethod, layout);
                UpdatePaneToggleButton(toolStripButtonShowChromatogram, layout);
                UpdatePaneToggleButton(toolStripButtonShowPeakPropertyWindow, layout);
                UpdatePaneToggleButton(toolStripButtonShowSpectralPlot, layout);
                UpdatePaneToggleButton(toolStripButtonShowFlSpectralPlot, layout);
                UpdatePaneToggleButton(toolStripButtonShowMsSpectralPlot, layout);
                UpdatePaneToggleButton(toolStripButtonShowAmpSpectralPlot, layout);
                UpdatePaneToggleButton(toolStripButtonShowIsoPlot, layout);
                UpdatePaneToggleButton(toolStripButtonShowDataTrending, layout);
                UpdatePaneToggleButton(toolStripButtonShowInjectionRackView, layout);
                UpdatePaneToggleButton(toolStripButtonShowComponentTraces, layout);
                UpdatePaneToggleButton(toolStripButtonShowMassAutoFilters, layout);
                UpdatePaneToggleButton(toolStripButtonShowFractionTrayView, layout);
                UpdatePaneToggleButton(toolStripButtonShowTentativePeaks, layout);

                if (m_ToolStripButtonShowPeakDetectionWindow != null)
                {
                    UpdatePaneToggleButton(m_ToolStripButtonShowPeakDetectionWindow, layout);
                }
            }
        }

        /// <summary>
        /// Attach to all buttons to switch a pane on, respectively to switch it off.
        /// </summary>
        private void SubscribeToPaneToggleEvents()
        {
            // Every designer pane button shares one handler; the debug pane button is wired
            // separately in InitializePeakDetectionDebugView.
            toolStripButtonShowCalibration.Click += TogglePaneButton_Click;
            toolStripButtonShowReport.Click += TogglePaneButton_Click;
            toolStripButtonShowProcessingMethod.Click += TogglePaneButton_Click;
            toolStripButtonShowChromatogram.Click += TogglePaneButton_Click;
            toolStripButtonShowPeakPropertyWindow.Click += TogglePaneButton_Click;
            toolStripButtonShowSpectralPlot.Click += TogglePaneButton_Click;
            toolStripButtonShowFlSpectralPlot.Click += TogglePaneButton_Click;
            toolStripButtonShowMsSpectralPlot.Click += TogglePaneButton_Click;
            toolStripButtonShowAmpSpectralPlot.Click += TogglePaneButton_Click;
            toolStripButtonShowIsoPlot.Click += TogglePaneButton_Click;
            toolStripButtonShowDataTrending.Click += TogglePaneButton_Click;
            toolStripButtonShowInjectionRackView.Click += TogglePaneButton_Click;
            toolStripButtonShowComponentTraces.Click += TogglePaneButton_Click;
            toolStripButtonShowMassAutoFilters.Click += TogglePaneButton_Click;
            toolStripButtonShowFractionTrayView.Click += TogglePaneButton_Click;
            toolStripButtonShowTentativePeaks.Click += TogglePaneButton_Click;
        }

        /// <summary>
        /// Splits the clicked button's Tag into pane ids, shows or hides those panes, and then sets
        /// the button's checked state from the layout read afterwards. Any exception is passed to
        /// the environment's error handler.
        /// </summary>
        private void TogglePaneButton_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripButton btn = sender as ToolStripButton;
                if (btn == null)
                {
                    return;
                }
                string paneIdsString = btn.Tag as string;
                if (string.IsNullOrEmpty(paneIdsString))
                {
                    return;
                }
                string[] paneIds = paneIdsString.Split(',');
                ShowHidePanesWithIds(paneIds);
                // The checked state is recomputed from CurrentPaneLayout right after the layout
                // command, so the button reflects the layout the target now reports.
                UpdatePaneToggleButton(btn);
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true); ;
            }
        }

        private void ShowHidePanesWithIds(IEnumerable<string> paneIds)
        {
            if (paneIds == null)
            {
                return;
            }
            // There are three paths. With no layout, a fresh one is built from the ids. A layout
            // holding any of the ids has all of them removed. Otherwise a layout with the ids
            // added is found or created, and the first id is focused.
            var currentLayout = CurrentPaneLayout;
            if (currentLayout == null)
            {
                // happens when no injection is active.
                var layout1 = LayoutManager.LayoutPaneCombinationManager.BuildPaneLayout(paneIds, true);
                ChangeLayoutTo(layout1);
                return;
            }
            if (currentLayout.ContainsPaneWithOneOfTheIds(paneIds))
            {
                // At least one pane of the specified ids are currently displayed. Hide all of these panes.
                foreach (var p in paneIds)
                {
                    // Removal runs once per id, each time on the result of the previous step; for
                    // "isoplot,isospectralplot", both ids are removed in two steps before one
                    // ChangeLayout command is sent.
                    currentLayout = PaneLayoutItem.GetLayoutWithOneRemovedPane(currentLayout, p);
                }
                ChangeLayoutTo(currentLayout);
            }
            else
            {
                currentLayout = LayoutManager.LayoutPaneCombinationManager.FindOrCreateLayoutWithAdditionalPanes(currentLayout, paneIds);
                ChangeLayoutTo(currentLayout);
                // Focus goes to the pane with the first id of the list, after the layout change
                // has been sent.
                Environment.MainViewPane.FocusObject(paneIds.FirstOrDefault());
            }
        }

        /// <summary>
        /// Single-id variant of ShowHidePanesWithIds. When no layout is active, the add branch runs
        /// and passes a null current layout to FindOrCreateLayoutWithAdditionalPane.
        /// </summary>
        private void ShowHidePaneWithId(string paneId)
        {
            PaneLayoutItem currentLayout = CurrentPaneLayout;
            PaneLayoutItem layout;

            if (currentLayout != null && currentLayout.ContainsPaneWithId(paneId))
            {
                layout = PaneLayoutItem.GetLayoutWithOneRemovedPane(currentLayout, paneId);
            }
            else
            {
                layout = LayoutManager.LayoutPaneCombinationManager.FindOrCreateLayoutWithAdditionalPane(currentLayout, paneId);
            }
            ChangeLayoutTo(layout);
        }

        #region peak navigation

        /// <summary>
        /// On the "MS_Quantitation" channel, peak availability is asked as component availability;
        /// the peak buttons and both component Goto methods therefore use the component status ids
        /// there, and the peak ids on any other channel.
        /// </summary>
        private bool HasPreviousPeak { get { if (ContextHelper.CurrentChannelName == "MS_Quantitation") return m_CommandTargetLink.QueryStatusBoolean("HasPreviousComponent"); return m_CommandTargetLink.QueryStatusBoolean("HasPreviousPeak"); } }

        private bool HasNextPeak { get { if (ContextHelper.CurrentChannelName == "MS_Quantitation") return m_CommandTargetLink.QueryStatusBoolean("HasNextComponent"); return m_CommandTargetLink.QueryStatusBoolean("HasNextPeak"); } }

        #endregion

        #region sample navigation

        private bool HasPreviousSample { get { return m_CommandTargetLink.QueryStatusBoolean("HasPreviousSample"); } }

        private bool HasNextSample { get { return m_CommandTargetLink.QueryStatusBoolean("HasNextSample"); } }

        #endregion

        #region channel navigation

        private bool HasPreviousChannel { get { return m_CommandTargetLink.QueryStatusBoolean("HasPreviousChannel"); } }

        private bool HasNextChannel { get { return m_CommandTargetLink.QueryStatusBoolean("HasNextChannel"); } }

        #endregion

        private int CurrentSampleIndex { get { return m_CommandTargetLink.QueryStatusInteger("CurrentSampleIndex"); } }

        #region Sample Navigation

        /// <summary>
        /// Each Goto method checks the matching Has status first, then fetches the navigation
        /// command by its id and runs it.
        /// </summary>
        private void GotoPreviousSample()
        {
            if (!HasPreviousSample)
            {
                return;
            }
            QueryAndExecuteCommand("PreviousSampleCommand");
        }

        private void GotoNextSample()
        {
            if (!HasNextSample)
            {
                return;
            }
            QueryAndExecuteCommand("NextSampleCommand");
        }

        #endregion

        #region Channel Navigation

        private void GotoPreviousChannel()
        {
            if (!HasPreviousChannel)
            {
                return;
            }
            QueryAndExecuteCommand("PreviousChannelCommand");
        }

        private void GotoNextChannel()
        {
            if (!HasNextChannel)
            {
                return;
            }
            QueryAndExecuteCommand("NextChannelCommand");
        }

        #endregion

        #region Component Navigation

        private void GotoPreviousPeak()
        {
            if (!HasPreviousPeak)
            {
                return;
            }
            QueryAndExecuteCommand("PreviousPeakCommand");
        }

        private void GotoNextPeak()
        {
            if (!HasNextPeak)
            {
                return;
            }
            QueryAndExecuteCommand("NextPeakCommand");
        }

        /// <summary>
        /// Guarded by HasNextPeak, which on the "MS_Quantitation" channel already asks for
        /// HasNextComponent.
        /// </summary>
        private void GotoNextComponent()
        {
            if (!HasNextPeak)
            {
                return;
            }
            QueryAndExecuteCommand("NextComponentCommand");
        }

        private void GotoPreviousComponent()
        {
            if (!HasPreviousPeak)
            {
                return;
            }
            QueryAndExecuteCommand("PreviousComponentCommand");
        }

        #endregion

        #region Navigation button update

        /// <summary>
        /// Update the navigation buttons for Sample navigation
        /// </summary>
        private void UpdateSampleContextButtons()
        {
            // The enabled states come from the HasPrevious/HasNext sample queries; any exception
            // goes to the environment's error handler.
            try
            {
                if (Environment == null)
                {
                    toolStripButtonPreviousInjection.Enabled = false;
                    toolStripButtonNextInjection.Enabled = false;
                }
                toolStripButtonPreviousInjection.Enabled = HasPreviousSample;
                toolStripButtonNextInjection.Enabled = HasNextSample;
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        /// <summary>
        /// Update the navigation buttons for channel navigation
        /// </summary>
        private void UpdateChannelContextButtons()
        {
            try
            {
                if (Environment == null)
                {
                    toolStripButtonPreviousChannel.Enabled = false;
                    toolStripButtonNextChannel.Enabled = false;
                }
                toolStripButtonPreviousChannel.Enabled = HasPreviousChannel;
                toolStripButtonNextChannel.Enabled = HasNextChannel;
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        /// <summary>
        /// Update the navigation buttons for peak/component navigation
        /// </summary>
        private void UpdatePeakContextButtons()
        {
            // With no environment, both peak buttons are disabled and no status is queried.
            try
            {
                // Context help: If no environment is assigned to this UI we cannot do anything meaningful
                // Therefore we simply disable all buttons in that case.
                if (Environment == null)
                {
                    toolStripButtonPreviousComponent.Enabled = false;
                    toolStripButtonNextComponent.Enabled = false;
                    return;
                }
                toolStripButtonPreviousComponent.Enabled = HasPreviousPeak;
                toolStripButtonNextComponent.Enabled = HasNextPeak;
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        #endregion

        #region Sample Navigation

        /// <summary>
        /// After moving to another sample, the sample and channel buttons are refreshed at once
        /// rather than waiting for a status change from the target.
        /// </summary>
        private void toolStripButtonPreviousSample_Click(object sender, EventArgs e)
        {
            try
            {
                GotoPreviousSample();
                UpdateSampleContextButtons();
                UpdateChannelContextButtons();
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        private void toolStripButtonNextSample_Click(object sender, EventArgs e)
        {
            try
            {
                GotoNextSample();
                UpdateSampleContextButtons();
                UpdateChannelContextButtons();
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        #endregion

        #region Channel Navigation

        private void toolStripButtonPreviousChannel_Click(object sender, EventArgs e)
        {
            try
            {
                GotoPreviousChannel();
                // Only the channel buttons are refreshed here; the peak buttons follow if the
                // target raises a ContextChannel status change.
                UpdateChannelContextButtons();
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        private void toolStripButtonNextChannel_Click(object sender, EventArgs e)
        {
            try
            {
                GotoNextChannel();
                UpdateChannelContextButtons();
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        #endregion

        #region Component Navigation

        private void toolStripButtonPreviousComponent_Click(object sender, EventArgs e)
        {
            try
            {
                // The same button moves by component on the "MS_Quantitation" channel and by peak
                // on any other.
                if (ContextHelper.CurrentChannelName == "MS_Quantitation")
                {
                    GotoPreviousComponent();
                }
                else
                {
                    GotoPreviousPeak();
                }
                UpdatePeakContextButtons();
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        private void toolStripButtonNextComponent_Click(object sender, EventArgs e)
        {
            try
            {
                if (ContextHelper.CurrentChannelName == "MS_Quantitation")
                {
                    GotoNextComponent();
                }
                else
                {
                    GotoNextPeak();
                }
                UpdatePeakContextButtons();
            }
            catch (Exception err)
            {
                Environment.HandleError(null, err, true);
            }
        }

        #endregion

        private void toolStripButtonCopy_Click(object sender, EventArgs e)
        {
            ExecuteCommonUICommand(CommonUICommandType.Copy);
        }

        private void toolStripButtonCut_Click(object sender, EventArgs e)
        {
            ExecuteCommonUICommand(CommonUICommandType.Cut);
        }

        private void toolStripButtonPaste_Click(object sender, EventArgs e)
        {
            ExecuteCommonUICommand(CommonUICommandType.Paste);
        }

#region Helper

        /// <summary>
        /// Captures a designer button's text, image and tooltip as a command info of the given
        /// type.
        /// </summary>
        private static CommonUICommandInfo CreateCommandInfoFromButton(CommonUICommandType type, ToolStripButton button)
        {
            return new CommonUICommandInfo(type) { Text = button.Text, Image = button.Image, HelpText = button.ToolTipText };
        }

        /// <summary>
        /// Writes an info's text, tooltip and image back to a button and takes the enabled flag
        /// from the separate argument.
        /// </summary>
        private static void CopyCommandInfoToButton(ToolStripButton button, CommonUICommandInfo info, bool enable)
        {
            button.Enabled = enable;
            button.Text = info.Text;
            button.ToolTipText = info.HelpText;
            button.Image = info.Image;
        }

        #endregion

        /// <summary>
        /// Status changes cascade down the hierarchy. A sample change refreshes the sample, channel
        /// and peak buttons; a channel change refreshes channel and peak; a peak change refreshes
        /// only peak; a layout change refreshes the pane toggles. Other ids are ignored.
        /// </summary>
        private void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            switch (e.StatusId)
            {
                case "ContextSample":
                    UpdateSampleContextButtons();
                    UpdateChannelContextButtons();
                    UpdatePeakContextButtons();
                    break;

                case "ContextChannel":
                    UpdateChannelContextButtons();
                    UpdatePeakContextButtons();
                    break;

                case "ContextPeak":
                    UpdatePeakContextButtons();
                    break;

                case "Layout":
                    UpdateAllPaneToggleButtons();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only active-object and active-category changes are handled, and only while an active
        /// object exists.
        /// </summary>
        private void Environment_Notify(object sender, FrameNotification.EventArgs e)
        {
            if ((e.Notification.Type == FrameNotification.NotificationType.ActiveObjectChanged)
                || (e.Notification.Type == FrameNotification.NotificationType.ActiveCategoryChanged))
            {
                if (Environment.ActiveObject == null)
                {
                    return;
                }
                // Runs when no category is active or the active category's object type id is
                // "DataProcessing"; other categories leave the clipboard buttons unchanged.
                if ((Environment.ActiveCategory == null) || (Environment.ActiveCategory.ObjectTypeID == "DataProcessing"))
                {
                    // New infos are built from the cached defaults on each notification and handed
                    // to the active object, whose UpdateCommandUI returns the enabled flag for
                    // that command.
                    var cut = new CommonUICommandInfo(DefaultCutCommandUI);
                    var copy = new CommonUICommandInfo(DefaultCopyCommandUI);
                    var paste = new CommonUICommandInfo(DefaultPasteCommandUI);
                    var ena1 = Environment.ActiveObject.UpdateCommandUI(cut);
                    var ena2 = Environment.ActiveObject.UpdateCommandUI(copy);
                    var ena3 = Environment.ActiveObject.UpdateCommandUI(paste);

                    // Each button takes the info and flag returned for its own command, so the
                    // active object decides both its look and its availability.
                    CopyCommandInfoToButton(toolStripButtonCut, cut, ena1);
                    CopyCommandInfoToButton(toolStripButtonCopy, copy, ena2);
                    CopyCommandInfoToButton(toolStripButtonPaste, paste, ena3);
                }
            }
        }

        /// <summary>
        /// Only the "SelectedReportTableColumns" change is handled; it makes sure a pane from the
        /// data trending button's Tag ("resultcharting") is in the layout.
        /// </summary>
        private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            if (e.Id == "SelectedReportTableColumns")
            {
                string[] Ids = (toolStripButtonShowDataTrending.Tag as string).Split(',');
                var currentLayout = CurrentPaneLayout;
                // Nothing happens when the layout already holds that pane; a null layout counts as
                // not holding it.
                if (currentLayout == null || !currentLayout.ContainsPaneWithOneOfTheIds(Ids))
                {
                    var newLayoutWithPaneAdded = LayoutManager.LayoutPaneCombinationManager.FindOrCreateLayoutWithAdditionalPanes(CurrentPaneLayout, Ids); 
                    // The layout change runs inside an undo/redo scope named with the report-table
                    // column selection resource text.
                    using (new UndoRedoCommandScope(m_Environment.UndoRedo, Resources.COMMANDNAME_APPLYREPORTTABLECOLUMNSELECTION, Resources.COMMANDNAME_APPLYREPORTTABLECOLUMNSELECTION))
                    {
                        ChangeLayoutTo(newLayoutWithPaneAdded);
                    }
                    // Refreshes the trending button's checked state right after the layout change.
                    UpdatePaneToggleButton(toolStripButtonShowDataTrending);
                }
            }
        }

        /// <summary>
        /// Detaches the link toolstrip from the command target before disposing it, and takes the
        /// Home panel back from the tab item. It then disposes the designer components and passes
        /// the memorized ribbon structure to RibbonDisposeHelper.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup vital links to environment
                m_GeneralLinkSettingsRibbonToolStripControl.ChangeCommandTarget = null;
                m_GeneralLinkSettingsRibbonToolStripControl.Dispose();

                if (m_ToolStripTabItemDataProcessingHome != null)
                {
                    m_ToolStripTabItemDataProcessingHome.Panel = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }

                // Handle all locally created ribbon contents
                RibbonDisposeHelper.DisposeRibbonItems(m_OriginalHomeRibbonTabStructure);
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private IContainer components = null;
        /// <summary>
        /// The Home tab's panel; HomeRibbonTab lends it to the tab item, and the constructor adds
        /// the link and debug strips to it.
        /// </summary>
        private RibbonPanelMergeContainer ribbonPanelMergeContainerDataProcessingHome;
        private ToolStripPanelItem toolStripPanelItemToggleViews1;
        private ToolStripButton toolStripButtonShowCalibration;
        private ToolStripButton toolStripButtonShowReport;
        private ToolStripButton toolStripButtonShowProcessingMethod;
        private ToolStripPanelItem toolStripPanelItemToggleViews2;
        private ToolStripButton toolStripButtonShowPeakPropertyWindow;
        private ToolStripButton toolStripButtonShowChromatogram;
        private ToolStripPanelItem toolStripPanelItemToggleViews3;
        private ToolStripButton toolStripButtonShowSpectralPlot;
        private ToolStripButton toolStripButtonShowIsoPlot;
        private ToolStripEx toolStripExClipboard;
        private ToolStripPanelItem toolStripPanelItemCutCopy;
        private ToolStripButton toolStripButtonCut;
        private ToolStripButton toolStripButtonCopy;
        private ToolStripEx toolStripExNavigation;
        private ToolStripPanelItem toolStripPanelItem2;
        private ToolStripButton toolStripButtonPreviousChannel;
        private ToolStripButton toolStripButtonPreviousInjection;
        private ToolStripButton toolStripButtonPreviousComponent;
        private ToolStripButton toolStripButtonNextInjection;
        private ToolStripButton toolStripButtonNextChannel;
        private ToolStripButton toolStripButtonNextComponent;
        private ToolStripEx toolStripExPanes;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonPaste;
        /// <summary>
        /// Refilled by FillGallery from the layout manager; GalleryItemClicked sends the chosen
        /// layout.
        /// </summary>
        private ToolStripGallery toolStripGalleryPresets;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripEx toolStripExPresets;
        /// <summary>
        /// Its Tag is also read by Context_OnOtherDataObjectChanged to find the pane it must show.
        /// </summary>
        private ToolStripButton toolStripButtonShowDataTrending;
        private ToolStripButton toolStripButtonShowFlSpectralPlot;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripPanelItem toolStripPanelItemToggleViews4;
        private ToolStripButton toolStripButtonShowAmpSpectralPlot;
        private ToolStripButton toolStripButtonShowInjectionRackView;
        private ToolStripButton toolStripButtonShowFractionTrayView;
        private ToolStripButton toolStripButtonShowMsSpectralPlot;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripPanelItem toolStripPanelItemToggleViews5;
        private ToolStripButton toolStripButtonShowComponentTraces;
        private ToolStripButton toolStripButtonShowTentativePeaks;
        private ToolStripButton toolStripButtonShowMassAutoFilters;

        /// <summary>
        /// Each pane-toggle button's Tag set below is the comma-separated pane id list that the
        /// toggle logic splits. The four gallery items added here are placeholders that FillGallery
        /// clears.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DataProcessingRibbonTabs));
            ToolStripGalleryItem toolStripGalleryItem1 = new ToolStripGalleryItem();
            ToolStripGalleryItem toolStripGalleryItem2 = new ToolStripGalleryItem();
            ToolStripGalleryItem toolStripGalleryItem3 = new ToolStripGalleryItem();
            ToolStripGalleryItem toolStripGalleryItem4 = new ToolStripGalleryItem();
            this.ribbonPanelMergeContainerDataProcessingHome = new RibbonPanelMergeContainer();
            this.toolStripExClipboard = new ToolStripEx();
            this.toolStripButtonPaste = new ToolStripButton();
            this.toolStripPanelItemCutCopy = new ToolStripPanelItem();
            this.toolStripButtonCut = new ToolStripButton();
            this.toolStripButtonCopy = new ToolStripButton();
            this.toolStripExNavigation = new ToolStripEx();
            this.toolStripPanelItem2 = new ToolStripPanelItem();
            this.toolStripButtonPreviousInjection = new ToolStripButton();
            this.toolStripButtonPreviousChannel = new ToolStripButton();
            this.toolStripButtonPreviousComponent = new ToolStripButton();
            this.toolStripButtonNextInjection = new ToolStripButton();
            this.toolStripButtonNextChannel = new ToolStripButton();
            this.toolStripButtonNextComponent = new ToolStripButton();
            this.toolStripExPresets = new ToolStripEx();
            this.toolStripGalleryPresets = new ToolStripGallery();
            this.toolStripExPanes = new ToolStripEx();
            this.toolStripPanelItemToggleViews1 = new ToolStripPanelItem();
            this.toolStripButtonShowChromatogram = new ToolStripButton();
            this.toolStripButtonShowCalibration = new ToolStripButton();
            this.toolStripButtonShowReport = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripPanelItemToggleViews2 = new ToolStripPanelItem();
            this.toolStripButtonShowProcessingMethod = new ToolStripButton();
            this.toolStripButtonShowPeakPropertyWindow = new ToolStripButton();
            this.toolStripButtonShowDataTrending = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripPanelItemToggleViews3 = new ToolStripPanelItem();
            this.toolStripButtonShowIsoPlot = new ToolStripButton();
            this.toolStripButtonShowSpectralPlot = new ToolStripButton();
            this.toolStripButtonShowFlSpectralPlot = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripPanelItemToggleViews4 = new ToolStripPanelItem();
            this.toolStripButtonShowAmpSpectralPlot = new ToolStripButton();
            this.toolStripButtonShowInjectionRackView = new ToolStripButton();
            this.toolStripButtonShowFractionTrayView = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripPanelItemToggleViews5 = new ToolStripPanelItem();
            this.toolStripButtonShowMsSpectralPlot = new ToolStripButton();
            this.toolStripButtonShowComponentTraces = new ToolStripButton();
            this.toolStripButtonShowTentativePeaks = new ToolStripButton();
            this.toolStripButtonShowMassAutoFilters = new ToolStripButton();
            this.ribbonPanelMergeContainerDataProcessingHome.SuspendLayout();
            this.toolStripExClipboard.SuspendLayout();
            this.toolStripExNavigation.SuspendLayout();
            this.toolStripExPresets.SuspendLayout();
            this.toolStripExPanes.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainerDataProcessingHome
            // 
            this.ribbonPanelMergeContainerDataProcessingHome.CaptionAlignment = CaptionAlignment.Far;
            this.ribbonPanelMergeContainerDataProcessingHome.Controls.Add(this.toolStripExClipboard);
            this.ribbonPanelMergeContainerDataProcessingHome.Controls.Add(this.toolStripExNavigation);
            this.ribbonPanelMergeContainerDataProcessingHome.Controls.Add(this.toolStripExPresets);
            this.ribbonPanelMergeContainerDataProcessingHome.Controls.Add(this.toolStripExPanes);
            resources.ApplyResources(this.ribbonPanelMergeContainerDataProcessingHome, "ribbonPanelMergeContainerDataProcessingHome");
            this.ribbonPanelMergeContainerDataProcessingHome.Name = "ribbonPanelMergeContainerDataProcessingHome";
            this.ribbonPanelMergeContainerDataProcessingHome.OfficeColorScheme = ToolStripEx.ColorScheme.Silver;
            this.ribbonPanelMergeContainerDataProcessingHome.ScrollPosition = 0;
            // 
            // toolStripExClipboard
            // 
            this.toolStripExClipboard.CaptionAlignment = CaptionAlignment.Far;
            resources.ApplyResources(this.toolStripExClipboard, "toolStripExClipboard");
            this.toolStripExClipboard.ForeColor = Color.MidnightBlue;
            this.toolStripExClipboard.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripExClipboard.Image = null;
            this.toolStripExClipboard.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonPaste,
            this.toolStripPanelItemCutCopy});
            this.toolStripExClipboard.Name = "toolStripExClipboard";
            this.toolStripExClipboard.ShowItemToolTips = true;
            this.toolStripExClipboard.ShowLauncher = false;
            // 
            // toolStripButtonPaste
            // 
            this.toolStripButtonPaste.Image = Resources.Paste_32x32;
            resources.ApplyResources(this.toolStripButtonPaste, "toolStripButtonPaste");
            this.toolStripButtonPaste.Name = "toolStripButtonPaste";
            this.toolStripButtonPaste.Click += new EventHandler(this.toolStripButtonPaste_Click);
            // 
            // toolStripPanelItemCutCopy
            // 
            this.toolStripPanelItemCutCopy.CausesValidation = false;
            this.toolStripPanelItemCutCopy.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItemCutCopy.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonCut,
            this.toolStripButtonCopy});
            this.toolStripPanelItemCutCopy.Name = "toolStripPanelItemCutCopy";
            this.toolStripPanelItemCutCopy.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemCutCopy, "toolStripPanelItemCutCopy");
            this.toolStripPanelItemCutCopy.Transparent = true;
            // 
            // toolStripButtonCut
            // 
            this.toolStripButtonCut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCut.Image = Resources.Cut_16x16;
            resources.ApplyResources(this.toolStripButtonCut, "toolStripButtonCut");
            this.toolStripButtonCut.Name = "toolStripButtonCut";
            this.toolStripButtonCut.Click += new EventHandler(this.toolStripButtonCut_Click);
            // 
            // toolStripButtonCopy
            // 
            this.toolStripButtonCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCopy.Image = Resources.Copy_16x16;
            resources.ApplyResources(this.toolStripButtonCopy, "toolStripButtonCopy");
            this.toolStripButtonCopy.Name = "toolStripButtonCopy";
            this.toolStripButtonCopy.Click += new EventHandler(this.toolStripButtonCopy_Click);
            // 
            // toolStripExNavigation
            // 
            resources.ApplyResources(this.toolStripExNavigation, "toolStripExNavigation");
            this.toolStripExNavigation.ForeColor = Color.MidnightBlue;
            this.toolStripExNavigation.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripExNavigation.Image = Resources.NextInjection16x16;
            this.toolStripExNavigation.Items.AddRange(new ToolStripItem[] {
            this.toolStripPanelItem2});
            this.toolStripExNavigation.LayoutStyle = ToolStripLayoutStyle.Table;
            this.toolStripExNavigation.Name = "toolStripExNavigation";
            this.toolStripExNavigation.ShowItemToolTips = true;
            this.toolStripExNavigation.ShowLauncher = false;
            // 
            // toolStripPanelItem2
            // 
            this.toolStripPanelItem2.CausesValidation = false;
            this.toolStripPanelItem2.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItem2.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonPreviousInjection,
            this.toolStripButtonPreviousChannel,
            this.toolStripButtonPreviousComponent,
            this.toolStripButtonNextInjection,
            this.toolStripButtonNextChannel,
            this.toolStripButtonNextComponent});
            this.toolStripPanelItem2.Name = "toolStripPanelItem2";
            this.toolStripPanelItem2.Padding = new Padding(8, 2, 2, 2);
            this.toolStripPanelItem2.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem2, "toolStripPanelItem2");
            this.toolStripPanelItem2.Transparent = true;
            // 
            // toolStripButtonPreviousInjection
            // 
            this.toolStripButtonPreviousInjection.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPreviousInjection.Image = Resources.PreviousInjection16x16;
            resources.ApplyResources(this.toolStripButtonPreviousInjection, "toolStripButtonPreviousInjection");
            this.toolStripButtonPreviousInjection.Name = "toolStripButtonPreviousInjection";
            this.toolStripButtonPreviousInjection.Click += new EventHandler(this.toolStripButtonPreviousSample_Click);
            // 
            // toolStripButtonPreviousChannel
            // 
            this.toolStripButtonPreviousChannel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPreviousChannel.Image = Resources.PreviousChannel16x16;
            resources.ApplyResources(this.toolStripButtonPreviousChannel, "toolStripButtonPreviousChannel");
            this.toolStripButtonPreviousChannel.Name = "toolStripButtonPreviousChannel";
            this.toolStripButtonPreviousChannel.Click += new EventHandler(this.toolStripButtonPreviousChannel_Click);
            // 
            // toolStripButtonPreviousComponent
            // 
            this.toolStripButtonPreviousComponent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPreviousComponent.Image = Resources.PreviousPeak_16x16;
            resources.ApplyResources(this.toolStripButtonPreviousComponent, "toolStripButtonPreviousComponent");
            this.toolStripButtonPreviousComponent.Name = "toolStripButtonPreviousComponent";
            this.toolStripButtonPreviousComponent.Click += new EventHandler(this.toolStripButtonPreviousComponent_Click);
            // 
            // toolStripButtonNextInjection
            // 
            this.toolStripButtonNextInjection.Image = Resources.NextInjection16x16;
            resources.ApplyResources(this.toolStripButtonNextInjection, "toolStripButtonNextInjection");
            this.toolStripButtonNextInjection.Name = "toolStripButtonNextInjection";
            this.toolStripButtonNextInjection.Click += new EventHandler(this.toolStripButtonNextSample_Click);
            // 
            // toolStripButtonNextChannel
            // 
            this.toolStripButtonNextChannel.Image = Resources.NextChannel16x16;
            resources.ApplyResources(this.toolStripButtonNextChannel, "toolStripButtonNextChannel");
            this.toolStripButtonNextChannel.Name = "toolStripButtonNextChannel";
            this.toolStripButtonNextChannel.Click += new EventHandler(this.toolStripButtonNextChannel_Click);
            // 
            // toolStripButtonNextComponent
            // 
            this.toolStripButtonNextComponent.Image = Resources.NextPeak_16x16;
            resources.ApplyResources(this.toolStripButtonNextComponent, "toolStripButtonNextComponent");
            this.toolStripButtonNextComponent.Name = "toolStripButtonNextComponent";
            this.toolStripButtonNextComponent.Click += new EventHandler(this.toolStripButtonNextComponent_Click);
            // 
            // toolStripExPresets
            // 
            this.toolStripExPresets.CanOverflow = false;
            resources.ApplyResources(this.toolStripExPresets, "toolStripExPresets");
            this.toolStripExPresets.ForeColor = Color.MidnightBlue;
            this.toolStripExPresets.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripExPresets.Image = Resources.PaneLayouts;
            this.toolStripExPresets.Items.AddRange(new ToolStripItem[] {
            this.toolStripGalleryPresets});
            this.toolStripExPresets.Name = "toolStripExPresets";
            this.toolStripExPresets.ShowLauncher = false;
            // 
            // toolStripGalleryPresets
            // 
            this.toolStripGalleryPresets.CaptionText = "";
            this.toolStripGalleryPresets.Dimensions = new Size(2, 1);
            this.toolStripGalleryPresets.DropDownDimensions = new Size(4, 0);
            this.toolStripGalleryPresets.ItemBackColor = Color.Empty;
            this.toolStripGalleryPresets.ItemImageSize = new Size(64, 48);
            this.toolStripGalleryPresets.ItemPadding = new Padding(1);
            toolStripGalleryItem1.Image = Resources.Preset_Default;
            toolStripGalleryItem1.ToolTipText = "";
            toolStripGalleryItem2.Image = Resources.Preset_Default;
            toolStripGalleryItem2.ToolTipText = "";
            toolStripGalleryItem3.Image = Resources.Preset_Default;
            toolStripGalleryItem3.ToolTipText = "";
            toolStripGalleryItem4.Image = Resources.Preset_Default;
            toolStripGalleryItem4.ImageTransparentColor = Color.Magenta;
            toolStripGalleryItem4.ToolTipText = "";
            this.toolStripGalleryPresets.Items.Add(toolStripGalleryItem1);
            this.toolStripGalleryPresets.Items.Add(toolStripGalleryItem2);
            this.toolStripGalleryPresets.Items.Add(toolStripGalleryItem3);
            this.toolStripGalleryPresets.Items.Add(toolStripGalleryItem4);
            this.toolStripGalleryPresets.ItemSize = new Size(100, 68);
            this.toolStripGalleryPresets.Margin = new Padding(2, 1, 0, 2);
            this.toolStripGalleryPresets.Name = "toolStripGalleryPresets";
            this.toolStripGalleryPresets.ScrollerType = ToolStripGalleryScrollerType.HorzDouble;
            this.toolStripGalleryPresets.ShowToolTip = true;
            resources.ApplyResources(this.toolStripGalleryPresets, "toolStripGalleryPresets");
            this.toolStripGalleryPresets.GalleryItemClicked += new ToolStripGalleryItemEventHandler(this.toolStripGalleryPresets_GalleryItemClicked);
            // 
            // toolStripExPanes
            // 
            resources.ApplyResources(this.toolStripExPanes, "toolStripExPanes");
            this.toolStripExPanes.ForeColor = Color.MidnightBlue;
            this.toolStripExPanes.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripExPanes.Image = Resources.PaneLayouts;
            this.toolStripExPanes.Items.AddRange(new ToolStripItem[] {
            this.toolStripPanelItemToggleViews1,
            this.toolStripSeparator1,
            this.toolStripPanelItemToggleViews2,
            this.toolStripSeparator2,
            this.toolStripPanelItemToggleViews3,
            this.toolStripSeparator3,
            this.toolStripPanelItemToggleViews4,
            this.toolStripSeparator4,
            this.toolStripPanelItemToggleViews5});
            this.toolStripExPanes.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripExPanes.Name = "toolStripExPanes";
            this.toolStripExPanes.ShowItemToolTips = true;
            this.toolStripExPanes.ShowLauncher = false;
            // 
            // toolStripPanelItemToggleViews1
            // 
            this.toolStripPanelItemToggleViews1.CausesValidation = false;
            this.toolStripPanelItemToggleViews1.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItemToggleViews1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonShowChromatogram,
            this.toolStripButtonShowCalibration,
            this.toolStripButtonShowReport});
            this.toolStripPanelItemToggleViews1.Name = "toolStripPanelItemToggleViews1";
            this.toolStripPanelItemToggleViews1.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemToggleViews1, "toolStripPanelItemToggleViews1");
            this.toolStripPanelItemToggleViews1.Transparent = true;
            // 
            // toolStripButtonShowChromatogram
            // 
            this.toolStripButtonShowChromatogram.Image = Resources.ShowChromatogram16x16;
            resources.ApplyResources(this.toolStripButtonShowChromatogram, "toolStripButtonShowChromatogram");
            this.toolStripButtonShowChromatogram.Name = "toolStripButtonShowChromatogram";
            this.toolStripButtonShowChromatogram.Tag = "integration";
            // 
            // toolStripButtonShowCalibration
            // 
            this.toolStripButtonShowCalibration.Image = Resources.ShowCalibration16x16;
            resources.ApplyResources(this.toolStripButtonShowCalibration, "toolStripButtonShowCalibration");
            this.toolStripButtonShowCalibration.Name = "toolStripButtonShowCalibration";
            this.toolStripButtonShowCalibration.Tag = "calibration";
            // 
            // toolStripButtonShowReport
            // 
            this.toolStripButtonShowReport.Image = Resources.ShowReport16;
            resources.ApplyResources(this.toolStripButtonShowReport, "toolStripButtonShowReport");
            this.toolStripButtonShowReport.Name = "toolStripButtonShowReport";
            this.toolStripButtonShowReport.Tag = "report";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripPanelItemToggleViews2
            // 
            this.toolStripPanelItemToggleViews2.CausesValidation = false;
            this.toolStripPanelItemToggleViews2.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItemToggleViews2.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonShowProcessingMethod,
            this.toolStripButtonShowPeakPropertyWindow,
            this.toolStripButtonShowDataTrending});
            this.toolStripPanelItemToggleViews2.Name = "toolStripPanelItemToggleViews2";
            this.toolStripPanelItemToggleViews2.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemToggleViews2, "toolStripPanelItemToggleViews2");
            this.toolStripPanelItemToggleViews2.Transparent = true;
            // 
            // toolStripButtonShowProcessingMethod
            // 
            this.toolStripButtonShowProcessingMethod.Image = Resources.ShowProcessingMethod16;
            resources.ApplyResources(this.toolStripButtonShowProcessingMethod, "toolStripButtonShowProcessingMethod");
            this.toolStripButtonShowProcessingMethod.Name = "toolStripButtonShowProcessingMethod";
            this.toolStripButtonShowProcessingMethod.Tag = "processingmethodeditor";
            // 
            // toolStripButtonShowPeakPropertyWindow
            // 
            this.toolStripButtonShowPeakPropertyWindow.Image = Resources.ShowPeakProperties16;
            resources.ApplyResources(this.toolStripButtonShowPeakPropertyWindow, "toolStripButtonShowPeakPropertyWindow");
            this.toolStripButtonShowPeakPropertyWindow.Name = "toolStripButtonShowPeakPropertyWindow";
            this.toolStripButtonShowPeakPropertyWindow.Tag = "processingmethodpeakproperty";
            // 
            // toolStripButtonShowDataTrending
            // 
            this.toolStripButtonShowDataTrending.Image = Resources.TrendPlot_16x16;
            resources.ApplyResources(this.toolStripButtonShowDataTrending, "toolStripButtonShowDataTrending");
            this.toolStripButtonShowDataTrending.Name = "toolStripButtonShowDataTrending";
            this.toolStripButtonShowDataTrending.Tag = "resultcharting";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripPanelItemToggleViews3
            // 
            this.toolStripPanelItemToggleViews3.CausesValidation = false;
            this.toolStripPanelItemToggleViews3.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItemToggleViews3.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonShowIsoPlot,
            this.toolStripButtonShowSpectralPlot,
            this.toolStripButtonShowFlSpectralPlot});
            this.toolStripPanelItemToggleViews3.Name = "toolStripPanelItemToggleViews3";
            this.toolStripPanelItemToggleViews3.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemToggleViews3, "toolStripPanelItemToggleViews3");
            this.toolStripPanelItemToggleViews3.Transparent = true;
            // 
            // toolStripButtonShowIsoPlot
            // 
            this.toolStripButtonShowIsoPlot.Image = Resources.ShowIsoPlot16x16;
            resources.ApplyResources(this.toolStripButtonShowIsoPlot, "toolStripButtonShowIsoPlot");
            this.toolStripButtonShowIsoPlot.Name = "toolStripButtonShowIsoPlot";
            this.toolStripButtonShowIsoPlot.Tag = "isoplot,isospectralplot";
            // 
            // toolStripButtonShowSpectralPlot
            // 
            this.toolStripButtonShowSpectralPlot.Image = Resources.ShowSpectralPlot16x16;
            resources.ApplyResources(this.toolStripButtonShowSpectralPlot, "toolStripButtonShowSpectralPlot");
            this.toolStripButtonShowSpectralPlot.Name = "toolStripButtonShowSpectralPlot";
            this.toolStripButtonShowSpectralPlot.Tag = "spectralplot";
            // 
            // toolStripButtonShowFlSpectralPlot
            // 
            this.toolStripButtonShowFlSpectralPlot.Image = Resources.ShowFluorescenceSpectralPlot16x16;
            resources.ApplyResources(this.toolStripButtonShowFlSpectralPlot, "toolStripButtonShowFlSpectralPlot");
            this.toolStripButtonShowFlSpectralPlot.Name = "toolStripButtonShowFlSpectralPlot";
            this.toolStripButtonShowFlSpectralPlot.Tag = "flspectralplot";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripPanelItemToggleViews4
            // 
            this.toolStripPanelItemToggleViews4.CausesValidation = false;
            this.toolStripPanelItemToggleViews4.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItemToggleViews4.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonShowAmpSpectralPlot,
            this.toolStripButtonShowInjectionRackView,
            this.toolStripButtonShowFractionTrayView});
            this.toolStripPanelItemToggleViews4.Name = "toolStripPanelItemToggleViews4";
            this.toolStripPanelItemToggleViews4.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemToggleViews4, "toolStripPanelItemToggleViews4");
            this.toolStripPanelItemToggleViews4.Transparent = true;
            // 
            // toolStripButtonShowAmpSpectralPlot
            // 
            this.toolStripButtonShowAmpSpectralPlot.Image = Resources.ShowAmpSpectralPlot16x16;
            resources.ApplyResources(this.toolStripButtonShowAmpSpectralPlot, "toolStripButtonShowAmpSpectralPlot");
            this.toolStripButtonShowAmpSpectralPlot.Name = "toolStripButtonShowAmpSpectralPlot";
            this.toolStripButtonShowAmpSpectralPlot.Tag = "ampspectralplot";
            // 
            // toolStripButtonShowInjectionRackView
            // 
            this.toolStripButtonShowInjectionRackView.Image = Resources.ShowInjectRackView_16x16;
            this.toolStripButtonShowInjectionRackView.Name = "toolStripButtonShowInjectionRackView";
            resources.ApplyResources(this.toolStripButtonShowInjectionRackView, "toolStripButtonShowInjectionRackView");
            this.toolStripButtonShowInjectionRackView.Tag = "injectionrackview";
            // 
            // toolStripButtonShowFractionTrayView
            // 
            this.toolStripButtonShowFractionTrayView.Image = Resources.ShowFractionTrayView_16x16;
            this.toolStripButtonShowFractionTrayView.Name = "toolStripButtonShowFractionTrayView";
            resources.ApplyResources(this.toolStripButtonShowFractionTrayView, "toolStripButtonShowFractionTrayView");
            this.toolStripButtonShowFractionTrayView.Tag = "fractiontrayview";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripPanelItemToggleViews5
            // 
            this.toolStripPanelItemToggleViews5.CausesValidation = false;
            this.toolStripPanelItemToggleViews5.ForeColor = Color.MidnightBlue;
            this.toolStripPanelItemToggleViews5.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonShowMsSpectralPlot,
            this.toolStripButtonShowComponentTraces,
            this.toolStripButtonShowTentativePeaks,
            this.toolStripButtonShowMassAutoFilters});
            this.toolStripPanelItemToggleViews5.Name = "toolStripPanelItemToggleViews5";
            this.toolStripPanelItemToggleViews5.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemToggleViews5, "toolStripPanelItemToggleViews5");
            this.toolStripPanelItemToggleViews5.Transparent = true;
            // 
            // toolStripButtonShowMsSpectralPlot
            // 
            this.toolStripButtonShowMsSpectralPlot.Image = Resources.ShowMsSpectralPlot16x16;
            resources.ApplyResources(this.toolStripButtonShowMsSpectralPlot, "toolStripButtonShowMsSpectralPlot");
            this.toolStripButtonShowMsSpectralPlot.Name = "toolStripButtonShowMsSpectralPlot";
            this.toolStripButtonShowMsSpectralPlot.Tag = "msspectralplot";
            // 
            // toolStripButtonShowComponentTraces
            // 
            this.toolStripButtonShowComponentTraces.Image = Resources.ComponentTraces16x16;
            resources.ApplyResources(this.toolStripButtonShowComponentTraces, "toolStripButtonShowComponentTraces");
            this.toolStripButtonShowComponentTraces.Name = "toolStripButtonShowComponentTraces";
            this.toolStripButtonShowComponentTraces.Tag = "componenttraces";
            // 
            // toolStripButtonShowTentativePeaks
            // 
            this.toolStripButtonShowTentativePeaks.Image = Resources.ShowTentative16;
            resources.ApplyResources(this.toolStripButtonShowTentativePeaks, "toolStripButtonShowTentativePeaks");
            this.toolStripButtonShowTentativePeaks.Name = "toolStripButtonShowTentativePeaks";
            this.toolStripButtonShowTentativePeaks.Tag = "tentativepeaks";
            // 
            // toolStripButtonShowMassAutoFilters
            // 
            this.toolStripButtonShowMassAutoFilters.Image = Resources.AutoFilters16x16;
            resources.ApplyResources(this.toolStripButtonShowMassAutoFilters, "toolStripButtonShowMassAutoFilters");
            this.toolStripButtonShowMassAutoFilters.Name = "toolStripButtonShowMassAutoFilters";
            this.toolStripButtonShowMassAutoFilters.Tag = "MsAutoFilters";
            // 
            // DataProcessingRibbonTabs
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainerDataProcessingHome);
            this.Name = "DataProcessingRibbonTabs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ribbonPanelMergeContainerDataProcessingHome.ResumeLayout(false);
            this.ribbonPanelMergeContainerDataProcessingHome.PerformLayout();
            this.toolStripExClipboard.ResumeLayout(false);
            this.toolStripExClipboard.PerformLayout();
            this.toolStripExNavigation.ResumeLayout(false);
            this.toolStripExNavigation.PerformLayout();
            this.toolStripExPresets.ResumeLayout(false);
            this.toolStripExPresets.PerformLayout();
            this.toolStripExPanes.ResumeLayout(false);
            this.toolStripExPanes.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
