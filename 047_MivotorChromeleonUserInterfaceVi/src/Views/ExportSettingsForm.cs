/*
 * Wraps an ExportSettingsControl in a dialog and, in edit-and-export mode, adds a panel where the
 * user picks whether the export applies to the current injection or to the current sequence or
 * injection-query results. The public constructor initializes the embedded control and then sets
 * up the panel. Choosing a radio button, or clicking the image label beside it, writes the chosen
 * ExecutionMode into the control's EditingObject. The OK and Cancel buttons come from the embedded
 * control, and their events set DialogResult and close the form, so the caller reads the outcome
 * after the dialog ends.
 */
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BatchMode = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Used for setting export setting infoamtion and executing a batch report
    /// </summary>
    public class ExportSettingsForm : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Initialize and Dispose

        /// <summary>
        /// Builds the designer layout and binds keys. The public constructor chains here so the
        /// child controls exist before it touches them.
        /// </summary>
        internal ExportSettingsForm()
        {
            this.InitializeComponent();
            // Enter and Escape map to the embedded control's own buttons, because the form has
            // none of its own.
            this.AcceptButton = (IButtonControl)this.exportSettingsControl1.OkButton;
            this.CancelButton = (IButtonControl)this.exportSettingsControl1.CancelButton;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportSettingsForm"/> class. This is only used for
        /// exporting reports, not for validation reports.
        /// </summary>
        /// <param name="editMode">The edit mode.</param>
        /// <param name="exportSettingsTarget">The export settings target.</param>
        /// <param name="injectionCollection">The injection collection.</param>
        /// <param name="currentInjection">The current injection.</param>
        /// <param name="batchMode">The batch mode.</param>
        public ExportSettingsForm(ExportSettingsControl.EditMode editMode,
                                  IChangeCommandTarget exportSettingsTarget,
                                  BatchReportInjectionCollection injectionCollection,
                                  Chromeleon.Data.IInjection currentInjection,
                                  BatchMode batchMode)
            : this()
        {
            // This must run before any radio button is checked below. OnCheckChanged reads
            // EditingObject, which is served by this control.
            this.exportSettingsControl1.Initialize(editMode, exportSettingsTarget, injectionCollection, batchMode);
            // The control raises these events instead of closing the form itself. The handlers
            // turn them into a DialogResult.
            this.exportSettingsControl1.OkButtonClicked += this.OnOkButtonClicked;
            this.exportSettingsControl1.CancelButtonClicked += this.OnCancelButtonClicked;

            // A non-null InjectionQuery means the collection comes from a query rather than a
            // sequence. Only the second option's wording and icon change; the ExecutionMode it
            // sets stays CurrentSequence.
            bool isInjectionQueryBased = (injectionCollection.InjectionQuery != null);

            if (editMode == ExportSettingsControl.EditMode.EditAndExport)
            {
                this.panelExportMode.Visible = true;
                // Checking this raises CheckChanged, so OnCheckChanged also sets
                // EditingObject.ExportMode to CurrentInjection as the starting choice.
                this.radioButtonCurrentInjection.Checked = true;

                if (isInjectionQueryBased)
                {
                    this.radioButtonCurrentSequence.Text = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ResultsOfInjectionQuery;
                    this.labelSequenceImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Query_16x16;
                }
            }
            else
            {
                // Passing the panel's own height shrinks the minimum size and the form by the same
                // amount as the space the panel used.
                this.HidePanelExportMode(this.panelExportMode.Height);
            }

            // With no current injection, the label keeps its designer image,
            // InjectionUnknown_16x16.
            if (currentInjection != null)
            {
                //change image for blank injection
                if ((currentInjection.Type.Value == (double)Data.InjectionType.Blank) &&
                    (currentInjection.Type.Value != null))
                {
                    // Type.Value is compared with each InjectionType cast to double. If no branch
                    // matches, the designer default icon stays in place.
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionBlank_16x16;
                }

                //change image for matrix injection
                else if ((currentInjection.Type.Value == (double)Data.InjectionType.Matrix) &&
                         (currentInjection.Type.Value != null))
                {
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionMatrix_16x16;
                }

                //change image for spiked injection
                else if ((currentInjection.Type.Value == (double)Data.InjectionType.Spiked) &&
                         (currentInjection.Type.Value != null))
                {
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionSpiked_16x16;
                }

                //change image for standard injection
                else if ((currentInjection.Type.Value == (double)Data.InjectionType.Standard) &&
                         (currentInjection.Type.Value != null))
                {
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionStandard_16x16;
                }

                //change image for unknown injection
                else if ((currentInjection.Type.Value == (double)Data.InjectionType.Unknown) &&
                         (currentInjection.Type.Value != null))
                {
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionUnknown_16x16;
                }

                //change image for unspiked injection
                else if ((currentInjection.Type.Value == (double)Data.InjectionType.Unspiked) &&
                         (currentInjection.Type.Value != null))
                {
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionUnspiked_16x16;
                }

                //change image for verification injection
                else if ((currentInjection.Type.Value == (double)Data.InjectionType.Validation) &&
                         (currentInjection.Type.Value != null))
                {
                    this.labelInjectionImage.Image = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionValidation_16x16;
                }
            }
        }

        /// <summary>
        /// Hide the export mode panel, select the current sequence mode and then reduce
        /// the minimum size and the height of the dialog.
        /// </summary>
        /// <param name="modifySize">Size of the modify.</param>
        private void HidePanelExportMode(int modifySize)
        {
            // The title is replaced because the export-mode choice is gone and the dialog only
            // edits settings.
            this.Text = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ExportSettings;
            this.panelExportMode.Visible = false;
            // This raises CheckChanged, and OnCheckChanged then sets ExportMode to
            // CurrentSequence. When the panel is hidden, the mode is therefore always
            // sequence-wide.
            this.radioButtonCurrentSequence.Checked = true;
            // For example, with a 300 px minimum height and a 60 px panel, the minimum becomes
            // 240. The minimum is lowered before the height so the smaller height is not clamped
            // back up.
            this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width
                                                     , this.MinimumSize.Height - modifySize);
            // Hiding the panel does not change its Height, so this subtracts the same value that
            // was passed as modifySize.
            this.Height -= this.panelExportMode.Height;
        }

        #region IsolationProtection

        /// <summary>
        /// Gets the editing object.
        /// </summary>
        /// <value>The editing object.</value>
        public IExportSettings EditingObject
        {
            // Reads straight through to the embedded control, so it reflects every edit made in
            // the dialog, including ExportMode changes from the radio buttons.
            get { return this.exportSettingsControl1.EditingObject; }
        }

        #endregion IsolationProtection

        #endregion Initialize and Dispose

        #region IsolationProtection

        #region Event Handlers


        /// <summary>
        /// Called when [cancel button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            // A caller using ShowDialog receives Cancel, which tells it not to run the export.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Called when [okay button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            // A caller using ShowDialog receives OK and can then read EditingObject.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Called when [export mode image clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnExportModeImageClicked(object sender, EventArgs e)
        {
            // Both image labels share this handler and act as larger click targets for the radio
            // button next to them. Any other sender is ignored.
            if (sender == this.labelInjectionImage)
            {
                this.radioButtonCurrentInjection.Checked = true;
            }
            else if (sender == this.labelSequenceImage)
            {
                this.radioButtonCurrentSequence.Checked = true;
            }
        }

        /// <summary>
        /// Called when the mode check changes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCheckChanged(object sender, EventArgs e)
        {
            // Both radio buttons raise CheckChanged, including the one being unchecked. The
            // Checked test lets only the newly selected one write, and the mode comparison skips a
            // write when the value already matches.
            if (sender == this.radioButtonCurrentInjection &&
                this.radioButtonCurrentInjection.Checked &&
                this.EditingObject.ExportMode != ExecutionMode.CurrentInjection)
            {
                this.EditingObject.ExportMode = ExecutionMode.CurrentInjection;
            }
            else if (sender == this.radioButtonCurrentSequence &&
                     this.radioButtonCurrentSequence.Checked &&
                     this.EditingObject.ExportMode != ExecutionMode.CurrentSequence)
            {
                this.EditingObject.ExportMode = ExecutionMode.CurrentSequence;
            }
        }

        private void OnHelpClicked(object sender, CancelEventArgs e)
        {
            // Cancelling stops WinForms from entering its context-help cursor mode. The title-bar
            // button opens the help topic directly.
            e.Cancel = true;
            // The topic is the one associated with this form in InitializeComponent,
            // BatchReport_Settings.
            this.simpleHelpManagerProvider.Manager.DisplayTopicId(this,
                                                                  simpleHelpManagerProvider.GetAssociatedHelpTopic(
                                                                      this));
        }

        #endregion Event Handlers

        #endregion IsolationProtection

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private ExportSettingsControl exportSettingsControl1;
        /// <summary>
        /// Holds both radio buttons, their image labels and the separator. It is shown only in
        /// EditAndExport mode; otherwise it is hidden and its height is taken off the form.
        /// </summary>
        private System.Windows.Forms.Panel panelExportMode;
        private System.Windows.Forms.Label labelInjectionImage;
        private System.Windows.Forms.Label labelSequenceImage;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonCurrentInjection;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonCurrentSequence;
        private Mivotor.Common.Controls.SeparatorLine separatorLineApplyTo;
        /// <summary>
        /// Maps each control to a help topic. Every child is set to None, and only the form itself
        /// has a real topic.
        /// </summary>
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container, which owns the background panel and the help
            // provider that were created with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportSettingsForm));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.exportSettingsControl1 = new ExportSettingsControl();
            this.panelExportMode = new System.Windows.Forms.Panel();
            this.labelInjectionImage = new System.Windows.Forms.Label();
            this.labelSequenceImage = new System.Windows.Forms.Label();
            this.radioButtonCurrentInjection = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonCurrentSequence = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.separatorLineApplyTo = new Mivotor.Common.Controls.SeparatorLine();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.panelExportMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentInjection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentSequence)).BeginInit();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.exportSettingsControl1);
            this.formBackgroundPanel1.Controls.Add(this.panelExportMode);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // exportSettingsControl1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.exportSettingsControl1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.exportSettingsControl1.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.exportSettingsControl1.BackColor = System.Drawing.Color.Transparent;
            this.exportSettingsControl1.CancelButtonVisible = true;
            resources.ApplyResources(this.exportSettingsControl1, "exportSettingsControl1");
            this.exportSettingsControl1.Name = "exportSettingsControl1";
            this.exportSettingsControl1.OkayButtonEnabled = true;
            this.exportSettingsControl1.OkayButtonVisible = true;
            // 
            // panelExportMode
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelExportMode, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panelExportMode.BackColor = System.Drawing.Color.Transparent;
            this.panelExportMode.Controls.Add(this.labelInjectionImage);
            this.panelExportMode.Controls.Add(this.labelSequenceImage);
            this.panelExportMode.Controls.Add(this.radioButtonCurrentInjection);
            this.panelExportMode.Controls.Add(this.radioButtonCurrentSequence);
            this.panelExportMode.Controls.Add(this.separatorLineApplyTo);
            resources.ApplyResources(this.panelExportMode, "panelExportMode");
            this.panelExportMode.Name = "panelExportMode";
            // 
            // labelInjectionImage
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelInjectionImage, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.labelInjectionImage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionUnknown_16x16;
            resources.ApplyResources(this.labelInjectionImage, "labelInjectionImage");
            this.labelInjectionImage.Name = "labelInjectionImage";
            this.labelInjectionImage.Click += new System.EventHandler(this.OnExportModeImageClicked);
            // 
            // labelSequenceImage
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelSequenceImage, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.labelSequenceImage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Sequence_16x16;
            resources.ApplyResources(this.labelSequenceImage, "labelSequenceImage");
            this.labelSequenceImage.Name = "labelSequenceImage";
            this.labelSequenceImage.Click += new System.EventHandler(this.OnExportModeImageClicked);
            // 
            // radioButtonCurrentInjection
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonCurrentInjection, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.radioButtonCurrentInjection, "radioButtonCurrentInjection");
            this.radioButtonCurrentInjection.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonCurrentInjection.Name = "radioButtonCurrentInjection";
            this.radioButtonCurrentInjection.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Optimistic;
            this.radioButtonCurrentInjection.ThemesEnabled = false;
            this.radioButtonCurrentInjection.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // radioButtonCurrentSequence
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonCurrentSequence, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.radioButtonCurrentSequence, "radioButtonCurrentSequence");
            this.radioButtonCurrentSequence.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonCurrentSequence.Name = "radioButtonCurrentSequence";
            this.radioButtonCurrentSequence.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Optimistic;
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
            // ExportSettingsForm
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.BatchReport_Settings);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.panelExportMode.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentInjection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonCurrentSequence)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
