/*
 * Mirrors a query's rule collection in a grid, with row index equal to rule index, and writes cell
 * edits back into the rules. FillRows rebuilds every row from the model under the m_Filling flag,
 * so its own cell writes are not taken as edits. New rows can be typed only for injection queries;
 * a frame query gets its first rule through a click on the empty-query label. Every edit, addition
 * or deletion ends by raising QueryChanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.DataTypeControls
{
    /// <summary>
    /// Edits the conditions of a query: one row a rule (its kind, variable, comparison and values);
    /// a new row adds a rule of <see cref="DefaultRuleType"/>. Each change raises <see cref="QueryChanged"/>.
    /// </summary>
    public class InjectionQueryControl : UserControl
    {
        /// <summary>
        /// These indexes follow the order of the Columns.Add calls; change both together.
        /// </summary>
        private const int RuleTypeColumn = 0;
        private const int VariableColumn = 1;
        private const int ComparisonColumn = 2;
        private const int ValueColumn = 3;

        private readonly DataGridView m_Grid;
        private readonly Label m_EmptyQueryLabel;
        /// <summary>
        /// Null until QueryModel is set; the handlers return early while it is null.
        /// </summary>
        private IQueryDataModel m_QueryModel;
        /// <summary>
        /// True while the control writes cells itself, so OnCellValueChanged ignores those changes.
        /// </summary>
        private bool m_Filling;

        public InjectionQueryControl()
        {
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = System.Drawing.SystemColors.Window
            };
            m_Grid.Columns.Add("RuleType", "Type");
            m_Grid.Columns.Add("Variable", "Variable");
            m_Grid.Columns.Add("Comparison", "Comparison");
            m_Grid.Columns.Add("Value", "Value");
            // The kind cannot be typed; new rules take DefaultRuleType.
            m_Grid.Columns[RuleTypeColumn].ReadOnly = true;
            m_Grid.CellValueChanged += OnCellValueChanged;
            m_Grid.UserDeletingRow += OnUserDeletingRow;
            // Docked above the grid and hidden until UpdateEmptyQueryText decides whether to show
            // it.
            m_EmptyQueryLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20, Visible = false, Cursor = Cursors.Hand };
            m_EmptyQueryLabel.Click += OnEmptyQueryLabelClick;
            // Docking runs in reverse order of adding, so the label, added last, takes the top and
            // the grid fills the rest.
            Controls.Add(m_Grid);
            Controls.Add(m_EmptyQueryLabel);
            DefaultRuleType = RuleType.Injection;
        }

        /// <summary>Raised when a rule is added, changed or removed.</summary>
        public event EventHandler QueryChanged;

        /// <summary>The query the control edits (the control changes it in place); with none given, an empty query of
        /// injections (the autorepeat pages of a new area, whose custom conditions hold no query, set its options).</summary>
        public IQueryDataModel QueryModel
        {
            get { return m_QueryModel; }
            set
            {
                // A null value is replaced by a new InjectionQueryDataModel, so after any
                // assignment the handlers always have a model.
                m_QueryModel = value ?? new InjectionQueryDataModel();
                FillRows();
            }
        }

        /// <summary>The kind of the rules the control adds.</summary>
        public RuleType DefaultRuleType { get; set; }

        /// <summary>Hides the column of the rules' kinds.</summary>
        public bool HideRuleType
        {
            get { return !m_Grid.Columns[RuleTypeColumn].Visible; }
            set { m_Grid.Columns[RuleTypeColumn].Visible = !value; }
        }

        /// <summary>The text shown instead of the rules while the query has none (a click adds one).</summary>
        public string EmptyQueryText
        {
            get { return m_EmptyQueryLabel.Text; }
            set
            {
                m_EmptyQueryLabel.Text = value;
                UpdateEmptyQueryText();
            }
        }

        public Office2007Theme Office2007Theme { get; set; }

        /// <summary>Whether the query is complete and valid.</summary>
        public bool IsValidated
        {
            get { return m_QueryModel != null && m_QueryModel.IsValid; }
        }

        private void FillRows()
        {
            m_Filling = true;
            try
            {
                // Rows are rebuilt from scratch, not merged, which keeps each row index equal to
                // its rule index.
                m_Grid.Rows.Clear();
                if (m_QueryModel != null)
                {
                    foreach (IQueryRule rule in m_QueryModel.QueryRuleCollection)
                    {
                        // Values are joined with ";", so values 1, 2 and 3 show as "1;2;3", the
                        // same separator that edits in the value column split on.
                        m_Grid.Rows.Add(rule.RuleType.ToString(), rule.Variable, rule.Comparison.ToString(),
                            string.Join(";", rule.Values.Select(v => v.ToString())));
                    }
                }
                // Only injection queries get the grid's new-row line; other models cannot add rows
                // there.
                m_Grid.AllowUserToAddRows = m_QueryModel is InjectionQueryDataModel;
                UpdateEmptyQueryText();
            }
            finally
            {
                // The finally block resets the flag even when reading the rules throws.
                m_Filling = false;
            }
        }

        private void UpdateEmptyQueryText()
        {
            // Shown only when a text is set, a model is present and the model has zero rules.
            m_EmptyQueryLabel.Visible = !string.IsNullOrEmpty(m_EmptyQueryLabel.Text) &&
                                        m_QueryModel != null && m_QueryModel.QueryRuleCollection.Count == 0;
        }

        private void OnEmptyQueryLabelClick(object sender, EventArgs e)
        {
            // Only frame queries react to the click. The rebuild also recomputes the label's
            // visibility.
            var frameQuery = m_QueryModel as FrameQueryDataModel;
            if (frameQuery != null)
            {
                frameQuery.EnsureDefaultQueryRuleExists();
                FillRows();
                OnQueryChanged();
            }
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips the control's own writes, the state with no model, and header cells (row −1).
            if (m_Filling || m_QueryModel == null || e.RowIndex < 0)
                return;
            DataGridViewRow row = m_Grid.Rows[e.RowIndex];
            IQueryRule rule;
            // A row within the rule count edits an existing rule; a row beyond it is the new-row
            // line.
            if (e.RowIndex < m_QueryModel.QueryRuleCollection.Count)
            {
                rule = m_QueryModel.QueryRuleCollection[e.RowIndex];
            }
            else
            {
                var injectionQuery = m_QueryModel as InjectionQueryDataModel;
                if (injectionQuery == null)
                    return;
                // The variable is taken from the row's variable cell even when another column was
                // edited, and the comparison starts as Equal.
                rule = new InjectionQueryRule(DefaultRuleType, Convert.ToString(row.Cells[VariableColumn].Value) ?? string.Empty, ComparisonOperator.Equal);
                injectionQuery.QueryRuleCollection.Add(rule);
                // Writes the kind and comparison into the new row with the flag set, so these
                // writes do not re-enter this handler.
                m_Filling = true;
                row.Cells[RuleTypeColumn].Value = rule.RuleType.ToString();
                row.Cells[ComparisonColumn].Value = rule.Comparison.ToString();
                m_Filling = false;
            }

            string text = Convert.ToString(m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value) ?? string.Empty;
            switch (e.ColumnIndex)
            {
                case VariableColumn:
                    rule.Variable = text;
                    break;
                case ComparisonColumn:
                    ComparisonOperator comparison;
                    // Parsing ignores case; text that does not parse leaves the rule's comparison
                    // unchanged.
                    if (Enum.TryParse(text, true, out comparison))
                        rule.Comparison = comparison;
                    break;
                case ValueColumn:
                    // "a;b" becomes two string values; no type conversion happens here.
                    rule.Values.AssignValues(text.Split(';').Cast<object>().ToArray());
                    break;
            }
            UpdateEmptyQueryText();
            OnQueryChanged();
        }

        private void OnUserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // The new-row placeholder's index is at or beyond the rule count, so deleting it
            // changes no rule.
            if (m_QueryModel != null && e.Row.Index >= 0 && e.Row.Index < m_QueryModel.QueryRuleCollection.Count)
            {
                m_QueryModel.QueryRuleCollection.RemoveAt(e.Row.Index);
                OnQueryChanged();
            }
        }

        private void OnQueryChanged()
        {
            EventHandler handler = QueryChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
