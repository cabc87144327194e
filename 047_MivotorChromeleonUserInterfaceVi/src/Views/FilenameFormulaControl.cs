/*
 * Lets the user edit the export file-name formula and checks each edit against the export
 * parameters. Initialize loads the stored formula into the box and hooks raw text changes. Typing,
 * FormulaChanged and focus validation all run ValidateFileName, which tries to resolve the full
 * output path. On success the formula is written back to the export parameters, the error mark is
 * cleared and the tooltip preview is rebuilt. On failure the error mark is shown and the stored
 * formula is left as it was. Every handler reads m_ExportParameters, so Initialize has to run
 * before the user can edit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Edits the export file-name formula, flags invalid formulas next to the box, and previews the
    /// resolved name in a tooltip.
    /// </summary>
    public class FilenameFormulaControl : UserControl
    {
        /// <summary>
        /// State shared by all handlers. Its FileNameFormula holds the last formula that resolved.
        /// </summary>
        private IExportParameters m_ExportParameters;
        public FilenameFormulaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The TextChanged handler is subscribed again on each call.
        /// </summary>
        public void Initialize(IExportParameters exportParameters)
        {
            m_ExportParameters = exportParameters;
            variableFormulaTextBox.ReportContext = m_ExportParameters.ExportSettings.ReportDefinition.CurrentReportContext;
            if (m_ExportParameters != null)
            {
                variableFormulaTextBox.Formula = m_ExportParameters.FileNameFormula;
            }

            // Typed text arrives through this handler. FormulaChanged, Validating and Validated
            // are wired to the box in InitializeComponent.
            this.variableFormulaTextBox.FormulaTextBox.TextChanged += OnFormulaTextBoxChanged;

            // The preview is set only when the stored formula already resolves. No error is shown
            // at this point.
            string errorMessage;
            if (ValidateFileName(out errorMessage))
            {
                UpdateToolTip();
            }
        }

        /// <summary>
        /// OnValidated and OnFormulaChanged call this right after they store FileNameFormula.
        /// </summary>
        private void UpdateToolTip()
        {
            string channelName = m_ExportParameters.ExportSettings.ReportDefinition.Environment.Context.ChannelContextData.ChannelName;
            // The name is resolved for the channel of the current report context.
            string filename = m_ExportParameters.InterpretFileName(channelName);
            variableFormulaTextBox.SetToolTip(toolTip, filename);
        }

        /// <summary>
        /// Resolves the full path using the formula currently in the box, not the stored one. Any
        /// exception counts as invalid, and its message is returned.
        /// </summary>
        private bool ValidateFileName(out string errorMessage)
        {
            try
            {
                // The returned path is discarded. Only whether this call throws decides the
                // result.
                BatchReportHelper.InterpretFilePath(
                    m_ExportParameters.ExportSettings.Location,
                    m_ExportParameters.ExportSettings.DirectoryFormula,
                    variableFormulaTextBox.Formula,
                    m_ExportParameters.FileExtension,
                    m_ExportParameters.ExportSettings.ReportDefinition.CurrentReportContext);
                errorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                // The message is later placed into Resources.InvalidFileName and shown by the
                // error provider.
                errorMessage = ex.Message;
                return false;
            }
        }

        private void OnValidating(object sender, CancelEventArgs e)
        {
            string errorMessage;
            if (!ValidateFileName(out errorMessage))
            {
                // Keeps focus in the box until the formula resolves.
                e.Cancel = true;
                // Shows the error icon beside the formula box.
                errorProvider.SetError(variableFormulaTextBox, string.Format(Resources.InvalidFileName, errorMessage));
            }
        }

        private void OnValidated(object sender, EventArgs e)
        {
            // Reached only when OnValidating did not cancel, so the value stored here has passed
            // validation.
            m_ExportParameters.FileNameFormula = variableFormulaTextBox.Formula;
            // Removes any error mark left by OnValidating or OnFormulaChanged.
            errorProvider.Clear();
            UpdateToolTip();
        }

        private void OnFormulaChanged(object sender, EventArgs e)
        {
            string errorMessage;
            // An invalid formula is not stored, so the last valid one stays in the export
            // parameters.
            if (ValidateFileName(out errorMessage))
            {
                // Only a formula that resolves is stored.
                m_ExportParameters.FileNameFormula = variableFormulaTextBox.Formula;
                errorProvider.Clear();
                UpdateToolTip();
            }
            else
            {
                // The tooltip is not refreshed here, so it still shows the name from the last
                // valid formula.
                errorProvider.SetError(variableFormulaTextBox, string.Format(Resources.InvalidFileName, errorMessage));
            }
        }

        private void OnFormulaTextBoxChanged(object sender, EventArgs e)
        {
            // Ordinal comparison with the stored formula skips text that already matches it, while
            // a change in case still counts as a change.
            if (string.CompareOrdinal(variableFormulaTextBox.FormulaTextBox.Text, m_ExportParameters.FileNameFormula) != 0)
            {
                // The typed text is copied into Formula first, because ValidateFileName reads
                // Formula and not the raw text box.
                this.variableFormulaTextBox.Formula = variableFormulaTextBox.FormulaTextBox.Text;
                OnFormulaChanged(sender, e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns toolTip and errorProvider, which InitializeComponent creates with
            // it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilenameFormulaControl));
            this.labelFileNameInfoMessage = new System.Windows.Forms.Label();
            this.variableFormulaTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.separatorLineDestination = new Mivotor.Common.Controls.SeparatorLine();
            this.labelFileNameFormula = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFileNameInfoMessage
            // 
            resources.ApplyResources(this.labelFileNameInfoMessage, "labelFileNameInfoMessage");
            this.labelFileNameInfoMessage.AutoEllipsis = true;
            this.labelFileNameInfoMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelFileNameInfoMessage.ForeColor = System.Drawing.Color.Red;
            this.labelFileNameInfoMessage.Name = "labelFileNameInfoMessage";
            // 
            // variableFormulaTextBox
            // 
            resources.ApplyResources(this.variableFormulaTextBox, "variableFormulaTextBox");
            this.variableFormulaTextBox.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBox.Name = "variableFormulaTextBox";
            this.variableFormulaTextBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.variableFormulaTextBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.variableFormulaTextBox.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            this.variableFormulaTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.variableFormulaTextBox.Validated += new System.EventHandler(this.OnValidated);
            // 
            // separatorLineDestination
            // 
            resources.ApplyResources(this.separatorLineDestination, "separatorLineDestination");
            this.separatorLineDestination.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineDestination.Image = null;
            this.separatorLineDestination.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineDestination.Name = "separatorLineDestination";
            this.separatorLineDestination.TabStop = false;
            // 
            // labelFileNameFormula
            // 
            resources.ApplyResources(this.labelFileNameFormula, "labelFileNameFormula");
            this.labelFileNameFormula.BackColor = System.Drawing.Color.Transparent;
            this.labelFileNameFormula.Name = "labelFileNameFormula";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.labelFileNameInfoMessage);
            this.panel1.Controls.Add(this.variableFormulaTextBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 100;
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 200;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // FilenameFormulaControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.separatorLineDestination);
            this.Controls.Add(this.labelFileNameFormula);
            this.Controls.Add(this.panel1);
            this.Name = "FilenameFormulaControl";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelFileNameInfoMessage;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox variableFormulaTextBox;
        private Mivotor.Common.Controls.SeparatorLine separatorLineDestination;
        private System.Windows.Forms.Label labelFileNameFormula;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Balloon tooltip that previews the resolved file name. It uses short delays and stays up
        /// for ten seconds.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Its ContainerControl is this control, and it marks errors on variableFormulaTextBox.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider;

        #endregion
    }
}
