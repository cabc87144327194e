/*
 * Main ribbon window of the data presentation frame: it wires the designer controls, localized
 * ribbon texts, save/undo/redo buttons and a message bar controller, then hooks up the frame
 * environment, transaction context and data item managers. The constructor builds the controls and
 * subscribes to message bar link clicks and user profile changes. OnLoad shows the logged-on user
 * (with role when user mode is on), sizes the ribbon, loads user settings, pulls the window back
 * into the visible screen and restores the maximized state. OnShown syncs the active category,
 * refreshes undo/redo and starts background preloading, and the first idle tick marks the window
 * as loaded. Helpers such as the instrument connection manager, context helper, recent list and
 * help manager are created on first access and cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>Main ribbon form of the data presentation frame.</summary>
    internal partial class DataPresentationRibbonForm : Syncfusion.Windows.Forms.Tools.RibbonForm, IDataPresentationFrameControls
    {
        private const string RibbonTabPrefixKeyAccelerator = "T";

        /// <summary>User settings section for the studio.</summary>
        internal const string CONFIG_SECTION_STUDIO = "ChromatographyStudio";
        /// <summary>KEY to store the state of the navigation view</summary>
        internal const string CONFIG_VALUE_NAVIGATOR_COLLAPSED = "NavigatorCollapsed";
        /// <summary>KEY to store the state of the ribbon section (head section)</summary>
        internal const string CONFIG_VALUE_RIBBON_MINIMIZED = "RibbonMinimized";
        /// <summary>KEY to store the state, whether studio is maximized or not.</summary>
        internal const string CONFIG_VALUE_STUDIO_MAXIMIZED = "StudioMaximized";
        /// <summary>Store the QuickAccessMenu placed below the ribbon or not.</summary>
        internal const string CONFIG_VALUE_QUICKPANEL_BELOW_RIBBON = "QuickBelowRibbon";
        private const string CONFIG_VALUE_NAVIGATOR_WIDTH = "NavigatorWidth";
        private const string CONFIG_VALUE_MINIMIZED_CATEGORIES = "MinimizedCategories";
      
        #region Private class members
        /// <summary>
        /// Backing store for Environment; Context, UndoRedo and ActiveCategory are all read through
        /// it, so most members need it assigned before use.
        /// </summary>
        private DataPresentationEnvironment m_Environment;
        private PropertyWindow.DataPresentationPropertiesDialog m_PropertyWindow;
        private NewRibbonTabGroupManager m_RibbonTabGroupManager;
        private OutlookMainContextButtons m_Navigator;
        private DataPresentationControl m_FrameControl;
        private Control m_NavigationPanel;
        private VisualizationDataCacheManager m_VisualizationDataCacheManager;
        private DataPresentationContextHelper m_ContextHelper;
        private EnvironmentManager m_EnvironmentManager;
        private Dictionary<CommonUICommandType, CommonUICommandInfo> m_DefaultCommandUI;
        private StatusBarManager m_StatusBarManager;
        private RecentList m_RecentList;
        private GlobalDataPresentationDataItemsManager m_GlobalDataItemsManager;
        private ISaveItemHandler m_SaveItemHandler;
        private Dictionary<string, SuperAccelerator> m_KeyAccelerators;
        private HelpManager m_HelpManager;
        private MultiMessageBarController m_MessageBarController;
        /// <summary>
        /// Assigned once by CreateLocalTransactionContextForDataItem; a second call throws instead
        /// of replacing it.
        /// </summary>
        private FrameTransactionContext m_TransactionContext;
        /// <summary>
        /// Quick access buttons whose image, text and enabled state are rewritten by
        /// SetModificationState and UpdateUndoRedoButtonStates.
        /// </summary>
        private ToolStripButton m_SaveButton;
        private ToolStripButton m_UndoButton;
        private ToolStripButton m_RedoButton;
        /// <summary>
        /// Text put back on the save button whenever the modification state carries no warning.
        /// </summary>
        private string m_SaveButtonDefaultTooltip;
        /// <summary>
        /// Both office tooltips are captured from the designer values at the end of
        /// InitializeOfficeMenuLabels.
        /// </summary>
        private string m_OfficeButtonSaveDefaultTooltip;
        private string m_OfficeButtonSaveAllDefaultTooltip;
        private Guid m_MessageSequenceSignedId = Guid.Empty;
        private Guid m_MessageSequenceReloadedForReportingByQueueId = Guid.Empty;
        private Guid m_MessageMaintenanceWindowId = Guid.Empty;
        private string m_MessageMaintenanceWindowLastText = string.Empty;
        private Guid m_MessageImportedResultsId = Guid.Empty;
        private bool m_LocalContext = false;
        private Dictionary<CommonUICommandType, IDataPresentationCategory> m_CommonUICommandHandler;
        /// <summary>
        /// Written together with m_ModificationStateTooltip by SetModificationState; the tooltip is
        /// empty whenever the state has no warning.
        /// </summary>
        private ModificationState m_ModificationState;
        private string m_ModificationStateTooltip;
        private NotificationItem m_MessageLockingProblem;
        private Guid m_MessageRedirectId;
        private IDataItem m_DataItem;
        private bool m_ServiceModeAdded;
        private IEnumerable<ToolStripItem> m_ServiceModeItems = null;

        /// <summary>
        /// Created lazily by the SimpleCommandContext property from Environment.
        /// </summary>
        private ICommandContext m_SimpleCommandContext;
        private CustomFormulaBroker m_CustomFormulaBroker;
        /// <summary>
        /// Read through the InstrumentConnectionManager property so that the completion handler is
        /// attached when the instance is created.
        /// </summary>
        private InstrumentConnectionManager m_InstrumentConnectionManager;

        #endregion

        #region Designer controls
        private IContainer components;
        private RibbonControlAdv ribbonControlAdv;
        private ToolStripButton toolStripButtonClose;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonOpen;
        private ToolStripButton toolStripButtonOpenSequence1Dummy;
        private ToolStripButton toolStripButtonOpenSequence2Dummy;
        private OfficeDropDownButton officeDropDownButtonNew;
        private OfficeButton officeButtonNewInstrumentMethod;
        private OfficeButton officeButtonNewProcessingMethod;
        private OfficeButton officeButtonNewViewSettings;
        private OfficeButton officeButtonNewReportTemplate;
        private OfficeButton officeButtonNewSpectralLibrary;
        private OfficeDropDownButton officeDropDownButtonAdd;
        private OfficeButton officeButtonAddInstrumentMethod;
        private OfficeButton officeButtonAddProcessingMethod;
        private OfficeButton officeButtonAddViewSettings;
        private OfficeButton officeButtonAddReportTemplate;
        private OfficeButton officeButtonAddSpectralLibrary;
        private OfficeSplitButton officeSplitButtonSave;
        private OfficeButton officeButtonSave;
        private OfficeButton officeButtonSaveAll;
        private OfficeButton officeButtonSaveAsSequence;
        private OfficeButton officeButtonSaveAs;
        private ToolStripButton toolStripButtonExport;
        private OfficeSplitButton officeSplitButtonPrint;
        private OfficeButton officeButtonPrint;
        private OfficeButton officeButtonQuickPrint;
        private OfficeButton officeButtonPrintPreview;
        private StatusStripEx statusStripEx1;
        private StatusStripLabel statusStripLabel1;
        private MessageBar m_MessageBar;
        private ToolStripTabItem toolStripTabItem1;
        private ToolStripEx toolStripEx1;
        private ToolStripPanelItem toolStripPanelItem1;
        private ToolStripButton toolStripButton2;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        internal RibbonControlAdv ribbonControlAdv1;
        internal ToolStripButton toolStripButton1;
        private ToolStripStatusLabel m_UserName;
        private OfficeDropDownButton officeDropDownButtonTools;
        private OfficeDropDownButton officeDropDownButtonServiceMode;
        private ToolStripButton toolStripButtonConvert;
        #endregion

        /// <summary>
        /// Creates the manager on first access and caches it; later reads return the same instance.
        /// </summary>
        private InstrumentConnectionManager InstrumentConnectionManager
        {
            get
            {
                // The ConnectionCompleted subscription sits inside this branch, so it is made
                // exactly once per manager and never stacked on repeated reads.
                if (m_InstrumentConnectionManager == null)
                {
                    m_InstrumentConnectionManager = new InstrumentConnectionManager();
                    m_InstrumentConnectionManager.ConnectionCompleted += OnInstrumentConnectionCompleted;
                }

                return m_InstrumentConnectionManager;
            }
        }

        #region Public members
        /// <summary>The main data presentation frame control.</summary>
        public DataPresentationControl FrameControl
        {
            get
            {
                return m_FrameControl;
            }

            set
            {
                m_FrameControl = value;
            }
        }

        /// <summary>The navigation bar.</summary>
        public OutlookMainContextButtons Navigator
        {
            get
            {
                return m_Navigator;
            }
        }

        /// <summary>The frame environment.</summary>
        public IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
        }

        /// <summary>
        /// Binds the frame to a transaction context for the given item, at most once per form. The
        /// "already set" check runs before the null check, so a second call throws
        /// NotSupportedException even with a null argument. An existing open context for the item
        /// is reused and a new one is created only when none is open; the result is then handed,
        /// together with the current environment, to the global data items manager.
        /// </summary>
        internal void CreateLocalTransactionContextForDataItem(IDataItem dataItem)
        {
            if (m_TransactionContext != null)
            {
                throw new NotSupportedException("changing the TransactionContext is not supported");
            }

            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // Opening first means several windows on the same item share one context instead of
            // each creating its own.
            var context = DataTransactionContext.OpenTxContext(dataItem, this);
            if (context == null)
            {
                context = DataTransactionContext.CreateTxContext(dataItem, this);
            }

            m_TransactionContext = context;

            m_LocalContext = false;

            // The global data items manager exists from the constructor, so it can be initialized
            // here without a null check.
            m_GlobalDataItemsManager.Initialize(m_TransactionContext, m_Environment);
        }

        /// <summary>The event context.</summary>
        public IDataPresentationContext Context
        {
            get
            {
                // Delegates to Environment, so reading it before the environment is assigned
                // throws a NullReferenceException.
                return Environment.Context;
            }
        }

        /// <summary>The data presentation context helper.</summary>
        public DataPresentationContextHelper ContextHelper
        {
            get
            {
                // Built from Context on the first read and cached; later reads return that same
                // helper, so the environment must already be set the first time this is read.
                if (m_ContextHelper == null)
                {
                    m_ContextHelper = new DataPresentationContextHelper(Context);
                }
                return m_ContextHelper;
            }
        }

        /// <summary>Indicates if the window is allready complety loaded.</summary>
        /// <value>Indication if the window is allready complety loaded.</value>
        public bool IsLoaded { get; private set; }

        internal NewRibbonTabGroupManager RibbonTabGroupManager
        {
            get
            {
                return m_RibbonTabGroupManager;
            }
        }

        /// <summary>Get the navigation panel control</summary>
        /// <returns>The navigation panel control</returns>
        public Control NavigationPanel
        {
            get
            {
                return m_NavigationPanel;
            }
        }

        internal RecentList RecentItemList
        {
            get
            {
                if (m_RecentList == null)
                {
                    // Loaded from configuration on first access only; later reads use the cached
                    // list.
                    m_RecentList = RecentList.ReadFromConfiguration();
                }

                return m_RecentList;
            }
        }

        private HelpManager HelpManager
        {
            get
            {
                if (m_HelpManager == null)
                {
                    // Created on first use and kept for the lifetime of the form.
                    m_HelpManager = new HelpManager();
                }
                return m_HelpManager;
            }
        }

        /// <summary>Gets or sets the item save handler.</summary>
        /// <value>The item save handler.</value>
        public ISaveItemHandler SaveItemHandler
        {
            get
            {
                return m_SaveItemHandler;
            }
            set
            {
                // Assigning the same handler again returns early, which keeps IsModifiedChanged
                // from being subscribed twice.
                if (m_SaveItemHandler == value)
                {
                    return;
                }

                // The previous handler is detached first so its modification changes no longer
                // reach this form; null is accepted and simply clears the handler.
                if (m_SaveItemHandler != null)
                {
                    m_SaveItemHandler.IsModifiedChanged -= SaveItemHandler_IsModifiedChanged;
                }

                m_SaveItemHandler = value;

                if (m_SaveItemHandler != null)
                {
                    m_SaveItemHandler.IsModifiedChanged += SaveItemHandler_IsModifiedChanged;
                }
            }
        }

        /// <summary>
        /// Applies a modification state to the save button. With a warning, the warning image is
        /// shown and the given tooltip becomes the button text and is remembered; otherwise the
        /// normal image and default text return and the remembered tooltip is cleared. Enabled
        /// depends only on IsModified, independently of the warning branch.
        /// </summary>
        private void SetModificationState(ModificationState value, string tooltip)
        {
            m_ModificationState = value;

            if (value.HasWarning())
            {
                m_SaveButton.Image = NavigationImages.Save_Warning;
                m_SaveButton.Text = tooltip;
                m_ModificationStateTooltip = tooltip;
            }
            else
            {
                m_SaveButton.Image = NavigationImages.Save;
                m_SaveButton.Text = m_SaveButtonDefaultTooltip;
                m_ModificationStateTooltip = string.Empty;
            }

            m_SaveButton.Enabled = value.IsModified();
        }

        #endregion public members

        #region ICommandContext

        /// <summary>
        /// ICommandContext for handling the autoSave of the sequence.
        /// </summary>
        protected ICommandContext SimpleCommandContext
        {
            get
            {
                // Built from Environment on the first read, so the environment must be assigned
                // before this property is used.
                if (m_SimpleCommandContext == null)
                {
                    m_SimpleCommandContext = new SimpleCommandContext(Environment);
                }

                return m_SimpleCommandContext;
            }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first because the following initializers and the message
        /// bar controller use designer controls; m_SaveButton is dereferenced further down, so it
        /// has to be set by one of the initialization calls above.
        /// </summary>
        public DataPresentationRibbonForm()
        {
            InitializeComponent();
            InitializeOfficeMenuLabels();
            InitializeQuickAccessToolbar();
            InitializeApplicationMenu();
           
            this.Icon = Resources.ChromatographyStudio;

            m_GlobalDataItemsManager = new GlobalDataPresentationDataItemsManager();
            // Wraps the designer message bar, which exists only after InitializeComponent.
            m_MessageBarController = new MultiMessageBarController(m_MessageBar);

            // Allow data to be dragged in
            AllowDrop = true;

            // Starts unmodified with save disabled before UpdateSaveableState recomputes what can
            // be saved.
            m_ModificationState = ModificationState.None;
            m_SaveButton.Enabled = false;
            UpdateSaveableState();

            m_MessageBarController.NotificationLinkClicked += OnMessageBarController_NotificationLinkClicked;
            // UserProfiles.PropertyChanged is a static event, so this form stays referenced by it
            // until the handler is removed.
            Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.PropertyChanged += OnUserProfilesPropertyChanged;
        }

        /// <summary>Raises the window loaded event.</summary>
        /// <param name="e">The empty event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // In the designer, logon data, configuration and screen fix-ups are skipped.
            if (DesignMode)
            {
                return;
            }

            // set the name of the user in the status bar            
            m_UserName.Text = LogonData.IsUserModeEnabled && LogonData.LogonUserData != null && LogonData.LogonUserData.LogonRole != null 
                ? $"{LogonData.LoggedOnUser.Name}: {LogonData.LogonUserData.LogonRole.Name}" 
                : LogonData.LoggedOnUser.Name;

            // Ribbon height is determined before user settings are applied.
            m_RibbonTabGroupManager.DetermineHeight(this);

            LoadUserSettings();

            // Load the user settings AFTER the ribbon tabs have been initialized
            // but before adding any specific sections, extra tabs or ChannelActions

            var virtualScreen = SystemInformation.VirtualScreen;
            // VirtualScreen spans all monitors; if it reports empty, the primary working area is
            // used instead.
            if (virtualScreen.IsEmpty)
            {
                virtualScreen = SystemInformation.WorkingArea;
            }

            // Move the window back into view if it somehow got lost.

            if (!virtualScreen.IsEmpty)
            {
                // Only the top and left edges are pulled in and the size is capped to the screen;
                // right and bottom edges are not checked. Example: screen (0,0,1920,1080) and
                // bounds Left -50, Top 30, 2000x900 give (0,30,1920,900).
                var top = Bounds.Top;
                var left = Bounds.Left;
                var width = Bounds.Width;
                var height = Bounds.Height;

                if (top < virtualScreen.Top)
                {
                    top = virtualScreen.Top;
                }
                if (left < virtualScreen.Left)
                {
                    left = virtualScreen.Left;
                }
                if (width > virtualScreen.Width)
                {
                    width = virtualScreen.Width;
                }
                if (height > virtualScreen.Height)
                {
                    height = virtualScreen.Height;
                }

                // Bounds is reassigned only when a value actually changed, so an in-view window is
                // not moved or resized.
                if ((Bounds.Top != top)
                    || (Bounds.Left != left)
                    || (Bounds.Width != width)
                    || (Bounds.Height != height))
                {
                    Bounds = new Rectangle(left, top, width, height);
                }
            }

            bool isMaximized;
            // A missing setting yields the default false; the window is only ever switched to
            // maximized here, never restored from maximized.
            if (Mivotor.Common.Configuration.CmConfiguration.TryReadUserSetting(CONFIG_SECTION_STUDIO, CONFIG_VALUE_STUDIO_MAXIMIZED, false, out isMaximized))
            {
                if (isMaximized && WindowState != FormWindowState.Maximized)
                {
                    WindowState = FormWindowState.Maximized;
                }
            }

            // The composite scoring cache is keyed by the current sequence id as a string.
            if (ContextHelper != null && ContextHelper.CurrentSequence != null)
            {
                CompositeScoringResultCache.RegisterCache(ContextHelper.CurrentSequence.Id.ToString());
            }
        }
        /// <summary>
        /// Runs after OnLoad, once the window is visible; Navigator must be set by now because its
        /// selected category is read directly.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // Makes the environment's active category match what the navigator shows.
            Environment.ActiveCategory = Navigator.SelectedCategory;

            UpdateUndoRedoButtonStates();

            // The first idle tick after showing flips IsLoaded; see OnApplicationIdle.
            Application.Idle += OnApplicationIdle;

            // We want to load the MSFileHeaders of the next chromatograms to view, on a background thread, after the sequence is loaded.
            // This will call PreloadMSFileHeaders after the application becomes idle, but only once.
            if (ContextHelper != null && ContextHelper.CurrentSequence != null)
            {
                // Passed to PreloadMSFileHeaders so background work can post its follow-up onto
                // the UI thread, but only while the form still has a live handle.
                var doOnMainThread = new Func<Action, bool>(action =>
                {
                    if (!IsDisposed && IsHandleCreated)
                    {
                        BeginInvoke(action);
                    }

                    // Return true of BeginInvoke was called, false otherwise
                    return !IsDisposed && IsHandleCreated;
                });

                ContextHelper.CurrentSequence.PreloadMSFileHeaders(doOnMainThread);
            }
        }

        /// <summary>
        /// Unsubscribes before setting the flag so it runs only once; Application.Idle is static
        /// and would otherwise keep firing and keep this form referenced.
        /// </summary>
        private void OnApplicationIdle(object sender, EventArgs eventArgs)
        {
            Application.Idle -= OnApplicationIdle;
            IsLoaded = true;
        }

        /// <summary>
        /// The effect is reset to None first, so every early return rejects the drag. It is
        /// accepted only when a sequence is open, the active category is DataProcessing and at
        /// least one of the injection, chromatogram or channel filters returns a non-null result.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);

            drgevent.Effect = DragDropEffects.None;

            if (ContextHelper.CurrentSequence == null)
            {
                return;
            }

            // A plain string comparison; any other category, even with a sequence open, refuses
            // drops.
            if (Environment.ActiveCategory.ObjectTypeID != "DataProcessing")
            {
                return;
            }

            // Check if the objects can be filtered
            var dataItems = StudioDragDropHelper.TryGetDataItems(drgevent.Data);
            if (dataItems == null)
            {
                return;
            }

            var injections = StudioDragDropHelper.FilterDragDropInjections(dataItems, ContextHelper);
            var chromatograms = StudioDragDropHelper.FilterDragDropChromatograms(dataItems, ContextHelper);
            var channels = StudioDragDropHelper.FilterDragDropChannels(dataItems, ContextHelper);

            // Only when all three filters return null is the drag rejected; one matching group is
            // enough.
            if (injections == null && chromatograms == null && channels == null)
            {
                return;
            }

            drgevent.Effect = drgevent.AllowedEffect;
        }

        /// <summary>
        /// Repeats the checks from OnDragEnter on the dropped data, then adds each non-null group
        /// as chromatogram overlays in the order injections, chromatograms, channels; each group is
        /// handled independently.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            var sequence = ContextHelper.CurrentSequence;
            if (sequence == null)
            {
                return;
            }

            if (Environment.ActiveCategory.ObjectTypeID != "DataProcessing")
            {
                return;
            }

            var dataItems = StudioDragDropHelper.TryGetDataItems(drgevent.Data);
            if (dataItems == null)
            {
                return;
            }

            var injections = StudioDragDropHelper.FilterDragDropInjections(dataItems, ContextHelper);
            if (injections != null)
            {
                StudioDragDropHelper.SetChromatogramOverlays(injections, ContextHelper);
            }

            var chromatograms = StudioDragDropHelper.FilterDragDropChromatograms(dataItems, ContextHelper);
            if (chromatograms != null)
            {
                StudioDragDropHelper.SetChromatogramOverlays(chromatograms, ContextHelper);
            }

            var channels = StudioDragDropHelper.FilterDragDropChannels(dataItems, ContextHelper);
            if (channels != null)
            {
                StudioDragDropHelper.SetChromatogramOverlays(channels, ContextHelper);
            }
        }

        /// <summary>
        /// Null or empty gives "&lt;undo&gt; (&lt;shortcut&gt;)"; a name such as "Delete peak"
        /// gives "&lt;undo&gt; - Delete peak (&lt;shortcut&gt;)", with both parts taken from
        /// resources.
        /// </summary>
        private static string UndoButtonText(string commandName)
        {
            return string.IsNullOrEmpty(commandName) ? Resources.MENU_ITEM_UNDO + " (" + Resources.MENU_ITEM_UNDO_SHORTCUT_TEXT + ")" : Resources.MENU_ITEM_UNDO + " - " + commandName + " (" + Resources.MENU_ITEM_UNDO_SHORTCUT_TEXT + ")";
        }

        /// <summary>
        /// Same format as UndoButtonText, using the redo resources.
        /// </summary>
        private static string RedoButtonText(string commandName)
        {
            return string.IsNullOrEmpty(commandName) ? Resources.MENU_ITEM_REDO + " (" + Resources.MENU_ITEM_REDO_SHORTCUT_TEXT + ")" : Resources.MENU_ITEM_REDO + " - " + commandName + " (" + Resources.MENU_ITEM_REDO_SHORTCUT_TEXT + ")";
        }

        /// <summary>
        /// Each button is enabled when its next command name is non-null, so an empty name still
        /// enables it while showing the plain text. Afterwards, a locked sequence or one whose
        /// signature status is anything other than NotSigned disables both buttons, whatever the
        /// undo stack holds.
        /// </summary>
        private void UpdateUndoRedoButtonStates()
        {
            var undoName = Environment.UndoRedo.NextUndoCommandName;

            m_UndoButton.Text = UndoButtonText(undoName);
            m_UndoButton.Enabled = (undoName != null);

            var redoName = Environment.UndoRedo.NextRedoCommandName;

            m_RedoButton.Text = RedoButtonText(redoName);
            m_RedoButton.Enabled = (redoName != null);

            if (ContextHelper.CurrentSequence != null)
            {
                if (ContextHelper.CurrentSequence.Locked || (ContextHelper.CurrentSequence.ElectronicSignature.Status != SignatureStatus.NotSigned))
                {
                    m_UndoButton.Enabled = false;
                    m_RedoButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Keeps the undo/redo texts and enabled states in step with every change to the command
        /// list.
        /// </summary>
        private void UndoRedo_CommandListChanged(object sender, EventArgs e)
        {
            UpdateUndoRedoButtonStates();
        }

        #region Initialization

        /// <summary>
        /// Replaces the ribbon system texts and the office menu help texts with localized
        /// resources. It must run after InitializeComponent, and it reads the save tooltips at the
        /// end so the defaults are captured before anything else changes them.
        /// </summary>
        private void InitializeOfficeMenuLabels()
        {
            ribbonControlAdv.OfficeMenu.AuxPanel.Text = RibbonOfficeMenuResources.AuxPanelText;
            ribbonControlAdv.SystemText.QuickAccessCustomizeMenuText = RibbonOfficeMenuResources.QuickAccessCustomizeMenuText;
            ribbonControlAdv.SystemText.QuickAccessPlaceBelowText = RibbonOfficeMenuResources.QuickAccessPlaceBelowText;
            ribbonControlAdv.SystemText.QuickAccessPlaceAboveText = RibbonOfficeMenuResources.QuickAccessPlaceAboveText;
            ribbonControlAdv.SystemText.QuickAccessMinimizeRibbon = RibbonOfficeMenuResources.QuickAccessMinimizeRibbon;
            ribbonControlAdv.SystemText.QuickAccessCustomizeCaptionText = RibbonOfficeMenuResources.QuickAccessCustomizeCaptionText;
            officeButtonNewInstrumentMethod.HelpText = RibbonOfficeMenuResources.NewInstrumentMethod;
            officeButtonNewProcessingMethod.HelpText = RibbonOfficeMenuResources.NewProcessingMethod;
            officeButtonNewViewSettings.HelpText = RibbonOfficeMenuResources.NewViewSettingsHelpText;
            officeButtonNewReportTemplate.HelpText = RibbonOfficeMenuResources.NewReportTemplateHelpText;
            officeButtonNewSpectralLibrary.HelpText = RibbonOfficeMenuResources.NewSpectralLibraryHelpText;
            officeButtonAddInstrumentMethod.HelpText = RibbonOfficeMenuResources.AddInstrumentMethodHelpText;
            officeButtonAddProcessingMethod.HelpText = RibbonOfficeMenuResources.AddProcessingMethodHelpText;
            officeButtonAddViewSettings.HelpText = RibbonOfficeMenuResources.AddViewSettingsHelpText;
            officeButtonAddReportTemplate.HelpText = RibbonOfficeMenuResources.AddReportTemplateHelpText;
            officeButtonAddSpectralLibrary.HelpText = RibbonOfficeMenuResources.AddSpectralLibraryHelpText;
            officeButtonSave.HelpText = RibbonOfficeMenuResources.SaveHelpText;
            officeButtonSaveAll.HelpText = RibbonOfficeMenuResources.SaveAllHelpText;
            officeButtonSaveAsSequence.HelpText = RibbonOfficeMenuResources.SaveAsSequenceHelpText;
            officeButtonSaveAs.HelpText = RibbonOfficeMenuResources.SaveAsHelpText;
            officeButtonPrint.HelpText = RibbonOfficeMenuResources.PrintHelpText;
            officeButtonQuickPrint.HelpText = RibbonOfficeMenuResources.QuickPrintHelpText;
            officeButtonPrintPreview.HelpText = RibbonOfficeMenuResources.PrintPreviewHelpText;

            // These captured designer tooltips act as the defaults the save entries can be
            // restored to.
            m_OfficeButtonSaveDefaultTooltip = officeButtonSave.ToolTipText;
            m_OfficeButtonSaveAllDefaultTooltip = officeButtonSaveAll.ToolTipText;
        }
        #endregion Initialization
    }
}
