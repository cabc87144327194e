/*
 * Keeps three ribbon radio buttons in step with the CaseTypesToShow value of the table's
 * ReportTableCommands view model, in both directions. UpdateAllControls reads the value and checks
 * the matching button while m_IsUpdatingControls is set. That keeps the CheckedChanged handlers,
 * which all go through SetGroupingIfChecked, from writing the value straight back. A user's choice
 * flows the other way, from handler to SetGroupingIfChecked to commands.CaseTypesToShow. The
 * strip's launcher opens the table properties with the case filter dialog, and every path does
 * nothing when no ReportTableCommands view model is attached.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    /// <summary>
    /// Provides ribbon controls to choose which test cases a system suitability
    /// test table shows.
    /// </summary>
    public class CaseFilterRibbonToolStrip : RibbonToolStrip
    {
        /// <summary>
        /// True only while UpdateAllControls sets buttons from the view model, so handlers raised
        /// by those changes make no write-back.
        /// </summary>
        private bool m_IsUpdatingControls;

        public CaseFilterRibbonToolStrip()
        {
            this.InitializeComponent();
            
            // Toolstrip's text does not get recognized as collapsed text.
            // https://www.syncfusion.com/kb/5063/formcollapsibletab-control-display-text-draws-ellipse-in-place-of-text
            caseFilterToolStripEx.CollapsedDropDownButtonText = caseFilterToolStripEx.Text;
        }

        /// <summary>
        /// Null when ViewModel is unset or is not a ReportTableCommands, and every caller then
        /// returns without acting.
        /// </summary>
        private ReportTableCommands Commands => ViewModel as ReportTableCommands;

        public override ToolStripEx ToolStrip => this.caseFilterToolStripEx;

        /// <summary>
        /// Gives each case button its own two-letter key sequence on the supplied accelerator.
        /// </summary>
        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(this.toolStripRadioButtonSSTCase,
                "SS");
            accelerator.SetAccelerator(this.toolStripRadioButtonUnconditionalCase,
                "SU");
            accelerator.SetAccelerator(this.toolStripRadioButtonBoth,
                "SB");
        }

        #region Overridables

        protected override void UpdateAllControls()
        {
            ReportTableCommands commands = this.Commands;
            if (commands == null)
                return;
            try
            {
                // The flag is cleared in the finally block, so an exception from a setter cannot
                // leave the handlers muted for later user clicks.
                this.m_IsUpdatingControls = true;

                // A CaseTypesToShow value outside the three listed cases changes no button, so the
                // previous selection stays shown.
                switch(commands.CaseTypesToShow)
                {
                    case CaseTypesToShowEnum.SSTCases:
                        this.toolStripRadioButtonSSTCase.Checked = true;
                        break;
                    case CaseTypesToShowEnum.UnconditionalCases:
                        this.toolStripRadioButtonUnconditionalCase.Checked = true;
                        break;
                    case CaseTypesToShowEnum.AllCases:
                        this.toolStripRadioButtonBoth.Checked = true;
                        break;
                }
            }
            finally
            {
                this.m_IsUpdatingControls = false;
            }
        }

        protected override void UpdateControls(string statusId)
        {
            // Both "TableProperties" and "CommandTargetListChanged" lead to the same full refresh.
            // Any other status id leaves the buttons untouched.
            bool updateGroupsOnly = (statusId == "CommandTargetListChanged");

            if (statusId == "TableProperties" ||
                updateGroupsOnly)
            {
                UpdateAllControls();
            }
        }

        #endregion Overridables

        #region Event Handlers

        /// <summary>
        /// Each of the three handlers passes its own button and the enum value it stands for to
        /// SetGroupingIfChecked.
        /// </summary>
        private void toolStripRadioButtonSSTCase_CheckedChanged(
            object sender, EventArgs e)
        {
            SetGroupingIfChecked(this.toolStripRadioButtonSSTCase, 
                CaseTypesToShowEnum.SSTCases);
        }

        private void toolStripRadioButtonUnconditionalCase_CheckedChanged(
            object sender, EventArgs e)
        {
            SetGroupingIfChecked(this.toolStripRadioButtonUnconditionalCase, 
                CaseTypesToShowEnum.UnconditionalCases);
        }

        private void toolStripRadioButtonBoth_CheckedChanged(
            object sender, EventArgs e)
        {
            SetGroupingIfChecked(this.toolStripRadioButtonBoth, 
                CaseTypesToShowEnum.AllCases);
        }

        private void caseFilterToolStripEx_LauncherClick(object sender, EventArgs e)
        {
            ReportTableCommands commands = this.Commands;

            if (commands == null)
                return;

            // Opens the table properties on the case filter dialog type rather than on a default
            // page.
            commands.ShowTableProperties(typeof(FilterByCasePropertiesDialog));
        }

        #endregion Event Handlers

        /// <summary>
        /// Writes typeToShow to the view model only for a user-driven change that leaves this
        /// button checked.
        /// </summary>
        private void SetGroupingIfChecked(
            ToolStripRadioButton radioButton, CaseTypesToShowEnum typeToShow)
        {
            // Pressed must be true and no refresh may be running. Checks made by UpdateAllControls
            // happen under the flag and are ignored.
            if (radioButton.Pressed && !this.m_IsUpdatingControls)
            {
                // A button that turns unchecked also raises CheckedChanged, and this test keeps it
                // from overwriting the value set by the newly checked one.
                bool isChecked = radioButton.Checked;

                ReportTableCommands commands = this.Commands;
                if (isChecked && commands != null)
                    commands.CaseTypesToShow = typeToShow;
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx caseFilterToolStripEx;
        private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton toolStripRadioButtonSSTCase;
        private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton toolStripRadioButtonUnconditionalCase;
        private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton toolStripRadioButtonBoth;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not from a finalizer
            // path.
            if (disposing)
            {
                if (components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaseFilterRibbonToolStrip));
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
            this.caseFilterToolStripEx.LauncherClick += new System.EventHandler(this.caseFilterToolStripEx_LauncherClick);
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CaseFilterRibbonToolStrip";
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.caseFilterToolStripEx.ResumeLayout(false);
            this.caseFilterToolStripEx.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
