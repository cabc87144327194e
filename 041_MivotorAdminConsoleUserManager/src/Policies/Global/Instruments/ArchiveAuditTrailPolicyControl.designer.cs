namespace Mivotor.AdminConsole.UserManager.Policies.Global.Instruments
{
    partial class ArchiveAuditTrailPolicyControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelDeleteAuditTrails;
        private System.Windows.Forms.ComboBox comboBoxAuditTrailDeleteTimeType;
        private System.Windows.Forms.NumericUpDown numericUpDownAuditTrailDeleteTime;
        private System.Windows.Forms.CheckBox checkBoxDeleteAuditTrails;
        private System.Windows.Forms.Button buttonBrowseArchiveLocation;
        private System.Windows.Forms.TextBox textBoxArchiveLocation;
        private System.Windows.Forms.Label labelArchiveLocation;
        private System.Windows.Forms.CheckBox checkBoxArchiveAuditTrails;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiveAuditTrailPolicyControl));
            this.labelDeleteAuditTrails = new System.Windows.Forms.Label();
            this.comboBoxAuditTrailDeleteTimeType = new System.Windows.Forms.ComboBox();
            this.numericUpDownAuditTrailDeleteTime = new System.Windows.Forms.NumericUpDown();
            this.checkBoxDeleteAuditTrails = new System.Windows.Forms.CheckBox();
            this.buttonBrowseArchiveLocation = new System.Windows.Forms.Button();
            this.textBoxArchiveLocation = new System.Windows.Forms.TextBox();
            this.labelArchiveLocation = new System.Windows.Forms.Label();
            this.checkBoxArchiveAuditTrails = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAuditTrailDeleteTime)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDeleteAuditTrails
            // 
            resources.ApplyResources(this.labelDeleteAuditTrails, "labelDeleteAuditTrails");
            this.labelDeleteAuditTrails.Name = "labelDeleteAuditTrails";
            // 
            // comboBoxAuditTrailDeleteTimeType
            // 
            this.comboBoxAuditTrailDeleteTimeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAuditTrailDeleteTimeType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAuditTrailDeleteTimeType, "comboBoxAuditTrailDeleteTimeType");
            this.comboBoxAuditTrailDeleteTimeType.Name = "comboBoxAuditTrailDeleteTimeType";
            this.comboBoxAuditTrailDeleteTimeType.SelectedIndexChanged += new System.EventHandler(this.comboBoxAuditTrailDeleteTimeType_SelectedIndexChanged);
            // 
            // numericUpDownAuditTrailDeleteTime
            // 
            resources.ApplyResources(this.numericUpDownAuditTrailDeleteTime, "numericUpDownAuditTrailDeleteTime");
            this.numericUpDownAuditTrailDeleteTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownAuditTrailDeleteTime.Name = "numericUpDownAuditTrailDeleteTime";
            this.numericUpDownAuditTrailDeleteTime.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numericUpDownAuditTrailDeleteTime.ValueChanged += new System.EventHandler(this.numericUpDownAuditTrailDeleteTime_ValueChanged);
            // 
            // checkBoxDeleteAuditTrails
            // 
            resources.ApplyResources(this.checkBoxDeleteAuditTrails, "checkBoxDeleteAuditTrails");
            this.checkBoxDeleteAuditTrails.Name = "checkBoxDeleteAuditTrails";
            this.checkBoxDeleteAuditTrails.UseVisualStyleBackColor = true;
            this.checkBoxDeleteAuditTrails.CheckedChanged += new System.EventHandler(this.checkBoxDeleteAuditTrails_CheckedChanged);
            // 
            // buttonBrowseArchiveLocation
            // 
            resources.ApplyResources(this.buttonBrowseArchiveLocation, "buttonBrowseArchiveLocation");
            this.buttonBrowseArchiveLocation.Name = "buttonBrowseArchiveLocation";
            this.buttonBrowseArchiveLocation.UseVisualStyleBackColor = true;
            this.buttonBrowseArchiveLocation.Click += new System.EventHandler(this.buttonBrowseArchiveLocation_Click);
            // 
            // textBoxArchiveLocation
            // 
            resources.ApplyResources(this.textBoxArchiveLocation, "textBoxArchiveLocation");
            this.textBoxArchiveLocation.Name = "textBoxArchiveLocation";
            this.textBoxArchiveLocation.TextChanged += new System.EventHandler(this.textBoxArchiveLocation_TextChanged);
            this.textBoxArchiveLocation.Leave += new System.EventHandler(this.textBoxArchiveLocation_Leave);
            // 
            // labelArchiveLocation
            // 
            resources.ApplyResources(this.labelArchiveLocation, "labelArchiveLocation");
            this.labelArchiveLocation.Name = "labelArchiveLocation";
            // 
            // checkBoxArchiveAuditTrails
            // 
            resources.ApplyResources(this.checkBoxArchiveAuditTrails, "checkBoxArchiveAuditTrails");
            this.checkBoxArchiveAuditTrails.Name = "checkBoxArchiveAuditTrails";
            this.checkBoxArchiveAuditTrails.UseVisualStyleBackColor = true;
            this.checkBoxArchiveAuditTrails.CheckedChanged += new System.EventHandler(this.checkBoxArchiveAuditTrails_CheckedChanged);
            // 
            // ArchiveAuditTrailPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDeleteAuditTrails);
            this.Controls.Add(this.comboBoxAuditTrailDeleteTimeType);
            this.Controls.Add(this.numericUpDownAuditTrailDeleteTime);
            this.Controls.Add(this.checkBoxArchiveAuditTrails);
            this.Controls.Add(this.checkBoxDeleteAuditTrails);
            this.Controls.Add(this.labelArchiveLocation);
            this.Controls.Add(this.buttonBrowseArchiveLocation);
            this.Controls.Add(this.textBoxArchiveLocation);
            this.Name = "ArchiveAuditTrailPolicyControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAuditTrailDeleteTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
