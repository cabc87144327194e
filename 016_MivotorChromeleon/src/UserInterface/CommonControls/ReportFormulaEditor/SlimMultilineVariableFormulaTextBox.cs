// Written from the callers in 034 (the sequence description of the eWorkflow editor, bound through Text).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// A <see cref="VariableFormulaTextBox"/> of several lines; its <see cref="Text"/> is the formula
    /// text, so that binding the control's Text binds the formula.
    /// </summary>
    public class SlimMultilineVariableFormulaTextBox : VariableFormulaTextBox
    {
        public SlimMultilineVariableFormulaTextBox()
        {
            FormulaTextBox.Multiline = true;
            FormulaTextBox.ScrollBars = ScrollBars.Vertical;
            FormulaTextBox.AcceptsReturn = true;
            Height = FormulaTextBox.PreferredHeight * 3;
        }

        /// <summary>The formula text.</summary>
        [Browsable(true)]
        [Bindable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return Formula; }
            set { Formula = value; }
        }

        protected override void OnFormulaChanged(EventArgs e)
        {
            base.OnFormulaChanged(e);
            OnTextChanged(e);
        }
    }
}
