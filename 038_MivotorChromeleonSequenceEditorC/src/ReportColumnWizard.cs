using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Lets the user give a report formula (with its header and unit texts, and whether its statistics are shown)
    /// to show as a report column of the injection table; a formula the layout already shows is not added again.
    /// Written from the callers in 038.
    /// </summary>
    internal class ReportColumnWizard : Form
    {
        private readonly ISequence m_Sequence;
        private readonly TextBox m_Formula = new TextBox();
        private readonly TextBox m_Header = new TextBox();
        private readonly TextBox m_Unit = new TextBox();
        private readonly CheckBox m_Summary = new CheckBox();
        private readonly List<ReportColumn> m_Selected = new List<ReportColumn>();

        public ReportColumnWizard(ISequence sequence)
        {
            m_Sequence = sequence;
            Text = Resources.ReportColumnWizardTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(8) };
            AddRow(table, Resources.SequenceEditor_ColumnLocation_Formula, m_Formula);
            AddRow(table, Resources.SequenceEditor_ColumnLocation_Header, m_Header);
            AddRow(table, Resources.SequenceEditor_ColumnLocation_Unit, m_Unit);
            m_Summary.Text = Resources.ReportColumnSummary;
            m_Summary.AutoSize = true;
            table.Controls.Add(m_Summary, 1, 3);
            var ok = new Button { Text = Resources.OKButtonText, DialogResult = DialogResult.None, Anchor = AnchorStyles.Right };
            var cancel = new Button { Text = Resources.CancelButtonText, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };
            ok.Click += OnOkClick;
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true, Padding = new Padding(8) };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(420, 170);
        }

        /// <summary>The report context the formula is checked in.</summary>
        public IReportObject Context { get; set; }

        /// <summary>The kind of item whose columns are added (the sequence's injections).</summary>
        public CustomFieldContext ContainerType { get; set; }

        /// <summary>Gives the channel and report columns of the sequence at a URI.</summary>
        public Func<Uri, ReportCallbackValues> ReportVariableInfo { get; set; }

        /// <summary>The data source of the sequence.</summary>
        public IDataSource DataSource { get; set; }

        /// <summary>The report columns the layout already shows (their formulas are not added again).</summary>
        public ReportColumnCollection FilteredFields { get; set; }

        /// <summary>The URI of the sequence (empty for none).</summary>
        public string ContextSource { get; set; }

        /// <summary>The report columns to add (after OK).</summary>
        public IEnumerable<ReportColumn> SelectedReportFields
        {
            get { return m_Selected; }
        }

        private static void AddRow(TableLayoutPanel table, string label, TextBox box)
        {
            int row = table.Controls.Count / 2;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            box.Width = 300;
            table.Controls.Add(box, 1, row);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            string formula = m_Formula.Text.Trim();
            if (formula.Length == 0)
            {
                return;
            }
            var reportFormula = new ReportFormula(formula);
            if (reportFormula.ParseError != null)
            {
                MessageBox.Show(this, reportFormula.ParseError.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_Selected.Clear();
            if (FilteredFields == null || !FilteredFields.Any(column => string.Equals(column.Formula, formula, StringComparison.OrdinalIgnoreCase)))
            {
                m_Selected.Add(new ReportColumn(ReportColumn.IdPrefix + Guid.NewGuid().ToString("N"), formula,
                    m_Header.Text.Trim(), m_Unit.Text.Trim(), m_Summary.Checked));
            }
            DialogResult = DialogResult.OK;
        }
    }
}
