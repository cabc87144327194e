/*
 * A license warning dialog with an icon, a message, OK/Cancel buttons and a button that opens the
 * license details dialog. Callers set CanCancel and Message before showing it. OnLoad then uses
 * them to choose the buttons and the message text, and makes the form taller when the wrapped text
 * needs more room than the label has.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.CommonControls.AboutForm;
using Mivotor.Chromeleon.Shell.Properties;

namespace Mivotor.Chromeleon.Shell
{
    public class LicensesNotGrantedForm : Form
    {
        #region Data members

        private System.ComponentModel.IContainer components;
        private Panel m_PanelMessage;
        private Label m_LabelMessage;
        private PictureBox m_PictureBoxWarning;
        private Button m_ButtonOK;
        private Button m_ButtonCancel;
        private Button m_ButtonLicenseDetails;
        private Label m_LabelSeparator;

        #endregion

        #region Properties

        /// <summary>
        /// When false, OnLoad hides OK and gives Cancel OK's caption, so the one remaining button
        /// closes with DialogResult.Cancel.
        /// </summary>
        public bool CanCancel
        {
            get; set;
        }

        /// <summary>
        /// With CanCancel true this fills the resource format text; otherwise it is shown alone
        /// with a period appended.
        /// </summary>
        public string Message
        {
            get; set;
        }

        #endregion

        public LicensesNotGrantedForm()
        {
            InitializeComponent();

            Font = SystemInformation.MenuFont;
        }

        #region Overriden Methods

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );

            if ( !DesignMode )
            {
                if ( !CanCancel )
                {
                    m_ButtonOK.Visible = false;
                    m_ButtonCancel.Text = m_ButtonOK.Text;
                    // Enter must now press Cancel, because the designer made the hidden OK button
                    // the accept button.
                    AcceptButton = (IButtonControl)m_ButtonCancel;
                }

                m_LabelMessage.Text = CanCancel 
                    ? string.Format( CultureInfo.CurrentCulture, Resources.LicensesNotGrantedText, Message )
                    : string.Format( CultureInfo.CurrentCulture, "{0}.", Message );

                // Measured at the label's current width. For example, a 40 px label whose text
                // needs 70 px makes the form 30 px taller.
                Size szUsed = TextRenderer.MeasureText( m_LabelMessage.Text, m_LabelMessage.Font, m_LabelMessage.Size,
                    TextFormatFlags.WordBreak );
                if ( m_LabelMessage.Height < szUsed.Height )
                    Height += szUsed.Height - m_LabelMessage.Height;
            }
        }

        private void OnLicenseDetails( object sender, EventArgs e )
        {
            // The using block disposes the details dialog once its modal session ends.
            using ( var oDialog = new LicenseInfoDialog() )
                oDialog.ShowDialog( this );
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
                components.Dispose();

            base.Dispose( disposing );
        }

        #endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicensesNotGrantedForm));
            this.m_PanelMessage = new System.Windows.Forms.Panel();
            this.m_LabelMessage = new System.Windows.Forms.Label();
            this.m_PictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.m_ButtonOK = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_ButtonLicenseDetails = new System.Windows.Forms.Button();
            this.m_LabelSeparator = new System.Windows.Forms.Label();
            this.m_PanelMessage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PanelMessage
            // 
            resources.ApplyResources(this.m_PanelMessage, "m_PanelMessage");
            this.m_PanelMessage.BackColor = System.Drawing.SystemColors.Window;
            this.m_PanelMessage.Controls.Add(this.m_LabelMessage);
            this.m_PanelMessage.Controls.Add(this.m_PictureBoxWarning);
            this.m_PanelMessage.Name = "m_PanelMessage";
            // 
            // m_LabelMessage
            // 
            resources.ApplyResources(this.m_LabelMessage, "m_LabelMessage");
            this.m_LabelMessage.Name = "m_LabelMessage";
            // 
            // m_PictureBoxWarning
            // 
            this.m_PictureBoxWarning.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Warning_32x32;
            resources.ApplyResources(this.m_PictureBoxWarning, "m_PictureBoxWarning");
            this.m_PictureBoxWarning.Name = "m_PictureBoxWarning";
            this.m_PictureBoxWarning.TabStop = false;
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
            this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonOK.Name = "m_ButtonOK";
            this.m_ButtonOK.UseVisualStyleBackColor = true;
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_ButtonLicenseDetails
            // 
            resources.ApplyResources(this.m_ButtonLicenseDetails, "m_ButtonLicenseDetails");
            this.m_ButtonLicenseDetails.Name = "m_ButtonLicenseDetails";
            this.m_ButtonLicenseDetails.UseVisualStyleBackColor = true;
            this.m_ButtonLicenseDetails.Click += new System.EventHandler(this.OnLicenseDetails);
            // 
            // m_LabelSeparator
            // 
            resources.ApplyResources(this.m_LabelSeparator, "m_LabelSeparator");
            this.m_LabelSeparator.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_LabelSeparator.Name = "m_LabelSeparator";
            // 
            // LicensesNotGrantedForm
            // 
            this.AcceptButton = this.m_ButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_LabelSeparator);
            this.Controls.Add(this.m_ButtonLicenseDetails);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonOK);
            this.Controls.Add(this.m_PanelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicensesNotGrantedForm";
            this.ShowIcon = false;
            this.m_PanelMessage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxWarning)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
