/*
 * A dialog that edits a clone of text raw data export parameters through a channel selection
 * control and a file name formula control. The constructor clones the input, hands the clone to
 * both controls, then clears IsModified. Only user edits afterwards mark the clone as changed, and
 * the caller reads the result from EditingObject. OK closes with DialogResult.OK only when all
 * child controls validate; Cancel closes without validation.
 */
using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class TextRawDataExportParametersForm : Syncfusion.Windows.Forms.Office2007Form
    {
        private readonly ITextRawDataExportParameters m_TextRawDataParameters;

        /// <summary>
        /// Private, so callers must go through the constructor that supplies parameters.
        /// </summary>
        private TextRawDataExportParametersForm()
            : base()
        {
            InitializeComponent();
        }

        public TextRawDataExportParametersForm(ITextRawDataExportParameters rawDataParameters)
            : this()
        {
            // The form works on a copy, so the caller's object is not written here.
            m_TextRawDataParameters = rawDataParameters.Clone() as ITextRawDataExportParameters;
            this.selectChannelsControl.Initialize(m_TextRawDataParameters);
            this.filenameFormulaControl.Initialize(m_TextRawDataParameters);
            // Cleared after both Initialize calls, so setup by the controls does not count as a
            // modification.
            m_TextRawDataParameters.IsModified = false;
        }

        public ITextRawDataExportParameters EditingObject
        {
            get { return m_TextRawDataParameters; }
        }

       #region Event Handlers
        private void ButtonAdvOkClick(object sender, EventArgs e)
        {
            // On failure the form stays open; with EnableAllowFocusChange, invalid fields do not
            // trap focus and are checked only here.
            if (ValidateChildren())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void ButtonAdvCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnHelpClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true; //Otherwise help gets opened twice.
            this.simpleHelpManagerProvider.Manager.DisplayTopicId(this, this.simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
        private System.Windows.Forms.ToolTip toolTip;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private SelectChannelsControl selectChannelsControl;
        private FilenameFormulaControl filenameFormulaControl;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextRawDataExportParametersForm));
            this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.selectChannelsControl = new SelectChannelsControl();
            this.filenameFormulaControl = new FilenameFormulaControl();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
            this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAdvCancel.Name = "buttonAdvCancel";
            this.buttonAdvCancel.Click += new System.EventHandler(this.ButtonAdvCancelClick);

            resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
            this.buttonAdvOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvOk, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonAdvOk.Name = "buttonAdvOk";
            this.buttonAdvOk.Click += new System.EventHandler(this.ButtonAdvOkClick);

            this.toolTip.AutomaticDelay = 100;
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 2000;

            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvCancel);
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvOk);
            this.formBackgroundPanel1.Controls.Add(this.selectChannelsControl);
            this.formBackgroundPanel1.Controls.Add(this.filenameFormulaControl);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));

            this.errorProvider.ContainerControl = this;

            resources.ApplyResources(this.selectChannelsControl, "selectChannelsControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.selectChannelsControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.selectChannelsControl.BackColor = System.Drawing.Color.Transparent;
            this.selectChannelsControl.Name = "selectChannelsControl";

            resources.ApplyResources(this.filenameFormulaControl, "filenameFormulaControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.filenameFormulaControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.filenameFormulaControl.BackColor = System.Drawing.Color.Transparent;
            this.filenameFormulaControl.Name = "filenameFormulaControl";

            this.AcceptButton = this.buttonAdvOk;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_PrintExport_TextExportParameters_Raw);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.buttonAdvCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextRawDataExportParametersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
