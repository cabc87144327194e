/*
 * Base user control for wizard steps: when placed inside a WizardControlPage, it fills that page,
 * pushes its Title, Description and Next-enabled state onto it, and remembers the page. Subclasses
 * override Title and Description and set NextEnabled. A NextEnabled value set before the control
 * is parented is stored and applied when it attaches; after that, each set is forwarded straight
 * to the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class WizardControlBase : UserControl
    {
        private WizardControlPage m_WizardPage;
        private IContainer components;

        /// <summary>
        /// Next starts enabled; the value is kept here so it holds until a page is attached.
        /// </summary>
        private bool m_NextEnabled = true;

        protected WizardControlBase()
        {
            this.InitializeComponent();
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);

            // Any other parent, or removal to null, leaves m_WizardPage pointing at the last page.
            if (this.Parent is WizardControlPage)
            {
                WizardControlPage wizardPage = (WizardControlPage)this.Parent;
                wizardPage.Title = Title;
                wizardPage.Description = Description;
                this.Dock = DockStyle.Fill;
                wizardPage.NextEnabled = m_NextEnabled;

                m_WizardPage = wizardPage;
            }
        }

        public virtual string Title
        {
            get { return "Title"; }
        }

        public virtual string Description
        {
            get { return "Description"; }
        }

        protected WizardControlPage WizardPage
        {
            get { return m_WizardPage; }
        }

        protected bool NextEnabled
        {
            get
            {
                return m_NextEnabled;
            }
            set
            {
                m_NextEnabled = value;
                // Null before attachment; the stored value is applied later in OnParentChanged.
                if (m_WizardPage != null)
                {
                    m_WizardPage.NextEnabled = value;
                }
            }
        }

        // Clean up any resources being used.
        protected override void Dispose( bool disposing )
        {
            if (disposing && ( components != null ))
            {
                  components.Dispose();
            }
            base.Dispose( disposing );
        }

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
    }
}
