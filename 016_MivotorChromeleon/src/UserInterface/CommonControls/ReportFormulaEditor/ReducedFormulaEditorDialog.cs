using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// The formula editor of a single value: the formula in the user's notation, checked against the
    /// report context when the dialog is confirmed.
    /// </summary>
    public class ReducedFormulaEditorDialog : Form
    {
        private readonly ReducedFormulaEditor m_Editor;
        private readonly Button m_ButtonOK;
        private readonly Button m_ButtonCancel;

        /// <param name="customFormulaSource">Custom formulas the formula may use (may be null).</param>
        /// <param name="sequence">The sequence whose custom formulas the formula may use (may be null).</param>
        public ReducedFormulaEditorDialog(ICustomFormulaSource customFormulaSource, ISequence sequence)
        {
            m_Editor = new ReducedFormulaEditor(customFormulaSource, sequence as ICustomFormulaSource) { Dock = DockStyle.Fill };
            m_ButtonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            m_ButtonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = m_ButtonOK.Height + 16 };
            m_ButtonCancel.Location = new Point(buttons.Width - m_ButtonCancel.Width - 8, 8);
            m_ButtonOK.Location = new Point(m_ButtonCancel.Left - m_ButtonOK.Width - 8, 8);
            buttons.Controls.Add(m_ButtonOK);
            buttons.Controls.Add(m_ButtonCancel);

            Text = "Formula";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);
            Controls.Add(m_Editor);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOK;
            CancelButton = m_ButtonCancel;
            m_ButtonOK.Click += OnOK;
        }

        /// <summary>The editor: its formula, context and whether custom formulas are allowed.</summary>
        public ReducedFormulaEditor Editor
        {
            get { return m_Editor; }
        }

        private void OnOK(object sender, EventArgs e)
        {
            string error = m_Editor.Check();
            if (error != null)
            {
                // The dialog stays open with the error shown beside the formula.
                DialogResult = DialogResult.None;
            }
        }
    }

    /// <summary>
    /// Edits one report formula in the user's notation and tells what is wrong with it.
    /// </summary>
    public class ReducedFormulaEditor : UserControl
    {
        private readonly ICustomFormulaSource[] m_CustomFormulaSources;
        private readonly TextBox m_Formula;
        private readonly Label m_Error;
        private IParserLocalization m_ParserLocalization;

        public ReducedFormulaEditor(params ICustomFormulaSource[] customFormulaSources)
        {
            m_CustomFormulaSources = (customFormulaSources ?? new ICustomFormulaSource[0]).Where(source => source != null).ToArray();
            m_Formula = new TextBox { Dock = DockStyle.Top, Multiline = true, Height = 60, ScrollBars = ScrollBars.Vertical };
            m_Error = new Label { Dock = DockStyle.Fill, ForeColor = Color.Red };
            Padding = new Padding(8);
            Controls.Add(m_Error);
            Controls.Add(m_Formula);
            m_Formula.TextChanged += (sender, e) => m_Error.Text = string.Empty;
        }

        /// <summary>The formula as the user writes it (the current culture's separators).</summary>
        public string LocalizedFormula
        {
            get { return m_Formula.Text; }
            set { m_Formula.Text = value ?? string.Empty; }
        }

        /// <summary>The notation the user writes the formula in (by default the current culture's).</summary>
        public IParserLocalization ParserLocalization
        {
            get { return m_ParserLocalization ?? (m_ParserLocalization = new ParserLocalization()); }
            set { m_ParserLocalization = value; }
        }

        /// <summary>The formula in the invariant notation.</summary>
        public string InvariantFormula
        {
            get { return new ReportFormula(ParserLocalization, LocalizedFormula).InvariantFormula; }
            set { LocalizedFormula = new ReportFormula(value) { ParserLocalization = ParserLocalization }.Formula; }
        }

        /// <summary>The report object the formula is checked on.</summary>
        public IReportObject Context { get; set; }

        /// <summary>Whether the formula may call custom formulas.</summary>
        public bool AllowCustomizedFormula { get; set; }

        /// <summary>Checks the formula, shows what is wrong and returns it (null when it is valid).</summary>
        public string Check()
        {
            string error = null;
            var formula = new ReportFormula(ParserLocalization, LocalizedFormula);
            var result = new ReportFormulaValidator { Context = Context }.Validate(formula);
            if (result.Exception != null)
            {
                error = result.Message;
            }
            else
            {
                foreach (string name in FormulaHelper.ExtractCustomFormulaNames(formula))
                {
                    if (!AllowCustomizedFormula || !m_CustomFormulaSources.Any(source => source.GetCustomFormula(name) != null))
                    {
                        error = string.Format(System.Globalization.CultureInfo.CurrentCulture, "The custom formula '{0}' cannot be used here.", name);
                        break;
                    }
                }
            }
            m_Error.Text = error ?? string.Empty;
            return error;
        }
    }
}
