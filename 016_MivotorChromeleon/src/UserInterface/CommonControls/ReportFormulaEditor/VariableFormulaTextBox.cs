using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// A text box for a text with report formulas in it (e.g. a parameter that takes the
    /// sequence's name); <see cref="ReportContext"/> is the report object its formulas are
    /// evaluated against.
    /// </summary>
    public class VariableFormulaTextBox : UserControl
    {
        private readonly TextBox m_TextBox;

        public VariableFormulaTextBox()
        {
            m_TextBox = new TextBox { Name = "m_TextBox", Dock = DockStyle.Fill };
            m_TextBox.TextChanged += (sender, e) => OnFormulaChanged(e);
            Controls.Add(m_TextBox);
            Height = m_TextBox.PreferredHeight;
        }

        /// <summary>Raised when the formula text changes.</summary>
        public event EventHandler FormulaChanged;

        /// <summary>The text with its formulas.</summary>
        [DefaultValue("")]
        public string Formula
        {
            get { return m_TextBox.Text; }
            set { m_TextBox.Text = value ?? string.Empty; }
        }

        /// <summary>The report object the formulas refer to.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IReportObject ReportContext { get; set; }

        protected virtual void OnFormulaChanged(EventArgs e)
        {
            FormulaChanged?.Invoke(this, e);
        }
    }
}
