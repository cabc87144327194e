/*
 * Edits two flags of ReportTableProperties through two checkboxes. UpdateAllControls copies the
 * current Properties into the checkboxes, and each CheckedChanged handler sends the new value as a
 * ReportTableCommands call on ChangeCommandTarget. The "show only executed tests" box is the
 * inverse of IncludeNotExecutedTests, so the value is negated in both directions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Common.Controls;

using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    class FilterResultsPropertiesDialog : PropertiesDialog
    {

        public FilterResultsPropertiesDialog()
        {
            InitializeComponent();
        }


        protected override void UpdateAllControls()
        {
            ReportTableProperties properties = Properties;
            // With no Properties the checkboxes keep whatever state they already had.
            if (properties != null)
            {
                // Negated: IncludeNotExecutedTests true means the box is cleared, and false means
                // it is ticked.
                checkBoxShowOnlyExecutedTests.Checked = !properties.IncludeNotExecutedTests;
                checkBoxIncludeDetailedResults.Checked = properties.IncludeDetailedResults;
            }
        }


        private void checkBoxIncludeDetailedResults_CheckedChanged(object sender, System.EventArgs e)
        {
            ReportTableCommands.SetIncludeDetailedResults(ChangeCommandTarget, checkBoxIncludeDetailedResults.Checked);
        }


        private void checkBoxIncludeNotExecutedTests_CheckedChanged(object sender, EventArgs e)
        {
            // Negated again on the way back, so ticking the box sends IncludeNotExecutedTests =
            // false. InitializeComponent wires this handler to checkBoxShowOnlyExecutedTests.
            ReportTableCommands.SetIncludeNotExecutedTests(ChangeCommandTarget, !checkBoxShowOnlyExecutedTests.Checked);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterResultsPropertiesDialog));
            this.formBackgroundPanel = new FormBackgroundPanel(this.components);
            this.checkBoxIncludeDetailedResults = new System.Windows.Forms.CheckBox();
            this.checkBoxShowOnlyExecutedTests = new System.Windows.Forms.CheckBox();
            this.labelTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).BeginInit();
            this.formBackgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // formBackgroundPanel
            // 
            this.formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel.Controls.Add(this.checkBoxIncludeDetailedResults);
            this.formBackgroundPanel.Controls.Add(this.checkBoxShowOnlyExecutedTests);
            this.formBackgroundPanel.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.formBackgroundPanel, "formBackgroundPanel");
            this.formBackgroundPanel.Name = "formBackgroundPanel";
            this.formBackgroundPanel.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // checkBoxIncludeDetailedResults
            // 
            resources.ApplyResources(this.checkBoxIncludeDetailedResults, "checkBoxIncludeDetailedResults");
            this.checkBoxIncludeDetailedResults.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxIncludeDetailedResults.Name = "checkBoxIncludeDetailedResults";
            this.checkBoxIncludeDetailedResults.UseVisualStyleBackColor = false;
            this.checkBoxIncludeDetailedResults.CheckedChanged += new System.EventHandler(this.checkBoxIncludeDetailedResults_CheckedChanged);
            // 
            // checkBoxShowOnlyExecutedTests
            // 
            resources.ApplyResources(this.checkBoxShowOnlyExecutedTests, "checkBoxShowOnlyExecutedTests");
            this.checkBoxShowOnlyExecutedTests.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxShowOnlyExecutedTests.Name = "checkBoxShowOnlyExecutedTests";
            this.checkBoxShowOnlyExecutedTests.UseVisualStyleBackColor = false;
            this.checkBoxShowOnlyExecutedTests.CheckedChanged += new System.EventHandler(this.checkBoxIncludeNotExecutedTests_CheckedChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Name = "labelTitle";
            // 
            // FilterResultsPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel);
            this.Name = "FilterResultsPropertiesDialog";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).EndInit();
            this.formBackgroundPanel.ResumeLayout(false);
            this.formBackgroundPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private FormBackgroundPanel formBackgroundPanel;
        private IContainer components;
        private Label labelTitle;
        private CheckBox checkBoxShowOnlyExecutedTests;
        private CheckBox checkBoxIncludeDetailedResults;
    }
}
