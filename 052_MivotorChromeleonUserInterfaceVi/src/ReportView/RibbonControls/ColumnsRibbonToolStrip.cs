/*
 * Shows a ribbon group with Insert, Remove and Append column buttons. The buttons forward clicks
 * to the column view model and take their enabled state from its CanInsertColumn, CanDeleteColumn
 * and CanAppendColumn flags. These states are refreshed on UpdateAllControls and whenever the
 * selected column index changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    public class ColumnsRibbonToolStrip : RibbonToolStrip
    {
        private IContainer components;
        private ToolStripEx toolStripExColumns;
        private ToolStripButton toolStripButtonInsertColumn;
        private ToolStripButton toolStripButtonRemoveColumn;
        private ToolStripButton toolStripButtonAppendColumn;

        public ColumnsRibbonToolStrip()
        {
            InitializeComponent();

            // Reuses the group's own text, set from resources in InitializeComponent, for the
            // collapsed drop-down button.
            toolStripExColumns.CollapsedDropDownButtonText = toolStripExColumns.Text;
        }

        /// <summary>
        /// Null when the view model is missing or is not a column view model. Updates and click
        /// handlers then do nothing.
        /// </summary>
        private IColumnViewModel ColumnViewModel
        {
            get
            {
                return ViewModel as IColumnViewModel;
            }
        }

        public override ToolStripEx ToolStrip
        {
            get
            {
                return toolStripExColumns;
            }
        }


        /// <summary>
        /// Key tips N, D and A select insert, remove and append.
        /// </summary>
        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(toolStripButtonInsertColumn, "N");
            accelerator.SetAccelerator(toolStripButtonRemoveColumn, "D");
            accelerator.SetAccelerator(toolStripButtonAppendColumn, "A");
        }

        /// <summary>
        /// With no column view model, the buttons keep their previous enabled state.
        /// </summary>
        protected override void UpdateAllControls()
        {
            var columnViewModel = ColumnViewModel;

            if (columnViewModel != null)
            {
                toolStripButtonRemoveColumn.Enabled = columnViewModel.CanDeleteColumn;
                toolStripButtonInsertColumn.Enabled = columnViewModel.CanInsertColumn;
                toolStripButtonAppendColumn.Enabled = columnViewModel.CanAppendColumn;
            }
        }

        /// <summary>
        /// Updates the enabled state of controls in the Ribbon based on the column view model.
        /// </summary>
        /// <param name="statusId">The source for the request to update the controls.</param>
        protected override void UpdateControls(string statusId)
        {
            // Only a change of the selected column index refreshes the buttons, and other status
            // ids are ignored.
            if (statusId == "SelectedColumnIndexChanged")
            {
                UpdateAllControls();
            }
        }

        /// <summary>
        /// Each click handler calls the matching view model action and does nothing when no column
        /// view model is set.
        /// </summary>
        private void toolStripButtonInsertColumn_Click(object sender, EventArgs e)
        {
            var columnViewModel = ColumnViewModel;

            if (columnViewModel != null)
            {
                columnViewModel.InsertColumn();
            }
        }

        private void toolStripButtonRemoveColumn_Click(object sender, EventArgs e)
        {
            var columnViewModel = ColumnViewModel;

            if (columnViewModel != null)
            {
                columnViewModel.DeleteColumn();
            }
        }

        private void toolStripButtonAppendColumn_Click(object sender, EventArgs e)
        {
            var columnViewModel = ColumnViewModel;

            if (columnViewModel != null)
            {
                columnViewModel.AppendColumn();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a vertically stacked group with no launcher, holding the three buttons
        /// with their images and click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColumnsRibbonToolStrip));
            toolStripExColumns = new ToolStripEx();
            toolStripButtonInsertColumn = new ToolStripButton();
            toolStripButtonRemoveColumn = new ToolStripButton();
            toolStripButtonAppendColumn = new ToolStripButton();
            m_RibbonPanelMergeContainer.SuspendLayout();
            toolStripExColumns.SuspendLayout();
            SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            m_RibbonPanelMergeContainer.Controls.Add(toolStripExColumns);
            // 
            // toolStripExColumns
            // 
            toolStripExColumns.CaptionAlignment = CaptionAlignment.Bottom;
            resources.ApplyResources(toolStripExColumns, "toolStripExColumns");
            toolStripExColumns.ForeColor = Color.MidnightBlue;
            toolStripExColumns.GripStyle = ToolStripGripStyle.Hidden;
            toolStripExColumns.Image = Properties.Resources.InsertColumn_16x16;
            toolStripExColumns.Items.AddRange(new ToolStripItem[] {
                toolStripButtonInsertColumn,
                toolStripButtonRemoveColumn,
                toolStripButtonAppendColumn});
            toolStripExColumns.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripExColumns.Name = "toolStripExColumns";
            toolStripExColumns.ShowItemToolTips = true;
            toolStripExColumns.ShowLauncher = false;
            // 
            // toolStripButtonInsertColumn
            // 
            toolStripButtonInsertColumn.Image = Properties.Resources.InsertColumn_16x16;
            resources.ApplyResources(toolStripButtonInsertColumn, "toolStripButtonInsertColumn");
            toolStripButtonInsertColumn.Name = "toolStripButtonInsertColumn";
            toolStripButtonInsertColumn.Click += toolStripButtonInsertColumn_Click;
            // 
            // toolStripButtonRemoveColumn
            // 
            toolStripButtonRemoveColumn.Image = Properties.Resources.DeleteColumn_16x16;
            resources.ApplyResources(toolStripButtonRemoveColumn, "toolStripButtonRemoveColumn");
            toolStripButtonRemoveColumn.Name = "toolStripButtonRemoveColumn";
            toolStripButtonRemoveColumn.Click += toolStripButtonRemoveColumn_Click;
            // 
            // toolStripButtonAppendColumn
            // 
            toolStripButtonAppendColumn.Image = Properties.Resources.AddColumn_16x16;
            resources.ApplyResources(toolStripButtonAppendColumn, "toolStripButtonAppendColumn");
            toolStripButtonAppendColumn.Name = "toolStripButtonAppendColumn";
            toolStripButtonAppendColumn.Click += toolStripButtonAppendColumn_Click;
            // 
            // ColumnsRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "ColumnsRibbonToolStrip";
            m_RibbonPanelMergeContainer.ResumeLayout(false);
            m_RibbonPanelMergeContainer.PerformLayout();
            toolStripExColumns.ResumeLayout(false);
            toolStripExColumns.PerformLayout();
            ResumeLayout(false);
        }
    }
}
