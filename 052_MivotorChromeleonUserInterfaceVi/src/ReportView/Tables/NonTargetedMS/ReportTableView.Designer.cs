using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    partial class ReportTableView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTableView));
            this.m_FrameTableFilterView = new FrameTableFilterView();
            this.m_CategoryBoxFrameFilter = new Mivotor.Common.Forms.CategoryBox();
            this.m_SplitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            this.m_CategoryBoxFrameFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).BeginInit();
            this.m_SplitContainer.Panel2.SuspendLayout();
            this.m_SplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_FrameTableFilterView
            // 
            resources.ApplyResources(this.m_FrameTableFilterView, "m_FrameTableFilterView");
            this.m_FrameTableFilterView.Name = "m_FrameTableFilterView";
            // 
            // m_CategoryBoxFrameFilter
            // 
            this.m_CategoryBoxFrameFilter.BackColor = System.Drawing.Color.Transparent;
            this.m_CategoryBoxFrameFilter.CollapseIconPointsDown = true;
            this.m_CategoryBoxFrameFilter.Controls.Add(this.m_FrameTableFilterView);
            resources.ApplyResources(this.m_CategoryBoxFrameFilter, "m_CategoryBoxFrameFilter");
            this.m_CategoryBoxFrameFilter.DrawCollapseIcon = true;
            this.m_CategoryBoxFrameFilter.DrawHelpIcon = true;
            this.m_CategoryBoxFrameFilter.HelpString = "";
            this.m_CategoryBoxFrameFilter.Name = "m_CategoryBoxFrameFilter";
            this.m_CategoryBoxFrameFilter.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black)));
            this.m_CategoryBoxFrameFilter.TabStop = false;
            this.m_CategoryBoxFrameFilter.HelpClicked += new System.EventHandler(this.OnCategoryBoxFrameSelectionHelpClicked);
            this.m_CategoryBoxFrameFilter.CollapsedChanged += new System.EventHandler(this.OnCategoryBoxFrameSelectionCollapsedChanged);
            // 
            // m_SplitContainer
            // 
            resources.ApplyResources(this.m_SplitContainer, "m_SplitContainer");
            this.m_SplitContainer.Name = "m_SplitContainer";
            this.m_SplitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // m_SplitContainer.Panel2
            // 
            this.m_SplitContainer.Panel2.Controls.Add(this.m_CategoryBoxFrameFilter);
            this.m_SplitContainer.SplitterDistance = 160;
            this.m_SplitContainer.SplitterWidth = 4;
            this.m_SplitContainer.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SplitContainer);
            this.Name = "ReportTableView";
            this.m_CategoryBoxFrameFilter.ResumeLayout(false);
            this.m_SplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).EndInit();
            this.m_SplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #region Fields

        private FrameTableFilterView m_FrameTableFilterView;
        private Mivotor.Common.Forms.CategoryBox m_CategoryBoxFrameFilter;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_SplitContainer;

        #endregion
        #endregion
    }
}
