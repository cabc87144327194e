using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class ExternalProgramParametersForm : Office2007Form
    {
        private IExternalProgramParameters m_ExternalProgramParameters;
        private IContainer components;
        private SeparatorLine separatorLineProgram;
        private Label labelProgram;
        private TextBoxExt textBoxProgram;
        private ButtonAdv buttonBrowseLocation;
        private Label labelArguments;
        private VariableFormulaTextBox variableFormulaTextBoxArguments;
        private SeparatorLine separatorLineExecutionOptions;
        private ExternalProgramSetupControl executionSetupControl;
        private SeparatorLine separatorLineWaitOptions;
        private RadioButtonAdv radioButtonAdvWaitForTermination;
        private RadioButtonAdv radioButtonAdvWaitSpecifiedTime;
        private TextBoxExt textBoxExtWaitTime;
        private Label labelWaitTimeUnit;
        private RadioButtonAdv radioButtonAdvDoNotWaitForTermination;
        private ButtonAdv buttonCancel;
        private ButtonAdv buttonOkay;
        private ErrorProvider errorProvider;
        private ToolTip toolTip;
        private FormBackgroundPanel formBackgroundPanel1;
        private SimpleHelpManagerProvider simpleHelpManagerProvider;

        /// <summary>
        /// Internal constructor needed for Windows Forms Designer
        /// </summary>
        internal ExternalProgramParametersForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public constructor of the class.
        /// </summary>
        /// <param name="externalProgramParameters">The <see cref="IExternalProgramParameters"/> that contains program information.</param>
        /// <param name="injectionCollection">The collection of the injections on which batch process will be run.</param>
        /// <param name="editMode">Indicates whether the object is being edited or added.</param>
        /// <param name="batchMode">Specifies the <see cref="BatchMode"/>.</param>
        public ExternalProgramParametersForm(IExternalProgramParameters externalProgramParameters, IEnumerable<Data.IInjection> injectionCollection, ExportSettingsControl.EditMode editMode, BatchMode batchMode)
            : this()
        {            
            m_ExternalProgramParameters = externalProgramParameters.Clone() as IExternalProgramParameters;

            executionSetupControl.ProgramParameters = m_ExternalProgramParameters;
            textBoxProgram.Text = m_ExternalProgramParameters.Program;
            variableFormulaTextBoxArguments.ReportContext = externalProgramParameters.ExportSettings.ReportDefinition.CurrentReportContext;
            variableFormulaTextBoxArguments.Formula = m_ExternalProgramParameters.Arguments;

            List<ISetup> disabledSetup = new List<ISetup>();

            // when editing existing batch printer record, we don't want to select a different report mode.
            if (editMode == ExportSettingsControl.EditMode.OnlyEdit)
            {
                if (batchMode == BatchMode.OnlineBatch)
                {
                    disabledSetup.Add(m_ExternalProgramParameters.OnlineBatchSetup);
                }
                else if (batchMode == BatchMode.OfflineBatch)
                {
                    disabledSetup.Add(m_ExternalProgramParameters.OfflineBatchSetup);
                }
            }
            executionSetupControl.DisabledSetupCollection = disabledSetup;

            executionSetupControl.DataSource = m_ExternalProgramParameters.SetupCollection.Values;
            executionSetupControl.InjectionList = new List<Chromeleon.Data.IInjection>(injectionCollection);


            executionSetupControl.OptionName = Properties.Resources.ProgramExecutionOptionColumnName;

            labelWaitTimeUnit.Text = ((Common.DataTypes.ITypeNumeric)m_ExternalProgramParameters.WaitTime.ChromeleonType).DefaultUnit;
            textBoxExtWaitTime.Text = m_ExternalProgramParameters.WaitTime.ToString();

            if (m_ExternalProgramParameters.WaitMode == ExternalProgramWaitMode.WaitForProgramTermination)
            {
                this.radioButtonAdvWaitForTermination.Checked = true;
            }
            else if (m_ExternalProgramParameters.WaitMode == ExternalProgramWaitMode.WaitSpecifiedTime)
            {
                this.radioButtonAdvWaitSpecifiedTime.Checked = true;
            }
            else if (m_ExternalProgramParameters.WaitMode == ExternalProgramWaitMode.DoNotWaitForProgramTermination)
            {
                radioButtonAdvDoNotWaitForTermination.Checked = true;
            }

            // update tooltip to display formula result in detail
            UpdateToolTip();
        }

        /// <summary>
        /// The object that was editing/added.
        /// </summary>
        /// <value>It's the same object as the input value of the constructor.</value>
        public IExternalProgramParameters EditingObject
        {
            get { return m_ExternalProgramParameters; }
        }

        /// <summary>
        /// Update the tooltip based on variable formula text input
        /// </summary>
        private void UpdateToolTip()
        {
            string interpretedFormula = m_ExternalProgramParameters.InterpretArguments(m_ExternalProgramParameters.ExportSettings.ReportDefinition.CurrentReportContext);
            variableFormulaTextBoxArguments.SetToolTip(this.toolTip, interpretedFormula);
        }

        /// <summary>
        /// Event handler for the changing of the variable formula textbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFormulaChanged(object sender, EventArgs e)
        {
            // Delete heading and training spaces base on formula input by user
            this.variableFormulaTextBoxArguments.Formula = this.variableFormulaTextBoxArguments.Formula.Trim();

            // Update the Arguments in the IExternalProgramParameters
            m_ExternalProgramParameters.Arguments = this.variableFormulaTextBoxArguments.Formula;

            // Update the tooltip text
            UpdateToolTip();
        }

        /// <summary>
        /// Event handler for the okay button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOkay_Click(object sender, EventArgs e)
        {
            // check the full children validation
            if (ValidateChildren())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Event handler for the cancel button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Event handler for the changing of options for waitting for printer jobs or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCheckChanged(object sender, EventArgs e)
        {
            //Wait fro specified time
            if (this.radioButtonAdvWaitSpecifiedTime.Checked)
            {
                m_ExternalProgramParameters.WaitMode = ExternalProgramWaitMode.WaitSpecifiedTime;
                textBoxExtWaitTime.Enabled = true;
                this.labelWaitTimeUnit.Enabled = true;
            }
            else
            {
                textBoxExtWaitTime.Enabled = false;
                this.labelWaitTimeUnit.Enabled = false;
                if (this.radioButtonAdvWaitForTermination.Checked)
                {
                    m_ExternalProgramParameters.WaitMode = ExternalProgramWaitMode.WaitForProgramTermination;
                }
                else if (this.radioButtonAdvDoNotWaitForTermination.Checked)
                {
                    m_ExternalProgramParameters.WaitMode = ExternalProgramWaitMode.DoNotWaitForProgramTermination;
                }
            }
        }

        /// <summary>
        /// Event Handler for the validated wait time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValidatedWaitTime(object sender, EventArgs e)
        {
            if (sender == textBoxExtWaitTime)
            {
                m_ExternalProgramParameters.WaitTime.Parse(textBoxExtWaitTime.Text, System.Globalization.CultureInfo.CurrentCulture);
                textBoxExtWaitTime.Text = m_ExternalProgramParameters.WaitTime.ToString();
                errorProvider.Clear();
            }
        }

        /// <summary>
        /// Validate the input wait time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValidatingWaitTime(object sender, CancelEventArgs e)
        {
            if (sender == textBoxExtWaitTime)
            {
                var result = m_ExternalProgramParameters.WaitTime.Validate(textBoxExtWaitTime.Text);

                if (!result.Success)
                {
                    errorProvider.SetError(textBoxExtWaitTime, result.Message);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Event handler for the button browsing file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonBrowseLocation_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.FileName = textBoxProgram.Text;
                dialog.Filter = "Program files(*.exe,*.com)|*.exe;*.com|Batch files(*.bat,*.cmd)|*.bat;*.cmd";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxProgram.Text = dialog.FileName;
                    m_ExternalProgramParameters.Program = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Event handler for the Help Button Click.
        /// </summary>
        /// <param name="sender">Object that triggered this event.</param>
        /// <param name="e">An instance of <see cref="CancelEventArgs"/> containing the event data.</param>
        private void OnHelpClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        /// <summary>
        /// Eavent handler after the textbox program validated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProgramValidated(object sender, EventArgs e)
        {
            //Delete heading and training spaces base on formula input by user
            textBoxProgram.Text = textBoxProgram.Text.Trim();
            m_ExternalProgramParameters.Program = textBoxProgram.Text;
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalProgramParametersForm));
            this.separatorLineProgram = new Mivotor.Common.Controls.SeparatorLine();
            this.labelProgram = new System.Windows.Forms.Label();
            this.textBoxProgram = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            this.buttonBrowseLocation = new Syncfusion.Windows.Forms.ButtonAdv();
            this.labelArguments = new System.Windows.Forms.Label();
            this.variableFormulaTextBoxArguments = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.separatorLineExecutionOptions = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLineWaitOptions = new Mivotor.Common.Controls.SeparatorLine();
            this.radioButtonAdvWaitForTermination = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvWaitSpecifiedTime = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.textBoxExtWaitTime = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            this.labelWaitTimeUnit = new System.Windows.Forms.Label();
            this.radioButtonAdvDoNotWaitForTermination = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.executionSetupControl = new ExternalProgramSetupControl();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.textBoxProgram)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvWaitForTermination)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvWaitSpecifiedTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxExtWaitTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvDoNotWaitForTermination)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // separatorLineProgram
            // 
            resources.ApplyResources(this.separatorLineProgram, "separatorLineProgram");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLineProgram, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.separatorLineProgram.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineProgram.Image = null;
            this.separatorLineProgram.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineProgram.Name = "separatorLineProgram";
            this.separatorLineProgram.TabStop = false;
            // 
            // labelProgram
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelProgram, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.labelProgram, "labelProgram");
            this.labelProgram.BackColor = System.Drawing.Color.Transparent;
            this.labelProgram.Name = "labelProgram";
            // 
            // textBoxProgram
            // 
            resources.ApplyResources(this.textBoxProgram, "textBoxProgram");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.textBoxProgram, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.textBoxProgram.BackColor = System.Drawing.SystemColors.Menu;
            this.textBoxProgram.Metrocolor = System.Drawing.Color.Empty;
            this.textBoxProgram.Name = "textBoxProgram";
            this.textBoxProgram.OverflowIndicatorToolTipText = null;
            this.textBoxProgram.Style = Syncfusion.Windows.Forms.Tools.TextBoxExt.theme.Default;
            this.textBoxProgram.Validated += new System.EventHandler(this.OnProgramValidated);
            // 
            // buttonBrowseLocation
            // 
            resources.ApplyResources(this.buttonBrowseLocation, "buttonBrowseLocation");
            this.buttonBrowseLocation.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonBrowseLocation, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonBrowseLocation.Name = "buttonBrowseLocation";
            this.buttonBrowseLocation.UseVisualStyle = true;
            this.buttonBrowseLocation.Click += new System.EventHandler(this.buttonBrowseLocation_Click);
            // 
            // labelArguments
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelArguments, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.labelArguments, "labelArguments");
            this.labelArguments.BackColor = System.Drawing.Color.Transparent;
            this.labelArguments.Name = "labelArguments";
            // 
            // variableFormulaTextBoxArguments
            // 
            resources.ApplyResources(this.variableFormulaTextBoxArguments, "variableFormulaTextBoxArguments");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.variableFormulaTextBoxArguments, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.variableFormulaTextBoxArguments.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBoxArguments.Name = "variableFormulaTextBoxArguments";
            this.variableFormulaTextBoxArguments.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.variableFormulaTextBoxArguments.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Outlook;
            this.variableFormulaTextBoxArguments.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            // 
            // separatorLineExecutionOptions
            // 
            resources.ApplyResources(this.separatorLineExecutionOptions, "separatorLineExecutionOptions");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLineExecutionOptions, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.separatorLineExecutionOptions.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineExecutionOptions.Image = null;
            this.separatorLineExecutionOptions.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineExecutionOptions.Name = "separatorLineExecutionOptions";
            this.separatorLineExecutionOptions.TabStop = false;
            // 
            // separatorLineWaitOptions
            // 
            resources.ApplyResources(this.separatorLineWaitOptions, "separatorLineWaitOptions");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLineWaitOptions, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.separatorLineWaitOptions.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineWaitOptions.Image = null;
            this.separatorLineWaitOptions.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineWaitOptions.Name = "separatorLineWaitOptions";
            this.separatorLineWaitOptions.TabStop = false;
            // 
            // radioButtonAdvWaitForTermination
            // 
            resources.ApplyResources(this.radioButtonAdvWaitForTermination, "radioButtonAdvWaitForTermination");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonAdvWaitForTermination, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.radioButtonAdvWaitForTermination.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonAdvWaitForTermination.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvWaitForTermination.Name = "radioButtonAdvWaitForTermination";
            this.radioButtonAdvWaitForTermination.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.radioButtonAdvWaitForTermination.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvWaitForTermination.ThemesEnabled = false;
            this.radioButtonAdvWaitForTermination.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // radioButtonAdvWaitSpecifiedTime
            // 
            resources.ApplyResources(this.radioButtonAdvWaitSpecifiedTime, "radioButtonAdvWaitSpecifiedTime");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonAdvWaitSpecifiedTime, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.radioButtonAdvWaitSpecifiedTime.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonAdvWaitSpecifiedTime.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvWaitSpecifiedTime.Name = "radioButtonAdvWaitSpecifiedTime";
            this.radioButtonAdvWaitSpecifiedTime.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.radioButtonAdvWaitSpecifiedTime.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvWaitSpecifiedTime.ThemesEnabled = false;
            this.radioButtonAdvWaitSpecifiedTime.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // textBoxExtWaitTime
            // 
            resources.ApplyResources(this.textBoxExtWaitTime, "textBoxExtWaitTime");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.textBoxExtWaitTime, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.textBoxExtWaitTime.Metrocolor = System.Drawing.Color.Empty;
            this.textBoxExtWaitTime.Name = "textBoxExtWaitTime";
            this.textBoxExtWaitTime.OverflowIndicatorToolTipText = null;
            this.textBoxExtWaitTime.Style = Syncfusion.Windows.Forms.Tools.TextBoxExt.theme.Default;
            this.textBoxExtWaitTime.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidatingWaitTime);
            this.textBoxExtWaitTime.Validated += new System.EventHandler(this.OnValidatedWaitTime);
            // 
            // labelWaitTimeUnit
            // 
            resources.ApplyResources(this.labelWaitTimeUnit, "labelWaitTimeUnit");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelWaitTimeUnit, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.labelWaitTimeUnit.BackColor = System.Drawing.Color.Transparent;
            this.labelWaitTimeUnit.Name = "labelWaitTimeUnit";
            // 
            // radioButtonAdvDoNotWaitForTermination
            // 
            resources.ApplyResources(this.radioButtonAdvDoNotWaitForTermination, "radioButtonAdvDoNotWaitForTermination");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.radioButtonAdvDoNotWaitForTermination, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.radioButtonAdvDoNotWaitForTermination.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonAdvDoNotWaitForTermination.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvDoNotWaitForTermination.Name = "radioButtonAdvDoNotWaitForTermination";
            this.radioButtonAdvDoNotWaitForTermination.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.radioButtonAdvDoNotWaitForTermination.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvDoNotWaitForTermination.ThemesEnabled = false;
            this.radioButtonAdvDoNotWaitForTermination.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyle = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOkay
            // 
            resources.ApplyResources(this.buttonOkay, "buttonOkay");
            this.buttonOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonOkay, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.buttonOkay.KeepFocusRectangle = false;
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.UseVisualStyle = false;
            this.buttonOkay.UseVisualStyleBackColor = true;
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 100;
            this.toolTip.AutoPopDelay = 100000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 2000;
            // 
            // formBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.labelProgram);
            this.formBackgroundPanel1.Controls.Add(this.buttonCancel);
            this.formBackgroundPanel1.Controls.Add(this.separatorLineProgram);
            this.formBackgroundPanel1.Controls.Add(this.buttonOkay);
            this.formBackgroundPanel1.Controls.Add(this.radioButtonAdvDoNotWaitForTermination);
            this.formBackgroundPanel1.Controls.Add(this.buttonBrowseLocation);
            this.formBackgroundPanel1.Controls.Add(this.labelWaitTimeUnit);
            this.formBackgroundPanel1.Controls.Add(this.textBoxProgram);
            this.formBackgroundPanel1.Controls.Add(this.textBoxExtWaitTime);
            this.formBackgroundPanel1.Controls.Add(this.variableFormulaTextBoxArguments);
            this.formBackgroundPanel1.Controls.Add(this.radioButtonAdvWaitSpecifiedTime);
            this.formBackgroundPanel1.Controls.Add(this.labelArguments);
            this.formBackgroundPanel1.Controls.Add(this.radioButtonAdvWaitForTermination);
            this.formBackgroundPanel1.Controls.Add(this.executionSetupControl);
            this.formBackgroundPanel1.Controls.Add(this.separatorLineWaitOptions);
            this.formBackgroundPanel1.Controls.Add(this.separatorLineExecutionOptions);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // executionSetupControl
            // 
            resources.ApplyResources(this.executionSetupControl, "executionSetupControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.executionSetupControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.executionSetupControl.DataSource = null;
            this.executionSetupControl.InjectionList = null;
            this.executionSetupControl.Name = "executionSetupControl";
            this.executionSetupControl.OptionName = "Print";
            this.executionSetupControl.ReadOnly = false;
            this.executionSetupControl.TabStop = false;
            // 
            // ExternalProgramParametersForm
            // 
            this.AcceptButton = this.buttonOkay;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_PrintExport_ExternalProgramParameters);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalProgramParametersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.textBoxProgram)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvWaitForTermination)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvWaitSpecifiedTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxExtWaitTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvDoNotWaitForTermination)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
