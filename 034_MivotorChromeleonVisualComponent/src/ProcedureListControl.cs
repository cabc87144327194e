/*
 * Hosts a procedure list box together with a filter bar, a collapsible section of four checked
 * combo boxes that filter by data vault, state, tag and type, a grouping split button and a
 * context menu that plugin commands extend. The parameterless constructor builds the designer
 * controls, fills the filter combos and reads the user's stored view, grouping and filter
 * preferences. The constructor that takes an environment then attaches it and loads plugin
 * commands, and OnLoad initializes the list with the procedure stored on Dispose. Selection
 * travels both ways: list selection changes are pushed into the console environment, and the
 * environment's SelectedEworkflowChanged event selects the matching list item. Rename, delete,
 * restore and drag-and-drop copy between data vaults go through privilege checks and cache
 * transaction scopes before the list and console view are refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureConsole.Controls;
using Mivotor.BackupRestore.UI;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Class which hosts the main procedure list.
    /// </summary>
    public class ProcedureListControl : UserControl
    {
        /// <summary>
        /// Enumeration of grouping options
        /// </summary>
        public enum EWorkflowGroupingOption
        {
            /// <summary>
            /// Unknown enum value. Not to be used.
            /// </summary>
            UnknownEnumValue = 0,

            /// <summary>
            /// No grouping
            /// </summary>
            [ResourceDescription("GroupingNone", typeof(Properties.Resources))]
            None = 1,

            /// <summary>
            /// GroupingByDataVault
            /// </summary>
            [ResourceDescription("GroupingByDataVault", typeof(Properties.Resources))]
            ByDataVault = 2,

            /// <summary>
            /// GroupingByState
            /// </summary>
            [ResourceDescription("GroupingByState", typeof(Properties.Resources))]
            ByState = 3,

            ///<summary>
            /// GroupingByTag
            ///</summary>
            [ResourceDescription("GroupingByTag", typeof(Properties.Resources))]
            ByTag = 4,

            /// <summary>
            /// GroupingByType
            /// </summary>
            [ResourceDescription("GroupingByType", typeof(Properties.Resources))]
            ByType = 5,
        }

        /// <summary>
        /// Pixel height of the split container's top panel while the filter section is collapsed;
        /// UpdateCollapseExpandFilterSection uses it as both Panel1MinSize and splitter distance.
        /// </summary>
        private const int CollapsedFilterHeight = 60;

        /// <summary>
        /// Backup file extension, including the dot. Dropped files are compared against it without
        /// regard to case, and the open dialog gets it with the dot trimmed as its default
        /// extension.
        /// </summary>
        private static readonly string s_eWorkflowBackupFileExtension = ".ewfx";
        /// <summary>
        /// Key under which Dispose writes the Url of the console's selected procedure and OnLoad
        /// reads it back; it lives in the console's preferences section, not in s_Preferences.
        /// </summary>
        private static readonly string s_SelectedEworkflowSetting = "SelectedEworkflow";

        /// <summary>
        /// Logs plugin loading failures, exceptions from plugin commands and localized type strings
        /// that cannot be mapped back to a type.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(ProcedureListControl));
        
        /// <summary>
        /// Settings section that holds every view preference of this control; each property setter
        /// below writes its key here when its value changes.
        /// </summary>
        private static readonly string s_Preferences = "EWorkflowViewPreferences";
        private static readonly string s_PreferredViewOption = "PreferredViewOption";
        private static readonly string s_PreferredGrouping = "PreferredGrouping";
        private static readonly string s_PreferredFilterExpanded = "PreferredFilterExpanded";
        /// <summary>
        /// Keys of the four persisted filter lists; InitializeFilterControls reads them with an
        /// empty list as default and the Filtered* setters write them.
        /// </summary>
        private static readonly string s_PreferredFilterDataVaults = "m_PreferredFilterDataVaults";
        private static readonly string s_PreferredFilterStates = "m_PreferredFilterStates";
        private static readonly string s_PreferredFilterTags = "m_PreferredFilterTags";
        private static readonly string s_PreferredFilterTypes = "m_PreferredFilterTypes";

        /// <summary>
        /// Backing field of ConsoleEnvironment; set only through the property so that the event
        /// subscription stays paired with the stored reference.
        /// </summary>
        private IConsoleEnvironment m_ConsoleEnvironment;
        /// <summary>
        /// The environment that implements feature functionality.
        /// </summary>
        private IConsoleEnvironment ConsoleEnvironment
        {
            get
            {
                return m_ConsoleEnvironment;
            }
            // Moves the SelectedEworkflowChanged subscription from the old environment to the new
            // one, so only the current environment can drive list selection. Assigning null, as
            // Dispose does, just detaches the handler.
            set
            {
                if (value != m_ConsoleEnvironment)
                {
                    if (m_ConsoleEnvironment != null)
                    {
                        m_ConsoleEnvironment.SelectedEworkflowChanged -= OnSelectedConsoleEworkflowChanged;
                    }
                    m_ConsoleEnvironment = value;
                    if (m_ConsoleEnvironment != null)
                    {
                        m_ConsoleEnvironment.SelectedEworkflowChanged += OnSelectedConsoleEworkflowChanged;
                    }
                    // Keeps the command context handed to plugin commands in LoadPlugins pointing
                    // at the same environment as this control.
                    CommandContext.ConsoleEnvironment = value;
                }
            }
        }

        private SimpleCommandContext m_SimpleCommandContext;
        /// <summary>
        /// Lazily created context shared with every plugin command through AssignCommandContext. It
        /// is built from the environment current at first use and is kept in step afterwards by the
        /// ConsoleEnvironment setter.
        /// </summary>
        private SimpleCommandContext CommandContext
        {
            get
            {
                if (m_SimpleCommandContext == null)
                {
                    m_SimpleCommandContext = new SimpleCommandContext(ConsoleEnvironment);
                }
                return m_SimpleCommandContext;
            }
        }

        /// <summary>
        /// Gets the procedure selected in the console, if any.
        /// </summary>
        private IProcedure SelectedConsoleProcedure
        {
            // Null both when no environment is attached, as after the parameterless constructor or
            // Dispose, and when the console has no selection.
            get
            {
                if (ConsoleEnvironment == null)
                {
                    return null;
                }
                return ConsoleEnvironment.SelectedEworkflow;
            }
        }

        /// <summary>
        /// Gets the caption of the procedure selected in the console, if any.
        /// </summary>
        private string SelectedConsoleProcedureCaption
        {
            // Caption text of the selected list item as last pushed into the environment; the list
            // uses it together with the Url to locate the matching entry.
            get
            {
                if (ConsoleEnvironment == null)
                {
                    return null;
                }
                return ConsoleEnvironment.SelectedEworkflowCaptionString;
            }
        }

        /// <summary>
        /// Gets the number of procedures in the list.
        /// </summary>
        [Browsable(false)]
        public int ProcedureCount
        {
            // Delegates to the list box; no counting happens in this control.
            get
            {
                return m_ProcedureRichListBox.ProcedureCount;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected procedure is inaccessible.
        /// </summary>
        [Browsable(false)]
        public bool SelectedProcedureInaccessible
        {
            // False when nothing is selected, otherwise the selected item's own inaccessible flag.
            get
            {
                return m_ProcedureRichListBox.SelectedProcedureItem != null && m_ProcedureRichListBox.SelectedProcedureItem.ProcedureInaccessible;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating which procedures are shown
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(FilterBarViewOption.All)]
        [Browsable(true)]
        public FilterBarViewOption ViewOption
        {
            get
            {
                return m_ProcedureRichListBox.ViewOption;
            }
            // The preference is written only when the list box's value actually changes, but the
            // filter bar is always updated so it mirrors the list. If the bar reports the change
            // back through OnFilterBarPropertyChanged, the values are already equal and nothing is
            // written twice.
            set
            {
                if (value != m_ProcedureRichListBox.ViewOption)
                {
                    m_ProcedureRichListBox.ViewOption = value;
                    // Enums are stored through EnumSerializationAdapter;
                    // InitializeGroupingControls reads them back with the same adapter type.
                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredViewOption, new EnumSerializationAdapter<FilterBarViewOption>(ViewOption));
                }
                m_FilterBar.ViewOption = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how the procedures are grouped.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(EWorkflowGroupingOption.ByDataVault)]
        [Browsable(true)] public EWorkflowGroupingOption Grouping
        {
            get { return m_ProcedureRichListBox.Grouping; }
            // Unlike ViewOption there is no filter bar counterpart; the list box regroups and the
            // choice is persisted only on a real change.
            set
            {
                if (value != m_ProcedureRichListBox.Grouping)
                {
                    m_ProcedureRichListBox.Grouping = value;
                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredGrouping, new EnumSerializationAdapter<EWorkflowGroupingOption>(Grouping));
                }
            }
        }

        /// <summary>
        /// Holds only the flag; the layout is applied separately by
        /// UpdateCollapseExpandFilterSection.
        /// </summary>
        private bool m_FilterExpanded;

        /// <summary>
        /// Gets or sets a value indicating whether the filter section is expanded.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool FilterExpanded
        {
            get
            {
                return m_FilterExpanded;
            }

            // Records and persists the flag but does not relayout, so callers must follow with
            // UpdateCollapseExpandFilterSection, as OnCollapseExpandButtonClicked and
            // InitializeNavigationControls do.
            set
            {
                if (value != m_FilterExpanded)
                {
                    m_FilterExpanded = value;
                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredFilterExpanded, FilterExpanded);
                }
            }
        }

        /// <summary>
        /// Expanded height of the filter area, computed by InitializeTable: 65 plus 27 for each of
        /// the four filter rows, giving 173, or 65 if the table has too few row styles.
        /// </summary>
        private int m_FullFilterHeight;

        /// <summary>
        /// Created in SetupCollapsedFilterLabel. While collapsed, m_PanelFiltered shows one label
        /// per filter kind in use, or m_LabelNotFiltered when none is.
        /// </summary>
        private Label m_LabelNotFiltered;
        private Label m_LabelFilterDv;
        private Label m_LabelFilterState;
        private Label m_LabelFilterTag;
        private Label m_LabelFilterType;
        private FlowLayoutPanel m_PanelFiltered;
        private List<Uri> m_FilteredDataVault;

        /// <summary>
        /// Gets or sets a value indicating the Uris of filtered dataVaults
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public List<Uri> FilteredDataVaults
        {
            get
            {
                return m_FilteredDataVault;
            }

            // The test compares references, so any list other than the stored one passes. The
            // field keeps a copy, the passed list is persisted, and combo items whose Url is in
            // the list are ticked; items not in the list keep whatever check state they already
            // had. A null value would throw from the List constructor.
            set
            {
                if (value != m_FilteredDataVault)
                {
                    m_FilteredDataVault = new List<Uri>(value);
                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredFilterDataVaults, value);
                    foreach (var item in m_DataVaultsComboBox.Items)
                    {
                        DataSourceFilter dataSourceFilter = item as DataSourceFilter;
                        if (dataSourceFilter != null)
                        {
                            foreach (var filteredItem in m_FilteredDataVault)
                            {
                                // Uri's == operator compares values, so an equal Url read back
                                // from settings matches the combo item's data source.
                                if (dataSourceFilter.DataSource.Url == filteredItem)
                                {
                                    m_DataVaultsComboBox.SetItemCheckState(m_DataVaultsComboBox.Items.IndexOf(dataSourceFilter), CheckState.Checked);
                                }
                            }
                        }
                    }
                }
            }
        }

        private List<string> m_FilteredStates;

        /// <summary>
        /// Gets or sets a value indicating the types of filtered states
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public List<string> FilteredStates
        {
            get
            {
                return m_FilteredStates;
            }

            // Persisted entries are enum member names. Each recognized name is turned into the
            // converter's display string to find the combo item, and unlike the other filter
            // setters it also adds that state to the list box's filter. For example the stored
            // name Executing adds ProcedureState.Executing and ticks the item showing Executing's
            // display text.
            set
            {
                if (value != m_FilteredStates)
                {
                    m_FilteredStates = new List<string>(value);

                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredFilterStates, value);
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(ProcedureState));
                    // AddStateFilter here adds to whatever state filter the list box already has;
                    // UpdateStateFilter clears the filter before it assigns this property.
                    foreach (var item in m_FilteredStates)
                    {
                        var filteredString = string.Empty;
                        if (string.Compare(item, ProcedureState.ReadyForUse.ToString(), StringComparison.Ordinal) == 0)
                        {
                            filteredString = converter.ConvertTo(ProcedureState.ReadyForUse, typeof(string)) as string;
                            m_ProcedureRichListBox.AddStateFilter(ProcedureState.ReadyForUse);
                        }
                        else if (string.Compare(item, ProcedureState.InDevelopment.ToString(), StringComparison.Ordinal) == 0)
                        {
                            filteredString = converter.ConvertTo(ProcedureState.InDevelopment, typeof(string)) as string;
                            m_ProcedureRichListBox.AddStateFilter(ProcedureState.InDevelopment);
                        }
                        else if (string.Compare(item, ProcedureState.ValidationError.ToString(), StringComparison.Ordinal) == 0)
                        {
                            filteredString = converter.ConvertTo(ProcedureState.ValidationError, typeof(string)) as string;
                            m_ProcedureRichListBox.AddStateFilter(ProcedureState.ValidationError);
                        }
                        else if (string.Compare(item, ProcedureState.Executing.ToString(), StringComparison.Ordinal) == 0)
                        {
                            filteredString = converter.ConvertTo(ProcedureState.Executing, typeof(string)) as string;
                            m_ProcedureRichListBox.AddStateFilter(ProcedureState.Executing);
                        }
                        // Names matching none of the four states add no filter, and the combo
                        // check below skips any text the combo does not contain.
                        if (filteredString != null && m_StateComboBox.Items.Contains(filteredString))
                        {
                            m_StateComboBox.SetItemCheckState(m_StateComboBox.Items.IndexOf(filteredString), CheckState.Checked);
                        }
                    }
                }
            }
        }

        private List<string> m_FilteredTags;

        /// <summary>
        /// Gets or sets a value indicating the filtered custom tags
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public List<string> FilteredTags
        {
            get
            {
                return m_FilteredTags;
            }

            // Tags are plain strings shown directly as combo items, so no translation is needed;
            // tags the combo does not offer are kept in the list but not ticked.
            set
            {
                if (value != m_FilteredTags)
                {
                    m_FilteredTags = new List<string>(value);

                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredFilterTags, value);
                    foreach (var item in m_FilteredTags)
                    {
                        if (m_TagsComboBox.Items.Contains(item))
                        {
                            m_TagsComboBox.SetItemCheckState(m_TagsComboBox.Items.IndexOf(item), CheckState.Checked);
                        }
                    }
                }
            }
        }

        private List<string> m_FilteredTypes;
        /// <summary>
        /// Maps a procedure type name, compared against ProcedureType member names in
        /// UpdateTypeFilter, to its localized display text; the values are what m_TypeComboBox
        /// shows. It is filled before InitializeComponent because InitializeFilterControls reads
        /// it.
        /// </summary>
        private Dictionary<string, string> m_LocalizedProcedureTypes;

        /// <summary>
        /// Gets or sets a value indicating the filtered procedure types
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public List<string> FilteredTypes
        {
            get
            {
                return m_FilteredTypes;
            }

            // Persisted entries are type names, the keys of m_LocalizedProcedureTypes. Each known
            // key is turned into its localized text to find and tick the combo item; unknown keys
            // are kept but tick nothing.
            set
            {
                if (value != m_FilteredTypes)
                {
                    m_FilteredTypes = new List<string>(value);

                    CmConfiguration.TryWriteUserSetting(s_Preferences, s_PreferredFilterTypes, value);
                    foreach (var item in m_FilteredTypes)
                    {
                        if (m_LocalizedProcedureTypes.ContainsKey(item) && m_TypeComboBox.Items.Contains(m_LocalizedProcedureTypes[item]))
                        {
                            m_TypeComboBox.SetItemCheckState(m_TypeComboBox.Items.IndexOf(m_LocalizedProcedureTypes[item]), CheckState.Checked);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Comment given when authorizing a delete. DeleteSelectedProcedure empties it so
        /// DeleteProcedure asks again; once filled, DeleteProcedure reuses it without prompting.
        /// </summary>
        private string m_UserComment;

        /// <summary>
        /// One tooltip per collapsed-filter label; titles and texts are rebuilt on each collapse
        /// from the list box's current filter strings.
        /// </summary>
        private ToolTip m_tooltipDataVaultFilter = new ToolTip();
        private ToolTip m_tooltipStateFilter = new ToolTip();
        private ToolTip m_tooltipTagFilter = new ToolTip();
        private ToolTip m_tooltipTypeFilter = new ToolTip();

        private HelpManager m_HelpManager = new HelpManager();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="consoleEnvironment">Console Evironement</param>
        public ProcedureListControl(IConsoleEnvironment consoleEnvironment) : this()
        {
            // The chained parameterless constructor has already built the UI; attaching the
            // environment here subscribes to its selection event before plugins are loaded, so the
            // shared command context already carries the environment.
            ConsoleEnvironment = consoleEnvironment;
            LoadPlugins();
        }

        /// <summary>
        /// Initializes a new instance of the control.
        /// </summary>
        public ProcedureListControl()
        {
            // Must precede InitializeNavigationControls, which fills the type combo from these
            // values and maps persisted type names through them.
            m_LocalizedProcedureTypes = ProcedureHelper.GetLocalizedProcedureTypes();
            InitializeComponent();
            m_ProcedureRichListBox.Name = string.Empty;
            // A left button still held down one double-click interval after MouseDown starts a
            // drag in OnDragDropTick, so ordinary clicks and double-clicks do not begin one.
            m_DragDropTimer.Interval = SystemInformation.DoubleClickTime;
            // Makes Delete trigger the delete menu item, which goes through OnDeleteProcedure and
            // DeleteSelectedProcedure.
            m_MenuItemDeleteProcedure.ShortcutKeys = Keys.Delete;

            // Runs after InitializeComponent because it lays out designer controls and applies the
            // stored preferences to them.
            InitializeNavigationControls();
        }

        /// <summary>
        /// Releases all resources used by this control.
        /// </summary>
        /// <param name="disposing">Indicates whether or not managed resources should be explicitly disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Make sure we reselect the eWF that was selected when the console was closed.
                if (SelectedConsoleProcedure != null)
                {
                    // Persists the selection so OnLoad can reselect the same procedure the next
                    // time the control is created.
                    CmConfiguration.TryWriteUserSetting(ProcedureConsoleView.eWorkflowConsolePreferencesSection, s_SelectedEworkflowSetting, SelectedConsoleProcedure.Url);
                }

                // Detaches the SelectedEworkflowChanged handler so the environment no longer calls
                // into the disposed control.
                ConsoleEnvironment = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the shortcut key for a current command in the filter part is triggered.
        /// </summary>
        /// <param name="msg">The Windows <see cref="Message"/> to process.</param>
        /// <param name="keyData">One of the <see cref="Keys"/> values that represents the key to process.</param>
        /// <returns><c>true</c> if the keystroke was processed and consumed by the control; otherwise, <c>false</c>.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The filter bar gets the first chance at shortcut keys; if it consumes one, normal
            // command key handling is skipped.
            if (m_FilterBar.ProcessCmdKey(keyData))
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Shows the <see cref="ProcedureListControl"/> help topic.
        /// </summary>
        /// <param name="e">A <see cref="HelpEventArgs"/> that contains the event data.</param>
        protected override void OnHelpRequested(HelpEventArgs e)
        {
            var hm = new HelpManager();
            // Uses a fresh HelpManager per request and marks the event handled so the request is
            // not passed to parent controls.
            hm.DisplayTopicId(this, HelpTopicId.Procedure);
            e.Handled = true;
        }

        /// <summary>
        /// Raises the <see cref="UserControl.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // In the designer no settings are read and the list touches no data.
            if (!DesignMode)
            {
                // Set the initial procedure to the one that was last
                // selected in the console when it was closed (if any).
                Uri lastSelectedProcedureUri;
                // Whatever the read yields is passed to Initialize with a null caption, so the
                // list can reselect that procedure on its first refresh.
                CmConfiguration.TryReadUserSetting(ProcedureConsoleView.eWorkflowConsolePreferencesSection, s_SelectedEworkflowSetting, out lastSelectedProcedureUri);

                m_ProcedureRichListBox.Initialize(lastSelectedProcedureUri, null);
                m_ProcedureRichListBox.RefreshList();
            }
        }

        /// <summary>
        /// Handles deleting the selected procedure.
        /// </summary>
        internal void DeleteSelectedProcedure()
        {
            // Returns early while the control is hidden or an item name is being edited, so the
            // Delete shortcut does not remove a procedure during inline renaming.
            if (!Visible || m_ProcedureRichListBox.IsItemEditing)
            {
                return;
            }

            IProcedure procedureToDelete = SelectedConsoleProcedure;
            m_UserComment = string.Empty;

            // Missing privilege or no selection ends the call without any message.
            if (procedureToDelete == null || !ContainedObjectsHelper.HasItemPrivilege(procedureToDelete, "DeleteEWorkflow"))
            {
                return;
            }

            // A procedure open in an editor cannot be deleted; the user is told and nothing
            // changes.
            if (IsProcedureEditing(procedureToDelete))
            {
                MessageBox.Show(FindForm(), Properties.Resources.SelectedEWorkflowEditingText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Make sure the user really wants to delete this procedure.
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DeleteConfirmationFormat, procedureToDelete.Name);
            // Button2 makes No the default answer, so pressing Enter does not delete.
            if (MessageBox.Show(FindForm(), message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Clear the Procedures Console selection
                ConsoleEnvironment.SelectedEworkflowCaptionString = null;
                ConsoleEnvironment.SelectedEworkflow = null;

                // Delete this item in a separate idle-processing phase to avoid immediate data accesses
                BeginInvoke((Action)(() => DeleteProcedure(procedureToDelete)));
            }
        }

        /// <summary>
        /// Starts renaming the selected procedure in the list.
        /// </summary>
        internal void RenameSelectedProcedure()
        {
            // Only one inline edit at a time; a second request while editing is ignored.
            if (m_ProcedureRichListBox.IsItemEditing)
            {
                return;
            }

            IProcedure procedureToRename = SelectedConsoleProcedure;
            if (procedureToRename == null || !ContainedObjectsHelper.HasItemPrivilege(procedureToRename, "RenameEWorkflow"))
            {
                return;
            }

            if (IsProcedureEditing(procedureToRename))
            {
                MessageBox.Show(FindForm(), Properties.Resources.SelectedEWorkflowEditingText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Expand a collapsed navigation pane while the name is edited
            if (ConsoleEnvironment != null && ConsoleEnvironment.NavigationPaneNowCollapsed)
            {
                // NavigationPaneWasCollapsed records that the pane was collapsed here, and
                // OnProcedureItemEditEnded uses it to collapse the pane again when editing ends.
                ConsoleEnvironment.NavigationPaneWasCollapsed = true;
                ConsoleEnvironment.NavigationPaneNowCollapsed = false;
            }

            // Starts inline editing; the new name is applied later in
            // OnProcedureItemEditCompleted.
            m_ProcedureRichListBox.EditSelectedItem();
        }

        /// <summary>
        /// Opens a file dialog to pick the backup file of a procedure to restore.
        /// </summary>
        /// <param name="parent">Parent window for file dialog.</param>
        internal void RestoreProcedure(IWin32Window parent)
        {
            // Without the import privilege no dialog is shown at all.
            if (!ContainedObjectsHelper.HasUserPrivilege("ImportEWorkflowFromFile"))
            {
                return;
            }

            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = Properties.Resources.RestoreFilter;
                ofd.CheckFileExists = true;
                // DefaultExt is given the extension without its leading dot.
                ofd.DefaultExt = s_eWorkflowBackupFileExtension.TrimStart('.');
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The dialog's chosen file goes to the overload that shows the restore form,
                    // which receives the parent window.
                    RestoreProcedure(ofd.FileName, parent);
                }
            }
        }

        /// <summary>
        /// Restores the given file as a procedure.
        /// </summary>
        /// <param name="filePath">Path to file to be restored.</param>
        /// <param name="parent">Parent window for file dialog.</param>
        internal void RestoreProcedure(string filePath, IWin32Window parent)
        {
            // A missing file is reported in an error dialog before any privilege check, and
            // nothing is restored.
            if (!File.Exists(filePath))
            {
                var ex = new FileNotFoundException();
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
                return;
            }

            if (ContainedObjectsHelper.HasUserPrivilege("ImportEWorkflowFromFile"))
            {
                Uri restoredUri = null;

                // AbsoluteUri of the data source of the console's selected procedure, or empty
                // when nothing is selected; it is passed to the restore form.
                string curViewUrl = SelectedConsoleProcedure == null ?
                    string.Empty : SelectedConsoleProcedure.DataSource.Url.AbsoluteUri;
                using (var restoreForm = new RestoreProcedureForm(curViewUrl, filePath))
                {
                    if (restoreForm.ShowDialog(parent) == DialogResult.OK && restoreForm.RestoredProcedureUris != null)
                    {
                        // Only the first restored Uri is used for reselection, even if the form
                        // restored several.
                        restoredUri = restoreForm.RestoredProcedureUris.FirstOrDefault();
                    }
                }

                if (restoredUri != null)
                {
                    try
                    {
                        // The item is reloaded into the cache and the list refreshed first, so the
                        // restored procedure exists in the list before it is selected.
                        ItemCache.Reload(restoredUri, default(ItemReloadOptions));
                        m_ProcedureRichListBox.RefreshList();

                        // Selection happens only when the cache still knows the Uri and it
                        // resolves to a procedure.
                        if (ItemCache.TryExists(restoredUri))
                        {
                            IProcedure restoredItem = ItemCache.GetItem(restoredUri) as IProcedure;
                            if (restoredItem != null)
                            {
                                restoredItem.Reload();
                                SelectProcedure(restoredItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures after a successful restore are reported but not rethrown; the
                        // restore itself has already happened.
                        ChromeleonExceptionHandler.ReportError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the given file as a procedure.
        /// </summary>
        /// <param name="filePath">Path to file to be restored.</param>
        internal void RestoreProcedure(string filePath)
        {
            // Overload for callers without a window, such as a file drop in OnDragDrop.
            RestoreProcedure(filePath, null);
        }

        /// <summary>
        /// Refreshes the root level object.
        /// </summary>
        internal void RefreshList()
        {
            try
            {
                // IsRefreshingItems is set for the span of the filter update and cleared in
                // finally, where the list is refreshed even if an update threw.
                m_ProcedureRichListBox.IsRefreshingItems = true;
                // Rebuilds the data vault and tag combos and reapplies all four filters from their
                // check states.
                UpdateFilterControls();
                Uri selectedUri = null;
                string selectedText = null;

                // The console selection wins; the list's own selection is used only when the
                // console has none, and both stay null when neither has one.
                var eworkflow = SelectedConsoleProcedure;
                if (eworkflow != null)
                {
                    selectedUri = eworkflow.Url;
                    selectedText = SelectedConsoleProcedureCaption;
                }
                else if (m_ProcedureRichListBox.SelectedProcedureItem != null)
                {
                    selectedUri = m_ProcedureRichListBox.SelectedProcedureItem.ProcedureUri;
                    var selectedItem = m_ProcedureRichListBox.GetSelectedItem();
                    selectedText = selectedItem?.CaptionItem?.Text;
                }

                // Initialize runs only when the target differs from what the list already holds.
                // For example, if the console selects Url A with caption V and the list already
                // holds A and V, the list is not reinitialized.
                if (m_ProcedureRichListBox.InitialProcedureUri != selectedUri || m_ProcedureRichListBox.InitialProcedureCaptionText != selectedText)
                {
                    m_ProcedureRichListBox.Initialize(selectedUri, selectedText);
                }
            }
            finally
            {
                m_ProcedureRichListBox.IsRefreshingItems = false;
                m_ProcedureRichListBox.RefreshList();
            }
        }

        /// <summary>
        /// Handles selecting the procedure in both the console and the list.
        /// </summary>
        /// <param name="procedure">Procedure to select.</param>
        internal void SelectProcedure(IProcedure procedure)
        {
            // A null procedure is ignored; the list searches by Url with no caption.
            if (procedure != null)
            {
                m_ProcedureRichListBox.SelectProcedure(procedure.Url, null);
            }
        }

        /// <summary>
        /// Handles selecting the procedure in both the console and the list.
        /// </summary>
        /// <param name="procedure">Procedure to select.</param>
        /// <param name="captionText">Procedure to selecte's caption text.</param>
        internal void SelectProcedure(IProcedure procedure, string captionText)
        {
            // The caption lets the list pick the matching entry when the same Url could appear
            // under more than one group caption.
            if (procedure != null)
            {
                m_ProcedureRichListBox.SelectProcedure(procedure.Url, captionText);
            }
        }

        /// <summary>
        /// Handles resetting the view of the selected procedure.
        /// </summary>
        internal void RetrySelectedProcedure()
        {
            // When the list cannot resolve a procedure, nothing is pushed and the view is not
            // refreshed.
            var selectedProcedure = m_ProcedureRichListBox.GetSelectedProcedure(true);
            if (selectedProcedure != null)
            {
                if (ConsoleEnvironment != null)
                {
                    var selectedItem = m_ProcedureRichListBox.GetSelectedItem();
                    // Caption is set before the procedure, so if setting the procedure raises
                    // SelectedEworkflowChanged, OnSelectedConsoleEworkflowChanged reads the
                    // matching caption.
                    ConsoleEnvironment.SelectedEworkflowCaptionString = selectedItem?.CaptionItem?.Text;

                    ConsoleEnvironment.SelectedEworkflow = selectedProcedure;
                }
                // Makes the console view rebuild for the reselected procedure.
                RefreshView();
            }
        }

        /// <summary>
        /// Check if there is an Uri in m_ProcedureRichListBox.ChildItems equal to procedureUri
        /// </summary>
        /// <param name="procedureUri"> Uri that should be checked to be visible or not</param>
        /// <returns></returns>
        internal bool IsProcedureVisible(Uri procedureUri)
        {
            // Only procedure items are scanned, caption items are skipped, and Urls are matched
            // through UriHelper.IsUriMatch rather than ==.
            return m_ProcedureRichListBox.Items.OfType<ProcedureRichListBoxItem>().Any(item => UriHelper.IsUriMatch(item.ProcedureUri, procedureUri));
        }

        private static bool IsProcedureEditing(IProcedure procedure)
        {
            // Compares the open editors' procedures by reference, since == on interface-typed
            // operands is reference equality.
            return ProcedureEditorManager.Instance.EditorList.Any(editor => editor.Procedure == procedure);
        }

        /// <summary>
        /// Each check change in a filter combo rebuilds that filter from the combo's checked items.
        /// </summary>
        private void OnTagsFilterChanged(object sender, EventArgs e)
        {
            UpdateTagFilter();
        }

        private void OnDataVaultFilterChanged(object sender, EventArgs e)
        {
            UpdateDataVaultFilter();
        }

        private void OnTypeFilterChanged(object sender, EventArgs e)
        {
            UpdateTypeFilter();
        }

        private void OnStateFilterChanged(object sender, EventArgs e)
        {
            UpdateStateFilter();
        }

        /// <summary>
        /// Grouping menu items only set Grouping, whose setter regroups the list and persists the
        /// choice.
        /// </summary>
        private void OnNoGroupingChosen(object sender, EventArgs e)
        {
            Grouping = EWorkflowGroupingOption.None;
        }

        private void OnDataVaultGroupingChosen(object sender, EventArgs e)
        {
            Grouping = EWorkflowGroupingOption.ByDataVault;
        }

        private void OnStateGroupingChosen(object sender, EventArgs e)
        {
            Grouping = EWorkflowGroupingOption.ByState;
        }

        private void OnTagGroupingChosen(object sender, EventArgs e)
        {
            Grouping = EWorkflowGroupingOption.ByTag;
        }

        private void OnTypeGroupingChosen(object sender, EventArgs e)
        {
            Grouping = EWorkflowGroupingOption.ByType;
        }

        private void OnExtensionToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The command receives the console's selected Url, or an empty list when nothing
                // is selected.
                var uris = new List<Uri>();
                if (SelectedConsoleProcedure != null)
                {
                    uris.Add(SelectedConsoleProcedure.Url);
                }
                if (sender is ToolStripMenuItem menu)
                {
                    // The command info was stored in Tag by LoadPlugins; menu items without it do
                    // nothing.
                    if (menu.Tag is IMenuCommandInfo cmdInfo)
                    {
                        cmdInfo.Instance.Execute(uris);
                    }
                }
            }
            catch (Exception ex)
            {
                // Plugin exceptions are logged and reported so they do not escape the click
                // handler.
                s_Log.Error(ex);
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// Sets the selected item and enable/disable the appropriate context menu items.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Selects whatever lies under the mouse, so the menu acts on the right-clicked item;
            // over empty space this assigns null.
            var itemUnderMouse = m_ProcedureRichListBox.GetItemAtPoint(m_ProcedureRichListBox.PointToClient(Control.MousePosition));
            m_ProcedureRichListBox.SelectedItem = itemUnderMouse;

            var procedure = m_ProcedureRichListBox.GetSelectedProcedure();
            var selectedItem = m_ProcedureRichListBox.GetSelectedItem();
            // Pushes the new selection into the list along with its caption.
            SelectProcedure(procedure, selectedItem?.CaptionItem?.Text);

            // True only when the item under the mouse became the selected item and resolves to a
            // procedure; the && checks below then read procedure.Locked only when procedure is not
            // null.
            bool itemEnabled = itemUnderMouse == m_ProcedureRichListBox.SelectedItem && procedure != null;
            m_MenuItemEditProcedure.Enabled = itemEnabled;
            // A locked procedure can be edited and backed up but not renamed or deleted.
            m_MenuItemRename.Enabled = itemEnabled && !procedure.Locked;
            m_MenuItemDeleteProcedure.Enabled = itemEnabled && !procedure.Locked;
            m_MenuItemSendTo.Enabled = itemEnabled;
            m_MenuItemShowAuditTrail.Enabled = itemEnabled;
            m_MenuItemAddToFavorites.Enabled = itemEnabled && !m_ProcedureRichListBox.IsSelectedProcedureFavorite;
            // In the Favorites view every shown item is a favorite, so removal needs only a
            // selection.
            if (ViewOption == FilterBarViewOption.Favorites)
            {
                m_MenuItemRemoveFromFavorites.Enabled = m_ProcedureRichListBox.SelectedItem != null;
            }
            else
            {
                // Elsewhere removal is offered only when adding is not: for an enabled,
                // non-favorite item Add is enabled and Remove disabled, and for a favorite it is
                // the reverse.
                m_MenuItemRemoveFromFavorites.Enabled = itemEnabled && !m_MenuItemAddToFavorites.Enabled;
            }

            // Plugin entries decide their own enabled state, and a disabled entry shows the reason
            // as its tooltip instead of its description.
            foreach (var menuItem in m_ContextMenu.Items)
            {
                if (menuItem is ToolStripMenuItem toolStripMenuItem)
                {
                    var cmdInfo = toolStripMenuItem.Tag as IMenuCommandInfo;
                    if (cmdInfo != null)
                    {
                        toolStripMenuItem.Enabled = cmdInfo.IsEnabled(out var reason);
                        toolStripMenuItem.ToolTipText = toolStripMenuItem.Enabled ? cmdInfo.Description : reason;
                    }
                }
            }
        }

        /// <summary>
        /// Handles deleting a procedure.
        /// </summary>
        private void OnDeleteProcedure(object sender, EventArgs e)
        {
            DeleteSelectedProcedure();
        }

        /// <summary>
        /// A dataVaultName or a folder that includes eWorkflow files can be dropped to the eWorkflows part
        /// </summary>
        /// <param name="sender">The source of the drag event.</param>
        /// <param name="e">A <see cref="DragEventArgs"/> that contains the event data.</param>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // OnDragOver sets Copy only when the list is grouped by data vault, so other groupings
            // never reach the code below.
            if (e.Effect == DragDropEffects.Copy)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop)) // backup files dropped
                {
                    // Only the first dropped file is considered, and only when it has the backup
                    // extension.
                    if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0)
                    {
                        if (string.Equals(Path.GetExtension(files[0]), s_eWorkflowBackupFileExtension, StringComparison.InvariantCultureIgnoreCase))
                        {
                            RestoreProcedure(files[0]);
                        }
                    }
                }
                else if (e.Data.GetUriDataPresent()) // proedures copied between data vaults
                {
                    // Drop coordinates are in screen space; GetDataVaultUriAtPoint converts them
                    // and yields null when the drop is not over a caption or procedure item.
                    var dataVaultUri = GetDataVaultUriAtPoint(new Point(e.X, e.Y));
                    if (dataVaultUri != null)
                    {
                        try
                        {
                            var uris = e.Data.GetUriData();

                            var uri = uris.FirstOrDefault();
                            // The first dragged Uri must exist in the cache and belong to a
                            // different data vault than the target. Dropping a procedure from
                            // vault A onto vault A's caption, compared without regard to case,
                            // does nothing.
                            if (uri != null && ItemCache.TryExists(uri) && !string.Equals(uri.GetDataVaultUrl().ToString(), dataVaultUri.ToString(), StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (ItemCache.GetItem(uri) is IProcedure procedure)
                                {
                                    if (ItemCache.GetItem(uri) is IProcedure sourceProcedure)
                                    {
                                        // If this check throws MissingPrivilegeException, no copy
                                        // happens and the first catch reports the missing
                                        // privilege.
                                        AccessCheck.CheckPrivilege(sourceProcedure, "DeleteEWorkflow");
                                    }

                                    // The copy keeps the source item's name and extension, placed
                                    // under the target data vault.
                                    var newUri = dataVaultUri.CreateChildUri(procedure.Url.ItemNameWithExtension());
                                    if (newUri != null)
                                    {
                                        ClipboardManager.CopyWithProgress(FindForm(), procedure.Url, newUri, false);
                                    }
                                }
                            }
                        }
                        catch (MissingPrivilegeException mpe)
                        {
                            MissingPrivilegeExceptionHandler.ReportMissingPrivilege(mpe);
                        }
                        catch (Exception ex)
                        {
                            ChromeleonExceptionHandler.ReportError(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles drag drop over event. Does a better job of setting the correct data tyoe
        /// </summary>
        /// <param name="sender">The source of the drag event.</param>
        /// <param name="e">A <see cref="DragEventArgs"/> that contains the event data.</param>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Applies the same tests as OnDragDrop except the cache existence check, so the cursor
            // shows Copy only where a drop can act.
            DragDropEffects effect = DragDropEffects.None;

            // Allow drops only into data vaults.
            if (Grouping != EWorkflowGroupingOption.ByDataVault)
            {
                effect = DragDropEffects.None;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop)) // backup files dropped
            {
                if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0)
                {
                    if (string.Equals(Path.GetExtension(files[0]), s_eWorkflowBackupFileExtension, StringComparison.InvariantCultureIgnoreCase))
                    {
                        effect = DragDropEffects.Copy;
                    }
                }
            }
            else if (e.Data.GetUriDataPresent()) // proedures copied between data vaults
            {
                var dataVaultUri = GetDataVaultUriAtPoint(new Point(e.X, e.Y));
                if (dataVaultUri != null)
                {
                    var uris = e.Data.GetUriData();

                    var uri = uris.FirstOrDefault();
                    if (uri != null && !string.Equals(uri.GetDataVaultUrl().ToString(), dataVaultUri.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        effect = DragDropEffects.Copy;
                    }
                }
            }

            // The effect is set on every call, so moving from a valid target to an invalid one
            // switches the cursor back to None.
            e.Effect = effect;
        }

        /// <summary>
        /// Handles editing a procedure.
        /// </summary>
        private void OnEditProcedure(object sender, EventArgs e)
        {
            var procedure = SelectedConsoleProcedure;
            // Opens the editor only for a selected procedure the user may modify; otherwise
            // nothing happens.
            if (procedure != null && ContainedObjectsHelper.HasItemPrivilege(procedure, "ModifyEWorkflow"))
            {
                ProcedureEditorManager.Instance.ShowEditor(procedure);
            }
        }

        /// <summary>
        /// Handles creating a new procedure.
        /// </summary>
        private void OnNewProcedure(object sender, EventArgs e)
        {
            ProcedureHelper.InvokeProcedureEditor();
        }

        /// <summary>
        /// Handles the "ItemEditCompleted" event of the list box.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnProcedureItemEditCompleted(object sender, DataEventArgs<ProcedureRichListBoxItem> e)
        {
            // The edit can finish after the control is disposed; the handler then does nothing.
            if (IsDisposed)
            {
                return;
            }
            var procedure = SelectedConsoleProcedure;

            // The rename proceeds only for non-empty text that differs from the current name
            // ignoring case, so changing abc to ABC is not applied.
            if (!string.IsNullOrEmpty(m_ProcedureRichListBox.EditedText) &&
                !string.Equals(m_ProcedureRichListBox.EditedText, procedure.Name, StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    // Required joins any ambient transaction; TimeSpan.MaxValue removes the
                    // timeout so the authorization prompt inside can wait on the user.
                    using (var transaction = new CacheTransactionScope(
                        TransactionScopeOption.Required,
                        TimeSpan.MaxValue,
                        CacheTransactionScopeLockingOption.Late))
                    {
                        // Asks for authorization and an optional comment inside the transaction; a
                        // refusal returns, though the finally block below still resynchronizes the
                        // selection.
                        var preAuthResult = ContainedObjectsHelper.AuthorizeAndComment(procedure, "RenameEWorkflow");
                        if (!preAuthResult.IsAuthorized)
                        {
                            return;
                        }

                        procedure.Name = m_ProcedureRichListBox.EditedText;
                        if (!string.IsNullOrEmpty(preAuthResult.Comment))
                        {
                            // The comment is attached to the procedure's transaction so it is
                            // stored with the rename.
                            TransactionHelper.SetTransactionComment(procedure.Transaction, preAuthResult.Comment);
                        }

                        // Complete marks the scope to commit when the using block disposes it;
                        // without it the rename would be rolled back.
                        transaction.Complete();

                        if (e.Data != null)
                        {
                            // Updates the edited list item from the renamed procedure.
                            e.Data.Update(procedure);
                        }
                    }
                }
                catch (Exception error)
                {
                    // Reports the data exception extracted from the error chain in an error
                    // dialog.
                    ChromeleonExceptionHandler.ReportError(error.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
                }
                finally
                {
                    // Must refresh in order to resync with controller if
                    // can't save it due to errors or lack of
                    // privs. Without this causes problem where it's
                    // deselected but attributes all filled in and then
                    // user can't its panel properly. Delete works ok
                    // since will just refresh list.
                    RetrySelectedProcedure();

                    string text = null;
                    var item = m_ProcedureRichListBox.GetSelectedItem();
                    if (item != null)
                    {
                        // A refused or failed rename leaves the procedure's name unchanged, so the
                        // item text is reset to it.
                        if (item.Text != procedure.Name)
                        {
                            item.Text = procedure.Name;
                        }
                        if (item.CaptionItem != null)
                        {
                            text = item.CaptionItem.Text;
                        }
                    }
                    // Storing the current Url and caption as the initial values keeps a later
                    // RefreshList from reinitializing the list for a selection it already holds.
                    m_ProcedureRichListBox.InitialProcedureCaptionText = text;
                    m_ProcedureRichListBox.InitialProcedureUri = procedure.Url;
                }
            }
        }

        /// <summary>
        /// Handles any necessary clean up after completion of editing
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnProcedureItemEditEnded(object sender, DataEventArgs<ProcedureRichListBoxItem> e)
        {
            if (IsDisposed)
            {
                return;
            }

            // Pairs with RenameSelectedProcedure: a pane expanded only for editing is collapsed
            // again and the flag cleared.
            if (ConsoleEnvironment != null && ConsoleEnvironment.NavigationPaneWasCollapsed)
            {
                // Restore collapsed state
                ConsoleEnvironment.NavigationPaneNowCollapsed = true;
                ConsoleEnvironment.NavigationPaneWasCollapsed = false;
            }
        }

        /// <summary>
        /// Handles the "SelectedProcedureChanged" event of the list box.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnSelectedListProcedureChanged(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (ConsoleEnvironment != null)
            {
                // Caption is pushed before the procedure, as elsewhere in this control.
                var selectedItem = m_ProcedureRichListBox.GetSelectedItem();
                string captionText = selectedItem?.CaptionItem?.Text;

                ConsoleEnvironment.SelectedEworkflowCaptionString = captionText;
                ConsoleEnvironment.SelectedEworkflow = m_ProcedureRichListBox.GetSelectedProcedure();
                // A null result means the list holds an entry the cache no longer resolves.
                if (ConsoleEnvironment.SelectedEworkflow == null)
                {
                    // Could not find this object in the cache.
                    // Refresh the view so the dead node is cleaned up
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Force refresh.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnRefresh(object sender, EventArgs e)
        {
            // Goes through RefreshList, so filter combos are rebuilt and the selection restored as
            // well.
            RefreshList();
        }

        /// <summary>
        /// Handles renaming a procedure.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnRenameProcedure(object sender, EventArgs e)
        {
            RenameSelectedProcedure();
        }

        /// <summary>
        /// Handles external procedure console change events.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnSelectedConsoleEworkflowChanged(object sender, EventArgs e)
        {
            // Keep selection synched with Console selection
            if (SelectedConsoleProcedure != null)
            {
                m_ProcedureRichListBox.SelectProcedure(SelectedConsoleProcedure.Url, SelectedConsoleProcedureCaption);
            }
        }

        /// <summary>
        /// backup procedure.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnSendTo(object sender, EventArgs e)
        {
            var procedure = SelectedConsoleProcedure;
            if (procedure != null)
            {
                // Backs up the selected procedure through ProcedureHelper, with this control's
                // form as owner.
                ProcedureHelper.BackupProcedure(SelectedConsoleProcedure, FindForm());
            }
        }

        /// <summary>
        /// display audit trail of the procedure.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnShowAuditTrail(object sender, EventArgs e)
        {
            // Opens the audit trail of the selected procedure's Url; does nothing without a
            // selection.
            var procedure = SelectedConsoleProcedure;
            if (procedure != null)
            {
                ObjectAudittrail.Instance.OpenObjectAudittrail(procedure.Url);
            }
        }

        /// <summary>
        /// Updates the filter bar when a filter property changes
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnFilterBarPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The list box applies the text and returns whether it is valid, which the bar
                // then shows.
                case nameof(m_FilterBar.FilterText):
                    m_FilterBar.FilterTextValid = m_ProcedureRichListBox.ChangeFilter(m_FilterBar.FilterText);
                    break;
                case nameof(m_FilterBar.ViewOption):
                    // Goes through the ViewOption property so the choice is persisted.
                    ViewOption = m_FilterBar.ViewOption;
                    break;
            }
        }

        /// <summary>
        /// Updates the filter bar when the procedure list updates.
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnProcedureListUpdated(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // The filter bar is updated first so its Local and Favorites options match the new
            // list before the console view is refreshed.
            UpdateFilterBar();
            RefreshView();
        }

        /// <summary>
        /// Remove the procedure(s) from the favorite section
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnRemoveFromFavorites(object sender, EventArgs e)
        {
            m_ProcedureRichListBox.SetSelectedProcedureFavorite(false);
            // Removing the last favorite can turn off HasFavoriteProcedures, which disables the
            // Favorites view option.
            UpdateFilterBar();
        }

        /// <summary>
        /// Add the procedure to the favorite sections
        /// </summary>
        /// <param name="sender">Object that sent this event.</param>
        /// <param name="e">Event args.</param>
        private void OnAddToFavorites(object sender, EventArgs e)
        {
            m_ProcedureRichListBox.SetSelectedProcedureFavorite(true);
            UpdateFilterBar();
        }

        /// <summary>
        /// Handles drag drop timer on mouse down event.
        /// </summary>
        /// <param name="sender">The source of the mouse event.</param>
        /// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
        private void OnProcedureListMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !m_ProcedureRichListBox.IsItemEditing)
            {
                // Drag & Drop gestures are started using a timer, strangely enough
                m_DragDropTimer.Stop();
                // Stop then Start restarts the countdown, so each left press is timed from its own
                // MouseDown.
                m_DragDropTimer.Start();
            }
        }

        /// <summary>
        /// Handles drag drop timer tick event.
        /// </summary>
        /// <param name="sender">The source of the timer event.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnDragDropTick(object sender, EventArgs e)
        {
            // Drag & Drop gestures are started using a timer, strangely enough
            m_DragDropTimer.Stop();
            // Control.MouseButtons is the live button state, so a press released before the
            // interval elapsed starts no drag.
            if (MouseButtons == MouseButtons.Left && !m_ProcedureRichListBox.IsItemEditing)
            {
                // Drag procedure
                var procedure = SelectedConsoleProcedure;
                if (procedure != null)
                {
                    // The drag image shows the procedure's name in the list's font; the using
                    // block disposes it once InitiateDragDrop returns.
                    using (Bitmap dragCursor = DragDropHelper.CreateDragImage(new[] { procedure.Name }, m_ProcedureRichListBox.Font))
                    {
                        ConsoleDragDropHelper.InitiateDragDrop(new[] { procedure.Url }, DragDropEffects.Copy, dragCursor);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the panel when the collapse/expand button is clicked
        /// </summary>
        /// <param name="sender">The source of the timer event.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnCollapseExpandButtonClicked(object sender, EventArgs e)
        {
            // The property persists the new state; the layout follows, and focus returns to the
            // button.
            FilterExpanded = !FilterExpanded;
            UpdateCollapseExpandFilterSection();
            buttonCollapseExpand.Focus();
        }

        /// <summary>
        /// To update the filter part by collapsing this part or expanding it
        /// </summary>
        private void UpdateCollapseExpandFilterSection()
        {
            m_SplitContainerAdvEWorkflow.Panel1.SuspendLayout();
            // The panel is unfixed while sizes change and fixed to Panel1 again at the end, so the
            // filter area keeps its height when the control is resized.
            m_SplitContainerAdvEWorkflow.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.None;
            m_TableLayoutList.SuspendLayout();
            buttonCollapseExpand.SuspendLayout();
            m_TableLayoutFilter.SuspendLayout();

            // Both containers are emptied and only the branch below refills one of them, so
            // repeated toggling does not duplicate controls.
            m_TableLayoutFilter.Controls.Clear();
            m_PanelFiltered.Controls.Clear();

            if (!FilterExpanded)// to collapse
            {
                buttonCollapseExpand.Image = Properties.Resources.Collapse;

                // to remove the m_TableLayoutFilter
                m_TableLayoutList.Controls.Remove(m_TableLayoutFilter);

                // to add small icons for different filter
                int i = 0;
                // These lists are first assigned in InitializeFilterControls, which runs before
                // the first call here, so they are not null.
                if (FilteredDataVaults.Count != 0)
                {
                    m_PanelFiltered.Controls.Add(m_LabelFilterDv);
                    m_tooltipDataVaultFilter.ToolTipTitle = Properties.Resources.FilteredFor;
                    // RemoveAll drops any tooltip set by a previous collapse before the current
                    // filter text is attached.
                    m_tooltipDataVaultFilter.RemoveAll();
                    m_tooltipDataVaultFilter.SetToolTip(m_LabelFilterDv, m_ProcedureRichListBox.GetFilterDataVaultsString());
                    i += 1;
                }

                if (FilteredStates.Count != 0)
                {
                    m_PanelFiltered.Controls.Add(m_LabelFilterState);
                    m_tooltipStateFilter.ToolTipTitle = Properties.Resources.FilteredFor;
                    m_tooltipStateFilter.RemoveAll();
                    m_tooltipStateFilter.SetToolTip(m_LabelFilterState, m_ProcedureRichListBox.GetFilterStatesString());
                    i += 1;
                }

                if (FilteredTags.Count != 0)
                {
                    m_PanelFiltered.Controls.Add(m_LabelFilterTag);
                    m_tooltipTagFilter.ToolTipTitle = Properties.Resources.FilteredFor;
                    m_tooltipTagFilter.RemoveAll();
                    m_tooltipTagFilter.SetToolTip(m_LabelFilterTag, m_ProcedureRichListBox.GetFilterTagsString());
                    i += 1;
                }

                if (FilteredTypes.Count != 0)
                {
                    m_PanelFiltered.Controls.Add(m_LabelFilterType);
                    m_tooltipTypeFilter.ToolTipTitle = Properties.Resources.FilteredFor;
                    m_tooltipTypeFilter.RemoveAll();
                    m_tooltipTypeFilter.SetToolTip(m_LabelFilterType, m_ProcedureRichListBox.GetFilterTypesString());
                    i += 1;
                }

                if (i <= 0)
                {
                    m_PanelFiltered.Controls.Add(m_LabelNotFiltered);
                }

                // The compact panel takes column 1, row 1 of the list table and spans two columns
                // and two rows.
                m_TableLayoutList.Controls.Add(m_PanelFiltered, 1, 1);
                m_TableLayoutList.SetColumnSpan(m_PanelFiltered, 2);
                m_TableLayoutList.SetRowSpan(m_PanelFiltered, 2);

                // The collapsed height is applied as minimum size, panel height and splitter
                // distance, so the panel cannot be dragged taller.
                m_SplitContainerAdvEWorkflow.Panel1MinSize = CollapsedFilterHeight;
                m_SplitContainerAdvEWorkflow.Panel1.Height = m_SplitContainerAdvEWorkflow.Panel1MinSize;
                m_SplitContainerAdvEWorkflow.SplitterDistance = m_SplitContainerAdvEWorkflow.Panel1MinSize;
            }
            else // to expand
            {
                m_TableLayoutList.Controls.Remove(m_PanelFiltered);
                buttonCollapseExpand.Image = Properties.Resources.Expand;

                // to add controls back
                m_TableLayoutFilter.Controls.Add(labelDataVault, 0, 0);
                m_TableLayoutFilter.Controls.Add(labelState, 0, 1);
                m_TableLayoutFilter.Controls.Add(labelCustomTag, 0, 2);
                m_TableLayoutFilter.Controls.Add(labelType, 0, 3);
                m_TableLayoutFilter.Controls.Add(m_DataVaultsComboBox, 1, 0);
                m_TableLayoutFilter.Controls.Add(m_StateComboBox, 1, 1);
                m_TableLayoutFilter.Controls.Add(m_TagsComboBox, 1, 2);
                m_TableLayoutFilter.Controls.Add(m_TypeComboBox, 1, 3);

                m_SplitContainerAdvEWorkflow.Panel1MinSize = m_FullFilterHeight;
                m_SplitContainerAdvEWorkflow.Panel1.Height = m_SplitContainerAdvEWorkflow.Panel1MinSize;
                m_SplitContainerAdvEWorkflow.SplitterDistance = m_FullFilterHeight;
                // to add the table for filter back
                m_TableLayoutList.Controls.Add(m_TableLayoutFilter, 0, 2);
                m_TableLayoutList.SetColumnSpan(m_TableLayoutFilter, 4);
            }

            // Layout resumes only after all changes, so the controls are laid out once.
            m_SplitContainerAdvEWorkflow.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.Panel1;
            m_SplitContainerAdvEWorkflow.Panel1.ResumeLayout(false);
            m_SplitContainerAdvEWorkflow.Panel1.PerformLayout();
            m_TableLayoutFilter.ResumeLayout(false);
            m_TableLayoutFilter.PerformLayout();
            m_TableLayoutList.ResumeLayout(false);
            m_TableLayoutList.PerformLayout();
            buttonCollapseExpand.ResumeLayout(false);
            buttonCollapseExpand.PerformLayout();
        }

        /// <summary>
        /// To initialize the control and input some default values for the table layout
        /// </summary>
        private void InitializeTable()
        {
            // to initialize the height of colunms and rows when expanding
            m_FullFilterHeight = 65;

            // Fixed 27-pixel rows; m_FullFilterHeight grows by 27 per row, from 65 to 173, and is
            // used as the expanded filter height.
            var rows = m_TableLayoutFilter.RowStyles;
            if (rows.Count > 3)
            {
                rows[0].SizeType = SizeType.Absolute;
                rows[0].Height = 27;
                m_FullFilterHeight = m_FullFilterHeight + 27;

                rows[1].SizeType = SizeType.Absolute;
                rows[1].Height = 27;
                m_FullFilterHeight = m_FullFilterHeight + 27;

                rows[2].SizeType = SizeType.Absolute;
                rows[2].Height = 27;
                m_FullFilterHeight = m_FullFilterHeight + 27;

                rows[3].SizeType = SizeType.Absolute;
                rows[3].Height = 27;
                m_FullFilterHeight = m_FullFilterHeight + 27;
            }

            // Column 0 gets a fixed width of 75 and column 1 takes the remaining width.
            var columns = m_TableLayoutFilter.ColumnStyles;
            if (columns.Count > 1)
            {
                columns[0].SizeType = SizeType.Absolute;
                columns[0].Width = 75;
                columns[1].SizeType = SizeType.Percent;
                columns[1].Width = 100;
            }

            // Fixed height for the list table's first row, which holds the filter bar and grouping
            // button.
            rows = m_TableLayoutList.RowStyles;
            if (rows.Count > 0)
            {
                rows[0].SizeType = SizeType.Absolute;
                rows[0].Height = 30;
            }

            // Column 1 takes all remaining width; the other three keep fixed widths of 69, 23 and
            // 23.
            columns = m_TableLayoutList.ColumnStyles;
            if (columns.Count > 3)
            {
                columns[0].SizeType = SizeType.Absolute;
                columns[0].Width = 69;
                columns[1].SizeType = SizeType.Percent;
                columns[1].Width = 100;
                columns[2].SizeType = SizeType.Absolute;
                columns[2].Width = 23;
                columns[3].SizeType = SizeType.Absolute;
                columns[3].Width = 23;
            }


        }

        /// <summary>
        /// To initialize the basic parts about the navigation controls
        /// </summary>
        private void InitializeNavigationControls()
        {
            // to setup the parameters for the multiple rows and celumns table layout
            InitializeTable();

            // to setup the default size of the partition angle of the splitContainer (makes the panel1 always visible)
            m_SplitContainerAdvEWorkflow.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.None;
            m_SplitContainerAdvEWorkflow.SplitterDistance = m_FullFilterHeight;
            m_SplitContainerAdvEWorkflow.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.Panel1;
            m_SplitContainerAdvEWorkflow.Panel1MinSize = m_FullFilterHeight;
            m_SplitContainerAdvEWorkflow.Panel1.Height = m_SplitContainerAdvEWorkflow.Panel1MinSize;

            // to setup the compact view for approach "none" part
            SetupCollapsedFilterLabel();
            // Filters must be loaded before the layout below, which reads the Filtered* lists to
            // choose the collapsed labels.
            InitializeFilterControls();
            InitializeGroupingControls();

            // Defaults to collapsed when nothing is stored. Since the field starts false,
            // assigning false writes nothing back, while true is persisted.
            CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredFilterExpanded, false, out bool filterExpanded);
            FilterExpanded = filterExpanded;
            UpdateCollapseExpandFilterSection();
        }

        /// <summary>
        /// To setup the "none" label in the compact view for approach
        /// </summary>
        private void SetupCollapsedFilterLabel()
        {
            m_LabelNotFiltered = new Label() { Text = Properties.Resources.FilterNone, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top };
            m_LabelFilterDv = new Label() { Text = Properties.Resources.FilterDV, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top };
            m_LabelFilterState = new Label() { Text = Properties.Resources.FilterState, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top };
            m_LabelFilterTag = new Label() { Text = Properties.Resources.FilterTag, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top };
            m_LabelFilterType = new Label() { Text = Properties.Resources.FilterType, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top };
            m_PanelFiltered = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight };
        }

        /// <summary>
        /// To initialize the controls in the filter part
        ///  This involves first reading the last preferences that the user set by the filter section. 
        /// After it is set and loaded at next time this console appears, 
        /// it will setup the preference that the user have used before.
        /// </summary>
        private void InitializeFilterControls()
        {
            #region eWorkflow TypeControls
            // 1. The procedure type section
            {
                ///////////////////////////// filter by procedure type section: ///////////////////////////////////
                // the tooltip menu parameters
                m_TypeComboBox.ToolTipTitleAll = Properties.Resources.NotFiltered;
                // Tooltip titles from resources replace the designer's fixed texts.
                m_TypeComboBox.ToolTipTitleSelected = Properties.Resources.FilteredFor;

                // the detail procedure types part
                m_TypeComboBox.ClearItems();
                foreach (var type in m_LocalizedProcedureTypes.Values)
                {
                    int i = m_TypeComboBox.Items.Add(type);
                    m_TypeComboBox.SetItemCheckState(i, CheckState.Unchecked);
                }

                // to read the user's setting about the last time that the user had used 
                CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredFilterTypes, new List<string>(), out var filtertypeList);
                FilteredTypes = filtertypeList;
            }

            // 2. The procedure state section
            {
                //////////////////////////// filter by procedure state section: ///////////////////////////////////
                // the tooltip menu parameters
                m_StateComboBox.ToolTipTitleAll = Properties.Resources.NotFiltered;
                m_StateComboBox.ToolTipTitleSelected = Properties.Resources.FilteredFor;

                // the detail procedure state part
                m_StateComboBox.ClearItems();
                foreach (ProcedureState state in Enum.GetValues(typeof(ProcedureState)))
                {
                    // The converter supplies each state's display text, which is also what
                    // UpdateStateFilter compares checked items against.
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(ProcedureState));
                    string displayString = converter.ConvertTo(state, typeof(string)) as string;
                    // The unknown state is never offered as a filter state, and states without a display
                    // string are skipped.
                    if (displayString != null && state != ProcedureState.UnknownEnumValue)
                    {
                        int i = m_StateComboBox.Items.Add(displayString);
                        m_StateComboBox.SetItemCheckState(i, CheckState.Unchecked);
                    }
                }

                // to read the user's setting about the last time that the user had used 
                CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredFilterStates, new List<string>(), out var filterstateList);
                FilteredStates = filterstateList;
            }

            // 3. The procedure tag section
            {
                /////////////////////////// filter by procedure tag section: //////////////////////////////////////
                // the tooltip menu parameters
                m_TagsComboBox.ToolTipTitleAll = Properties.Resources.NotFiltered;
                m_TagsComboBox.ToolTipTitleSelected = Properties.Resources.FilteredFor;

                // the detail procedure tags part
                UpdateTagsFilterControls();

                // to read the user's setting about the last time that the user had used 
                CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredFilterTags, new List<string>(), out var filtertagsList);
                FilteredTags = filtertagsList;
            }

            // 4. The procedure dataVaultName section
            {
                //////////////////////////// filter by procedure dataVaultName section: ///////////////////////////////
                // the tooltip menu parameters 
                m_DataVaultsComboBox.ToolTipTitleAll = Properties.Resources.NotFiltered;
                m_DataVaultsComboBox.ToolTipTitleSelected = Properties.Resources.FilteredFor;

                // the detail procedure dataVaultNames part
                UpdateDataVaultFilterControls();

                // to read the user's setting about the last time that the user had used 
                CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredFilterDataVaults, new List<Uri>(), out var filterdataVaultsList);
                FilteredDataVaults = filterdataVaultsList;
            }
            #endregion
        }

        /// <summary>
        /// Updates the custom tag filter controls.
        /// </summary>
        private void UpdateTagsFilterControls()
        {
            // The checked tags are remembered before the combo is rebuilt and re-checked
            // afterwards.
            List<string> selectedTags = new List<string>();
            foreach (var item in m_TagsComboBox.CheckedItems)
            {
                var tag = item as string;
                selectedTags.Add(tag);
            }

            m_TagsComboBox.ClearItems();

            var userAccess = Mivotor.Chromeleon.Common.AdminConsole.AdminConsoleServices.GetService<CmUserAccess>();
            // The tags are queried through the admin console service for the eWorkflow item kind.
            var tags  = userAccess.GetUserTags("eWorkflow").ToList();
            // With no tags the combo stays empty and the remembered selection is discarded.
            if (tags.Count <= 0)
            {
                return;
            }
            foreach(var tag in tags)
            {
                var i = m_TagsComboBox.Items.Add(tag);
                m_TagsComboBox.SetItemCheckState(i, CheckState.Unchecked);
            }

            foreach (var tag in selectedTags)
            {
                // Tags no longer returned by the service get -1 from IndexOf and are not
                // re-checked.
                var index = m_TagsComboBox.Items.IndexOf(tag);
                if (index > 0)
                    m_TagsComboBox.SetItemCheckState(index, CheckState.Checked);
            }
        }

        /// <summary>
        /// Updates the data vault filter controls.
        /// </summary>
        private void UpdateDataVaultFilterControls()
        {
            // The checked sources are remembered so their Urls can be re-checked after the combo
            // is rebuilt with new DataSourceFilter objects.
            List<DataSourceFilter> selectedDataSources = new List<DataSourceFilter>();
            foreach (var item in m_DataVaultsComboBox.CheckedItems)
            {
                var selected = item as DataSourceFilter;
                selectedDataSources.Add(selected);
            }

            m_DataVaultsComboBox.ClearItems();

            var newItems = new Dictionary<Uri, int>();
            // Instrument data sources, controller vaults and vaults
            // DataVaultBindingList.CanShowDataVault rejects are not offered.
            foreach (var dataVault in m_ProcedureRichListBox.DataVaultMap.Values.Where(dataVault => dataVault.Type != Data.Configuration.DataSourceType.Instrument && !dataVault.IsControllerVault && DataVaultBindingList.CanShowDataVault(dataVault)))
            {
                var source = new DataSourceFilter(dataVault);
                // The combo shows each DataSourceFilter's DisplayName and uses its DataSource as
                // value.
                m_DataVaultsComboBox.DisplayMember = "DisplayName";
                m_DataVaultsComboBox.ValueMember = "DataSource";
                int i = m_DataVaultsComboBox.Items.Add(source);
                // Maps each vault Url to its new index so previous selections can be found without
                // searching the items.
                newItems.Add(dataVault.Url, i);
                m_DataVaultsComboBox.SetItemCheckState(i, CheckState.Unchecked);
            }

            foreach (object selectedSource in selectedDataSources)
            {
                var selectedDataSource = selectedSource as DataSourceFilter;
                // Matching is by Url, so a vault that has disappeared from the map is silently
                // dropped from the selection.
                if (selectedDataSource != null && newItems.ContainsKey(selectedDataSource.DataSource.Url))
                {
                    var selectedIndex = newItems[selectedDataSource.DataSource.Url];
                    m_DataVaultsComboBox.SetItemCheckState(selectedIndex, CheckState.Checked);
                }
            }
        }

        /// <summary>
        /// Updates the filter selection controls.
        /// </summary>
        private void UpdateFilterControls()
        {
            // Item lists are rebuilt before the filters are reapplied from them; the state and
            // type combos hold fixed sets and are not rebuilt.
            UpdateDataVaultFilterControls();
            UpdateTagsFilterControls();

            UpdateDataVaultFilter();
            UpdateStateFilter();
            UpdateTagFilter();
            UpdateTypeFilter();
        }

        /// <summary>
        /// To initialize the controls in the grouping list
        /// </summary>
        private void InitializeGroupingControls()
        {
            // to setup the grouping list part
            CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredGrouping, new EnumSerializationAdapter<EWorkflowGroupingOption>(EWorkflowGroupingOption.ByDataVault), out var types);
            Grouping = types.Value;

            // to setup the approach list part
            CmConfiguration.TryReadUserSetting(s_Preferences, s_PreferredViewOption, new EnumSerializationAdapter<FilterBarViewOption>(FilterBarViewOption.All), out var views);
            ViewOption = views.Value;
        }

        /// <summary>
        /// Populates the context menu with commands added by plugins.
        /// </summary>
        private void LoadPlugins()
        {
            try
            {
                // The plugin manager supplies the commands shown in the procedure context menu.
                IThirdPartyManager thirdPartyManager = ServiceLocator.GetService<IThirdPartyManager>();

                List<ToolStripMenuItem> items = new List<ToolStripMenuItem>();
                foreach (IMenuCommandInfo commandInfo in thirdPartyManager.GetConsoleProcedureContextMenuCommands())
                {
                    // Every command shares the one lazily created CommandContext, so later
                    // environment changes reach them all.
                    commandInfo.AssignCommandContext(CommandContext);

                    // The command info is kept in Tag; the click handler and OnContextMenuOpening
                    // read it from there.
                    var menu = new ToolStripMenuItem(commandInfo.Name)
                    {
                        Tag = commandInfo,
                        Image = commandInfo.Image,
                        ToolTipText = commandInfo.Description
                    };
                    menu.Click += OnExtensionToolStripMenuItemClick;
                    items.Add(menu);
                }

                // A separator divides built-in and plugin entries only when there is at least one
                // plugin entry.
                if (items.Count > 0)
                {
                    m_ContextMenu.Items.Add(new ToolStripSeparator());
                }

                foreach (ToolStripMenuItem plugin in items)
                {
                    m_ContextMenu.Items.Add(plugin);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, and the menu keeps its built-in entries; a failure while
                // collecting leaves it with no plugin entries or separator.
                s_Log.Error(ex);
            }
        }

        /// <summary>
        /// Refreshes the current console view by invoking its procedure refresh feature.
        /// </summary>
        private void RefreshView()
        {
            if (ConsoleEnvironment != null)
            {
                // Asks the console to run the refresh feature of the procedure view; without an
                // environment nothing is refreshed.
                ConsoleEnvironment.InvokeObjectFeature(ConsoleObjectId.eWorkflowView, ConsoleFeatures.Refresh);
            }
        }

        /// <summary>
        /// Updates the filter options on the filter bar.
        /// </summary>
        private void UpdateFilterBar()
        {
            // The Local and Favorites view options are enabled only when the list contains such
            // procedures.
            m_FilterBar.EnableFilterOption(m_ProcedureRichListBox.HasLocalProcedures, FilterBarViewOption.Local);
            m_FilterBar.EnableFilterOption(m_ProcedureRichListBox.HasFavoriteProcedures, FilterBarViewOption.Favorites);
            if (m_FilterBar.ViewOption != m_ProcedureRichListBox.ViewOption)
            {
                // The handler is detached while the bar is synchronized so this change is not fed
                // back into the ViewOption setter.
                m_FilterBar.PropertyChanged -= OnFilterBarPropertyChanged;
                m_FilterBar.ViewOption = m_ProcedureRichListBox.ViewOption;
                m_FilterBar.PropertyChanged += OnFilterBarPropertyChanged;
            }
        }

        /// <summary>
        /// Deletes a procedure in all caches, removes it from list box and refreshes console. Does not check privileges.
        /// </summary>
        /// <param name="procedure">The procedure to delete.</param>
        private void DeleteProcedure(IProcedure procedure)
        {
            try
            {
                // The scope uses the same options as the rename in OnProcedureItemEditCompleted,
                // with no timeout because authorization may prompt the user.
                using (CacheTransactionScope cacheTransactionScope = new CacheTransactionScope(
                    TransactionScopeOption.Required,
                    TimeSpan.MaxValue,
                    CacheTransactionScopeLockingOption.Late))
                {
                    // The prompt appears only when no comment is held yet; DeleteSelectedProcedure
                    // empties it before each delete.
                    if (string.IsNullOrEmpty(m_UserComment))
                    {
                        PrivilegedActionResult actionResult = ContainedObjectsHelper.AuthorizeAndComment(procedure, "DeleteEWorkflow");
                        if (!actionResult.IsAuthorized)
                        {
                            // A refused authorization ends the delete, but the finally block still
                            // resynchronizes the selection and refreshes the list.
                            return;
                        }

                        m_UserComment = actionResult.Comment;
                    }

                    if (!string.IsNullOrEmpty(m_UserComment))
                    {
                        // Attached to the ambient transaction the scope created, so the comment is
                        // stored with the deletion.
                        TransactionHelper.SetTransactionComment(Transaction.Current, m_UserComment);
                    }

                    procedure.Delete();
                    // Without Complete the deletion would be rolled back when the scope is
                    // disposed.
                    cacheTransactionScope.Complete();
                }

                // The list entry is removed only after the scope committed without throwing.
                m_ProcedureRichListBox.RemoveSelectedItem();
            }
            catch (Exception error)
            {
                ChromeleonExceptionHandler.ReportError(error.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
            }
            finally
            {
                if (ConsoleEnvironment != null)
                {
                    // After success or failure the console selection follows whatever the list now
                    // selects, and the list is refreshed in full.
                    var selectedItem = m_ProcedureRichListBox.GetSelectedItem();
                    ConsoleEnvironment.SelectedEworkflowCaptionString = selectedItem?.CaptionItem?.Text;
                    ConsoleEnvironment.SelectedEworkflow = m_ProcedureRichListBox.GetSelectedProcedure();
                }
                RefreshList();
            }
        }

        /// <summary>
        /// If data vault is being hovered over returns uri. Otherwise returns null.
        /// </summary>
        /// <param name="screenPoint">Point for mouse in screen coordinates</param>
        /// <returns>If data vault is being hovered over returns uri. Otherwise returns null.</returns>
        private Uri GetDataVaultUriAtPoint(Point screenPoint)
        {
            Uri uri = null;

            // The point comes in screen coordinates and is converted to list coordinates first.
            var item = m_ProcedureRichListBox.GetItemAtPoint(m_ProcedureRichListBox.PointToClient(screenPoint));
            if (item != null)
            {
                if (item is ProcedureRichListBoxCaptionItem captionItem)
                {
                    // A group caption gives its own data vault, and a procedure item gives the
                    // vault holding its Url; anything else yields null.
                    uri = captionItem.DataVaultUri;
                }
                else if (item is ProcedureRichListBoxItem listBoxItem)
                {
                    uri = listBoxItem.ProcedureUri.GetDataVaultUrl();
                }
            }
            return uri;
        }

        /// <summary>
        /// Filter the procedure using selected dataVault
        /// To check which dataVaults are selected, then update the filtered dataVaults array
        /// At last, it updates the procedure list following this filtered array result.
        /// </summary>
        private void UpdateDataVaultFilter()
        {
            // The filter is rebuilt from scratch on every call, so unchecking an item drops it
            // from the filter.
            m_ProcedureRichListBox.ClearDataVaultFilter();

            foreach (var item in m_DataVaultsComboBox.CheckedItems)
            {
                var dataSourceFilter = item as DataSourceFilter;
                var itemValue = item as string;
                // Only string items can be the All entry, whose text is compared ordinally with
                // the combo's All text; data vault items are DataSourceFilter objects.
                if (itemValue != null && string.Compare(itemValue, m_DataVaultsComboBox.All, StringComparison.Ordinal) == 0)
                {
                    // The user chose the "All" option, which negates all further filtering.
                    m_ProcedureRichListBox.ClearDataVaultFilter();
                    m_ProcedureRichListBox.UpdateFilteredList();
                    FilteredDataVaults = m_ProcedureRichListBox.FilterDataVault;
                    return;
                }

                if (dataSourceFilter != null)
                {
                    m_ProcedureRichListBox.AddDataVaultFilter(dataSourceFilter.DataSource);
                }
            }

            // Assigning the list box's filter persists it and ticks the matching items before the
            // list is filtered.
            FilteredDataVaults = m_ProcedureRichListBox.FilterDataVault;
            m_ProcedureRichListBox.UpdateFilteredList();
        }

        /// <summary>
        /// Filter the procedure using selected tags
        /// To check which tags are selected, then update the filtered tags array
        /// At last, it updates the procedure list following this filtered array result.
        /// </summary>
        private void UpdateTagFilter()
        {
            m_ProcedureRichListBox.ClearTagFilter();

            foreach (var item in m_TagsComboBox.CheckedItems)
            {
                var tagFilter = item as string;
                // Tag items are strings, so the All entry is found by ordinal text comparison.
                if (string.Compare(tagFilter, m_TagsComboBox.All, StringComparison.Ordinal) == 0)
                {
                    // The user chose the "All" option, which negates all further filtering.
                    m_ProcedureRichListBox.ClearTagFilter();
                    m_ProcedureRichListBox.UpdateFilteredList();
                    FilteredTags = m_ProcedureRichListBox.FilterTags;
                    return;
                }

                // Each checked tag other than All is added as it stands.
                m_ProcedureRichListBox.AddTagFilter(tagFilter);               
            }

            FilteredTags = m_ProcedureRichListBox.FilterTags;
            m_ProcedureRichListBox.UpdateFilteredList();
        }

        /// <summary>
        /// Filter the procedure using selected types
        /// To check which kind of types is selected, then update the filtered types array
        /// At last, it updates the procedure list following this filtered array result.
        /// </summary>
        private void UpdateTypeFilter()
        {
            m_ProcedureRichListBox.ClearTypeFilter();

            foreach (var item in m_TypeComboBox.CheckedItems)
            {
                var localizedTypeString = item as string;
                if (string.Compare(localizedTypeString, m_TypeComboBox.All, StringComparison.Ordinal) == 0)
                {
                    // The user chose the "All" option, which negates all further filtering.
                    m_ProcedureRichListBox.ClearTypeFilter();
                    m_ProcedureRichListBox.UpdateFilteredList();
                    FilteredTypes = m_ProcedureRichListBox.FilterTypes;
                    return;
                }

                // A checked text missing from the localized map is logged; its lookup below yields
                // a null key that matches no type.
                if(!m_LocalizedProcedureTypes.ContainsValue(localizedTypeString))
                {
                    s_Log.WarnFormat("Localized type string '{0}' not found.", localizedTypeString);
                }

                // Maps the localized text back to its type name, e.g. the displayed text of a type
                // gives the key equal to that ProcedureType member's name.
                var type = m_LocalizedProcedureTypes.FirstOrDefault(x => (x.Value == localizedTypeString)).Key;
	
                // Each ProcedureType member whose name equals the key ordinally is added to the
                // filter.
                foreach (ProcedureType t in Enum.GetValues(typeof(ProcedureType)))
                {
                    if (string.Compare(type, t.ToString(), StringComparison.Ordinal) == 0)
                    {
                        m_ProcedureRichListBox.AddTypeFilter(t);
                    }
                }
            }

            FilteredTypes = m_ProcedureRichListBox.FilterTypes;
            m_ProcedureRichListBox.UpdateFilteredList();
        }

        /// <summary>
        /// Filter the procedure using selected state
        /// To check which kind of states is selected, then update the filtered states array
        /// At last, it updates the procedure list following this filtered array result.
        /// </summary>
        private void UpdateStateFilter()
        {
            m_ProcedureRichListBox.ClearStateFilter();
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ProcedureState));
            // The four display strings are computed once per call and compared with each checked
            // item's text.
            string validatedString = converter.ConvertTo(ProcedureState.ReadyForUse, typeof(string)) as string;
            string editingString = converter.ConvertTo(ProcedureState.InDevelopment, typeof(string)) as string;
            string errorString = converter.ConvertTo(ProcedureState.ValidationError, typeof(string)) as string;
            string invalidExecutedString = converter.ConvertTo(ProcedureState.Executing, typeof(string)) as string;

            foreach (var item in m_StateComboBox.CheckedItems)
            {
                var stateString = item as string;
                // The checked text is compared with the type combo's All text.
                if (string.Compare(stateString, m_TypeComboBox.All, StringComparison.Ordinal) == 0)
                {
                    // The user chose the "All" option, which negates all further filtering.
                    m_ProcedureRichListBox.ClearStateFilter();
                    m_ProcedureRichListBox.UpdateFilteredList();
                    FilteredStates = m_ProcedureRichListBox.FilterStates;
                    return;
                }

                // Checked texts are turned back into their ProcedureState values; texts matching
                // none of the four are ignored.
                if (string.Compare(stateString, validatedString, StringComparison.Ordinal) == 0)
                {
                    m_ProcedureRichListBox.AddStateFilter(ProcedureState.ReadyForUse);
                }
                else if (string.Compare(stateString, editingString, StringComparison.Ordinal) == 0)
                {
                    m_ProcedureRichListBox.AddStateFilter(ProcedureState.InDevelopment);
                }
                else if (string.Compare(stateString, errorString, StringComparison.Ordinal) == 0)
                {
                    m_ProcedureRichListBox.AddStateFilter(ProcedureState.ValidationError);
                }
                else if (string.Compare(stateString, invalidExecutedString, StringComparison.Ordinal) == 0)
                {
                    m_ProcedureRichListBox.AddStateFilter(ProcedureState.Executing);
                }
            }
            // Persists the resulting states and ticks them through FilteredStates, then refilters
            // the list.
            FilteredStates = m_ProcedureRichListBox.FilterStates;
            m_ProcedureRichListBox.UpdateFilteredList();
        }

        #region Component Designer generated code

        /// <summary>
        /// Container owning the context menus, the scrollers frame and the drag timer; Dispose
        /// disposes it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemEditProcedure;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewProcedure;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemDeleteProcedure;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemRefresh;
        private Syncfusion.Windows.Forms.ScrollersFrame m_ScrollersProcedureList;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemRename;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemShowAuditTrail;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemSendTo;
        private System.Windows.Forms.ToolStripSeparator m_MenuItemDataVaultSeparator;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemAddToFavorites;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemRemoveFromFavorites;
        /// <summary>
        /// Started on each left MouseDown with the double-click interval, and stopped on its first
        /// tick.
        /// </summary>
        private System.Windows.Forms.Timer m_DragDropTimer;
        private Mivotor.Common.Controls.FilterBar miniToolStrip;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_SplitContainerAdvEWorkflow;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutList;
        /// <summary>
        /// The list box holding procedures and group captions; this control only delegates
        /// filtering, grouping and selection to it.
        /// </summary>
        private ProcedureRichListBox m_ProcedureRichListBox;
        private Mivotor.Common.Controls.FilterBar m_FilterBar;
        private System.Windows.Forms.Button buttonExpand;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutFilter;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.Label labelDataVault;
        private System.Windows.Forms.Label labelCustomTag;
        /// <summary>
        /// Each of the four filter combos raises ItemCheckChanged, which rebuilds its filter from
        /// the checked items.
        /// </summary>
        private Mivotor.Common.Controls.AllOptionCheckedComboBox m_DataVaultsComboBox;
        private Mivotor.Common.Controls.AllOptionCheckedComboBox m_StateComboBox;
        private Mivotor.Common.Controls.AllOptionCheckedComboBox m_TagsComboBox;
        private Mivotor.Common.Controls.AllOptionCheckedComboBox m_TypeComboBox;
        /// <summary>
        /// Toggles FilterExpanded; its image is swapped between the Collapse and Expand resources
        /// by UpdateCollapseExpandFilterSection.
        /// </summary>
        private System.Windows.Forms.Button buttonCollapseExpand;
        private Mivotor.Common.Controls.SplitButtonAdv splitButtonGrouping;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenuGrouping;
        private System.Windows.Forms.ToolStripMenuItem noGroupingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupByDataVaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupByStateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupByTagToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupByTypeToolStripMenuItem;
        private System.Windows.Forms.Label labelMoreFilters;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureListControl));
            this.m_SplitContainerAdvEWorkflow = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            this.m_TableLayoutList = new System.Windows.Forms.TableLayoutPanel();
            this.m_FilterBar = new Mivotor.Common.Controls.FilterBar();
            this.m_TableLayoutFilter = new System.Windows.Forms.TableLayoutPanel();
            this.labelType = new System.Windows.Forms.Label();
            this.labelState = new System.Windows.Forms.Label();
            this.labelDataVault = new System.Windows.Forms.Label();
            this.labelCustomTag = new System.Windows.Forms.Label();
            this.m_DataVaultsComboBox = new Mivotor.Common.Controls.AllOptionCheckedComboBox();
            this.m_StateComboBox = new Mivotor.Common.Controls.AllOptionCheckedComboBox();
            this.m_TagsComboBox = new Mivotor.Common.Controls.AllOptionCheckedComboBox();
            this.m_TypeComboBox = new Mivotor.Common.Controls.AllOptionCheckedComboBox();
            this.labelMoreFilters = new System.Windows.Forms.Label();
            this.buttonCollapseExpand = new System.Windows.Forms.Button();
            this.splitButtonGrouping = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_ContextMenuGrouping = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.noGroupingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupByDataVaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupByStateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupByTagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupByTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ProcedureRichListBox = new ProcedureRichListBox();
            this.m_ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemEditProcedure = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemNewProcedure = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemDeleteProcedure = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemRename = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemSendTo = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemShowAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemDataVaultSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_MenuItemAddToFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemRemoveFromFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ScrollersProcedureList = new Syncfusion.Windows.Forms.ScrollersFrame(this.components);
            this.m_DragDropTimer = new System.Windows.Forms.Timer(this.components);
            this.miniToolStrip = new Mivotor.Common.Controls.FilterBar();
            this.buttonExpand = new System.Windows.Forms.Button();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainerAdvEWorkflow)).BeginInit();
            this.m_SplitContainerAdvEWorkflow.Panel1.SuspendLayout();
            this.m_SplitContainerAdvEWorkflow.Panel2.SuspendLayout();
            this.m_SplitContainerAdvEWorkflow.SuspendLayout();
            this.m_TableLayoutList.SuspendLayout();
            this.m_TableLayoutFilter.SuspendLayout();
            this.m_ContextMenuGrouping.SuspendLayout();
            this.m_ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // m_SplitContainerAdvEWorkflow
            // 
            this.m_SplitContainerAdvEWorkflow.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_SplitContainerAdvEWorkflow, "m_SplitContainerAdvEWorkflow");
            this.m_SplitContainerAdvEWorkflow.IsSplitterFixed = true;
            this.m_SplitContainerAdvEWorkflow.Name = "m_SplitContainerAdvEWorkflow";
            this.m_SplitContainerAdvEWorkflow.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // m_SplitContainerAdvEWorkflow.Panel1
            // 
            this.m_SplitContainerAdvEWorkflow.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.m_SplitContainerAdvEWorkflow.Panel1.Controls.Add(this.m_TableLayoutList);
            this.m_SplitContainerAdvEWorkflow.Panel1MinSize = 230;
            // 
            // m_SplitContainerAdvEWorkflow.Panel2
            // 
            this.m_SplitContainerAdvEWorkflow.Panel2.Controls.Add(this.m_ProcedureRichListBox);
            this.m_SplitContainerAdvEWorkflow.SplitterDistance = 230;
            this.m_SplitContainerAdvEWorkflow.SplitterWidth = 1;
            // 
            // m_TableLayoutList
            // 
            this.m_TableLayoutList.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_TableLayoutList, "m_TableLayoutList");
            this.m_TableLayoutList.Controls.Add(this.m_FilterBar, 0, 0);
            this.m_TableLayoutList.Controls.Add(this.m_TableLayoutFilter, 0, 2);
            this.m_TableLayoutList.Controls.Add(this.labelMoreFilters, 0, 1);
            this.m_TableLayoutList.Controls.Add(this.buttonCollapseExpand, 3, 1);
            this.m_TableLayoutList.Controls.Add(this.splitButtonGrouping, 2, 0);
            this.m_TableLayoutList.Name = "m_TableLayoutList";
            // 
            // m_FilterBar
            // 
            this.m_TableLayoutList.SetColumnSpan(this.m_FilterBar, 2);
            resources.ApplyResources(this.m_FilterBar, "m_FilterBar");
            this.m_FilterBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_FilterBar.Name = "m_FilterBar";
            this.m_FilterBar.Stretch = true;
            this.m_FilterBar.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnFilterBarPropertyChanged);
            // 
            // m_TableLayoutFilter
            // 
            this.m_TableLayoutList.SetColumnSpan(this.m_TableLayoutFilter, 4);
            this.m_TableLayoutFilter.Controls.Add(this.labelType, 0, 3);
            this.m_TableLayoutFilter.Controls.Add(this.labelState, 0, 1);
            this.m_TableLayoutFilter.Controls.Add(this.labelDataVault, 0, 0);
            this.m_TableLayoutFilter.Controls.Add(this.labelCustomTag, 0, 2);
            this.m_TableLayoutFilter.Controls.Add(this.m_DataVaultsComboBox, 1, 0);
            this.m_TableLayoutFilter.Controls.Add(this.m_StateComboBox, 1, 1);
            this.m_TableLayoutFilter.Controls.Add(this.m_TagsComboBox, 1, 2);
            this.m_TableLayoutFilter.Controls.Add(this.m_TypeComboBox, 1, 3);
            resources.ApplyResources(this.m_TableLayoutFilter, "m_TableLayoutFilter");
            this.m_TableLayoutFilter.Name = "m_TableLayoutFilter";
            // 
            // labelType
            // 
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            // 
            // labelState
            // 
            resources.ApplyResources(this.labelState, "labelState");
            this.labelState.Name = "labelState";
            // 
            // labelDataVault
            // 
            resources.ApplyResources(this.labelDataVault, "labelDataVault");
            this.labelDataVault.Name = "labelDataVault";
            // 
            // labelCustomTag
            // 
            resources.ApplyResources(this.labelCustomTag, "labelCustomTag");
            this.labelCustomTag.Name = "labelCustomTag";
            // 
            // m_DataVaultsComboBox
            // 
            resources.ApplyResources(this.m_DataVaultsComboBox, "m_DataVaultsComboBox");
            this.m_DataVaultsComboBox.DropDownHeight = 144;
            this.m_DataVaultsComboBox.FormattingEnabled = true;
            this.m_DataVaultsComboBox.Name = "m_DataVaultsComboBox";
            this.m_DataVaultsComboBox.ToolTipTitleAll = "None selected:";
            this.m_DataVaultsComboBox.ToolTipTitleSelected = "Selected items:";
            this.m_DataVaultsComboBox.ItemCheckChanged += new System.EventHandler(this.OnDataVaultFilterChanged);
            // 
            // m_StateComboBox
            // 
            resources.ApplyResources(this.m_StateComboBox, "m_StateComboBox");
            this.m_StateComboBox.DropDownHeight = 144;
            this.m_StateComboBox.FormattingEnabled = true;
            this.m_StateComboBox.Name = "m_StateComboBox";
            this.m_StateComboBox.ToolTipTitleAll = "None selected:";
            this.m_StateComboBox.ToolTipTitleSelected = "Selected items:";
            this.m_StateComboBox.ItemCheckChanged += new System.EventHandler(this.OnStateFilterChanged);
            // 
            // m_TagsComboBox
            // 
            resources.ApplyResources(this.m_TagsComboBox, "m_TagsComboBox");
            this.m_TagsComboBox.DropDownHeight = 144;
            this.m_TagsComboBox.FormattingEnabled = true;
            this.m_TagsComboBox.Name = "m_TagsComboBox";
            this.m_TagsComboBox.ToolTipTitleAll = "None selected:";
            this.m_TagsComboBox.ToolTipTitleSelected = "Selected items:";
            this.m_TagsComboBox.ItemCheckChanged += new System.EventHandler(this.OnTagsFilterChanged);
            // 
            // m_TypeComboBox
            // 
            this.m_TypeComboBox.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.m_TypeComboBox, "m_TypeComboBox");
            this.m_TypeComboBox.DropDownHeight = 144;
            this.m_TypeComboBox.FormattingEnabled = true;
            this.m_TypeComboBox.Name = "m_TypeComboBox";
            this.m_TypeComboBox.ToolTipTitleAll = "None selected:";
            this.m_TypeComboBox.ToolTipTitleSelected = "Selected items:";
            this.m_TypeComboBox.ItemCheckChanged += new System.EventHandler(this.OnTypeFilterChanged);
            // 
            // labelMoreFilters
            // 
            resources.ApplyResources(this.labelMoreFilters, "labelMoreFilters");
            this.labelMoreFilters.Name = "labelMoreFilters";
            // 
            // buttonCollapseExpand
            // 
            resources.ApplyResources(this.buttonCollapseExpand, "buttonCollapseExpand");
            this.buttonCollapseExpand.FlatAppearance.BorderSize = 0;
            this.buttonCollapseExpand.Name = "buttonCollapseExpand";
            this.buttonCollapseExpand.UseVisualStyleBackColor = true;
            this.buttonCollapseExpand.Click += new System.EventHandler(this.OnCollapseExpandButtonClicked);
            // 
            // splitButtonGrouping
            // 
            this.splitButtonGrouping.BackColor = System.Drawing.Color.Transparent;
            this.m_TableLayoutList.SetColumnSpan(this.splitButtonGrouping, 2);
            this.splitButtonGrouping.ContextMenuStrip = this.m_ContextMenuGrouping;
            resources.ApplyResources(this.splitButtonGrouping, "splitButtonGrouping");
            this.splitButtonGrouping.ForeColor = System.Drawing.Color.Black;
            this.splitButtonGrouping.Image = ((System.Drawing.Image)(resources.GetObject("splitButtonGrouping.Image")));
            this.splitButtonGrouping.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.splitButtonGrouping.KeepFocusRectangle = false;
            this.splitButtonGrouping.Name = "splitButtonGrouping";
            this.splitButtonGrouping.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            // 
            // m_ContextMenuGrouping
            // 
            this.m_ContextMenuGrouping.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noGroupingToolStripMenuItem,
            this.groupByDataVaultToolStripMenuItem,
            this.groupByStateToolStripMenuItem,
            this.groupByTagToolStripMenuItem,
            this.groupByTypeToolStripMenuItem});
            this.m_ContextMenuGrouping.Name = "m_ContextMenuGrouping";
            resources.ApplyResources(this.m_ContextMenuGrouping, "m_ContextMenuGrouping");
            // 
            // noGroupingToolStripMenuItem
            // 
            this.noGroupingToolStripMenuItem.Name = "noGroupingToolStripMenuItem";
            resources.ApplyResources(this.noGroupingToolStripMenuItem, "noGroupingToolStripMenuItem");
            this.noGroupingToolStripMenuItem.Click += new System.EventHandler(this.OnNoGroupingChosen);
            // 
            // groupByDataVaultToolStripMenuItem
            // 
            this.groupByDataVaultToolStripMenuItem.Name = "groupByDataVaultToolStripMenuItem";
            resources.ApplyResources(this.groupByDataVaultToolStripMenuItem, "groupByDataVaultToolStripMenuItem");
            this.groupByDataVaultToolStripMenuItem.Click += new System.EventHandler(this.OnDataVaultGroupingChosen);
            // 
            // groupByStateToolStripMenuItem
            // 
            this.groupByStateToolStripMenuItem.Name = "groupByStateToolStripMenuItem";
            resources.ApplyResources(this.groupByStateToolStripMenuItem, "groupByStateToolStripMenuItem");
            this.groupByStateToolStripMenuItem.Click += new System.EventHandler(this.OnStateGroupingChosen);
            // 
            // groupByTagToolStripMenuItem
            // 
            this.groupByTagToolStripMenuItem.Name = "groupByTagToolStripMenuItem";
            resources.ApplyResources(this.groupByTagToolStripMenuItem, "groupByTagToolStripMenuItem");
            this.groupByTagToolStripMenuItem.Click += new System.EventHandler(this.OnTagGroupingChosen);
            // 
            // groupByTypeToolStripMenuItem
            // 
            this.groupByTypeToolStripMenuItem.Name = "groupByTypeToolStripMenuItem";
            resources.ApplyResources(this.groupByTypeToolStripMenuItem, "groupByTypeToolStripMenuItem");
            this.groupByTypeToolStripMenuItem.Click += new System.EventHandler(this.OnTypeGroupingChosen);
            // 
            // m_ProcedureRichListBox
            // 
            this.m_ProcedureRichListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ProcedureRichListBox.ContextMenuStrip = this.m_ContextMenu;
            resources.ApplyResources(this.m_ProcedureRichListBox, "m_ProcedureRichListBox");
            this.m_ProcedureRichListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.m_ProcedureRichListBox.Grouping = EWorkflowGroupingOption.UnknownEnumValue;
            this.m_ProcedureRichListBox.InitialProcedureCaptionText = null;
            this.m_ProcedureRichListBox.InitialProcedureUri = null;
            this.m_ProcedureRichListBox.Name = "m_ProcedureRichListBox";
            this.m_ProcedureRichListBox.SelectedItem = null;
            this.m_ProcedureRichListBox.ViewOption = default(FilterBarViewOption);
            this.m_ProcedureRichListBox.ItemEditCompleted += new System.EventHandler<DataEventArgs<ProcedureRichListBoxItem>>(this.OnProcedureItemEditCompleted);
            this.m_ProcedureRichListBox.ItemEditEnded += new System.EventHandler<DataEventArgs<ProcedureRichListBoxItem>>(this.OnProcedureItemEditEnded);
            this.m_ProcedureRichListBox.SelectedProcedureChanged += new System.EventHandler(this.OnSelectedListProcedureChanged);
            this.m_ProcedureRichListBox.ListUpdated += new System.EventHandler(this.OnProcedureListUpdated);
            this.m_ProcedureRichListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnProcedureListMouseDown);
            // 
            // m_ContextMenu
            // 
            this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemEditProcedure,
            this.m_MenuItemNewProcedure,
            this.m_MenuItemDeleteProcedure,
            this.m_MenuItemRename,
            toolStripMenuItem1,
            this.m_MenuItemRefresh,
            this.m_MenuItemSendTo,
            this.m_MenuItemShowAuditTrail,
            this.m_MenuItemDataVaultSeparator,
            this.m_MenuItemAddToFavorites,
            this.m_MenuItemRemoveFromFavorites});
            this.m_ContextMenu.Name = "m_ContextMenuStrip";
            resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
            this.m_ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            // 
            // m_MenuItemEditProcedure
            // 
            this.m_MenuItemEditProcedure.Name = "m_MenuItemEditProcedure";
            resources.ApplyResources(this.m_MenuItemEditProcedure, "m_MenuItemEditProcedure");
            this.m_MenuItemEditProcedure.Click += new System.EventHandler(this.OnEditProcedure);
            // 
            // m_MenuItemNewProcedure
            // 
            this.m_MenuItemNewProcedure.Name = "m_MenuItemNewProcedure";
            resources.ApplyResources(this.m_MenuItemNewProcedure, "m_MenuItemNewProcedure");
            this.m_MenuItemNewProcedure.Click += new System.EventHandler(this.OnNewProcedure);
            // 
            // m_MenuItemDeleteProcedure
            // 
            this.m_MenuItemDeleteProcedure.Name = "m_MenuItemDeleteProcedure";
            resources.ApplyResources(this.m_MenuItemDeleteProcedure, "m_MenuItemDeleteProcedure");
            this.m_MenuItemDeleteProcedure.Click += new System.EventHandler(this.OnDeleteProcedure);
            // 
            // m_MenuItemRename
            // 
            this.m_MenuItemRename.Name = "m_MenuItemRename";
            resources.ApplyResources(this.m_MenuItemRename, "m_MenuItemRename");
            this.m_MenuItemRename.Click += new System.EventHandler(this.OnRenameProcedure);
            // 
            // m_MenuItemRefresh
            // 
            this.m_MenuItemRefresh.Name = "m_MenuItemRefresh";
            resources.ApplyResources(this.m_MenuItemRefresh, "m_MenuItemRefresh");
            this.m_MenuItemRefresh.Click += new System.EventHandler(this.OnRefresh);
            // 
            // m_MenuItemSendTo
            // 
            this.m_MenuItemSendTo.Name = "m_MenuItemSendTo";
            resources.ApplyResources(this.m_MenuItemSendTo, "m_MenuItemSendTo");
            this.m_MenuItemSendTo.Click += new System.EventHandler(this.OnSendTo);
            // 
            // m_MenuItemShowAuditTrail
            // 
            this.m_MenuItemShowAuditTrail.Name = "m_MenuItemShowAuditTrail";
            resources.ApplyResources(this.m_MenuItemShowAuditTrail, "m_MenuItemShowAuditTrail");
            this.m_MenuItemShowAuditTrail.Click += new System.EventHandler(this.OnShowAuditTrail);
            // 
            // m_MenuItemDataVaultSeparator
            // 
            this.m_MenuItemDataVaultSeparator.Name = "m_MenuItemDataVaultSeparator";
            resources.ApplyResources(this.m_MenuItemDataVaultSeparator, "m_MenuItemDataVaultSeparator");
            // 
            // m_MenuItemAddToFavorites
            // 
            this.m_MenuItemAddToFavorites.Name = "m_MenuItemAddToFavorites";
            resources.ApplyResources(this.m_MenuItemAddToFavorites, "m_MenuItemAddToFavorites");
            this.m_MenuItemAddToFavorites.Click += new System.EventHandler(this.OnAddToFavorites);
            // 
            // m_MenuItemRemoveFromFavorites
            // 
            this.m_MenuItemRemoveFromFavorites.Name = "m_MenuItemRemoveFromFavorites";
            resources.ApplyResources(this.m_MenuItemRemoveFromFavorites, "m_MenuItemRemoveFromFavorites");
            this.m_MenuItemRemoveFromFavorites.Click += new System.EventHandler(this.OnRemoveFromFavorites);
            // 
            // m_ScrollersProcedureList
            // 
            this.m_ScrollersProcedureList.CustomRender = null;
            this.m_ScrollersProcedureList.MetroColorScheme = Syncfusion.Windows.Forms.MetroColorScheme.Managed;
            this.m_ScrollersProcedureList.OfficeColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
            this.m_ScrollersProcedureList.SizeGripperVisibility = Syncfusion.Windows.Forms.SizeGripperVisibility.Auto;
            this.m_ScrollersProcedureList.VisualStyle = Syncfusion.Windows.Forms.ScrollBarCustomDrawStyles.Office2010;
            // 
            // m_DragDropTimer
            // 
            this.m_DragDropTimer.Tick += new System.EventHandler(this.OnDragDropTick);
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.CanOverflow = false;
            resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
            this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.miniToolStrip.Name = "miniToolStrip";
            this.miniToolStrip.Stretch = true;
            // 
            // buttonExpand
            // 
            resources.ApplyResources(this.buttonExpand, "buttonExpand");
            this.buttonExpand.Name = "buttonExpand";
            this.buttonExpand.UseVisualStyleBackColor = true;
            // 
            // ProcedureListControl
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_SplitContainerAdvEWorkflow);
            this.DoubleBuffered = true;
            resources.ApplyResources(this, "$this");
            this.Name = "ProcedureListControl";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOver);
            this.m_SplitContainerAdvEWorkflow.Panel1.ResumeLayout(false);
            this.m_SplitContainerAdvEWorkflow.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainerAdvEWorkflow)).EndInit();
            this.m_SplitContainerAdvEWorkflow.ResumeLayout(false);
            this.m_TableLayoutList.ResumeLayout(false);
            this.m_TableLayoutList.PerformLayout();
            this.m_TableLayoutFilter.ResumeLayout(false);
            this.m_TableLayoutFilter.PerformLayout();
            this.m_ContextMenuGrouping.ResumeLayout(false);
            this.m_ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
