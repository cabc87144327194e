namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    partial class IRCCaseFilterRibbonToolStrip
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx caseFilterToolStripEx;
        private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton toolStripRadioButtonSSTCase;
        private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton toolStripRadioButtonUnconditionalCase;
        private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton toolStripRadioButtonBoth;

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
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IRCCaseFilterRibbonToolStrip));
            this.caseFilterToolStripEx = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripRadioButtonSSTCase = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
            this.toolStripRadioButtonUnconditionalCase = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
            this.toolStripRadioButtonBoth = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
            this.m_RibbonPanelMergeContainer.SuspendLayout();
            this.caseFilterToolStripEx.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            //
            this.m_RibbonPanelMergeContainer.Controls.Add(this.caseFilterToolStripEx);
            // 
            // caseFilterToolStripEx
            // 
            resources.ApplyResources(this.caseFilterToolStripEx, "caseFilterToolStripEx");
            this.caseFilterToolStripEx.ForeColor = System.Drawing.Color.MidnightBlue;
            this.caseFilterToolStripEx.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.caseFilterToolStripEx.Image = null;
            this.caseFilterToolStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripRadioButtonSSTCase,
            this.toolStripRadioButtonUnconditionalCase,
            this.toolStripRadioButtonBoth});
            this.caseFilterToolStripEx.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.caseFilterToolStripEx.Name = "caseFilterToolStripEx";
            this.caseFilterToolStripEx.LauncherClick += new System.EventHandler(caseFilterToolStripEx_LauncherClick);
            // 
            // toolStripRadioButtonSSTCase
            // 
            this.toolStripRadioButtonSSTCase.Checked = true;
            this.toolStripRadioButtonSSTCase.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripRadioButtonSSTCase.Name = "toolStripRadioButtonSSTCase";
            resources.ApplyResources(this.toolStripRadioButtonSSTCase, "toolStripRadioButtonSSTCase");
            this.toolStripRadioButtonSSTCase.CheckedChanged += new System.EventHandler(this.toolStripRadioButtonSSTCase_CheckedChanged);
            // 
            // toolStripRadioButtonUnconditionalCase
            // 
            this.toolStripRadioButtonUnconditionalCase.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.toolStripRadioButtonUnconditionalCase.Name = "toolStripRadioButtonUnconditionalCase";
            resources.ApplyResources(this.toolStripRadioButtonUnconditionalCase, "toolStripRadioButtonUnconditionalCase");
            this.toolStripRadioButtonUnconditionalCase.CheckedChanged += new System.EventHandler(this.toolStripRadioButtonUnconditionalCase_CheckedChanged);
            // 
            // toolStripRadioButtonBoth
            // 
            this.toolStripRadioButtonBoth.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.toolStripRadioButtonBoth.Name = "toolStripRadioButtonBoth";
            resources.ApplyResources(this.toolStripRadioButtonBoth, "toolStripRadioButtonBoth");
            this.toolStripRadioButtonBoth.CheckedChanged += new System.EventHandler(this.toolStripRadioButtonBoth_CheckedChanged);
            // 
            // IRCCaseFilterRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IRCCaseFilterRibbonToolStrip";
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.caseFilterToolStripEx.ResumeLayout(false);
            this.caseFilterToolStripEx.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
