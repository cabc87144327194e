namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Fraction
{
    partial class FractionReportTablePropertiesControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FractionReportTablePropertiesControl));
            this.gradientPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_ComboBoxChannels = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_SeparatorLineFilter = new Mivotor.Common.Controls.SeparatorLine();
            this.m_LabelPropertiesControlTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel)).BeginInit();
            this.gradientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxChannels)).BeginInit();
            this.SuspendLayout();
            // 
            // gradientPanel
            // 
            this.gradientPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo((Syncfusion.Drawing.GradientStyle)4, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.gradientPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.gradientPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel.Controls.Add(this.m_ComboBoxChannels);
            this.gradientPanel.Controls.Add(this.m_SeparatorLineFilter);
            this.gradientPanel.Controls.Add(this.m_LabelPropertiesControlTitle);
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            // 
            // m_ComboBoxChannels
            // 
            this.m_ComboBoxChannels.AllowNewText = false;
            resources.ApplyResources(this.m_ComboBoxChannels, "m_ComboBoxChannels");
            this.m_ComboBoxChannels.AutoComplete = false;
            this.m_ComboBoxChannels.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxChannels.DisplayMember = "DisplayValue";
            this.m_ComboBoxChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxChannels.Name = "m_ComboBoxChannels";
            this.m_ComboBoxChannels.Office2007ColorTheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.m_ComboBoxChannels.Style = (Syncfusion.Windows.Forms.VisualStyle)4;
            this.m_ComboBoxChannels.SelectedValueChanged += new System.EventHandler(this.OnComboBoxChannelsSelectedValueChanged);
            // 
            // m_SeparatorLineFilter
            // 
            resources.ApplyResources(this.m_SeparatorLineFilter, "m_SeparatorLineFilter");
            this.m_SeparatorLineFilter.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineFilter.Image = null;
            this.m_SeparatorLineFilter.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineFilter.Name = "m_SeparatorLineFilter";
            this.m_SeparatorLineFilter.TabStop = false;
            // 
            // m_LabelPropertiesControlTitle
            // 
            resources.ApplyResources(this.m_LabelPropertiesControlTitle, "m_LabelPropertiesControlTitle");
            this.m_LabelPropertiesControlTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelPropertiesControlTitle.Name = "m_LabelPropertiesControlTitle";
            // 
            // FractionReportTablePropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.gradientPanel);
            this.DoubleBuffered = true;
            this.Name = "FractionReportTablePropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel)).EndInit();
            this.gradientPanel.ResumeLayout(false);
            this.gradientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxChannels)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        protected Mivotor.Common.Controls.FormBackgroundPanel gradientPanel;
        protected System.Windows.Forms.Label m_LabelPropertiesControlTitle;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineFilter;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxChannels;
    }
}
