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
            m_TextBox.Enter += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(HintTextToClear) && m_TextBox.Text == HintTextToClear)
                    m_TextBox.Text = string.Empty;
            };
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

        /// <summary>A hint shown as the text: it is cleared when the user enters the box while it is still shown.</summary>
        [DefaultValue(null)]
        public string HintTextToClear { get; set; }

        /// <summary>The text box the formula is typed into.</summary>
        [Browsable(false)]
        public TextBox FormulaTextBox
        {
            get { return m_TextBox; }
        }

        /// <summary>The look the designer chose (kept; the plain text box draws as the system does).</summary>
        [DefaultValue(Syncfusion.Windows.Forms.Office2007Theme.Blue)]
        public Syncfusion.Windows.Forms.Office2007Theme Office2007ColorTheme { get; set; }

        /// <summary>The visual style the designer chose (kept; the plain text box draws as the system does).</summary>
        [DefaultValue(Syncfusion.Windows.Forms.VisualStyle.Default)]
        public Syncfusion.Windows.Forms.VisualStyle Style { get; set; }

        /// <summary>Shows <paramref name="text"/> as the tool tip of the text box.</summary>
        public void SetToolTip(ToolTip toolTip, string text)
        {
            toolTip.SetToolTip(m_TextBox, text);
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
