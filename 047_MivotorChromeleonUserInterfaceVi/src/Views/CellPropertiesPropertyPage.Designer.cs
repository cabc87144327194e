namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class CellPropertiesPropertyPage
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellPropertiesPropertyPage));
            this.m_TextBoxFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_LabelHeader = new System.Windows.Forms.Label();
            this.m_FlowLayoutPanel = new Mivotor.Common.Controls.CustomFlowLayoutPanel();
            this.m_PanelExpression = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.m_ButtonCustomFormula = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_SeparatorLineExpression = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ButtonParameter = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonHelp = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_PanelFormat = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.m_SeparatorLineFormat = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComboBoxFormat = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_PanelChannel = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.m_SeparatorLineChannel = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComboBoxChannel = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_PanelComponent = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.m_SeparatorLineComponent = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComboBoxComponent = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_BackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.m_FlowLayoutPanel.SuspendLayout();
            this.m_PanelExpression.SuspendLayout();
            this.m_PanelFormat.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxFormat)).BeginInit();
            this.m_PanelChannel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxChannel)).BeginInit();
            this.m_PanelComponent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxComponent)).BeginInit();
            this.m_BackgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TextBoxFormula
            // 
            resources.ApplyResources(this.m_TextBoxFormula, "m_TextBoxFormula");
            this.m_TextBoxFormula.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.m_TextBoxFormula.Name = "m_TextBoxFormula";
            this.m_TextBoxFormula.OpenDialogButtonVisible = true;
            // 
            // m_LabelHeader
            // 
            resources.ApplyResources(this.m_LabelHeader, "m_LabelHeader");
            this.m_LabelHeader.Name = "m_LabelHeader";
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
            this.m_FlowLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_FlowLayoutPanel.Controls.Add(this.m_PanelExpression);
            this.m_FlowLayoutPanel.Controls.Add(this.m_PanelFormat);
            this.m_FlowLayoutPanel.Controls.Add(this.m_PanelChannel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_PanelComponent);
            this.m_FlowLayoutPanel.DisableScrollToControl = false;
            this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // m_PanelExpression
            // 
            resources.ApplyResources(this.m_PanelExpression, "m_PanelExpression");
            this.m_PanelExpression.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelExpression.Controls.Add(this.m_ButtonCustomFormula);
            this.m_PanelExpression.Controls.Add(this.m_SeparatorLineExpression);
            this.m_PanelExpression.Controls.Add(this.m_TextBoxFormula);
            this.m_PanelExpression.Controls.Add(this.m_ButtonParameter);
            this.m_PanelExpression.Controls.Add(this.m_ButtonHelp);
            this.m_PanelExpression.Name = "m_PanelExpression";
            // 
            // m_ButtonCustomFormula
            // 
            resources.ApplyResources(this.m_ButtonCustomFormula, "m_ButtonCustomFormula");
            this.m_ButtonCustomFormula.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AddFormula_16x16;
            this.m_ButtonCustomFormula.Name = "m_ButtonCustomFormula";
            this.m_ButtonCustomFormula.Click += new System.EventHandler(this.OnButtonCustomFormulaClick);
            // 
            // m_SeparatorLineExpression
            // 
            resources.ApplyResources(this.m_SeparatorLineExpression, "m_SeparatorLineExpression");
            this.m_SeparatorLineExpression.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineExpression.Image = null;
            this.m_SeparatorLineExpression.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineExpression.Name = "m_SeparatorLineExpression";
            this.m_SeparatorLineExpression.TabStop = false;
            // 
            // m_ButtonParameter
            // 
            resources.ApplyResources(this.m_ButtonParameter, "m_ButtonParameter");
            this.m_ButtonParameter.Name = "m_ButtonParameter";
            this.m_ButtonParameter.Click += new System.EventHandler(this.OnButtonParameterClick);
            // 
            // m_ButtonHelp
            // 
            resources.ApplyResources(this.m_ButtonHelp, "m_ButtonHelp");
            this.m_ButtonHelp.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Help_16x16;
            this.m_ButtonHelp.Name = "m_ButtonHelp";
            this.m_ButtonHelp.Click += new System.EventHandler(this.OnButtonHelpClick);
            // 
            // m_PanelFormat
            // 
            resources.ApplyResources(this.m_PanelFormat, "m_PanelFormat");
            this.m_PanelFormat.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelFormat.Controls.Add(this.m_SeparatorLineFormat);
            this.m_PanelFormat.Controls.Add(this.m_ComboBoxFormat);
            this.m_PanelFormat.Name = "m_PanelFormat";
            // 
            // m_SeparatorLineFormat
            // 
            resources.ApplyResources(this.m_SeparatorLineFormat, "m_SeparatorLineFormat");
            this.m_SeparatorLineFormat.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineFormat.Image = null;
            this.m_SeparatorLineFormat.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineFormat.Name = "m_SeparatorLineFormat";
            this.m_SeparatorLineFormat.TabStop = false;
            // 
            // m_ComboBoxFormat
            // 
            resources.ApplyResources(this.m_ComboBoxFormat, "m_ComboBoxFormat");
            this.m_ComboBoxFormat.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxFormat.Name = "m_ComboBoxFormat";
            this.m_ComboBoxFormat.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ComboBoxFormat.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            this.m_ComboBoxFormat.Validated += new System.EventHandler(this.OnComboBoxFormatValidated);
            // 
            // m_PanelChannel
            // 
            resources.ApplyResources(this.m_PanelChannel, "m_PanelChannel");
            this.m_PanelChannel.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelChannel.Controls.Add(this.m_SeparatorLineChannel);
            this.m_PanelChannel.Controls.Add(this.m_ComboBoxChannel);
            this.m_PanelChannel.Name = "m_PanelChannel";
            // 
            // m_SeparatorLineChannel
            // 
            resources.ApplyResources(this.m_SeparatorLineChannel, "m_SeparatorLineChannel");
            this.m_SeparatorLineChannel.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineChannel.Image = null;
            this.m_SeparatorLineChannel.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineChannel.Name = "m_SeparatorLineChannel";
            this.m_SeparatorLineChannel.TabStop = false;
            // 
            // m_ComboBoxChannel
            // 
            resources.ApplyResources(this.m_ComboBoxChannel, "m_ComboBoxChannel");
            this.m_ComboBoxChannel.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxChannel.Name = "m_ComboBoxChannel";
            this.m_ComboBoxChannel.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ComboBoxChannel.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            this.m_ComboBoxChannel.TextValue = null;
            this.m_ComboBoxChannel.TrimLeadingWhitespace = true;
            this.m_ComboBoxChannel.TrimTrailingWhitespace = true;
            this.m_ComboBoxChannel.Validated += new System.EventHandler(this.OnComboBoxChannelValidated);
            // 
            // m_PanelComponent
            // 
            resources.ApplyResources(this.m_PanelComponent, "m_PanelComponent");
            this.m_PanelComponent.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelComponent.Controls.Add(this.m_SeparatorLineComponent);
            this.m_PanelComponent.Controls.Add(this.m_ComboBoxComponent);
            this.m_PanelComponent.Name = "m_PanelComponent";
            // 
            // m_SeparatorLineComponent
            // 
            resources.ApplyResources(this.m_SeparatorLineComponent, "m_SeparatorLineComponent");
            this.m_SeparatorLineComponent.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineComponent.Image = null;
            this.m_SeparatorLineComponent.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineComponent.Name = "m_SeparatorLineComponent";
            this.m_SeparatorLineComponent.TabStop = false;
            // 
            // m_ComboBoxComponent
            // 
            resources.ApplyResources(this.m_ComboBoxComponent, "m_ComboBoxComponent");
            this.m_ComboBoxComponent.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxComponent.Name = "m_ComboBoxComponent";
            this.m_ComboBoxComponent.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ComboBoxComponent.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            this.m_ComboBoxComponent.TextValue = null;
            this.m_ComboBoxComponent.TrimTrailingWhitespace = true;
            this.m_ComboBoxComponent.Validated += new System.EventHandler(this.OnComboBoxComponentValidated);
            // 
            // m_BackgroundPanel
            // 
            this.m_BackgroundPanel.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
            this.m_BackgroundPanel.Controls.Add(this.m_FlowLayoutPanel);
            this.m_BackgroundPanel.Controls.Add(this.m_LabelHeader);
            resources.ApplyResources(this.m_BackgroundPanel, "m_BackgroundPanel");
            this.m_BackgroundPanel.Name = "m_BackgroundPanel";
            this.m_BackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // CellPropertiesPropertyPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_BackgroundPanel);
            this.Name = "CellPropertiesPropertyPage";
            this.m_FlowLayoutPanel.ResumeLayout(false);
            this.m_FlowLayoutPanel.PerformLayout();
            this.m_PanelExpression.ResumeLayout(false);
            this.m_PanelFormat.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxFormat)).EndInit();
            this.m_PanelChannel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxChannel)).EndInit();
            this.m_PanelComponent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxComponent)).EndInit();
            this.m_BackgroundPanel.ResumeLayout(false);
            this.m_BackgroundPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_TextBoxFormula;
        private Mivotor.Common.Controls.DoubleBufferedPanel m_PanelExpression;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineExpression;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonParameter;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonHelp;
        private Mivotor.Common.Controls.CustomFlowLayoutPanel m_FlowLayoutPanel;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineFormat;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxFormat;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineChannel;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineComponent;
        private System.Windows.Forms.Label m_LabelHeader;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBoxChannel;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBoxComponent;
        private Mivotor.Common.Controls.DoubleBufferedPanel m_PanelFormat;
        private Mivotor.Common.Controls.DoubleBufferedPanel m_PanelChannel;
        private Mivotor.Common.Controls.DoubleBufferedPanel m_PanelComponent;
        private Mivotor.Common.Controls.SimpleBackgroundPanel m_BackgroundPanel;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonCustomFormula;
    }
}
