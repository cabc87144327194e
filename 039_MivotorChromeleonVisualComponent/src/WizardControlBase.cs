using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace Mivotor.Chromeleon.VisualComponents
{
    //
    // Summary:
    //     This class represents a wizard control's base and allows for a customizable wizard page. The
    //     Parent of this user control should be Syncfusion.Windows.Forms.Tools.WizardControlPage.
    public class WizardControlBase : UserControl
    {
        //
        // Summary:
        //     Gets or sets a flag which indicates if the "Next" button should be enabled
        private bool m_NextEnabled = true;

        //
        // Summary:
        //     Stores the instance of this class' Parent if it is of type Syncfusion.Windows.Forms.Tools.WizardControlPage.
        private Syncfusion.Windows.Forms.Tools.WizardControlPage m_WizardPage;

        //
        // Summary:
        //     Required designer variable.
        private System.ComponentModel.IContainer components;

        //
        // Summary:
        //     Basic constructor
        protected WizardControlBase()
        {
            InitializeComponent();
        }

        //
        // Summary:
        //     Called when the parent of this user control is changed.
        //
        // Parameters:
        //   e:
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // With any other parent, nothing below is applied.
            Syncfusion.Windows.Forms.Tools.WizardControlPage wizardControlPage = Parent as Syncfusion.Windows.Forms.Tools.WizardControlPage;
            if (wizardControlPage != null)
            {
                wizardControlPage.Title = Title;
                // Title and Description are read only here, when the parent changes, so later
                // changes to an override's value do not reach the page.
                wizardControlPage.Description = Description;
                base.Dock = DockStyle.Fill;
                // Pushes the stored flag, so a NextEnabled value set before the control was placed
                // on a page still takes effect.
                wizardControlPage.NextEnabled = m_NextEnabled;
                m_WizardPage = wizardControlPage;
            }
        }

        //
        // Summary:
        //     Title of the wizard page.
        public virtual string Title
        {
            get
            {
                // Placeholder text shown when a derived page does not override Title.
                return "Title";
            }
        }

        //
        // Summary:
        //     Description of the wizard page.
        public virtual string Description
        {
            get
            {
                return "Description";
            }
        }

        //
        // Summary:
        //     Gets the instance of this class' Parent if it is of type Syncfusion.Windows.Forms.Tools.WizardControlPage
        protected Syncfusion.Windows.Forms.Tools.WizardControlPage WizardPage
        {
            get
            {
                return m_WizardPage;
            }
        }

        //
        // Summary:
        //     Gets or sets a flag which indicates if the "Next" button should be enabled
        protected bool NextEnabled
        {
            get
            {
                return m_NextEnabled;
            }
            set
            {
                // The value is kept even with no wizard page yet, so it can be applied once the
                // control is attached.
                m_NextEnabled = value;
                // m_WizardPage is null until the control has had a wizard page as its parent.
                if (m_WizardPage != null)
                {
                    m_WizardPage.NextEnabled = value;
                }
            }
        }

        //
        // Summary:
        //     Clean up any resources being used.
        //
        // Parameters:
        //   disposing:
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //
        // Summary:
        //     Required method for Designer support - do not modify the contents of this method
        //     with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardControlBase));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Name = "WizardControlBase";
            ResumeLayout(false);
        }
    }
}
