using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
    /// <summary>
    /// The ribbon control that ties all data audit trail table specific components together.
    /// </summary>
    public partial class TableRibbon : Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.ReportTableRibbon, IObjectWithChangeCommandTarget
    {
        #region  ############### Fields ####################

        /// <summary>
        /// The commands connected with this ribbon control.
        /// </summary>
        private DataAuditTrailReportTableCommands m_Commands;

        /// <summary>
        /// Menu items for the printer layout object to serve as context menus.
        /// </summary>
        private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.PrinterLayoutMenuItems m_MenuItems;

        /// <summary>
        /// if true, the control is being initialized and all controls must not
        /// be set from the saved properties and may not issue commands.
        /// </summary>
        private bool m_Initializing;

        /// <summary>
        /// The custom formula source that shall be used for formulas in this ribbon.
        /// </summary>
        private ICustomFormulaSource m_CustomFormulaSource;

        #endregion

        #region  ############### Life Cylce ####################

        public TableRibbon()
        {
            InitializeComponent();

            // Hooked up in code rather than in the designer; the handlers stay inert while
            // m_Initializing is set.
            toolStripFormulaTextBoxFormula.FormulaChanged += toolStripFormulaTextBoxFormula_FormulaChanged;
            toolStripFormulaTextBoxHeader.FormulaChanged += toolStripFormulaTextBoxHeader_FormulaChanged;
        }

        #endregion

        #region  ############### Methods ####################
        /// <summary>
        /// Gets the table ribbon panel.
        /// </summary>
        /// <value>
        /// Contains the contextual tab items for which this ribbon is created.
        /// </value>
        public override RibbonPanelMergeContainer TableRibbonPanel
        {
            get
            {
                return ribbonPanelMergeContainer1;
            }
        }

        /// <summary>
        /// Gets a menu with the items that can be displayed when the user right clicks in the design surface of the report template design area.
        /// </summary>
        /// <value>
        /// A collection with the supplied context menu items.
        /// </value>
        public override BarItems PrinterLayoutContextMenuItems
        {
            get
            {
                // The menu items are built on first request and share the current target; when the
                // target list changes, CommandTarget_StatusChanged gives them a fresh commands
                // object.
                if (m_MenuItems == null)
                {
                    m_MenuItems = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.PrinterLayoutMenuItems();
                    m_MenuItems.ViewModel = new DataAuditTrailReportTableCommands(ChangeCommandTarget);
                }

                return m_MenuItems.Items;
            }
        }
        /// <summary>
        /// Open the property dialog with the specified page opened.
        /// </summary>
        /// <param name="pageIndex">Index of the page to open (starting with 0).</param>
        private void OpenPropertyDialog(int pageIndex)
        {
            // Does nothing while no target is attached, so launcher clicks before setup are
            // ignored.
            if (m_Commands == null || m_Commands.ChangeCommandTarget == null) return;

            m_Commands.ChangeCommandTarget.ShowTableProperties(pageIndex);
        }

        /// <summary>
        /// Open the property dialog with the specified page opened.
        /// </summary>
        /// <param name="typeOfPage">The type of the page that shall be opened.</param>
        private void OpenPropertyDialog(Type typeOfPage)
        {
            if (m_Commands == null || m_Commands.ChangeCommandTarget == null) return;

            m_Commands.ChangeCommandTarget.ShowTableProperties(typeOfPage);
        }

        /// <summary>
        /// Opens the editor for the selected column.
        /// </summary>
        private void OpenReportVariablesDialog()
        {
            if (m_Commands == null || m_Commands.ChangeCommandTarget == null) return;
            m_Commands.EditColumn();
        }

        /// <summary>
        /// Gets or sets the target for the commands handled by this instance.
        /// </summary>
        /// <value>
        /// The command target of type DataAuditTrailReportTableCommands. 
        /// </value>
        public override IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                if (m_Commands == null) return null;

                return m_Commands.ChangeCommandTarget;
            }
            set
            {
                // Setting the same target again does nothing and skips the control refresh.
                if (value == ChangeCommandTarget) return;

                m_CustomFormulaSource = null;

                // The commands object and its StatusChanged subscription are created only once;
                // later targets are handed to that same object so the handler is never attached
                // twice.
                if (m_Commands == null)
                {
                    m_Commands = new DataAuditTrailReportTableCommands(value);
                    m_Commands.StatusChanged += CommandTarget_StatusChanged;
                }
                else
                {
                    m_Commands.ChangeCommandTarget = value;
                }

                // Refreshes every control, including on a null target, which disables the table
                // controls.
                UpdateControlState();
            }
        }

        #region  ------------ Update Commands ------------

        /// <summary>
        /// Updates the object controls.
        /// </summary>
        /// <param name="props">The table properties, or null if none are available.</param>
        private void UpdateObjectControls(DataAuditTrailReportTableProperties props)
        {
            // The previous flag is restored in finally rather than cleared, because
            // UpdateControlState and UpdateTableProperiesControlState already hold it set when
            // they call in; clearing it here would let later control updates in the same pass
            // issue commands.
            bool oldInit = m_Initializing;
            // Setting Checked and Enabled below can raise Click or FormulaChanged; with the flag
            // set, the handlers return without sending a command back to the table.
            m_Initializing = true;
            try
            {
                bool props_available = props != null;

                toolStripButtonCurrentSequence.Enabled = props_available;
                toolStripButtonCurrentInjection.Enabled = props_available;

                // Only the sequence and injection buttons are enabled or disabled here; the other
                // four source buttons keep whatever Enabled state they had and only get their
                // Checked state updated.
                if (!props_available) return;

                // Exactly one source button ends up checked, the one matching SourceType; a
                // SourceType outside these six leaves all of them unchecked.
                toolStripButtonCurrentSequence.Checked = props.SourceType == DataAuditTrailReportTableProperties.DataSourceType.CurrentSequence;
                toolStripButtonCurrentInjection.Checked = props.SourceType == DataAuditTrailReportTableProperties.DataSourceType.CurrentInjection;
                toolStripButtonCurrentChromatogram.Checked = props.SourceType == DataAuditTrailReportTableProperties.DataSourceType.CurrentChromatogram;
                toolStripButtonCurrentProcessingMethod.Checked = props.SourceType == DataAuditTrailReportTableProperties.DataSourceType.CurrentProcessingMethod;
                toolStripButtonCurrentInstrumentMethod.Checked = props.SourceType == DataAuditTrailReportTableProperties.DataSourceType.CurrentInstrumentMethod;
                toolStripButtonCurrentReportTemplate.Checked = props.SourceType == DataAuditTrailReportTableProperties.DataSourceType.CurrentReportTemplate;
            }
            finally
            {
                m_Initializing = oldInit;
            }
        }

        /// <summary>
        /// Updates the sort.
        /// </summary>
        /// <param name="props">The table properties, or null if none are available.</param>
        private void UpdateSortControls(DataAuditTrailReportTableProperties props)
        {
            bool oldInit = m_Initializing;
            m_Initializing = true;
            try
            {
                bool props_available = props != null;

                toolStripButtonSortByTimeAscending.Enabled = props_available;
                toolStripButtonSortByTimeDescending.Enabled = props_available;

                if (!props_available) return;

                // The sort buttons mirror only the first sort column and compare it with the same
                // literal keys the click handlers send; any other first sort column leaves both
                // unchecked, and a change to one spelling must be made on both sides.
                toolStripButtonSortByTimeAscending.Checked = props.FirstSortColumn == "DateTime_ASC";
                toolStripButtonSortByTimeDescending.Checked = props.FirstSortColumn == "DateTime_DESC";
            }
            finally
            {
                m_Initializing = oldInit;
            }
        }

        private void UpdateColumnPropertiesControls(DataAuditTrailReportTableProperties props)
        {
            bool oldInit = m_Initializing;
            m_Initializing = true;
            try
            {
                bool props_available = props != null;

                toolStripButtonAppendColumn.Enabled = props_available;
                toolStripButtonInsertColumn.Enabled = props_available;
                toolStripButtonDeleteColumn.Enabled = props_available;
            }
            finally
            {
                m_Initializing = oldInit;
            }
        }

        /// <summary>
        /// Updates the column controls.
        /// </summary>
        private void UpdateColumnControls()
        {
            bool oldInit = m_Initializing;
            m_Initializing = true;
            try
            {
                // m_Commands is dereferenced without a null check, so this must run only after the
                // ChangeCommandTarget setter has created it; every caller shown does so.
                DataAuditTrailReportTableColumn col = m_Commands.SelectedColumn;
                bool col_available = col != null;

                toolStripFormulaTextBoxFormula.Enabled = col_available;
                toolStripFormulaTextBoxHeader.Enabled = col_available;
                // With no selected column the formula and header boxes are disabled but keep their
                // last text, and the append, insert and delete buttons keep the state set by
                // UpdateColumnPropertiesControls.
                if (!col_available) return;

                // Assigning Formula here raises FormulaChanged; m_Initializing keeps the handlers
                // from writing the same value back as a change.
                toolStripFormulaTextBoxFormula.Formula = col.GetFormula();
                toolStripFormulaTextBoxHeader.Formula = col.GetHeaderFormula();

                // GetEnvironment and GetCustomFormulaSource query the command target, so the
                // formula context is only wired up when a target exists.
                if (this.ChangeCommandTarget != null)
                {
                    var environment = GetEnvironment();
                    DataPresentationContextHelper helper = new DataPresentationContextHelper(environment.Context);
                    CustomFormulaSourceManager custom_source_manager = helper.CurrentCustomFormulaSourceManager;

                    // Only the formula box gets the report context; the header box gets the custom
                    // source and its manager but no context.
                    toolStripFormulaTextBoxFormula.Context = m_Commands.ReportContext;
                    toolStripFormulaTextBoxFormula.CustomFormulaSource = GetCustomFormulaSource();
                    toolStripFormulaTextBoxFormula.CustomFormulaSourceManager = custom_source_manager;

                    toolStripFormulaTextBoxHeader.CustomFormulaSource = GetCustomFormulaSource();
                    toolStripFormulaTextBoxHeader.CustomFormulaSourceManager = custom_source_manager;
                }

                // Runs after UpdateColumnPropertiesControls in UpdateControlState, so these
                // command-level checks override its plain "properties available" enabling whenever
                // a column is selected.
                toolStripButtonAppendColumn.Enabled = m_Commands.CanAppendColumn;
                toolStripButtonInsertColumn.Enabled = m_Commands.CanInsertColumn;
                toolStripButtonDeleteColumn.Enabled = m_Commands.CanDeleteColumn;
            }
            finally
            {
                m_Initializing = oldInit;
            }
        }

        /// <summary>
        /// Updates the control state of all controls.
        /// </summary>
        private void UpdateControlState()
        {
            bool oldInit = m_Initializing;
            m_Initializing = true;
            try
            {

                DataAuditTrailReportTableProperties props = null;
                // Props stay null without a target, which makes each Update method below disable
                // its controls and return early.
                if (m_Commands != null && m_Commands.ChangeCommandTarget != null)
                {
                    props = m_Commands.Properties;
                }

                UpdateObjectControls(props);
                UpdateSortControls(props);
                UpdateColumnPropertiesControls(props);
                // Must come last: it refines the append, insert and delete Enabled states that
                // UpdateColumnPropertiesControls set just before.
                UpdateColumnControls();
            }
            finally
            {
                m_Initializing = oldInit;
            }
        }

        /// <summary>
        /// Refreshes only the source and sort buttons, for status changes that do not touch the
        /// column selection.
        /// </summary>
        private void UpdateTableProperiesControlState()
        {
            bool oldInit = m_Initializing;
            m_Initializing = true;
            try
            {

                DataAuditTrailReportTableProperties props = null;
                if (m_Commands != null && m_Commands.ChangeCommandTarget != null)
                {
                    props = m_Commands.Properties;
                }

                UpdateObjectControls(props);
                UpdateSortControls(props);
            }
            finally
            {
                m_Initializing = oldInit;
            }
        }
        /// <summary>
        /// Sets the specified data source type.
        /// </summary>
        /// <param name="dataSourceType">The data source type to use.</param>
        private void ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType dataSourceType)
        {
            // Ignores clicks raised while the ribbon itself is setting Checked states, so showing
            // the current source never sends it back as a change.
            if (m_Initializing) return;

            if (m_Commands == null) return;

            m_Commands.ChangeDataSourceTo(dataSourceType);
        }

        /// <summary>
        /// Gets the custom formula source that shall be used.
        /// </summary>
        /// <returns>
        /// The custom formula source - could be null.
        /// </returns>
        private ICustomFormulaSource GetCustomFormulaSource()
        {
            // The source is looked up once per command target and cached; a change of layout
            // mode without a change of target does not refresh it.
            if (m_CustomFormulaSource == null)
            {
                var environment = GetEnvironment();
                DataPresentationContextHelper helper = new DataPresentationContextHelper(environment.Context);
                // In layout mode formulas resolve against the report definition, otherwise against
                // the data presentation layout; when the object does not implement
                // ICustomFormulaSource the result is null and the lookup repeats on the next call.
                if (m_Commands.Table.LayoutModeEnabled)
                {
                    m_CustomFormulaSource = helper.CurrentReportDefinition as ICustomFormulaSource;
                }
                else
                {
                    m_CustomFormulaSource = helper.CurrentDataPresentationLayout as ICustomFormulaSource;
                }
            }
            return m_CustomFormulaSource;
        }

        /// <summary>
        /// Gets the current environment target.
        /// </summary>
        /// <returns>
        /// The environment target at the client.
        /// </returns>
        private IDataPresentationEnvironment GetEnvironment()
        {
            // Throws if there is no command target; callers check ChangeCommandTarget first.
            return this.ChangeCommandTarget.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        }

        #endregion

        #region  ------------ Event Handling ------------

        /// <summary>
        /// Called when the status of the command target changes.
        /// </summary>
        /// <param name="sender">Always null.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // A target list change falls into all three branches: table controls, column controls
            // and context menu items are all refreshed.
            if (e.StatusId == "DataAuditTrailTableProperties" ||
                e.StatusId == "CommandTargetListChanged")
            {
                UpdateTableProperiesControlState();
            }

            if (e.StatusId == "SelectedColumnIndexChanged" ||
                e.StatusId == "SelectedColumnSettingsChanged" ||
                e.StatusId == "CommandTargetListChanged")
            {
                UpdateColumnControls();
            }

            if (e.StatusId == "CommandTargetListChanged" &&
                m_MenuItems != null)
            {
                // A new commands object replaces the old one so the context menu works against the
                // current target.
                m_MenuItems.ViewModel = new DataAuditTrailReportTableCommands(ChangeCommandTarget);
            }
        }

        #region  ............... Ribbon Launchers .................

        private void toolStripExObject_LauncherClick(object sender, EventArgs e)
        {
            OpenPropertyDialog(typeof(PropertiesObject));
        }

        private void toolStripExSort_LauncherClick(object sender, EventArgs e)
        {
            OpenPropertyDialog(typeof(PropertiesSort));
        }

        /// <summary>
        /// The launcher of this group is hidden in the designer, so this handler is left empty.
        /// </summary>
        private void toolStripExColumn_LauncherClick(object sender, EventArgs e)
        {
        }

        private void toolStripExColumnProperties_LauncherClick(object sender, EventArgs e)
        {
            OpenPropertyDialog(typeof(ColumnPropertiesPropertyPage));
        }

        #endregion

        #region  ............... Buttons .................

        private void toolStripButtonCurrentSequence_Click(object sender, EventArgs e)
        {
            ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType.CurrentSequence);
        }

        private void toolStripButtonCurrentInjection_Click(object sender, EventArgs e)
        {
            ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType.CurrentInjection);
        }

        private void toolStripButtonCurrentReportTemplate_Click(object sender, EventArgs e)
        {
            ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType.CurrentReportTemplate);
        }

        private void toolStripButtonCurrentInstrumentMethod_Click(object sender, EventArgs e)
        {
            ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType.CurrentInstrumentMethod);
        }

        private void toolStripButtonCurrentProcessingMethod_Click(object sender, EventArgs e)
        {
            ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType.CurrentProcessingMethod);
        }

        private void toolStripButtonCurrentChromatogram_Click(object sender, EventArgs e)
        {
            ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType.CurrentChromatogram);
        }
        #region  .............. Sort ..............

        private void toolStripButtonSortByTimeAscending_Click(object sender, EventArgs e)
        {
            if (m_Initializing) return;

            if (m_Commands == null) return;

            m_Commands.ChangeFirstSortOrder("DateTime_ASC");
        }

        private void toolStripButtonSortByTimeDescending_Click(object sender, EventArgs e)
        {
            if (m_Initializing) return;

            if (m_Commands == null) return;

            m_Commands.ChangeFirstSortOrder("DateTime_DESC");
        }

        #endregion
        #region  .............. Columns ..............

        /// <summary>
        /// Handles the Click event of the toolStripButtonInsertColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void toolStripButtonInsertColumn_Click(object sender, EventArgs e)
        {
            // The Can checks are repeated here because a click may arrive before the Enabled
            // states are refreshed.
            if (m_Initializing || m_Commands == null) return;

            if (m_Commands.CanInsertColumn)
            {
                m_Commands.InsertAndEditColumn();
            }
        }

        /// <summary>
        /// Handles the Click event of the toolStripButtonAppendColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void toolStripButtonAppendColumn_Click(object sender, EventArgs e)
        {
            if (m_Initializing || m_Commands == null) return;

            if (m_Commands.CanAppendColumn)
            {
                m_Commands.AppendColumn();
            }
        }

        /// <summary>
        /// Handles the Click event of the toolStripButtonDeleteColumn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void toolStripButtonDeleteColumn_Click(object sender, EventArgs e)
        {
            if (m_Initializing || m_Commands == null) return;

            if (m_Commands.CanDeleteColumn)
            {
                m_Commands.RemoveColumn();
            }
        }

        #endregion

        #endregion

        #region  .............. ToolStrip Editors ..............

        private void toolStripFormulaTextBoxHeader_FormulaChanged(
            object sender, EventArgs e)
        {
            // ChangeCommandTarget is null exactly when m_Commands or its target is missing, so the
            // m_Commands access below is guarded by this check.
            if (m_Initializing || ChangeCommandTarget == null) return;

            this.m_Commands.ChangeColumnHeader(this.toolStripFormulaTextBoxHeader.Formula);
        }

        private void toolStripFormulaTextBoxFormula_FormulaChanged(
             object sender, EventArgs e)
        {
            if (m_Initializing || ChangeCommandTarget == null) return;

            this.m_Commands.ChangeColumnFormula(this.toolStripFormulaTextBoxFormula.Formula);
        }

        #endregion
        #endregion
        #endregion
    }
}
