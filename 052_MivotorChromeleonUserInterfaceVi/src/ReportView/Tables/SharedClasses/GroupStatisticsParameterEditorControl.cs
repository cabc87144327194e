/*
 * Edits a GroupStatisticsParameters object through a choice between a column number and a formula.
 * FillControls copies the parameters into the controls and sets which inputs are enabled.
 * GetValues writes the controls back and stores the choice in UsedValue as the text ColumnNumber
 * or Formula. The radio button, editor button and dialog handlers keep the enabled states in step
 * and call OnParameterChanged after each edit. The formula dialog gets a context with its table
 * variable removed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class GroupStatisticsParameterEditorControl : BaseParameterEditorControl
    {
        public GroupStatisticsParameterEditorControl()
        {
            // InitializeComponent runs first so that the child controls exist before
            // AttachEventHandlerToControls is called.
            this.InitializeComponent();
            this.AttachEventHandlerToControls();
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            // Any container that is not a GroupStatisticsParameters makes this cast throw.
            GroupStatisticsParameters statisticsParameters = (GroupStatisticsParameters)parameters;
            statisticsParameters.ColumnNumber = (int)this.m_ColumnNumericUpDown.Value;
            statisticsParameters.Formula = this.m_FormulaTextBox.Text;
            // Only the column radio button decides the mode. If it is unchecked, the formula is
            // stored as the used value, whatever the formula radio button shows.
            statisticsParameters.UsedValue = m_UseColumnRadioButton.Checked ? "ColumnNumber" : "Formula";
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            GroupStatisticsParameters statisticsParameters = (GroupStatisticsParameters)parameters;
            // Any UsedValue other than exactly Formula, null included, selects column mode, so the
            // two radio buttons always end up in opposite states here.
            bool useFormulaChecked = @"Formula".Equals(statisticsParameters.UsedValue);
            bool columnNumberChecked = !useFormulaChecked;

            this.m_ColumnNumericUpDown.Enabled = columnNumberChecked;
            this.m_ColumnNumericUpDown.Value = statisticsParameters.ColumnNumber;

            this.m_FormulaTextBox.Enabled = useFormulaChecked;
            this.m_FormulaTextBox.Text = statisticsParameters.Formula;
            // In formula mode the text box stays enabled but is read-only when formula
            // customization is not allowed, so typing is blocked. The editor dialog gets the same
            // flag.
            this.m_FormulaTextBox.ReadOnly = !this.AllowFormulaCustomization;
            this.m_OpenFormulaEditorButton.Enabled = useFormulaChecked;

            this.m_UseColumnRadioButton.Checked = columnNumberChecked;
            this.m_UseFormulaRadioButton.Checked = useFormulaChecked;
        }

        private void m_UseFormulaRadioButton_CheckChanged(object sender, EventArgs e)
        {
            // The enabled states follow this button alone. The numeric box is enabled only when
            // the formula is not chosen, and the formula box and editor button only when it is.
            bool useFormulaChecked = this.m_UseFormulaRadioButton.Checked;
            this.m_ColumnNumericUpDown.Enabled = !useFormulaChecked;
            this.m_FormulaTextBox.Enabled = useFormulaChecked;
            this.m_OpenFormulaEditorButton.Enabled = useFormulaChecked;
            this.OnParameterChanged();
        }

        private void m_UseColumnRadioButton_CheckChanged(object sender, EventArgs e)
        {
            // Only raises the change notification, because enabling and disabling the inputs is
            // left to the formula radio button handler.
            this.OnParameterChanged();
        }

        /// <summary>
        /// Wraps a report context so that its description lists every variable except the one whose
        /// Id is table. Default and named value lookups still go unchanged to the wrapped context.
        /// </summary>
        private class ContextWithoutTable : IReportObject
        {
            private readonly IReportObject m_WrappedContext;
            private readonly ReportObjectDescription m_Description;

            public ContextWithoutTable(IReportObject context)
            {
                m_WrappedContext = context;
                m_Description = new ReportObjectDescription();

                foreach (IReportVariableDescription variableDescription in context.Description.Variables)
                {
                    // The filtered variable list is built once, here, from the wrapped context's
                    // description at construction.
                    if (!variableDescription.Id.Equals(@"table"))
                    {
                        m_Description.AddVariableDescription(variableDescription);
                    }
                }
            }

            public IReportObjectDescription Description
            {
                get { return m_Description; }
            }

            public ReportValue GetDefaultValue()
            {
                return m_WrappedContext.GetDefaultValue();
            }

            public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
            {
                return m_WrappedContext.GetValue(identifier, arguments);
            }
        }

        private void m_OpenFormulaEditorButton_Click(object sender, EventArgs e)
        {
            // The dialog is disposed when this block ends, whether or not it was confirmed.
            using (var editorDialog = new ReducedFormulaEditorDialog(null, null))
            {
                editorDialog.Editor.ParserLocalization = ReportFormula.InvariantParserLocalization;
                // The formula text is handed over as invariant text and parsed with the invariant
                // localization.
                editorDialog.Editor.InvariantFormula = this.m_FormulaTextBox.Text;
                editorDialog.Editor.Context = new ContextWithoutTable(this.Context);
                editorDialog.Text = Resources.DIALOG_TITLE_FORMULA_FOR_GROUP_STATISTICS;//$NON-NLS-$
                editorDialog.Editor.AllowCustomizedFormula = this.AllowFormulaCustomization;

                // On any result other than OK, the text box keeps its old text and no change is
                // reported.
                if (editorDialog.ShowDialog() == DialogResult.OK)
                {
                    this.m_FormulaTextBox.Text = editorDialog.Editor.LocalizedFormula;
                    this.OnParameterChanged();
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it has been created.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupStatisticsParameterEditorControl));
            this.m_SeparatorLine = new SeparatorLine();
            this.m_ColumnNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_FormulaTextBox = new System.Windows.Forms.TextBox();
            this.m_OpenFormulaEditorButton = new System.Windows.Forms.Button();
            this.m_UseFormulaRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_UseColumnRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_ColumnNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseFormulaRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseColumnRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_SeparatorLine
            // 
            resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
            this.m_SeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLine.Image = null;
            this.m_SeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLine.Name = "m_SeparatorLine";
            this.m_SeparatorLine.TabStop = false;
            // 
            // m_ColumnNumericUpDown
            // 
            resources.ApplyResources(this.m_ColumnNumericUpDown, "m_ColumnNumericUpDown");
            this.m_ColumnNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ColumnNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_ColumnNumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ColumnNumericUpDown.Name = "m_ColumnNumericUpDown";
            this.m_ColumnNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Black;
            // 
            // m_FormulaTextBox
            // 
            resources.ApplyResources(this.m_FormulaTextBox, "m_FormulaTextBox");
            this.m_FormulaTextBox.Name = "m_FormulaTextBox";
            // 
            // m_OpenFormulaEditorButton
            // 
            resources.ApplyResources(this.m_OpenFormulaEditorButton, "m_OpenFormulaEditorButton");
            this.m_OpenFormulaEditorButton.Name = "m_OpenFormulaEditorButton";
            this.m_OpenFormulaEditorButton.UseVisualStyleBackColor = true;
            this.m_OpenFormulaEditorButton.Click += new System.EventHandler(this.m_OpenFormulaEditorButton_Click);
            // 
            // m_UseFormulaRadioButton
            // 
            resources.ApplyResources(this.m_UseFormulaRadioButton, "m_UseFormulaRadioButton");
            this.m_UseFormulaRadioButton.Name = "m_UseFormulaRadioButton";
            this.m_UseFormulaRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_UseFormulaRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.ShellOptionCheck;
            this.m_UseFormulaRadioButton.ThemesEnabled = false;
            this.m_UseFormulaRadioButton.CheckChanged += new System.EventHandler(this.m_UseFormulaRadioButton_CheckChanged);
            // 
            // m_UseColumnRadioButton
            // 
            resources.ApplyResources(this.m_UseColumnRadioButton, "m_UseColumnRadioButton");
            this.m_UseColumnRadioButton.Name = "m_UseColumnRadioButton";
            this.m_UseColumnRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_UseColumnRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.ShellOptionCheck;
            this.m_UseColumnRadioButton.ThemesEnabled = false;
            this.m_UseColumnRadioButton.CheckChanged += new System.EventHandler(this.m_UseColumnRadioButton_CheckChanged);
            // 
            // GroupStatisticsParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ColumnNumericUpDown);
            this.Controls.Add(this.m_UseColumnRadioButton);
            this.Controls.Add(this.m_OpenFormulaEditorButton);
            this.Controls.Add(this.m_FormulaTextBox);
            this.Controls.Add(this.m_SeparatorLine);
            this.Controls.Add(this.m_UseFormulaRadioButton);
            this.Name = "GroupStatisticsParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_ColumnNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseFormulaRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseColumnRadioButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Component Designer generated code

        #region Fields

        private System.ComponentModel.IContainer components;
        private SeparatorLine m_SeparatorLine;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_ColumnNumericUpDown;
        private TextBox m_FormulaTextBox;
        private Button m_OpenFormulaEditorButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_UseFormulaRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_UseColumnRadioButton;
        #endregion Fields
    }
}
