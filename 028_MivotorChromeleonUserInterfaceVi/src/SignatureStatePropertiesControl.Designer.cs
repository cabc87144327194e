using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    partial class SignatureStatePropertiesControl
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
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureStatePropertiesControl));
            this.labelPageCaption = new System.Windows.Forms.Label();
            this.signatureStatesControl = new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureStatesControl();
            this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.simpleBackgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPageCaption
            // 
            resources.ApplyResources(this.labelPageCaption, "labelPageCaption");
            this.labelPageCaption.Name = "labelPageCaption";
            // 
            // signatureStatesControl
            // 
            resources.ApplyResources(this.signatureStatesControl, "signatureStatesControl");
            this.signatureStatesControl.Name = "signatureStatesControl";
            this.signatureStatesControl.SignableDataItem = null;
            // 
            // simpleBackgroundPanel 
            // 
            this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.simpleBackgroundPanel.Controls.Add(this.signatureStatesControl);
            this.simpleBackgroundPanel.Controls.Add(this.labelPageCaption);
            resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
            this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
            this.simpleBackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // SignatureStatePropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleBackgroundPanel);
            this.Name = "SignatureStatePropertiesControl";
            this.simpleBackgroundPanel.ResumeLayout(false);
            this.simpleBackgroundPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelPageCaption;
        private SignatureStatesControl signatureStatesControl;
        private SimpleBackgroundPanel simpleBackgroundPanel;
    }
}
