/*
 * A modal dialog that hosts a PrintSettingsControl and adds a choice between printing the current
 * injection or the current sequence (or the results of an injection query). The public constructor
 * initializes the hosted control, subscribes to its OK and Cancel events, and sets up the
 * print-mode panel for the edit mode it is given. Changing the radio buttons writes PrintMode on
 * EditingObject and shows or hides the electronic report checkbox. The OK and Cancel handlers set
 * DialogResult and close the form, after which the caller can read EditingObject.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	using System;
	using System.Windows.Forms;
    using System.Diagnostics.CodeAnalysis;
    using Mivotor.Chromeleon.Data;
    using Syncfusion.Windows.Forms;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
	using Mivotor.Chromeleon.Help;
	using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using static Mivotor.Common.LogicUtil.Commands.ChangeCommandTargetExtensions;

    /// <summary>
    /// Printer Settings Form.
    /// </summary>

    public class PrintSettingsForm : Office2007Form
	{
        /// <summary>
        /// Set once in the constructor and read in OnCheckChanged, where it keeps the electronic
        /// report checkbox hidden when sequence mode is chosen for an injection query.
        /// </summary>
        private bool m_IsInjectionQuery;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private PrintSettingsControl printSettingsControl1;
        private Mivotor.Common.Controls.SeparatorLine separatorLineApplyTo;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonCurrentInjection;
        private System.Windows.Forms.Label labelSequenceImage;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonCurrentSequence;
        private System.Windows.Forms.Label labelInjectionImage;
        private System.Windows.Forms.Panel panelPrintMode;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

		/// <summary>
		/// Builds the controls and maps Enter and Escape to the hosted control's OK and Cancel
		/// buttons; the public constructor chains through here, so the controls exist before
		/// Initialize is called.
		/// </summary>
		internal PrintSettingsForm()
		{
			this.InitializeComponent();

            this.AcceptButton = this.printSettingsControl1.OkButton;
            this.CancelButton = this.printSettingsControl1.CancelButton;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrintSettingsForm"/> class.
		/// </summary>
		/// <param name="editMode">Determines if print settings or print option is being changed</param>
		/// <param name="printSettingsTarget">The report settings target to save the print settings to</param>
		/// <param name="injCollection">The collection of injections to print</param>
		/// <param name="currentInjection">The current injection for which print settngs is being configured.</param>
		public PrintSettingsForm(PrintSettingsControl.EditMode editMode, IChangeCommandTarget printSettingsTarget,
			BatchReportInjectionCollection injCollection, IInjection currentInjection)
			: this()
		{
			this.printSettingsControl1.Initialize(editMode,printSettingsTarget,injCollection);
			this.printSettingsControl1.OkButtonClicked += this.OnOkButtonClicked;
			this.printSettingsControl1.CancelButtonClicked += this.OnCancelButtonClicked;
			// Initialize and this flag both come before the Checked assignments below, because
			// setting Checked can raise CheckChanged, and that handler reads EditingObject and
			// this flag.
			this.m_IsInjectionQuery = injCollection.InjectionQuery != null;

			if (editMode == PrintSettingsControl.EditMode.EditAndPrint)
			{
				this.panelPrintMode.Visible = true;
				// Through OnCheckChanged, this can switch PrintMode to CurrentInjection and hide
				// the electronic report checkbox.
				this.radioButtonCurrentInjection.Checked = true;
				if (this.m_IsInjectionQuery)
				{
					// For a query, only the label and image of the sequence option change here;
					// the checkbox's enabled state stays at the value set in InitializeComponent.
					this.radioButtonCurrentSequence.Text = Resources.ResultsOfInjectionQuery;
					this.labelSequenceImage.Image = Resources.Query_16x16;
				}
				else
				{
                    bool sequenceExists = false;
					// Only the parent of the first injection is inspected; an empty collection, or
					// a parent that is not an ISequence, leaves sequenceExists false.
					if (injCollection.Count > 0)
					{
						ISequence sequence = injCollection[0].Parent as ISequence;
						if (sequence != null)
						{
                            sequenceExists = true;
						}
                    }

                    // Asks the target for a boolean status by string key; the result is combined
                    // with sequenceExists below.
                    var hasPrintSettingsModificationPrivileges = printSettingsTarget.QueryStatusBoolean("PrintSettingsHasModifyPrintSettingsPrivilege");

                    // Enable the electronic report checkbox only if the printjob is a sequence
                    // and the print settings may be modified.
                    this.printSettingsControl1.EnableCreateElectronicReportCheckbox = sequenceExists & hasPrintSettingsModificationPrivileges;
                }
			}

			else
			{
				// In settings-only mode the mode panel is hidden and the sequence option is
				// preselected, so PrintMode can become CurrentSequence and the checkbox is shown
				// unless this is a query.
				this.Text = Resources.PrintSettings;
				this.panelPrintMode.Visible = false;
				this.radioButtonCurrentSequence.Checked = true;
			}

			// Set the appropriate image for the injection being printed
			if (currentInjection != null)
			{
				// Type.Value is a double, so each enum member is cast for the comparison; a type
				// not listed here, or a null injection, keeps the InjectionUnknown image assigned
				// in InitializeComponent.
				if (currentInjection.Type.Value == (double)InjectionType.Blank)
				{
					this.labelInjectionImage.Image = Resources.InjectionBlank_16x16;
				}
				else if (currentInjection.Type.Value == (double)InjectionType.Matrix)
				{
					this.labelInjectionImage.Image = Resources.InjectionMatrix_16x16;
				}
				else if (currentInjection.Type.Value == (double)InjectionType.Spiked)
				{
					this.labelInjectionImage.Image = Resources.InjectionSpiked_16x16;
				}
				else if (currentInjection.Type.Value == (double)InjectionType.Standard)
				{
					this.labelInjectionImage.Image = Resources.InjectionStandard_16x16;
				}
				else if (currentInjection.Type.Value == (double)InjectionType.Unknown)
				{
					this.labelInjectionImage.Image = Resources.InjectionUnknown_16x16;
				}
				else if (currentInjection.Type.Value == (double)InjectionType.Unspiked)
				{
					this.labelInjectionImage.Image = Resources.InjectionUnspiked_16x16;
				}
				else if (currentInjection.Type.Value == (double)InjectionType.Validation)
				{
					this.labelInjectionImage.Image = Resources.InjectionValidation_16x16;
				}
			}
		}

        /// <summary>
        /// IPrintSettings object bound to this Dialog.
        /// </summary>
        public IPrintSettings EditingObject
        {
            get
            {
                // Returns the hosted control's object; it is meaningful only after the public
                // constructor has called Initialize.
                return this.printSettingsControl1.EditingObject;
            }
        }

        #region Click handlers and helpers
        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            // DialogResult is set before Close so that a caller using ShowDialog receives Cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            // DialogResult is set before Close so that a caller using ShowDialog receives OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnCheckChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler; it acts only on the button that became
            // checked, and only when PrintMode actually differs. For example, clicking the
            // sequence option raises an unchecked event for the injection option, which is
            // ignored, then a checked event for the sequence option, which sets CurrentSequence.
            if (sender == this.radioButtonCurrentInjection)
            {
                if (this.radioButtonCurrentInjection.Checked)
                {
                    if (this.EditingObject.PrintMode != ExecutionMode.CurrentInjection)
                    {
                        this.EditingObject.PrintMode = ExecutionMode.CurrentInjection;
                        this.printSettingsControl1.ShowCreateElectronicReportCheckbox = false;
                    }
                }
            }

            else if (sender == this.radioButtonCurrentSequence)
            {
                if (this.radioButtonCurrentSequence.Checked)
                {
                    if (this.EditingObject.PrintMode != ExecutionMode.CurrentSequence)
                    {
                        this.EditingObject.PrintMode = ExecutionMode.CurrentSequence;
                        // If the printjob is an Injection Query, the electronic report checkbox should not be shown.
                        if (!this.m_IsInjectionQuery)
                        {
                            this.printSettingsControl1.ShowCreateElectronicReportCheckbox = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On Clicking the Injection and sequence images, the respective radio buttons for print options will be checked
        /// </summary>
        /// <param name="sender">image button sender</param>
        /// <param name="e">event arguments</param>
        private void OnPrintModeImageClicked(object sender, EventArgs e)
        {
            // Checking a radio button here routes through OnCheckChanged, so clicking an image has
            // the same effect as clicking its option.
            if (sender == this.labelInjectionImage)
            {
                this.radioButtonCurrentInjection.Checked = true;
            }

            else if (sender == this.labelSequenceImage)
            {
                this.radioButtonCurrentSequence.Checked = true;
            }
        }
        #endregion

        /// <summary>
        /// Displays help on the event of a help request.
        /// </summary>
        private void OnHelpClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel stops the default help handling; the topic is the one associated with
            // this form in InitializeComponent.
            e.Cancel = true;
            this.simpleHelpManagerProvider.Manager.DisplayTopicId(this, this.simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the providers created with it, such as the help
            // manager provider and the background panel.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1122:UseStringEmptyForEmptyStrings", Justification = "Controlled by Forms designer")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSettingsForm));
            this.panel = new System.Windows.Forms.Panel();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.printSettingsControl1 = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsControl();
            this.panelPrintMode = new System.Windows.Forms.Panel();
            this.labelInjectionImage = new System.Windows.Forms.Label();
            this.labelSequenceImage = new System.Windows.Forms.Label();
            this.radioButtonCurrentInjection = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonCurrentSequence = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.separatorLineApplyTo = new Mivotor.Common.Controls.SeparatorLine();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.panelPrintMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentInjection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentSequence)).BeginInit();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panel.BackColor = System.Drawing.Color.Transparent;
            this.panel.Controls.Add(this.formBackgroundPanel1);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // formBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.printSettingsControl1);
            this.formBackgroundPanel1.Controls.Add(this.panelPrintMode);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((int)(((byte)(255)))) | ((int)(((byte)(255)))) << 8 | ((int)(((byte)(255)))) << 16 | ((int)(((byte)(255)))) << 24));
            // 
            // printSettingsControl1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.printSettingsControl1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.printSettingsControl1, "printSettingsControl1");
            this.printSettingsControl1.EnableCreateElectronicReportCheckbox = true;
            this.printSettingsControl1.Name = "printSettingsControl1";
            this.printSettingsControl1.OkayButtonEnabled = true;
            this.printSettingsControl1.ShowCreateElectronicReportCheckbox = true;
            // 
            // panelPrintMode
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelPrintMode, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panelPrintMode.Controls.Add(this.labelInjectionImage);
            this.panelPrintMode.Controls.Add(this.labelSequenceImage);
            this.panelPrintMode.Controls.Add(this.radioButtonCurrentInjection);
            this.panelPrintMode.Controls.Add(this.radioButtonCurrentSequence);
            this.panelPrintMode.Controls.Add(this.separatorLineApplyTo);
            resources.ApplyResources(this.panelPrintMode, "panelPrintMode");
            this.panelPrintMode.Name = "panelPrintMode";
            // 
            // labelInjectionImage
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelInjectionImage, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.labelInjectionImage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionUnknown_16x16;
            resources.ApplyResources(this.labelInjectionImage, "labelInjectionImage");
            this.labelInjectionImage.Name = "labelInjectionImage";
            this.labelInjectionImage.Click += new System.EventHandler(this.OnPrintModeImageClicked);
            // 
            // labelSequenceImage
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelSequenceImage, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.labelSequenceImage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Sequence_16x16;
            resources.ApplyResources(this.labelSequenceImage, "labelSequenceImage");
            this.labelSequenceImage.Name = "labelSequenceImage";
            this.labelSequenceImage.Click += new System.EventHandler(this.OnPrintModeImageClicked);
            // 
            // radioButtonCurrentInjection
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonCurrentInjection, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.radioButtonCurrentInjection, "radioButtonCurrentInjection");
            this.radioButtonCurrentInjection.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonCurrentInjection.Name = "radioButtonCurrentInjection";
            this.radioButtonCurrentInjection.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonCurrentInjection.ThemesEnabled = false;
            this.radioButtonCurrentInjection.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // radioButtonCurrentSequence
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonCurrentSequence, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.radioButtonCurrentSequence, "radioButtonCurrentSequence");
            this.radioButtonCurrentSequence.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonCurrentSequence.Name = "radioButtonCurrentSequence";
            this.radioButtonCurrentSequence.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonCurrentSequence.ThemesEnabled = false;
            this.radioButtonCurrentSequence.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // separatorLineApplyTo
            // 
            resources.ApplyResources(this.separatorLineApplyTo, "separatorLineApplyTo");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLineApplyTo, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.separatorLineApplyTo.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineApplyTo.Image = null;
            this.separatorLineApplyTo.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineApplyTo.Name = "separatorLineApplyTo";
            this.separatorLineApplyTo.TabStop = false;
            // 
            // PrintSettingsForm
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_PrintExport_PrintSettings);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            this.panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.panelPrintMode.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentInjection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentSequence)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
