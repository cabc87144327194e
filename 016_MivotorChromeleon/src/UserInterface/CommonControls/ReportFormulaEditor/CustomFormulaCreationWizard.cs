using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard
{
    /// <summary>
    /// Creates a custom formula: its name (letters, digits and underscores, starting with a letter,
    /// not used yet by a source nor forbidden) and its formula, checked against the report context.
    /// </summary>
    public class CustomFormulaCreationWizard : Form
    {
        private readonly IReportObject m_ReportContext;
        private readonly List<ICustomFormulaSource> m_Sources;
        private readonly TextBox m_Name;
        private readonly ReducedFormulaEditor m_Formula;
        private readonly Label m_NameError;

        public CustomFormulaCreationWizard(IReportObject reportContext, IEnumerable<ICustomFormulaSource> customFormulaSources)
        {
            m_ReportContext = reportContext;
            m_Sources = (customFormulaSources ?? Enumerable.Empty<ICustomFormulaSource>()).Where(source => source != null).ToList();
            ForbiddenNames = new List<string>();

            var nameLabel = new Label { Text = "Name:", AutoSize = true, Location = new Point(8, 11) };
            m_Name = new TextBox { Location = new Point(80, 8), Width = 320, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            m_NameError = new Label { Location = new Point(80, 32), Size = new Size(320, 16), ForeColor = Color.Red, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            var formulaLabel = new Label { Text = "Formula:", AutoSize = true, Location = new Point(8, 56) };
            m_Formula = new ReducedFormulaEditor(m_Sources.ToArray())
            {
                Location = new Point(72, 48), Size = new Size(336, 110), AllowCustomizedFormula = true, Context = reportContext,
                Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom,
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Location = new Point(244, 166) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Location = new Point(328, 166) };

            Text = "Custom Formula";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(416, 200);
            Controls.AddRange(new Control[] { nameLabel, m_Name, m_NameError, formulaLabel, m_Formula, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += OnOK;
            m_Name.TextChanged += (sender, e) => m_NameError.Text = string.Empty;
        }

        /// <summary>A wizard whose formula may name the custom formulas of the sequence.</summary>
        public CustomFormulaCreationWizard(IReportObject reportContext, ISequence sequence)
            : this(reportContext, new[] { sequence as ICustomFormulaSource })
        {
        }

        /// <summary>A wizard whose formula may name the custom formulas of the injection query.</summary>
        public CustomFormulaCreationWizard(IReportObject reportContext, IInjectionQueryDataItem injectionQuery)
            : this(reportContext, new[] { injectionQuery as ICustomFormulaSource })
        {
        }

        /// <summary>The formula, as the user writes it; it starts as the formula given.</summary>
        public string Formula
        {
            get { return m_Formula.LocalizedFormula; }
            set { m_Formula.LocalizedFormula = value; }
        }

        /// <summary>The header formula the new custom formula takes (none: no header).</summary>
        public string Header { get; set; }

        /// <summary>The unit formula the new custom formula takes (none: no unit).</summary>
        public string Unit { get; set; }

        /// <summary>The format the new custom formula takes (none: the general format).</summary>
        public string Format { get; set; }

        /// <summary>Names the new formula may not take (besides those of the sources).</summary>
        public ICollection<string> ForbiddenNames { get; set; }

        /// <summary>The formula created, once the dialog was confirmed.</summary>
        public ICustomFormula CustomFormula { get; private set; }

        private void OnOK(object sender, EventArgs e)
        {
            string name = m_Name.Text.Trim();
            string nameError = null;
            if (!Regex.IsMatch(name, Data.CustomFormula.AlphaNumericPattern))
                nameError = "The name must start with a letter and hold letters, digits and underscores only.";
            else if ((ForbiddenNames != null && ForbiddenNames.Contains(name, StringComparer.OrdinalIgnoreCase))
                     || m_Sources.Any(source => source.GetCustomFormula(name) != null))
                nameError = string.Format(System.Globalization.CultureInfo.CurrentCulture, "A custom formula named '{0}' exists already.", name);
            m_NameError.Text = nameError ?? string.Empty;

            string formulaError = m_Formula.Check();
            if (nameError != null || formulaError != null)
            {
                DialogResult = DialogResult.None;
                return;
            }
            var formula = new ReportFormula(new ParserLocalization(), m_Formula.LocalizedFormula);
            CustomFormula = new Data.CustomFormula(name, formula.InvariantFormula,
                string.IsNullOrEmpty(Header) ? Data.CustomFormula.NoHeader : new ReportFormula(new ParserLocalization(), Header).InvariantFormula,
                string.IsNullOrEmpty(Unit) ? Data.CustomFormula.NoUnit : new ReportFormula(new ParserLocalization(), Unit).InvariantFormula,
                string.IsNullOrEmpty(Format) ? FormatUtilities.GeneralFormat : Format, string.Empty);
        }
    }
}
