/*
 * Ribbon strip with two formula boxes that show and edit the value formula and the header formula
 * of the selected column in a history report table. The command target comes from the view model
 * and is wrapped in a Cm6HistoryReportTableCommands object that is rebuilt whenever the target
 * changes. On relevant status notifications UpdateAllControls pushes the column's formulas and a
 * shared custom formula source into the boxes while m_Initializing is set. That flag keeps the
 * FormulaChanged handlers from writing the same values back. User edits flow back through
 * ChangeColumnFormula and ChangeColumnHeader, and the launcher button opens the column property
 * page.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// a tool strip that contains the formula text box controls
    /// to edit column formulas.
    /// </summary>
    /// <shortdesc>
    /// A tool strip for editing of column formulas.
    /// </shortdesc>
    public class ColumnFormulaRibbonToolStrip : RibbonToolStrip
    {
        /// <summary>
        /// Cached commands wrapper; the Commands getter replaces it whenever the view model reports
        /// a different command target.
        /// </summary>
        private Cm6HistoryReportTableCommands m_Commands;
        /// <summary>
        /// True while UpdateAllControls writes into the formula boxes, so the FormulaChanged
        /// handlers ignore those programmatic changes.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// Cached custom formula source, valid only for the target and layout mode stored in the
        /// two fields below.
        /// </summary>
        private ICustomFormulaSource m_CustomFormulaSource;
        private IChangeCommandTarget m_CustomFormulaSourceTarget;
        private bool m_CustomFormulaSourceLayoutMode;

        #region ' Component Designer generated code '

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColumnFormulaRibbonToolStrip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the ToolStrip that this object wraps.
        /// </summary>
        public override ToolStripEx ToolStrip
        {
            get { return this.toolStripExColumnProperties; }
        }

        /// <summary>
        /// Gets the ChangeCommandTarget.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                // Without a view model there is no target, so Commands, Properties and
                // SelectedColumn all return null and the boxes end up disabled.
                if (this.ViewModel == null)
                    return null;

                return this.ViewModel.ChangeCommandTarget;
            }
        }

        /// <summary>
        /// Gets the Commands object.
        /// </summary>
        private Cm6HistoryReportTableCommands Commands
        {
            get
            {
                IChangeCommandTarget target = this.ChangeCommandTarget;
                if (target == null)
                    return null;

                // Compared by reference: when the strip is bound to another table's target, a
                // fresh wrapper is built so later commands never act on the old table.
                if (m_Commands == null || m_Commands.ChangeCommandTarget != target)
                {
                    m_Commands = new Cm6HistoryReportTableCommands(target);
                }

                return m_Commands;
            }
        }

        /// <summary>
        /// Gets the properties of the table.
        /// </summary>
        private Cm6HistoryReportTableProperties Properties
        {
            get
            {
                if (this.Commands == null)
                    return null;
                return Commands.Properties;
            }
        }

        /// <summary>
        /// Gets the selected column.
        /// </summary>
        private Cm6HistoryReportTableColumn SelectedColumn
        {
            get
            {
                if (this.Commands == null)
                    return null;
                return this.Commands.SelectedColumn;
            }
        }

        #region ' IToolStripControl Members '

        /// <summary>
        /// Initializes the accelerator keys.
        /// </summary>
        /// <param name="accelerator">accelerator to use.</param>
        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            base.InitAcceleratorKeys(accelerator);

            // Assigns accelerator key sequences to the formula box and the header box on top of
            // those the base class sets up.
            accelerator.SetAccelerator(this.toolStripFormulaTextBoxFormula, "CF");
            accelerator.SetAccelerator(this.toolStripFormulaTextBoxHeader, "CH");
        }

        #endregion

        #region ' Overrides '

        /// <summary>
        /// Updates all controls.
        /// </summary>
        /// <remarks>The base method sets the view
        /// model as ChangeCommandTarget.</remarks>
        protected override void UpdateAllControls()
        {
            base.UpdateAllControls();

            // The previous value is restored in finally rather than cleared, so a nested call does
            // not end an outer initialization early.
            bool wasInitializing = m_Initializing;
            m_Initializing = true;
            try
            {
                Cm6HistoryReportTableColumn column = this.SelectedColumn;
                bool enable = column != null;
                this.toolStripFormulaTextBoxFormula.Enabled = enable;
                this.toolStripFormulaTextBoxHeader.Enabled = enable;

                // With no selected column, both boxes are disabled but keep their old text; the
                // finally block still restores the flag after this return.
                if (!enable)
                    return;

                this.toolStripFormulaTextBoxFormula.Formula = column.GetFormula();
                this.toolStripFormulaTextBoxHeader.Formula = column.GetHeaderFormula();

                //don't remove this. It's important. Context.get calls CreateContext.
                //metatexts will be loaded only once if context is not null. Otherwise, they will be loaded
                //for each formula.
                this.toolStripFormulaTextBoxFormula.Context = this.Commands.ReportContext;

                if (this.ChangeCommandTarget != null)
                {
                    // The environment comes from the command target, which is non-null inside this
                    // block, as GetEnvironment requires.
                    IDataPresentationEnvironment environment = this.GetEnvironment();
                    DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(environment.Context);
                    var customFormulaSourceManager = contextHelper.CurrentCustomFormulaSourceManager;

                    // Both boxes share one source. GetCustomFormulaSource caches it after the
                    // first non-null lookup for the current target and layout mode.
                    this.toolStripFormulaTextBoxFormula.CustomFormulaSource
                        = this.GetCustomFormulaSource();
                    // The same manager instance is given to both boxes.
                    this.toolStripFormulaTextBoxFormula.CustomFormulaSourceManager
                        = customFormulaSourceManager;

                    this.toolStripFormulaTextBoxHeader.CustomFormulaSource
                        = this.GetCustomFormulaSource();
                    this.toolStripFormulaTextBoxHeader.CustomFormulaSourceManager
                        = customFormulaSourceManager;
                }
            }
            finally
            {
                m_Initializing = wasInitializing;
            }
        }

        /// <summary>
        /// Updates the controls.
        /// </summary>
        /// <remarks>The base method checks whether the command target
        /// has changed and calls UpdateAllControls, if necessary.</remarks>
        protected override void UpdateControls(string statusId)
        {
            base.UpdateControls(statusId);

            // Only these three status ids cause a full reload; every other id gets just the base
            // handling, which itself reloads when the target changes.
            if (statusId == "SelectedColumnIndexChanged"
                || statusId == "SelectedColumnSettingsChanged"
                || statusId == "CommandTargetListChanged")
            {
                this.UpdateAllControls();
            }
        }
        #endregion

        /// <summary>
        /// Gets the custom formula source.
        /// </summary>
        /// <returns>The formula source or null.</returns>
        private ICustomFormulaSource GetCustomFormulaSource()
        {
            IChangeCommandTarget target = this.ChangeCommandTarget;
            // Needs a non-null Commands; it is reached only from UpdateAllControls after a column
            // was found, which implies a target exists.
            bool layoutMode = this.Commands.Table.LayoutModeEnabled;
            // The cache is refreshed when nothing is cached yet, the target changed, or layout
            // mode was toggled; a null result leaves the cache empty, so the lookup repeats on the
            // next call.
            if (m_CustomFormulaSource == null
                || m_CustomFormulaSourceTarget != target
                || m_CustomFormulaSourceLayoutMode != layoutMode)
            {
                m_CustomFormulaSourceTarget = target;
                m_CustomFormulaSourceLayoutMode = layoutMode;
                IDataPresentationEnvironment environment = this.GetEnvironment();
                DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(environment.Context);
                // Layout mode takes the source from the report definition, otherwise from the data
                // presentation layout; an object that does not implement ICustomFormulaSource
                // yields null.
                if (layoutMode)
                {
                    m_CustomFormulaSource = contextHelper.CurrentReportDefinition as ICustomFormulaSource;
                }
                else
                {
                    m_CustomFormulaSource = contextHelper.CurrentDataPresentationLayout as ICustomFormulaSource;
                }
            }

            return m_CustomFormulaSource;
        }

        /// <summary>
        /// Gets the environment.
        /// </summary>
        private IDataPresentationEnvironment GetEnvironment()
        {
            // Assumes ChangeCommandTarget is non-null; callers check this first.
            return this.ChangeCommandTarget.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        }

        /// <summary>
        /// Formula has been changed.
        /// </summary>
        private void toolStripFormulaTextBoxFormula_FormulaChanged(object sender, EventArgs e)
        {
            // Edits made while initializing come from UpdateAllControls itself and must not be
            // sent back as a change command.
            if (!m_Initializing && this.Commands != null)
            {
                this.Commands.ChangeColumnFormula(this.toolStripFormulaTextBoxFormula.Formula);
            }
        }

        /// <summary>
        /// Header formula has been changed.
        /// </summary>
        private void toolStripFormulaTextBoxHeader_FormulaChanged(object sender, EventArgs e)
        {
            // Same guard as for the formula box, applied to the header formula.
            if (!m_Initializing && this.Commands != null)
            {
                this.Commands.ChangeColumnHeader(this.toolStripFormulaTextBoxHeader.Formula);
            }
        }

        /// <summary>
        /// Show the pages with the properties of the column.
        /// </summary>
        private void toolStripExColumnProperties_LauncherClick(object sender, EventArgs e)
        {
            if (this.Commands != null)
            {
                // Passes the column property page type so that page is shown in the table
                // properties.
                ReportTableExtensions.ShowTableProperties(this.Commands.ChangeCommandTarget,
                    typeof(DataPresentation.ReportView.PropertyPages.ColumnPropertiesPropertyPage));
            }
        }

        #region ' Component Designer generated code '
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnFormulaRibbonToolStrip));
            this.toolStripExColumnProperties = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem6 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabelFormula = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabelHeader = new System.Windows.Forms.ToolStripLabel();
            this.toolStripFormulaTextBoxFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
            this.toolStripFormulaTextBoxHeader = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
            this.m_RibbonPanelMergeContainer.SuspendLayout();
            this.toolStripExColumnProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExColumnProperties);
            // 
            // toolStripExColumnProperties
            // 
            this.toolStripExColumnProperties.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Left;
            resources.ApplyResources(this.toolStripExColumnProperties, "toolStripExColumnProperties");
            this.toolStripExColumnProperties.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(112)))));
            this.toolStripExColumnProperties.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExColumnProperties.Image = null;
            this.toolStripExColumnProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem6});
            this.toolStripExColumnProperties.Name = "toolStripExColumnProperties";
            this.toolStripExColumnProperties.LauncherClick += new System.EventHandler(this.toolStripExColumnProperties_LauncherClick);
            // 
            // toolStripPanelItem6
            // 
            this.toolStripPanelItem6.CausesValidation = false;
            this.toolStripPanelItem6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(112)))));
            this.toolStripPanelItem6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelFormula,
            this.toolStripLabelHeader,
            this.toolStripFormulaTextBoxFormula,
            this.toolStripFormulaTextBoxHeader});
            this.toolStripPanelItem6.Name = "toolStripPanelItem6";
            this.toolStripPanelItem6.RowCount = 2;
            this.toolStripPanelItem6.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem6, "toolStripPanelItem6");
            this.toolStripPanelItem6.Transparent = true;
            // 
            // toolStripLabelFormula
            // 
            this.toolStripLabelFormula.Margin = new System.Windows.Forms.Padding(0, 8, 0, 2);
            this.toolStripLabelFormula.Name = "toolStripLabelFormula";
            resources.ApplyResources(this.toolStripLabelFormula, "toolStripLabelFormula");
            // 
            // toolStripLabelHeader
            // 
            this.toolStripLabelHeader.Margin = new System.Windows.Forms.Padding(0, 5, 0, 2);
            this.toolStripLabelHeader.Name = "toolStripLabelHeader";
            resources.ApplyResources(this.toolStripLabelHeader, "toolStripLabelHeader");
            // 
            // toolStripFormulaTextBoxFormula
            // 
            this.toolStripFormulaTextBoxFormula.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.toolStripFormulaTextBoxFormula.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.toolStripFormulaTextBoxFormula.Name = "toolStripFormulaTextBoxFormula";
            this.toolStripFormulaTextBoxFormula.OpenDialogButtonVisible = true;
            resources.ApplyResources(this.toolStripFormulaTextBoxFormula, "toolStripFormulaTextBoxFormula");
            this.toolStripFormulaTextBoxFormula.TextColor = System.Drawing.SystemColors.WindowText;
            this.toolStripFormulaTextBoxFormula.FormulaChanged += new System.EventHandler(this.toolStripFormulaTextBoxFormula_FormulaChanged);
            // 
            // toolStripFormulaTextBoxHeader
            // 
            this.toolStripFormulaTextBoxHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.toolStripFormulaTextBoxHeader.Margin = new System.Windows.Forms.Padding(3);
            this.toolStripFormulaTextBoxHeader.Name = "toolStripFormulaTextBoxHeader";
            this.toolStripFormulaTextBoxHeader.OpenDialogButtonVisible = true;
            resources.ApplyResources(this.toolStripFormulaTextBoxHeader, "toolStripFormulaTextBoxHeader");
            this.toolStripFormulaTextBoxHeader.TextColor = System.Drawing.SystemColors.WindowText;
            this.toolStripFormulaTextBoxHeader.FormulaChanged += new System.EventHandler(this.toolStripFormulaTextBoxHeader_FormulaChanged);
            // 
            // ColumnFormulaRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ColumnFormulaRibbonToolStrip";
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.toolStripExColumnProperties.ResumeLayout(false);
            this.toolStripExColumnProperties.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Created and wired up in InitializeComponent; toolStripExColumnProperties is the strip
        /// the ToolStrip property exposes.
        /// </summary>
        private ToolStripEx toolStripExColumnProperties;
        private ToolStripPanelItem toolStripPanelItem6;
        private ToolStripLabel toolStripLabelFormula;
        private ToolStripLabel toolStripLabelHeader;
        private CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox toolStripFormulaTextBoxFormula;
        private CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox toolStripFormulaTextBoxHeader;
    }     // ColumnFormulaRibbonToolStrip
}
