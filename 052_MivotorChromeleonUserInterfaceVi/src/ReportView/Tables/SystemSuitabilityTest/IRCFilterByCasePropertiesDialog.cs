/*
 * Presents three radio buttons that choose which case types the IRC report table lists, and keeps
 * them in step with the table's properties in both directions. UpdateAllControls reads the
 * inherited Properties and checks the button for the current value. Checking a button runs its
 * CheckChanged handler, which passes the matching value through the inherited ChangeCommandTarget
 * to IRCReportTableCommands.SetCaseTypesToShow. That method issues a change command only when the
 * value differs from the table's current one, so a button checked just to mirror the table adds no
 * command.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    internal class IRCFilterByCasePropertiesDialog : IRCPropertiesDialog
    {
        public IRCFilterByCasePropertiesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps the stored value to a button and only ever sets one to checked. With no properties,
        /// or with UnknownEnumValue, the controls keep whatever selection they already had.
        /// </summary>
        protected override void UpdateAllControls()
        {
            IRCReportTableProperties properties = Properties;

            if (properties == null)
            {
                return;
            }

            switch (properties.CaseTypesToShow)
            {
                case IRCReportTableProperties.IRCCaseTypesToShowEnum.SSTCases:
                    radioButtonSSTCase.Checked = true;
                    break;

                case IRCReportTableProperties.IRCCaseTypesToShowEnum.UnconditionalCases:
                    radioButtonUnconditional.Checked = true;
                    break;

                case IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases:
                    radioButtonBoth.Checked = true;
                    break;

                default:
                    return;
            }
        }

        private void radioButtonSSTCase_CheckedChanged(object sender, EventArgs e)
        {
            SetGroupingIfChecked(radioButtonSSTCase, IRCReportTableProperties.IRCCaseTypesToShowEnum.SSTCases);
        }

        private void radioButtonUnconditional_CheckedChanged(object sender, EventArgs e)
        {
            SetGroupingIfChecked(radioButtonUnconditional, IRCReportTableProperties.IRCCaseTypesToShowEnum.UnconditionalCases);
        }

        private void radioButtonBoth_CheckedChanged(object sender, EventArgs e)
        {
            SetGroupingIfChecked(radioButtonBoth, IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases);
        }

        /// <summary>
        /// Both the button losing its check and the one gaining it may raise CheckChanged. Acting
        /// only when Checked is true means only the newly selected button sends its value, so the
        /// deselected one cannot push its old value back.
        /// </summary>
        private void SetGroupingIfChecked(Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButton, IRCReportTableProperties.IRCCaseTypesToShowEnum typeToShow)
        {
            if (radioButton.Checked)
            {
                IRCReportTableCommands.SetCaseTypesToShow(ChangeCommandTarget, typeToShow);
            }
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IRCFilterByCasePropertiesDialog));
            this.formBackgroundPanel1 = new FormBackgroundPanel(this.components);
            this.labelTitle = new System.Windows.Forms.Label();
            this.radioButtonSSTCase = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonUnconditional = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonBoth = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonSSTCase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonUnconditional)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonBoth)).BeginInit();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.radioButtonBoth);
            this.formBackgroundPanel1.Controls.Add(this.radioButtonSSTCase);
            this.formBackgroundPanel1.Controls.Add(this.radioButtonUnconditional);
            this.formBackgroundPanel1.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Name = "labelTitle";
            // 
            // radioButtonSSTCase
            // 
            this.radioButtonSSTCase.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.radioButtonSSTCase, "radioButtonSSTCase");
            this.radioButtonSSTCase.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonSSTCase.Name = "radioButtonSSTCase";
            this.radioButtonSSTCase.ThemesEnabled = false;
            this.radioButtonSSTCase.CheckChanged += new System.EventHandler(this.radioButtonSSTCase_CheckedChanged);
            // 
            // radioButtonUnconditional
            // 
            this.radioButtonUnconditional.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.radioButtonUnconditional, "radioButtonUnconditional");
            this.radioButtonUnconditional.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonUnconditional.Name = "radioButtonUnconditional";
            this.radioButtonUnconditional.ThemesEnabled = false;
            this.radioButtonUnconditional.CheckChanged += new System.EventHandler(this.radioButtonUnconditional_CheckedChanged);
            // 
            // radioButtonBoth
            // 
            this.radioButtonBoth.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.radioButtonBoth, "radioButtonBoth");
            this.radioButtonBoth.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonBoth.Name = "radioButtonBoth";
            this.radioButtonBoth.ThemesEnabled = false;
            this.radioButtonBoth.CheckChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // IRCFilterByCasePropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "IRCFilterByCasePropertiesDialog";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonSSTCase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonUnconditional)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonBoth)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private FormBackgroundPanel formBackgroundPanel1;
        private System.Windows.Forms.Label labelTitle;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonSSTCase;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonUnconditional;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonBoth;
    }
}
