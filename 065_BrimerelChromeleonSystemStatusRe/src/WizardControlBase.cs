using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    /// <summary>
    /// The base class for the User Controls of the wizard for the system status, providing
    /// access to the  PageWizardControlPage.
    /// </summary>
    public class WizardControlBase : UserControl
    {
        /// <summary>
        /// Defaults to true, so Next stays enabled unless a subclass turns it off.
        /// </summary>
        private bool m_NextEnabled = true;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage m_WizardPage;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// constructor
        /// </summary>
        protected WizardControlBase() : base()
        {
            InitializeComponent();
        }
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Only a WizardControlPage parent is picked up. For any other parent the page is left
            // untouched.
            Syncfusion.Windows.Forms.Tools.WizardControlPage Page = this.Parent as Syncfusion.Windows.Forms.Tools.WizardControlPage;
            if (Page != null)
            {
                // Title and Description are read once, when the control is placed on the page, so
                // a subclass override takes effect but later changes are not pushed.
                Page.Title = Title;
                Page.Description = Description;
                // Docking fills the page so the derived control takes its whole client area.
                this.Dock = DockStyle.Fill;
                Page.NextEnabled = m_NextEnabled;
                m_WizardPage = Page;
            }
        }
        /// <summary>
        /// Title.
        /// This property should be overridden to provide the title for the dialog.
        /// </summary>
        public virtual String Title
        {
            get { return "Title"; }
        }

        /// <summary>
        /// Description.
        /// This property should be overridden to provide the description for the dialog.
        /// </summary>
        public virtual String Description
        {
            get { return "Description"; }
        }

        /// <summary>
        /// WizardPage.
        /// Provides access to the WizardPage for setting the parameters for inheriting
        /// classes.
        /// </summary>
        protected Syncfusion.Windows.Forms.Tools.WizardControlPage WizardPage
        {
            get { return m_WizardPage; }
        }

        /// <summary>
        /// NextEnabled.
        /// Flag to specify whether the next page button should be enabled in the wizard.
        /// </summary>
        protected bool NextEnabled
        {
            get { return m_NextEnabled; }
            set
            {
                m_NextEnabled = value;
                // Before the control sits on a wizard page, only the field is updated, and
                // OnParentChanged applies it once a page becomes the parent.
                if (m_WizardPage != null)
                {
                    m_WizardPage.NextEnabled = value;
                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardControlBase));
            this.SuspendLayout();
            // 
            // WizardControlBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "WizardControlBase";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
