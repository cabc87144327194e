/*
 * Provides the ribbon controls for sorting a Cm6 history report table by time, ascending or
 * descending, and a launcher that opens the sort page of the table properties. Clicks go through
 * the Commands property. It builds a Cm6HistoryReportTableCommands for the view model's current
 * change command target and rebuilds it when that target changes. Button state is recomputed in
 * UpdateAllControls from the first sort column of the table properties. That happens whenever
 * UpdateControls receives the table-properties or command-target-list status id. Without a view
 * model or change command target, the chain yields null, the buttons are disabled and clicks do
 * nothing.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

    using Mivotor.Common.LogicUtil.Commands;

    using Syncfusion.Windows.Forms.Tools;

    /// <summary>
    /// A ribbon tool strip to set the sort order of a Cm6 History report table.
    /// </summary>
    public class SortRibbonToolStrip : DataPresentation.ReportView.RibbonControls.RibbonToolStrip
    {
        /// <summary>
        /// Cached commands object bound to one change command target; only the Commands getter
        /// assigns it, replacing it when the target differs.
        /// </summary>
        Cm6HistoryReportTableCommands m_Commands;

        private System.ComponentModel.IContainer components;
        private global::Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExSort;
        private ToolStripPanelItem toolStripPanelItem3;
        private ToolStripLabel toolStripLabel1;
        private ToolStripPanelItem toolStripPanelItem4;
        private ToolStripButton toolStripButtonSortByTimeAscending;
        private ToolStripButton toolStripButtonSortByTimeDescending;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History.SortRibbonToolStrip"/> class.
        /// </summary>
        public SortRibbonToolStrip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the tool strip.
        /// </summary>
        /// <value>
        /// The tool strip.
        /// </value>
        public override global::Syncfusion.Windows.Forms.Tools.ToolStripEx ToolStrip
        {
            get
            {
                return this.toolStripExSort;
            }
        }

        /// <summary>
        /// Gets the change command target.
        /// </summary>
        /// <value>
        /// The change command target.
        /// </value>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                // A missing view model means no target; Commands and Properties then return null
                // as well.
                if (ViewModel == null) return null;

                return ViewModel.ChangeCommandTarget;
            }
        }

        private Cm6HistoryReportTableCommands Commands
        {
            get
            {
                IChangeCommandTarget changeCommandTarget = this.ChangeCommandTarget;
                if (changeCommandTarget == null) return null;

                // Interface references are compared by identity, so switching the view model to
                // another target creates a fresh commands object rather than sending sort changes
                // to the previous table.
                if (m_Commands == null || m_Commands.ChangeCommandTarget != changeCommandTarget)
                {
                    m_Commands = new Cm6HistoryReportTableCommands(changeCommandTarget);
                }
                return m_Commands;
            }
        }

        private Cm6HistoryReportTableProperties Properties
        {
            get
            {
                // Commands is read twice here; the second read returns the same cached instance
                // unless the target changed in between.
                if (Commands == null) return null;

                return Commands.Properties;
            }
        }

        /// <summary>
        /// Updates the state of all controls.
        /// </summary>
        protected override void UpdateAllControls()
        {
            base.UpdateAllControls();

            var properties = this.Properties;
            // Availability follows the properties, not the view model alone: a view model whose
            // target is null still disables both buttons.
            bool available = properties != null;
            toolStripButtonSortByTimeAscending.Enabled = available;
            toolStripButtonSortByTimeDescending.Enabled = available;

            // When unavailable, the checked state is left as it was; only the enabled flag is
            // cleared.
            if (!available) return;

            // These literals must match the values passed to ChangeFirstSortOrder in the click
            // handlers; string equality is ordinal and case-sensitive. If the first sort column is
            // any other value, for example another column or null, both buttons end up unchecked.
            toolStripButtonSortByTimeAscending.Checked = properties.FirstSortColumn == "DateTime_ASC";
            toolStripButtonSortByTimeDescending.Checked = properties.FirstSortColumn == "DateTime_DESC";
        }

        /// <summary>
        /// Updates the state of the controls that corresponds to the specified status identifier.
        /// </summary>
        /// <param name="statusId">The status identifier.</param>
        protected override void UpdateControls(string statusId)
        {
            base.UpdateControls(statusId);

            // Other status ids get only the base handling; a change of the target list matters
            // because Commands may then bind to a new target.
            if (statusId == "Cm6HistoryTableProperties" || statusId == "CommandTargetListChanged")
            {
                UpdateAllControls();
            }
        }

        /// <summary>
        /// Initializes the accelerator keys.
        /// </summary>
        /// <param name="accelerator">The accelerator.</param>
        public override void InitAcceleratorKeys(global::Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator)
        {
            base.InitAcceleratorKeys(accelerator);

            // Both sort buttons get two-letter accelerator sequences on the shared
            // SuperAccelerator, registered after the base class adds its own.
            accelerator.SetAccelerator(toolStripButtonSortByTimeAscending, @"SA");
            accelerator.SetAccelerator(toolStripButtonSortByTimeDescending, @"SD");
        }

        /// <summary>
        /// Handles the Click event of the toolStripButtonSortByTimeAscending control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void toolStripButtonSortByTimeAscending_Click(object sender, EventArgs e)
        {
            // The checked state is not touched here; it follows from the next UpdateAllControls,
            // for example when the table properties status is reported.
            if (Commands != null) Commands.ChangeFirstSortOrder("DateTime_ASC");
        }

        /// <summary>
        /// Handles the Click event of the toolStripButtonSortByTimeDescending control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void toolStripButtonSortByTimeDescending_Click(object sender, EventArgs e)
        {
            if (Commands != null) Commands.ChangeFirstSortOrder("DateTime_DESC");
        }

        /// <summary>
        /// Handles the LauncherClick event of the toolStripExSort control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void toolStripExSort_LauncherClick(object sender, EventArgs e)
        {
            // The target is reached through Commands, so the launcher does nothing while no target
            // is available; the PropertiesSort type selects which properties page is shown.
            if (Commands != null) Commands.ChangeCommandTarget.ShowTableProperties(typeof(PropertiesSort));
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortRibbonToolStrip));
            this.toolStripExSort = new global::Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem3 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripPanelItem4 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonSortByTimeAscending = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSortByTimeDescending = new System.Windows.Forms.ToolStripButton();
            this.m_RibbonPanelMergeContainer.SuspendLayout();
            this.toolStripExSort.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExSort);
            // 
            // toolStripExSort
            // 
            this.toolStripExSort.CaptionAlignment = global::Syncfusion.Windows.Forms.Tools.CaptionAlignment.Default;
            resources.ApplyResources(this.toolStripExSort, "toolStripExSort");
            this.toolStripExSort.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExSort.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExSort.Image = null;
            this.toolStripExSort.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem3,
            this.toolStripPanelItem4});
            this.toolStripExSort.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStripExSort.Name = "toolStripExSort";
            this.toolStripExSort.ShowItemToolTips = true;
            this.toolStripExSort.LauncherClick += new System.EventHandler(this.toolStripExSort_LauncherClick);
            // 
            // toolStripPanelItem3
            // 
            this.toolStripPanelItem3.CausesValidation = false;
            this.toolStripPanelItem3.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1});
            this.toolStripPanelItem3.Name = "toolStripPanelItem3";
            this.toolStripPanelItem3.Padding = new System.Windows.Forms.Padding(2, 6, 2, 2);
            resources.ApplyResources(this.toolStripPanelItem3, "toolStripPanelItem3");
            this.toolStripPanelItem3.Transparent = true;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // toolStripPanelItem4
            // 
            this.toolStripPanelItem4.CausesValidation = false;
            this.toolStripPanelItem4.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSortByTimeAscending,
            this.toolStripButtonSortByTimeDescending});
            this.toolStripPanelItem4.Name = "toolStripPanelItem4";
            this.toolStripPanelItem4.RowCount = 1;
            this.toolStripPanelItem4.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem4, "toolStripPanelItem4");
            this.toolStripPanelItem4.Transparent = true;
            // 
            // toolStripButtonSortByTimeAscending
            // 
            this.toolStripButtonSortByTimeAscending.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSortByTimeAscending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.SortDown_16x16;
            resources.ApplyResources(this.toolStripButtonSortByTimeAscending, "toolStripButtonSortByTimeAscending");
            this.toolStripButtonSortByTimeAscending.Name = "toolStripButtonSortByTimeAscending";
            this.toolStripButtonSortByTimeAscending.Click += new System.EventHandler(this.toolStripButtonSortByTimeAscending_Click);
            // 
            // toolStripButtonSortByTimeDescending
            // 
            this.toolStripButtonSortByTimeDescending.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSortByTimeDescending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.SortUp_16x16;
            resources.ApplyResources(this.toolStripButtonSortByTimeDescending, "toolStripButtonSortByTimeDescending");
            this.toolStripButtonSortByTimeDescending.Name = "toolStripButtonSortByTimeDescending";
            this.toolStripButtonSortByTimeDescending.Click += new System.EventHandler(this.toolStripButtonSortByTimeDescending_Click);
            // 
            // SortRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SortRibbonToolStrip";
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.toolStripExSort.ResumeLayout(false);
            this.toolStripExSort.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
