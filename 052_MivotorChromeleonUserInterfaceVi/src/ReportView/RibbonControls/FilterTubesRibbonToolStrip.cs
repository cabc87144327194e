/*
 * Provides a ribbon tool strip with a single check box that shows and toggles the
 * ShowTubesOutsideFractions flag of an integration report table. The table properties are read on
 * each access by asking the view model's change command target for the status object
 * "IntegrationTableProperties". When a matching status id arrives, UpdateAllControls copies the
 * flag into the check box. When the user toggles the box, a command holding the new and old values
 * goes to the target. Because the handler skips values that already match, a refresh never sends a
 * command back.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    public class FilterTubesRibbonToolStrip : RibbonToolStrip
    {
        #region Ctor.
        public FilterTubesRibbonToolStrip()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        public override ToolStripEx ToolStrip
        {
            get { return toolStripExFilter; }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Read from ViewModel on every access and never cached, so the strip always talks to the
        /// view model's current target.
        /// </summary>
        private IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return ViewModel.ChangeCommandTarget;
            }
        }


        private IntegrationReportTableProperties TableProperties
        {
            get
            {
                // Yields null when there is no target; otherwise the key must match the id the
                // target answers to, or the strip sees no properties.
                return ChangeCommandTarget == null ? null : ChangeCommandTarget.QueryStatusObject<IntegrationReportTableProperties>("IntegrationTableProperties");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Asks the command target to show the table properties, starting at the given page index.
        /// </summary>
        private void ShowTableProperties(int pageIndex)
        {
            ChangeCommandTarget.ShowTableProperties(pageIndex);
        }
        #endregion

        #region  Base Class Overrides
        protected override void UpdateAllControls()
        {
            IntegrationReportTableProperties tableProperties = TableProperties;
            // With no properties the check box keeps whatever state it last had.
            if (tableProperties is null)
                return;

            // Setting Checked raises CheckedChanged, but the handler then finds the two values
            // equal and returns, so a refresh issues no command.
            m_TubesOutsideFractionsCheckBox.Checked = tableProperties.ShowTubesOutsideFractions;
        }

        protected override void UpdateControls(string statusId)
        {
            switch (statusId)
            {
                // Only these status ids refresh the strip; all other ids are ignored.
                case "TableProperties":
                case "IntegrationTableProperties":
                case "CommandTargetListChanged":
                    UpdateAllControls();
                    break;
            }
        }

        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            // Gives the check box the accelerator key "O" within the ribbon's key-tip scheme.
            accelerator.SetAccelerator(m_TubesOutsideFractionsCheckBox, "O");
        }
        #endregion

        #region Event Implementation
        private void OnToolStripFilterLauncherClick(object sender, EventArgs e)
        {
            // The strip's launcher button opens the property pages at index 0.
            ShowTableProperties(0);
        }

        private void OnTubesOutsideFractionsCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget is null)
                return;

            var tableProperties = TableProperties;
            if (tableProperties is null)
                return;

            // Example: the property is true and the user unchecks the box, so the values differ
            // and a command (false, true) is built. After a refresh both values are true, and the
            // handler returns here.
            if (tableProperties.ShowTubesOutsideFractions == m_TubesOutsideFractionsCheckBox.Checked)
            {

                return;

            }

            // Arguments are the new value first, then the current property value.
            var changes = IntegrationReportTableCommands.BuildShowTubesOutsideFractionsCommand(m_TubesOutsideFractionsCheckBox.Checked, tableProperties.ShowTubesOutsideFractions);
            ChangeCommandTarget.TryExecuteCommand(changes);
        }
        #endregion

        /// <summary>
        /// Layout, text and sizes come from the resource file; the property assignments only add
        /// colors, styles and event hooks.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterTubesRibbonToolStrip));
            this.ribbonPanelMergeContainerTubeTable = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripExFilter = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_TubesOutsideFractionsCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.barItemReportTableProperties = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.ribbonPanelMergeContainerTubeTable.SuspendLayout();
            this.toolStripExFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainerTubeTable
            // 
            this.ribbonPanelMergeContainerTubeTable.Controls.Add(this.toolStripExFilter);
            resources.ApplyResources(this.ribbonPanelMergeContainerTubeTable, "ribbonPanelMergeContainerTubeTable");
            this.ribbonPanelMergeContainerTubeTable.Name = "ribbonPanelMergeContainerTubeTable";
            this.ribbonPanelMergeContainerTubeTable.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.ribbonPanelMergeContainerTubeTable.ScrollPosition = 0;
            // 
            // toolStripExFilter
            // 
            this.toolStripExFilter.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExFilter, "toolStripExFilter");
            this.toolStripExFilter.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExFilter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExFilter.Image = null;
            this.toolStripExFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_TubesOutsideFractionsCheckBox});
            this.toolStripExFilter.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripExFilter.Name = "toolStripExFilter";
            this.toolStripExFilter.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.toolStripExFilter.LauncherClick += new System.EventHandler(this.OnToolStripFilterLauncherClick);
            // 
            // m_TubesOutsideFractionsCheckBox
            // 
            this.m_TubesOutsideFractionsCheckBox.Name = "m_TubesOutsideFractionsCheckBox";
            resources.ApplyResources(this.m_TubesOutsideFractionsCheckBox, "m_TubesOutsideFractionsCheckBox");
            this.m_TubesOutsideFractionsCheckBox.CheckedChanged += new System.EventHandler(this.OnTubesOutsideFractionsCheckBoxCheckedChanged);
            // 
            // parentBarItem1
            // 
            this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemReportTableProperties});
            this.parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItem1.Office2007Theme = ((Syncfusion.Windows.Forms.Office2007Theme)((((((((((((((System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Custom)));
            this.parentBarItem1.ShowToolTipInPopUp = false;
            this.parentBarItem1.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // barItemReportTableProperties
            // 
            this.barItemReportTableProperties.ID = "Report Table Properties...";
            this.barItemReportTableProperties.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemReportTableProperties, "barItemReportTableProperties");
            // 
            // FilterTubesRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainerTubeTable);
            this.Name = "FilterTubesRibbonToolStrip";
            this.Controls.SetChildIndex(this.ribbonPanelMergeContainerTubeTable, 0);
            this.Controls.SetChildIndex(this.m_RibbonPanelMergeContainer, 0);
            this.ribbonPanelMergeContainerTubeTable.ResumeLayout(false);
            this.ribbonPanelMergeContainerTubeTable.PerformLayout();
            this.toolStripExFilter.ResumeLayout(false);
            this.toolStripExFilter.PerformLayout();
            this.ResumeLayout(false);
        }

        #region Fields
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private RibbonPanelMergeContainer ribbonPanelMergeContainerTubeTable;
        private ToolStripEx toolStripExFilter;
        /// <summary>
        /// Its CheckedChanged is wired to OnTubesOutsideFractionsCheckBoxCheckedChanged in
        /// InitializeComponent.
        /// </summary>
        private ToolStripCheckBox m_TubesOutsideFractionsCheckBox;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemReportTableProperties;
        #endregion


        #region Methods
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose, not from a finalizer,
            // before the base class cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
