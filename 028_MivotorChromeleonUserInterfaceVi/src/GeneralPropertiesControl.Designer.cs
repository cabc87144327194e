using System.ComponentModel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    partial class GeneralPropertiesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GeneralPropertiesControl));
            this.separatorLineSetupGrid = new Mivotor.Common.Controls.SeparatorLine();
            this.labelUsedReportTemplate = new System.Windows.Forms.Label();
            this.labelUsedChannel = new System.Windows.Forms.Label();
            this.labelUsedChannelValue = new System.Windows.Forms.Label();
            this.labelUsedGraphicalObjectResolutionValue = new System.Windows.Forms.Label();
            this.labelUsedGraphicalObjectResolution = new System.Windows.Forms.Label();
            this.labelPageCaption = new System.Windows.Forms.Label();
            this.setupControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.FrozenSetupControl();
            this.labelUsedReportTemplateValue = new System.Windows.Forms.Label();
            this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.SuspendLayout();
            // 
            // separatorLineSetupGrid
            // 
            resources.ApplyResources(this.separatorLineSetupGrid, "separatorLineSetupGrid");
            this.separatorLineSetupGrid.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineSetupGrid.Image = null;
            this.separatorLineSetupGrid.LineColor = System.Drawing.Color.DarkGray;
            this.separatorLineSetupGrid.Name = "separatorLineSetupGrid";
            this.separatorLineSetupGrid.TabStop = false;
            // 
            // labelUsedReportTemplate
            // 
            resources.ApplyResources(this.labelUsedReportTemplate, "labelUsedReportTemplate");
            this.labelUsedReportTemplate.Name = "labelUsedReportTemplate";
            // 
            // labelUsedChannel
            // 
            resources.ApplyResources(this.labelUsedChannel, "labelUsedChannel");
            this.labelUsedChannel.Name = "labelUsedChannel";
            // 
            // labelUsedChannelValue
            // 
            resources.ApplyResources(this.labelUsedChannelValue, "labelUsedChannelValue");
            this.labelUsedChannelValue.Name = "labelUsedChannelValue";
            // 
            // labelUsedGraphicalObjectResolutionValue
            // 
            resources.ApplyResources(this.labelUsedGraphicalObjectResolutionValue, "labelUsedGraphicalObjectResolutionValue");
            this.labelUsedGraphicalObjectResolutionValue.Name = "labelUsedGraphicalObjectResolutionValue";
            // 
            // labelUsedGraphicalObjectResolution
            // 
            resources.ApplyResources(this.labelUsedGraphicalObjectResolution, "labelUsedGraphicalObjectResolution");
            this.labelUsedGraphicalObjectResolution.Name = "labelUsedGraphicalObjectResolution";
            // 
            // labelPageCaption
            // 
            resources.ApplyResources(this.labelPageCaption, "labelPageCaption");
            this.labelPageCaption.Name = "labelPageCaption";
            // 
            // setupControl
            // 
            resources.ApplyResources(this.setupControl, "setupControl");
            this.setupControl.DataSource = null;
            this.setupControl.InjectionList = null;
            this.setupControl.Name = "setupControl";
            this.setupControl.OptionName = "Print";
            this.setupControl.ReadOnly = false;
            // 
            // labelUsedReportTemplateValue
            // 
            resources.ApplyResources(this.labelUsedReportTemplateValue, "labelUsedReportTemplateValue");
            this.labelUsedReportTemplateValue.Name = "labelUsedReportTemplateValue";
            // 
            // simpleBackgroundPanel
            // 
            this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
            resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
            this.simpleBackgroundPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
            this.simpleBackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // GeneralPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleBackgroundPanel);
            this.simpleBackgroundPanel.Controls.Add(this.labelUsedReportTemplateValue);
            this.simpleBackgroundPanel.Controls.Add(this.labelPageCaption);
            this.simpleBackgroundPanel.Controls.Add(this.labelUsedGraphicalObjectResolutionValue);
            this.simpleBackgroundPanel.Controls.Add(this.labelUsedGraphicalObjectResolution);
            this.simpleBackgroundPanel.Controls.Add(this.labelUsedChannelValue);
            this.simpleBackgroundPanel.Controls.Add(this.labelUsedChannel);
            this.simpleBackgroundPanel.Controls.Add(this.labelUsedReportTemplate);
            this.simpleBackgroundPanel.Controls.Add(this.separatorLineSetupGrid);
            this.simpleBackgroundPanel.Controls.Add(this.setupControl);
            this.Name = "GeneralPropertiesControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private FrozenSetupControl setupControl;
        private SeparatorLine separatorLineSetupGrid;
        private System.Windows.Forms.Label labelUsedReportTemplate;
        private System.Windows.Forms.Label labelUsedChannel;
        private System.Windows.Forms.Label labelUsedChannelValue;
        private System.Windows.Forms.Label labelUsedGraphicalObjectResolutionValue;
        private System.Windows.Forms.Label labelUsedGraphicalObjectResolution;
        private System.Windows.Forms.Label labelPageCaption;
        private System.Windows.Forms.Label labelUsedReportTemplateValue;
        private SimpleBackgroundPanel simpleBackgroundPanel;
    }
}
