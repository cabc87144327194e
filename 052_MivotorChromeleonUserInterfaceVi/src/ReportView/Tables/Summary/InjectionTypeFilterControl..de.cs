/*
 * Holds the designer half of the injection type filter control: it disposes the designer component
 * container and declares the picture boxes, check boxes and separator line that the control shows.
 * Seven check boxes are paired with seven icons. Each icon's Click and each check box's
 * CheckedChanged are wired to handlers in the other half of the partial class, while the QC sample
 * check box gets no handler.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    partial class InjectionTypeFilterControl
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
            // Managed components are disposed only when disposing is true and the container
            // exists, and base.Dispose runs in both cases.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectionTypeFilterControl));
            this.pictureBoxInjectionUnspiked = new System.Windows.Forms.PictureBox();
            this.pictureBoxInjectionSpiked = new System.Windows.Forms.PictureBox();
            this.pictureBoxInjectionBlankRun = new System.Windows.Forms.PictureBox();
            this.pictureBoxInjectionMatrixBlank = new System.Windows.Forms.PictureBox();
            this.pictureBoxInjectionValidation = new System.Windows.Forms.PictureBox();
            this.pictureBoxInjectionStandard = new System.Windows.Forms.PictureBox();
            this.pictureBoxInjectionUnknown = new System.Windows.Forms.PictureBox();
            this.checkBoxInjectionTypeUnspiked = new System.Windows.Forms.CheckBox();
            this.checkBoxInjectionTypeSpiked = new System.Windows.Forms.CheckBox();
            this.checkBoxInjectionTypeBlankRun = new System.Windows.Forms.CheckBox();
            this.checkBoxInjectionTypeMatrixBlank = new System.Windows.Forms.CheckBox();
            this.checkBoxInjectionTypeValidation = new System.Windows.Forms.CheckBox();
            this.checkBoxInjectionTypeStandard = new System.Windows.Forms.CheckBox();
            this.checkBoxInjectionTypeUnknown = new System.Windows.Forms.CheckBox();
            this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
            this.checkBoxInjectionTypeValidationQCSample = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionUnspiked)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionSpiked)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionBlankRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionMatrixBlank)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionValidation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionStandard)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionUnknown)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxInjectionUnspiked
            // 
            this.pictureBoxInjectionUnspiked.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionUnspiked.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionUnspiked_16x16;
            resources.ApplyResources(this.pictureBoxInjectionUnspiked, "pictureBoxInjectionUnspiked");
            this.pictureBoxInjectionUnspiked.Name = "pictureBoxInjectionUnspiked";
            this.pictureBoxInjectionUnspiked.TabStop = false;
            this.pictureBoxInjectionUnspiked.Click += new System.EventHandler(this.pictureBoxInjectionUnspiked_Click);
            // 
            // pictureBoxInjectionSpiked
            // 
            this.pictureBoxInjectionSpiked.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionSpiked.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionSpiked_16x16;
            resources.ApplyResources(this.pictureBoxInjectionSpiked, "pictureBoxInjectionSpiked");
            this.pictureBoxInjectionSpiked.Name = "pictureBoxInjectionSpiked";
            this.pictureBoxInjectionSpiked.TabStop = false;
            this.pictureBoxInjectionSpiked.Click += new System.EventHandler(this.pictureBoxInjectionSpiked_Click);
            // 
            // pictureBoxInjectionBlankRun
            // 
            this.pictureBoxInjectionBlankRun.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionBlankRun.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionBlank_16x16;
            resources.ApplyResources(this.pictureBoxInjectionBlankRun, "pictureBoxInjectionBlankRun");
            this.pictureBoxInjectionBlankRun.Name = "pictureBoxInjectionBlankRun";
            this.pictureBoxInjectionBlankRun.TabStop = false;
            this.pictureBoxInjectionBlankRun.Click += new System.EventHandler(this.pictureBoxInjectionBlankRun_Click);
            // 
            // pictureBoxInjectionMatrixBlank
            // 
            this.pictureBoxInjectionMatrixBlank.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionMatrixBlank.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionMatrix_16x16;
            resources.ApplyResources(this.pictureBoxInjectionMatrixBlank, "pictureBoxInjectionMatrixBlank");
            this.pictureBoxInjectionMatrixBlank.Name = "pictureBoxInjectionMatrixBlank";
            this.pictureBoxInjectionMatrixBlank.TabStop = false;
            this.pictureBoxInjectionMatrixBlank.Click += new System.EventHandler(this.pictureBoxInjectionMatrixBlank_Click);
            // 
            // pictureBoxInjectionValidation
            // 
            this.pictureBoxInjectionValidation.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionValidation.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionValidation_16x16;
            resources.ApplyResources(this.pictureBoxInjectionValidation, "pictureBoxInjectionValidation");
            this.pictureBoxInjectionValidation.Name = "pictureBoxInjectionValidation";
            this.pictureBoxInjectionValidation.TabStop = false;
            this.pictureBoxInjectionValidation.Click += new System.EventHandler(this.pictureBoxInjectionValidation_Click);
            // 
            // pictureBoxInjectionStandard
            // 
            this.pictureBoxInjectionStandard.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionStandard.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionStandard_16x16;
            resources.ApplyResources(this.pictureBoxInjectionStandard, "pictureBoxInjectionStandard");
            this.pictureBoxInjectionStandard.Name = "pictureBoxInjectionStandard";
            this.pictureBoxInjectionStandard.TabStop = false;
            this.pictureBoxInjectionStandard.Click += new System.EventHandler(this.pictureBoxInjectionStandard_Click);
            // 
            // pictureBoxInjectionUnknown
            // 
            this.pictureBoxInjectionUnknown.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxInjectionUnknown.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionUnknown_16x16;
            resources.ApplyResources(this.pictureBoxInjectionUnknown, "pictureBoxInjectionUnknown");
            this.pictureBoxInjectionUnknown.Name = "pictureBoxInjectionUnknown";
            this.pictureBoxInjectionUnknown.TabStop = false;
            this.pictureBoxInjectionUnknown.Click += new System.EventHandler(this.pictureBoxInjectionUnknown_Click);
            // 
            // checkBoxInjectionTypeUnspiked
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeUnspiked, "checkBoxInjectionTypeUnspiked");
            this.checkBoxInjectionTypeUnspiked.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeUnspiked.Name = "checkBoxInjectionTypeUnspiked";
            this.checkBoxInjectionTypeUnspiked.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeUnspiked.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeUnspiked_CheckedChanged);
            // 
            // checkBoxInjectionTypeSpiked
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeSpiked, "checkBoxInjectionTypeSpiked");
            this.checkBoxInjectionTypeSpiked.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeSpiked.Name = "checkBoxInjectionTypeSpiked";
            this.checkBoxInjectionTypeSpiked.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeSpiked.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeSpiked_CheckedChanged);
            // 
            // checkBoxInjectionTypeBlankRun
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeBlankRun, "checkBoxInjectionTypeBlankRun");
            this.checkBoxInjectionTypeBlankRun.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeBlankRun.Name = "checkBoxInjectionTypeBlankRun";
            this.checkBoxInjectionTypeBlankRun.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeBlankRun.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeBlankRun_CheckedChanged);
            // 
            // checkBoxInjectionTypeMatrixBlank
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeMatrixBlank, "checkBoxInjectionTypeMatrixBlank");
            this.checkBoxInjectionTypeMatrixBlank.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeMatrixBlank.Name = "checkBoxInjectionTypeMatrixBlank";
            this.checkBoxInjectionTypeMatrixBlank.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeMatrixBlank.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeMatrixBlank_CheckedChanged);
            // 
            // checkBoxInjectionTypeValidation
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeValidation, "checkBoxInjectionTypeValidation");
            this.checkBoxInjectionTypeValidation.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeValidation.Name = "checkBoxInjectionTypeValidation";
            this.checkBoxInjectionTypeValidation.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeValidation.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeValidation_CheckedChanged);
            // 
            // checkBoxInjectionTypeStandard
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeStandard, "checkBoxInjectionTypeStandard");
            this.checkBoxInjectionTypeStandard.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeStandard.Name = "checkBoxInjectionTypeStandard";
            this.checkBoxInjectionTypeStandard.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeStandard.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeStandard_CheckedChanged);
            // 
            // checkBoxInjectionTypeUnknown
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeUnknown, "checkBoxInjectionTypeUnknown");
            this.checkBoxInjectionTypeUnknown.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeUnknown.Name = "checkBoxInjectionTypeUnknown";
            this.checkBoxInjectionTypeUnknown.UseVisualStyleBackColor = false;
            this.checkBoxInjectionTypeUnknown.CheckedChanged += new System.EventHandler(this.checkBoxInjectionTypeUnknown_CheckedChanged);
            // 
            // separatorLine1
            // 
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.Image = null;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // checkBoxInjectionTypeValidationQCSample
            // 
            resources.ApplyResources(this.checkBoxInjectionTypeValidationQCSample, "checkBoxInjectionTypeValidationQCSample");
            this.checkBoxInjectionTypeValidationQCSample.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxInjectionTypeValidationQCSample.Name = "checkBoxInjectionTypeValidationQCSample";
            this.checkBoxInjectionTypeValidationQCSample.UseVisualStyleBackColor = false;
            // 
            // InjectionTypeFilterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxInjectionTypeValidationQCSample);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.pictureBoxInjectionUnspiked);
            this.Controls.Add(this.pictureBoxInjectionSpiked);
            this.Controls.Add(this.pictureBoxInjectionBlankRun);
            this.Controls.Add(this.pictureBoxInjectionMatrixBlank);
            this.Controls.Add(this.pictureBoxInjectionValidation);
            this.Controls.Add(this.pictureBoxInjectionStandard);
            this.Controls.Add(this.pictureBoxInjectionUnknown);
            this.Controls.Add(this.checkBoxInjectionTypeUnspiked);
            this.Controls.Add(this.checkBoxInjectionTypeSpiked);
            this.Controls.Add(this.checkBoxInjectionTypeBlankRun);
            this.Controls.Add(this.checkBoxInjectionTypeMatrixBlank);
            this.Controls.Add(this.checkBoxInjectionTypeValidation);
            this.Controls.Add(this.checkBoxInjectionTypeStandard);
            this.Controls.Add(this.checkBoxInjectionTypeUnknown);
            this.Name = "InjectionTypeFilterControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionUnspiked)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionSpiked)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionBlankRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionMatrixBlank)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionValidation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionStandard)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInjectionUnknown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxInjectionUnspiked;
        private System.Windows.Forms.PictureBox pictureBoxInjectionSpiked;
        private System.Windows.Forms.PictureBox pictureBoxInjectionBlankRun;
        private System.Windows.Forms.PictureBox pictureBoxInjectionMatrixBlank;
        private System.Windows.Forms.PictureBox pictureBoxInjectionValidation;
        private System.Windows.Forms.PictureBox pictureBoxInjectionStandard;
        private System.Windows.Forms.PictureBox pictureBoxInjectionUnknown;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeUnspiked;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeSpiked;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeBlankRun;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeMatrixBlank;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeValidation;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeStandard;
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeUnknown;
        private Mivotor.Common.Controls.SeparatorLine separatorLine1;
        /// <summary>
        /// The constructor keeps this check box hidden; its Text is read only to relabel the
        /// validation check box when the DisplayQCSample policy is on.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxInjectionTypeValidationQCSample;
    }
}
