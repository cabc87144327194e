namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    partial class ConfirmationChannelControl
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmationChannelControl));
            this.m_ComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ComboBox
            // 
            this.m_ComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBox.IgnoreThemeBackground = true;
            resources.ApplyResources(this.m_ComboBox, "m_ComboBox");
            this.m_ComboBox.Name = "m_ComboBox";
            this.m_ComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_ComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.MetroLight;
            this.m_ComboBox.TrimLeadingWhitespace = true;
            this.m_ComboBox.TrimTrailingWhitespace = true;
            // 
            // ConfirmationChannelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ComboBox);
            this.Name = "ConfirmationChannelControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBox;
    }
}
