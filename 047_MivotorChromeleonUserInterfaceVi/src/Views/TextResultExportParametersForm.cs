/*
 * Shows a modal dialog for editing text result export parameters. The public constructor builds
 * the designer controls, then gives the embedded control a clone of the caller's parameters and
 * the injections. OK closes the dialog only when child validation passes, and the caller then
 * reads EditingObject. The help button opens the form's registered help topic.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class TextResultExportParametersForm : Syncfusion.Windows.Forms.Office2007Form
    {
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
        private ResultExportParametersControl resultExportParametersControl;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;

        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        /// <summary>
        /// Only builds the designer controls; the public constructor chains here so the control
        /// exists before it is initialized.
        /// </summary>
        private TextResultExportParametersForm()
        {
            InitializeComponent();
        }

        public TextResultExportParametersForm(
            IResultExportParameters resultExportParameters,
            IEnumerable<IInjection> injectionCollection) : this()
        {
            // The control gets the Clone() result, not the caller's object; the as cast yields
            // null if the clone is not an IResultExportParameters.
            resultExportParametersControl.Initialize(resultExportParameters.Clone() as IResultExportParameters,
                injectionCollection);
        }

        public IResultExportParameters EditingObject => resultExportParametersControl.EditingObject;

        private void buttonAdvOk_Click(object sender, System.EventArgs e)
        {
            // If any child's validation fails, the dialog stays open and DialogResult is left
            // unchanged.
            if (ValidateChildren())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void buttonAdvCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnHelpClicked(object sender, CancelEventArgs e)
        {
            // Cancelling the event stops the standard help-cursor mode, so the topic registered
            // for this form is shown instead.
            e.Cancel = true;

            simpleHelpManagerProvider.Manager.DisplayTopicId(
                this,
                simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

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

        #region Windows Form Designer generated code

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextResultExportParametersForm));
            this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            resultExportParametersControl = new ResultExportParametersControl();
            simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAdvOk
            // 
            resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
            this.buttonAdvOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            simpleHelpManagerProvider.SetAssociatedHelpTopic(buttonAdvOk, global::Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonAdvOk.Name = "buttonAdvOk";
            this.buttonAdvOk.Click += new System.EventHandler(this.buttonAdvOk_Click);
            // 
            // buttonAdvCancel
            // 
            resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
            this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            simpleHelpManagerProvider.SetAssociatedHelpTopic(buttonAdvCancel, global::Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAdvCancel.Name = "buttonAdvCancel";
            this.buttonAdvCancel.Click += new System.EventHandler(this.buttonAdvCancel_Click);
            // 
            // formBackgroundPanel1
            // 
            simpleHelpManagerProvider.SetAssociatedHelpTopic(formBackgroundPanel1, global::Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.resultExportParametersControl);
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvCancel);
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvOk);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Gray;
            // 
            // resultExportParametersControl
            // 
            resources.ApplyResources(this.resultExportParametersControl, "resultExportParametersControl");
            simpleHelpManagerProvider.SetAssociatedHelpTopic(resultExportParametersControl, global::Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.resultExportParametersControl.BackColor = System.Drawing.Color.Transparent;
            this.resultExportParametersControl.Name = "resultExportParametersControl";
            // 
            // TextResultExportParametersForm
            // 
            this.AcceptButton = this.buttonAdvOk;
            simpleHelpManagerProvider.SetAssociatedHelpTopic(this, global::Mivotor.Chromeleon.Help.HelpTopicId.RepDes_PrintExport_TextExportParameters_Results);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.buttonAdvCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextResultExportParametersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += OnHelpClicked;
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
