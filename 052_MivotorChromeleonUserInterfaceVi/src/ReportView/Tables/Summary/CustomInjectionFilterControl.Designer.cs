namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    partial class CustomInjectionFilterControl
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
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomInjectionFilterControl));
            this.checkBoxEnableCustomConditions = new System.Windows.Forms.CheckBox();
            this.injectionQueryControlCustomConditions = new Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl();
            this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
            this.SuspendLayout();
            // 
            // checkBoxEnableCustomConditions
            // 
            resources.ApplyResources(this.checkBoxEnableCustomConditions, "checkBoxEnableCustomConditions");
            this.checkBoxEnableCustomConditions.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxEnableCustomConditions.Name = "checkBoxEnableCustomConditions";
            this.checkBoxEnableCustomConditions.UseVisualStyleBackColor = false;
            this.checkBoxEnableCustomConditions.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // injectionQueryControlCustomConditions
            // 
            resources.ApplyResources(this.injectionQueryControlCustomConditions, "injectionQueryControlCustomConditions");
            this.injectionQueryControlCustomConditions.BackColor = System.Drawing.Color.Transparent;
            this.injectionQueryControlCustomConditions.HideRuleType = true;
            this.injectionQueryControlCustomConditions.Name = "injectionQueryControlCustomConditions";
            this.injectionQueryControlCustomConditions.Office2007Theme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.injectionQueryControlCustomConditions.QueryChanged += new System.EventHandler(this.OnQueryChanged);
            // 
            // separatorLine2
            // 
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.Image = null;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // CustomInjectionFilterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxEnableCustomConditions);
            this.Controls.Add(this.injectionQueryControlCustomConditions);
            this.Controls.Add(this.separatorLine2);
            this.Name = "CustomInjectionFilterControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxEnableCustomConditions;
        private Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl injectionQueryControlCustomConditions;
        private Mivotor.Common.Controls.SeparatorLine separatorLine2;
    }
}
