/*
 * Shows a fixed-size modal choice between a copy radio button, which starts checked, and a link
 * radio button. OK copies the link button's state into the field read through AsLink and closes
 * with DialogResult.OK. Cancel, which is also the Escape button, closes with DialogResult.Cancel
 * and leaves AsLink false. Callers should read AsLink only after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Modal dialog that allows the user to select a shortcut type (copy/link).
    /// </summary>
    public class ShortcutDialog : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary>
        /// Stays false until OK is clicked, so a cancelled dialog reports a copy.
        /// </summary>
        bool m_AsLink;
        
        /// <summary>
        /// Initializes a new instance of the ShortcutDialog class.
        /// </summary>
        public ShortcutDialog()
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
          }

        /// <summary>
        /// Determines whether the selected shortcuts should be copies or links.
        /// </summary>
        public bool AsLink
        {
            get { return m_AsLink;  }
        }
 
        private void OnOkClick(object sender, EventArgs e)
        {
            // Reads the radio state at OK time; pressing Enter also arrives here because m_Ok is
            // the AcceptButton.
            m_AsLink = m_RadButtonLink.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && ( components != null ))
            {
                  components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShortcutDialog));
            this.m_RadButtonCopy = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_RadButtonLink = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_Ok = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_RadButtonCopy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadButtonLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RadButtonCopy
            // 
            this.m_RadButtonCopy.AutoHeight = true;
            this.m_RadButtonCopy.BackColor = System.Drawing.Color.Transparent;
            this.m_RadButtonCopy.Checked = true;
            resources.ApplyResources(this.m_RadButtonCopy, "m_RadButtonCopy");
            this.m_RadButtonCopy.Name = "m_RadButtonCopy";
            this.m_RadButtonCopy.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Colorful | Syncfusion.Windows.Forms.Office2007Theme.Managed) 
            | Syncfusion.Windows.Forms.Office2007Theme.AutoAccentColor)));
            this.m_RadButtonCopy.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadButtonCopy.ThemesEnabled = false;
            // 
            // m_RadButtonLink
            // 
            this.m_RadButtonLink.AutoHeight = true;
            this.m_RadButtonLink.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_RadButtonLink, "m_RadButtonLink");
            this.m_RadButtonLink.Name = "m_RadButtonLink";
            this.m_RadButtonLink.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Colorful | Syncfusion.Windows.Forms.Office2007Theme.Managed) 
            | Syncfusion.Windows.Forms.Office2007Theme.AutoAccentColor)));
            this.m_RadButtonLink.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadButtonLink.ThemesEnabled = false;
            // 
            // m_Ok
            // 
            resources.ApplyResources(this.m_Ok, "m_Ok");
            this.m_Ok.Name = "m_Ok";
            this.m_Ok.UseVisualStyleBackColor = true;
            this.m_Ok.Click += new System.EventHandler(this.OnOkClick);
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_RadButtonCopy);
            this.formBackgroundPanel1.Controls.Add(this.m_Cancel);
            this.formBackgroundPanel1.Controls.Add(this.m_RadButtonLink);
            this.formBackgroundPanel1.Controls.Add(this.m_Ok);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Colorful | Syncfusion.Windows.Forms.Office2007Theme.Managed) 
            | Syncfusion.Windows.Forms.Office2007Theme.AutoAccentColor)));
            // 
            // ShortcutDialog
            // 
            this.AcceptButton = this.m_Ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShortcutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.m_RadButtonCopy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadButtonLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadButtonCopy;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadButtonLink;
        private System.Windows.Forms.Button m_Ok;
        private System.Windows.Forms.Button m_Cancel;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    }
}
