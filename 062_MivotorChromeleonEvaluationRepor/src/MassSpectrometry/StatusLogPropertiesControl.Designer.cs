namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    partial class StatusLogPropertiesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusLogPropertiesControl));
            this.m_NumericUpDown_StatusLogNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_TextBox_RetentionTime = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            this.m_ComboBox_Component = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_ComboBox_Fields = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.separatorLine_StatusLog = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLine_Fields = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComboBoxSelectionType = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_LabelRetTimeUnit = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown_StatusLogNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TextBox_RetentionTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox_Component)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox_Fields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxSelectionType)).BeginInit();
            this.SuspendLayout();
            // 
            // m_NumericUpDown_StatusLogNumber
            // 
            resources.ApplyResources(this.m_NumericUpDown_StatusLogNumber, "m_NumericUpDown_StatusLogNumber");
            this.m_NumericUpDown_StatusLogNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_NumericUpDown_StatusLogNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_NumericUpDown_StatusLogNumber.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_NumericUpDown_StatusLogNumber.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.m_NumericUpDown_StatusLogNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDown_StatusLogNumber.Name = "m_NumericUpDown_StatusLogNumber";
            this.m_NumericUpDown_StatusLogNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDown_StatusLogNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
            this.m_NumericUpDown_StatusLogNumber.ValueChanged += new System.EventHandler(this.OnNumericUpDownStatusLogNumberValueChanged);
            // 
            // m_TextBox_RetentionTime
            // 
            resources.ApplyResources(this.m_TextBox_RetentionTime, "m_TextBox_RetentionTime");
            this.m_TextBox_RetentionTime.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.m_TextBox_RetentionTime.Name = "m_TextBox_RetentionTime";
            this.m_TextBox_RetentionTime.TextChanged += new System.EventHandler(this.OnTextBoxRetentionTimeTextChanged);
            // 
            // m_ComboBox_Component
            // 
            this.m_ComboBox_Component.AllowNewText = false;
            resources.ApplyResources(this.m_ComboBox_Component, "m_ComboBox_Component");
            this.m_ComboBox_Component.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBox_Component.Name = "m_ComboBox_Component";
            this.m_ComboBox_Component.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ComboBox_Component.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
            this.m_ComboBox_Component.UseOffice2007ColorsInActiveMode = true;
            this.m_ComboBox_Component.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxComponentSelectedIndexChanged);
            // 
            // m_ComboBox_Fields
            // 
            this.m_ComboBox_Fields.AllowNewText = false;
            resources.ApplyResources(this.m_ComboBox_Fields, "m_ComboBox_Fields");
            this.m_ComboBox_Fields.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBox_Fields.Name = "m_ComboBox_Fields";
            this.m_ComboBox_Fields.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ComboBox_Fields.Sorted = true;
            this.m_ComboBox_Fields.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
            this.m_ComboBox_Fields.UseOffice2007ColorsInActiveMode = true;
            this.m_ComboBox_Fields.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxFieldsSelectedIndexChanged);
            // 
            // separatorLine_StatusLog
            // 
            resources.ApplyResources(this.separatorLine_StatusLog, "separatorLine_StatusLog");
            this.separatorLine_StatusLog.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine_StatusLog.Image = null;
            this.separatorLine_StatusLog.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine_StatusLog.Name = "separatorLine_StatusLog";
            this.separatorLine_StatusLog.TabStop = false;
            // 
            // separatorLine_Fields
            // 
            resources.ApplyResources(this.separatorLine_Fields, "separatorLine_Fields");
            this.separatorLine_Fields.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine_Fields.Image = null;
            this.separatorLine_Fields.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine_Fields.Name = "separatorLine_Fields";
            this.separatorLine_Fields.TabStop = false;
            // 
            // m_ComboBoxSelectionType
            // 
            this.m_ComboBoxSelectionType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            resources.ApplyResources(this.m_ComboBoxSelectionType, "m_ComboBoxSelectionType");
            this.m_ComboBoxSelectionType.Name = "m_ComboBoxSelectionType";
            this.m_ComboBoxSelectionType.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ComboBoxSelectionType.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
            this.m_ComboBoxSelectionType.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxSelectionTypeSelectedIndexChanged);
            // 
            // m_LabelRetTimeUnit
            // 
            resources.ApplyResources(this.m_LabelRetTimeUnit, "m_LabelRetTimeUnit");
            this.m_LabelRetTimeUnit.Name = "m_LabelRetTimeUnit";
            // 
            // StatusLogPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LabelRetTimeUnit);
            this.Controls.Add(this.m_ComboBoxSelectionType);
            this.Controls.Add(this.separatorLine_Fields);
            this.Controls.Add(this.separatorLine_StatusLog);
            this.Controls.Add(this.m_ComboBox_Fields);
            this.Controls.Add(this.m_ComboBox_Component);
            this.Controls.Add(this.m_TextBox_RetentionTime);
            this.Controls.Add(this.m_NumericUpDown_StatusLogNumber);
            this.Name = "StatusLogPropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown_StatusLogNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TextBox_RetentionTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox_Component)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox_Fields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxSelectionType)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumericUpDown_StatusLogNumber;
        private Syncfusion.Windows.Forms.Tools.TextBoxExt m_TextBox_RetentionTime;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBox_Component;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBox_Fields;
        private Mivotor.Common.Controls.SeparatorLine separatorLine_StatusLog;
        private Mivotor.Common.Controls.SeparatorLine separatorLine_Fields;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxSelectionType;
        private System.Windows.Forms.Label m_LabelRetTimeUnit;
    }
}
