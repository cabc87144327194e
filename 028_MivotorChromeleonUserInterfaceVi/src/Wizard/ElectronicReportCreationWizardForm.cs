/*
 * Hosts an electronic report creation wizard in a dialog. The constructor builds the wizard, puts
 * the instrument URI in its context, docks the wizard control into the background panel, attaches
 * the finish and cancel handlers, and only then reloads the pages. Finishing or cancelling sets
 * DialogResult to OK or Cancel and closes the form, so the caller reads the result together with
 * WizardContext or ElectronicReport. The title-bar help button opens the report wizard help topic.
 * Disposal detaches both handlers before disposing the wizard.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard
{
    using System;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.CommonControls.WizardControl;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Help;

    /// <summary>
    /// Dialog hosting the electronic report creation wizard.
    /// </summary>
    public class ElectronicReportCreationWizardForm : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel1;
        private SimpleHelpManagerProvider simpleHelpManagerProvider;

        /// <summary>
        /// Chains with a null instrument URI, so the context's InstrumentUri stays null.
        /// </summary>
        public ElectronicReportCreationWizardForm(IParentItem parent)
            : this(parent, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ElectronicReportCreationWizardForm class.
        /// </summary>
        public ElectronicReportCreationWizardForm(IParentItem parent, Uri instrumentUri)
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            this.m_Wizard = new ElectronicReportCreationWizard(WizardEnvironment.Console, false, null, parent);

            ElectronicReportCreationWizardContext context = this.m_Wizard.WizardContext;
            // Assigned before ReloadPages runs at the end of the constructor.
            context.InstrumentUri = instrumentUri;

            // Fill docking sizes the wizard control to the whole panel.
            this.simpleBackgroundPanel1.Controls.Add(this.m_Wizard.WizardControl);
            m_Wizard.WizardControl.Dock = DockStyle.Fill;
            m_Wizard.WizardControl.Visible = true;

            // Handlers are attached before the pages are reloaded.
            this.m_Wizard.WizardFinished += this.OnWizard_WizardFinished;
            this.m_Wizard.WizardCanceled += this.OnWizard_WizardCanceled;
            this.m_Wizard.ReloadPages();
        }

        /// <summary>
        /// Reads through to the wizard on every call; the form keeps no copy of the context.
        /// </summary>
        public ElectronicReportCreationWizardContext WizardContext
        {
            get
            {
                return this.m_Wizard.WizardContext;
            }
        }

        public IElectronicReport ElectronicReport
        {
            get
            {
                return this.m_Wizard.ElectronicReport;
            }
        }

        /// <summary>
        /// Wraps the form's Text, which is the caption shown in the title bar.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Called when [wizard_wizard canceled].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnWizard_WizardCanceled(object sender, EventArgs e)
        {
            // Setting DialogResult before Close makes a modal show of the form return Cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Called when [wizard_wizard finished].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnWizard_WizardFinished(object sender, EventArgs e)
        {
            // Setting DialogResult before Close makes a modal show of the form return OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnHelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // suppress the help form here...
            e.Cancel = true;
            // Cancel is set first so the standard help cursor does not appear, and the report
            // wizard topic is shown instead.
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, HelpTopicId.eReportWiz);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // InitializeComponent always creates components, so after construction this branch
            // runs on every disposing call.
            if( disposing && components != null)
            {
                components.Dispose();
                if (m_Wizard != null)
                {
                    // Handlers are detached before the wizard is disposed, so the wizard keeps no
                    // reference back to this form.
                    this.m_Wizard.WizardFinished -= this.OnWizard_WizardFinished;
                    this.m_Wizard.WizardCanceled -= this.OnWizard_WizardCanceled;
                    this.m_Wizard.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Created in the constructor; this form owns it and disposes it.
        /// </summary>
        private ElectronicReportCreationWizard m_Wizard;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectronicReportCreationWizardForm));
            this.simpleBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.SuspendLayout();
            // 
            // simpleBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.simpleBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.simpleBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.simpleBackgroundPanel1, "simpleBackgroundPanel1");
            this.simpleBackgroundPanel1.Name = "simpleBackgroundPanel1";
            this.simpleBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // ElectronicReportCreationWizardForm
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.simpleBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ElectronicReportCreationWizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
