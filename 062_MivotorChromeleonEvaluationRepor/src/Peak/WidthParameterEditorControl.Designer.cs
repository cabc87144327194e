namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    partial class WidthParameterEditorControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_PercentageNumericUpDown;
        private System.Windows.Forms.Label m_TailText;
        private Mivotor.Common.Controls.SeparatorLine m_HeaderSeparatorLine;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ZeroPercentRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_FivePercentRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_TenPercentRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_FiftyPercentRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_CustomRadioButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WidthParameterEditorControl));
            this.m_PercentageNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_TailText = new System.Windows.Forms.Label();
            this.m_HeaderSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ZeroPercentRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_FivePercentRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_TenPercentRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_FiftyPercentRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_CustomRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_PercentageNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ZeroPercentRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FivePercentRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TenPercentRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FiftyPercentRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PercentageNumericUpDown
            // 
            this.m_PercentageNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_PercentageNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_PercentageNumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            resources.ApplyResources(this.m_PercentageNumericUpDown, "m_PercentageNumericUpDown");
            this.m_PercentageNumericUpDown.Name = "m_PercentageNumericUpDown";
            this.m_PercentageNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // m_TailText
            // 
            resources.ApplyResources(this.m_TailText, "m_TailText");
            this.m_TailText.Name = "m_TailText";
            // 
            // m_HeaderSeparatorLine
            // 
            this.m_HeaderSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_HeaderSeparatorLine.Image = null;
            this.m_HeaderSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_HeaderSeparatorLine, "m_HeaderSeparatorLine");
            this.m_HeaderSeparatorLine.Name = "m_HeaderSeparatorLine";
            this.m_HeaderSeparatorLine.TabStop = false;
            // 
            // m_ZeroPercentRadioButton
            // 
            resources.ApplyResources(this.m_ZeroPercentRadioButton, "m_ZeroPercentRadioButton");
            this.m_ZeroPercentRadioButton.Name = "m_ZeroPercentRadioButton";
            this.m_ZeroPercentRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ZeroPercentRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_ZeroPercentRadioButton.ThemesEnabled = false;
            // 
            // m_FivePercentRadioButton
            // 
            resources.ApplyResources(this.m_FivePercentRadioButton, "m_FivePercentRadioButton");
            this.m_FivePercentRadioButton.Name = "m_FivePercentRadioButton";
            this.m_FivePercentRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_FivePercentRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_FivePercentRadioButton.ThemesEnabled = false;
            // 
            // m_TenPercentRadioButton
            // 
            resources.ApplyResources(this.m_TenPercentRadioButton, "m_TenPercentRadioButton");
            this.m_TenPercentRadioButton.Name = "m_TenPercentRadioButton";
            this.m_TenPercentRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_TenPercentRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_TenPercentRadioButton.ThemesEnabled = false;
            // 
            // m_FiftyPercentRadioButton
            // 
            resources.ApplyResources(this.m_FiftyPercentRadioButton, "m_FiftyPercentRadioButton");
            this.m_FiftyPercentRadioButton.Name = "m_FiftyPercentRadioButton";
            this.m_FiftyPercentRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_FiftyPercentRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_FiftyPercentRadioButton.ThemesEnabled = false;
            // 
            // m_CustomRadioButton
            // 
            resources.ApplyResources(this.m_CustomRadioButton, "m_CustomRadioButton");
            this.m_CustomRadioButton.Name = "m_CustomRadioButton";
            this.m_CustomRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_CustomRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_CustomRadioButton.ThemesEnabled = false;
            // 
            // WidthParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CustomRadioButton);
            this.Controls.Add(this.m_FiftyPercentRadioButton);
            this.Controls.Add(this.m_TenPercentRadioButton);
            this.Controls.Add(this.m_FivePercentRadioButton);
            this.Controls.Add(this.m_ZeroPercentRadioButton);
            this.Controls.Add(this.m_HeaderSeparatorLine);
            this.Controls.Add(this.m_TailText);
            this.Controls.Add(this.m_PercentageNumericUpDown);
            this.Name = "WidthParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_PercentageNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ZeroPercentRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FivePercentRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TenPercentRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FiftyPercentRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomRadioButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
