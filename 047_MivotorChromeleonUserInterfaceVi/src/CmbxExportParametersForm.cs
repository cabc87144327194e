/*
 * A dialog that edits a cloned copy of CMBX export parameters. The constructor fills the filename
 * formula control, the injection-condition control, two check boxes and a comment formula box from
 * the clone. Check boxes write straight back to the clone. Comment edits are checked by
 * interpreting the formula: a valid one is stored and its result shown as a tooltip, and an
 * invalid one raises an error icon. OK closes only when child validation passes, and callers read
 * the edited copy through EditingObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    internal class CmbxExportParametersForm : Office2007Form
    {
        /// <summary>
        /// Every edit goes to this clone rather than to the object passed in; callers get it back
        /// through EditingObject.
        /// </summary>
        private readonly ICmbxExportParameters m_CmbxExportParameters;

        /// <summary>
        /// Builds the controls; the public constructor chains here so every control exists before
        /// it is filled.
        /// </summary>
        private CmbxExportParametersForm()
        {
            InitializeComponent();
        }

        public CmbxExportParametersForm(ICmbxExportParameters cmbxParameters, IEnumerable<IInjection> injectionCollection) : this()
        {
            // Cloning means Cancel leaves the caller's parameters exactly as they were.
            m_CmbxExportParameters = cmbxParameters.Clone() as ICmbxExportParameters;

            // An existing list is reused as is; any other sequence is copied once into a new List
            // so the setup control gets an indexable collection.
            IList<IInjection> copyInjCollection = injectionCollection as IList<IInjection> ?? new List<IInjection>(injectionCollection);
            filenameFormulaControl.Initialize(m_CmbxExportParameters);
            selectInjCondControl.InitializeSetupControl(m_CmbxExportParameters.SheetSetupCollection, copyInjCollection);
            // Setting Checked can fire CheckedChanged, which writes the same value back to the
            // clone; the designer default for both boxes is true.
            checkBox3DFields.Checked = m_CmbxExportParameters.Export3DData;
            checkBoxVersions.Checked = m_CmbxExportParameters.ExportVersions;

            variableFormulaTextBoxComment.ReportContext = m_CmbxExportParameters.ExportSettings.ReportDefinition.CurrentReportContext;
            variableFormulaTextBoxComment.Formula = m_CmbxExportParameters.Comment;
            // Attached only after the stored comment is assigned, so loading it does not pass
            // through the change handler.
            variableFormulaTextBoxComment.FormulaTextBox.TextChanged += OnVariableFormulaTextBoxCommentChanged;

            string errorMessage;
            // A stored comment that fails to interpret gets no tooltip here, and no error icon is
            // raised until the user edits it.
            if (ValidateComment(out errorMessage))
            {
                UpdateCommentToolTip();
            }
            // Cleared after setup, because the check box assignments above may have written to the
            // clone through their handlers.
            m_CmbxExportParameters.IsModified = false;
        }

        private void UpdateCommentToolTip()
        {
            // InterpretComment can throw, so this is called only after ValidateComment has
            // succeeded.
            string comment = m_CmbxExportParameters.InterpretComment(variableFormulaTextBoxComment.ReportContext);
            variableFormulaTextBoxComment.SetToolTip(toolTipComment, comment);
        }

        /// <summary>
        /// Returns true when InterpretComment on the clone succeeds against the text box's report
        /// context; any exception becomes false plus its message, so nothing escapes.
        /// </summary>
        private bool ValidateComment(out string errorMessage)
        {
            try
            {
                m_CmbxExportParameters.InterpretComment(variableFormulaTextBoxComment.ReportContext);
                errorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Gets the editing object.
        /// </summary>
        /// <value>The editing object.</value>
        public ICmbxExportParameters EditingObject
        {
            get
            {
                return m_CmbxExportParameters;
            }
        }

        private void ButtonAdvOkClick(object sender, EventArgs e)
        {
            // With AutoValidate set to EnableAllowFocusChange, any child whose Validating handler
            // cancels keeps the dialog open.
            if (this.ValidateChildren())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void ButtonAdvCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnHelpClicked(object sender, CancelEventArgs e)
        {
            // Cancelling stops the default help mode; the form's associated topic is opened
            // directly instead.
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));

        }

        private void CheckBox3DFieldsCheckedChanged(object sender, EventArgs e)
        {
            m_CmbxExportParameters.Export3DData = checkBox3DFields.Checked;
        }

        private void CheckBoxVersionsCheckedChanged(object sender, EventArgs e)
        {
            m_CmbxExportParameters.ExportVersions = checkBoxVersions.Checked;
        }

        private void OnVariableFormulaTextBoxCommentChanged(object sender, EventArgs e)
        {
            // Ordinal comparison with the stored comment means unchanged text causes no
            // re-validation or Formula update.
            if (string.CompareOrdinal(variableFormulaTextBoxComment.FormulaTextBox.Text, m_CmbxExportParameters.Comment) != 0)
            {
                variableFormulaTextBoxComment.Formula = variableFormulaTextBoxComment.FormulaTextBox.Text;
                OnCommentFormulaChanged(sender, e);
            }
        }

        private void OnCommentFormulaChanged(object sender, EventArgs e)
        {
            string errorMessage;
            if (ValidateComment(out errorMessage))
            {
                m_CmbxExportParameters.Comment = variableFormulaTextBoxComment.Formula;
                errorProvider.Clear();
                UpdateCommentToolTip();
            }
            else
            {
                // The stored Comment keeps its last valid value while the error icon is shown.
                errorProvider.SetError(variableFormulaTextBoxComment, string.Format("{0} {1}", "invalid formula in comment", errorMessage));
            }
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CmbxExportParametersForm));
            this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.formBackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.checkBoxVersions = new System.Windows.Forms.CheckBox();
            this.variableFormulaTextBoxComment = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.labelComment = new System.Windows.Forms.Label();
            this.separatorLineOptions = new Mivotor.Common.Controls.SeparatorLine();
            this.checkBox3DFields = new System.Windows.Forms.CheckBox();
            this.selectInjCondControl = new SelectInjCondControl();
            this.filenameFormulaControl = new FilenameFormulaControl();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTipComment = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).BeginInit();
            this.formBackgroundPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonAdvCancel
            // 
            resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
            this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAdvCancel.Name = "buttonAdvCancel";
            this.buttonAdvCancel.Click += new System.EventHandler(this.ButtonAdvCancelClick);
            // 
            // buttonAdvOk
            // 
            resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
            this.buttonAdvOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvOk, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonAdvOk.Name = "buttonAdvOk";
            this.buttonAdvOk.Click += new System.EventHandler(this.ButtonAdvOkClick);
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 100;
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 2000;
            // 
            // formBackgroundPanel
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel.Controls.Add(this.checkBoxVersions);
            this.formBackgroundPanel.Controls.Add(this.variableFormulaTextBoxComment);
            this.formBackgroundPanel.Controls.Add(this.labelComment);
            this.formBackgroundPanel.Controls.Add(this.separatorLineOptions);
            this.formBackgroundPanel.Controls.Add(this.checkBox3DFields);
            this.formBackgroundPanel.Controls.Add(this.selectInjCondControl);
            this.formBackgroundPanel.Controls.Add(this.buttonAdvCancel);
            this.formBackgroundPanel.Controls.Add(this.buttonAdvOk);
            this.formBackgroundPanel.Controls.Add(this.filenameFormulaControl);
            resources.ApplyResources(this.formBackgroundPanel, "formBackgroundPanel");
            this.formBackgroundPanel.Name = "formBackgroundPanel";
            this.formBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // checkBoxVersions
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.checkBoxVersions, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.checkBoxVersions, "checkBoxVersions");
            this.checkBoxVersions.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxVersions.Checked = true;
            this.checkBoxVersions.Name = "checkBoxVersions";
            this.checkBoxVersions.UseVisualStyleBackColor = false;
            this.checkBoxVersions.CheckedChanged += new System.EventHandler(this.CheckBoxVersionsCheckedChanged);
            // 
            // variableFormulaTextBoxComment
            // 
            resources.ApplyResources(this.variableFormulaTextBoxComment, "variableFormulaTextBoxComment");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.variableFormulaTextBoxComment, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.variableFormulaTextBoxComment.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBoxComment.Name = "variableFormulaTextBoxComment";
            this.variableFormulaTextBoxComment.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.variableFormulaTextBoxComment.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // labelComment
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelComment, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.Name = "labelComment";
            // 
            // separatorLineOptions
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLineOptions, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.separatorLineOptions.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineOptions.Image = null;
            this.separatorLineOptions.LineColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(this.separatorLineOptions, "separatorLineOptions");
            this.separatorLineOptions.Name = "separatorLineOptions";
            this.separatorLineOptions.TabStop = false;
            // 
            // checkBox3DFields
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.checkBox3DFields, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.checkBox3DFields, "checkBox3DFields");
            this.checkBox3DFields.BackColor = System.Drawing.Color.Transparent;
            this.checkBox3DFields.Checked = true;
            this.checkBox3DFields.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3DFields.Name = "checkBox3DFields";
            this.checkBox3DFields.UseVisualStyleBackColor = false;
            this.checkBox3DFields.CheckedChanged += new System.EventHandler(this.CheckBox3DFieldsCheckedChanged);
            // 
            // selectInjCondControl
            // 
            resources.ApplyResources(this.selectInjCondControl, "selectInjCondControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.selectInjCondControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.selectInjCondControl.BackColor = System.Drawing.Color.Transparent;
            this.selectInjCondControl.Injections = null;
            this.selectInjCondControl.Name = "selectInjCondControl";
            // 
            // filenameFormulaControl
            // 
            resources.ApplyResources(this.filenameFormulaControl, "filenameFormulaControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.filenameFormulaControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.filenameFormulaControl.BackColor = System.Drawing.Color.Transparent;
            this.filenameFormulaControl.Name = "filenameFormulaControl";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // toolTipComment
            // 
            this.toolTipComment.AutomaticDelay = 100;
            this.toolTipComment.AutoPopDelay = 10000;
            this.toolTipComment.InitialDelay = 100;
            this.toolTipComment.IsBalloon = true;
            this.toolTipComment.ReshowDelay = 2000;
            // 
            // CmbxExportParametersForm
            // 
            this.AcceptButton = this.buttonAdvOk;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_PrintExport_CMBXExportParameters);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.buttonAdvCancel;
            this.Controls.Add(this.formBackgroundPanel);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CmbxExportParametersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).EndInit();
            this.formBackgroundPanel.ResumeLayout(false);
            this.formBackgroundPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
        private System.Windows.Forms.ToolTip toolTip;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private FilenameFormulaControl filenameFormulaControl;
        private SelectInjCondControl selectInjCondControl;
        private System.Windows.Forms.CheckBox checkBox3DFields;
        private Mivotor.Common.Controls.SeparatorLine separatorLineOptions;
        private System.Windows.Forms.Label labelComment;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox variableFormulaTextBoxComment;
        /// <summary>
        /// Shows the interpreted comment; its text is set only by UpdateCommentToolTip.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTipComment;
        private System.Windows.Forms.CheckBox checkBoxVersions;
    }
}
