/*
 * Shows the layout's columns as a checked list whose order and checks are kept in step with a
 * clone of the layout. For the selected report column it shows the formula, header, unit and
 * summary in editors below the list. Typing records pending edits per report column, and Remove
 * records the column's id in the passed column info. After the dialog closes, the caller reads
 * EditedObject, which writes the checks back into the clone, and EditedFormulaEditors.
 * UpdateControls reloads the editors on every selection change under a loading flag, so filling
 * them is not counted as an edit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// The column manager of the injection table: which columns show and in what order (on a copy of the
    /// layout, <see cref="EditedObject"/>), and the formulas of the report columns, which can be edited or
    /// removed. Custom variables are added and removed in the custom variable wizard, so this dialog adds or
    /// removes none (<see cref="AddedCustomFields"/>, <see cref="RemovedCustomFields"/> stay empty).
    /// Written from the callers in 038.
    /// </summary>
    internal class ColumnManagerForm : Form
    {
        private readonly SequenceEditorViewLayout m_EditedLayout;
        private readonly ReportColumnInfo m_ColumnInfo;
        private readonly ISequence m_Sequence;
        private readonly bool m_SequenceRunning;
        /// <summary>
        /// Item i of this list and entry i of the layout's ColumnVisibilityManagement are always
        /// the same column, because Move and OnRemoveClick change both together.
        /// </summary>
        private readonly CheckedListBox m_Columns = new CheckedListBox { CheckOnClick = true, IntegralHeight = false };
        private readonly Button m_Up = new Button();
        private readonly Button m_Down = new Button();
        private readonly Button m_Remove = new Button();
        private readonly TextBox m_Formula = new TextBox();
        private readonly TextBox m_Header = new TextBox();
        private readonly TextBox m_Unit = new TextBox();
        private readonly CheckBox m_Summary = new CheckBox();
        /// <summary>
        /// Pending edits keyed by report column id, created on the first change and dropped when
        /// the column is removed.
        /// </summary>
        private readonly Dictionary<string, EditedFormulaEditor> m_Editors = new Dictionary<string, EditedFormulaEditor>();
        /// <summary>
        /// Both flags start true and are only ever cleared, by the Disable methods.
        /// </summary>
        private bool m_VariablesEnabled = true;
        private bool m_DataModificationsEnabled = true;
        /// <summary>
        /// True while UpdateControls fills the editors, so their change events are not taken as
        /// edits.
        /// </summary>
        private bool m_Loading;

        public ColumnManagerForm(SequenceEditorViewLayout layout, CustomFieldContext containerType, IDataSource dataSource,
            ICustomFieldCollection customFields, CustomFieldContext fieldContext, string selectedColumnName,
            ReportColumnInfo columnInfo, object reserved, ISequence sequence, bool sequenceRunning)
        {
            if (layout == null)
                throw new ArgumentNullException("layout");
            if (columnInfo == null)
                throw new ArgumentNullException("columnInfo");
            // The dialog's order and visibility changes land on the clone returned by Clone, which
            // the caller gets back from EditedObject.
            m_EditedLayout = (SequenceEditorViewLayout)layout.Clone();
            m_ColumnInfo = columnInfo;
            m_Sequence = sequence;
            m_SequenceRunning = sequenceRunning;
            EditedCustomFields = customFields;
            BuildLayout();
            // Each column starts checked if it is visible in the layout.
            foreach (ColumnInfo column in m_EditedLayout.ColumnVisibilityManagement)
            {
                m_Columns.Items.Add(new ColumnItem(column), column.Visible);
            }
            // FindIndex gives -1 for an unknown name, which Math.Max turns into the first row.
            int selected = m_EditedLayout.ColumnVisibilityManagement.FindIndex(column => column.OriginalName == selectedColumnName);
            if (m_Columns.Items.Count > 0)
            {
                m_Columns.SelectedIndex = Math.Max(0, selected);
            }
            // Called directly so the controls are set up even for an empty list, where no
            // selection change fires.
            UpdateControls();
        }

        /// <summary>The edited copy of the layout (column order and visibility).</summary>
        public object EditedObject
        {
            get
            {
                // Checks are copied into the layout only here, so a caller that never reads this
                // property gets no visibility changes.
                for (int i = 0; i < m_Columns.Items.Count; i++)
                {
                    ((ColumnItem)m_Columns.Items[i]).Column.Visible = m_Columns.GetItemChecked(i);
                }
                return m_EditedLayout;
            }
        }

        /// <summary>The custom fields of the injections (their type information is taken over on OK).</summary>
        public IFieldCollection EditedCustomFields { get; private set; }

        public IEnumerable<ICustomField> AddedCustomFields
        {
            get { return Enumerable.Empty<ICustomField>(); }
        }

        public IEnumerable<string> RemovedCustomFields
        {
            get { return Enumerable.Empty<string>(); }
        }

        /// <summary>The report columns whose formulas were edited.</summary>
        public IEnumerable<EditedFormulaEditor> EditedFormulaEditors
        {
            get { return m_Editors.Values; }
        }

        /// <summary>The report columns' formulas cannot be edited (no privilege to manage the sequence's variables).</summary>
        public void DisableVariableControls()
        {
            m_VariablesEnabled = false;
            UpdateControls();
        }

        /// <summary>No report column can be removed or edited (the sequence has locked injections).</summary>
        public void DisableDataModifications()
        {
            m_DataModificationsEnabled = false;
            UpdateControls();
        }

        private ReportColumn SelectedReportColumn
        {
            get
            {
                var item = m_Columns.SelectedItem as ColumnItem;
                // Null when nothing is selected or when the column info has no column collection.
                // Otherwise the collection is looked up by the column's original name, and Remove
                // and the editors treat a null result as no report column.
                return item == null || m_ColumnInfo.Columns == null ? null : m_ColumnInfo.Columns[item.Column.OriginalName];
            }
        }

        private void BuildLayout()
        {
            Text = Resources.ColumnManagerTitle;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(560, 360);
            m_Up.Text = Resources.MoveUpButtonText;
            m_Down.Text = Resources.MoveDownButtonText;
            m_Remove.Text = Resources.RemoveReportColumnButtonText;
            m_Summary.Text = Resources.ReportColumnSummary;
            m_Summary.AutoSize = true;
            // Up and Down move the selected row by one, and the selection change that follows
            // refreshes the editors and the buttons.
            m_Up.Click += (sender, e) => Move(-1);
            m_Down.Click += (sender, e) => Move(1);
            m_Remove.Click += OnRemoveClick;
            m_Columns.SelectedIndexChanged += (sender, e) => UpdateControls();
            // All four editors feed one handler, which copies every field into the pending edit on
            // any change.
            m_Formula.TextChanged += OnFormulaChanged;
            m_Header.TextChanged += OnFormulaChanged;
            m_Unit.TextChanged += OnFormulaChanged;
            m_Summary.CheckedChanged += OnFormulaChanged;

            var formulas = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(4) };
            AddRow(formulas, 0, Resources.SequenceEditor_ColumnLocation_Formula, m_Formula);
            AddRow(formulas, 1, Resources.SequenceEditor_ColumnLocation_Header, m_Header);
            AddRow(formulas, 2, Resources.SequenceEditor_ColumnLocation_Unit, m_Unit);
            formulas.Controls.Add(m_Summary, 1, 3);
            formulas.Controls.Add(m_Remove, 1, 4);

            var moveButtons = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Left, AutoSize = true };
            moveButtons.Controls.Add(m_Up);
            moveButtons.Controls.Add(m_Down);
            m_Columns.Dock = DockStyle.Left;
            m_Columns.Width = 220;

            var ok = new Button { Text = Resources.OKButtonText, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = Resources.CancelButtonText, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true, Padding = new Padding(4) };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            // Docked controls are laid out starting from the last one added: the button bar takes
            // the bottom, the list and then the move buttons take the left, and the formula table
            // fills the rest.
            Controls.Add(formulas);
            Controls.Add(moveButtons);
            Controls.Add(m_Columns);
            Controls.Add(buttons);
        }

        private static void AddRow(TableLayoutPanel table, int row, string label, TextBox box)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            box.Dock = DockStyle.Fill;
            table.Controls.Add(box, 1, row);
        }

        private void Move(int offset)
        {
            int index = m_Columns.SelectedIndex;
            int target = index + offset;
            // Moves past either end of the list, or with no row selected, are ignored.
            if (index < 0 || target < 0 || target >= m_Columns.Items.Count)
            {
                return;
            }
            object item = m_Columns.Items[index];
            // The check state is read before the item is removed, because removal loses it;
            // SetItemChecked restores it at the new position.
            bool visible = m_Columns.GetItemChecked(index);
            m_Columns.Items.RemoveAt(index);
            m_Columns.Items.Insert(target, item);
            m_Columns.SetItemChecked(target, visible);
            // The layout entry moves from the same index to the same target, which keeps list and
            // layout aligned: moving row 2 up gives target 1 in both.
            ColumnInfo column = m_EditedLayout.ColumnVisibilityManagement[index];
            m_EditedLayout.ColumnVisibilityManagement.RemoveAt(index);
            m_EditedLayout.ColumnVisibilityManagement.Insert(target, column);
            // Setting the selection fires UpdateControls, which refreshes the Up and Down buttons
            // for the new position.
            m_Columns.SelectedIndex = target;
        }

        private void OnRemoveClick(object sender, EventArgs e)
        {
            ReportColumn reportColumn = SelectedReportColumn;
            // Only report columns can be removed; for any other column the call does nothing.
            if (reportColumn == null)
            {
                return;
            }
            int index = m_Columns.SelectedIndex;
            // The id goes straight into the passed column info rather than onto a copy, and any
            // pending edit of the column is dropped.
            m_ColumnInfo.RemovedColumns.Add(reportColumn.Id);
            m_Editors.Remove(reportColumn.Id);
            m_Columns.Items.RemoveAt(index);
            m_EditedLayout.ColumnVisibilityManagement.RemoveAt(index);
            if (m_Columns.Items.Count > 0)
            {
                // The selection stays at the same index or falls back to the last row: removing
                // the last of three rows (index 2) selects index 1.
                m_Columns.SelectedIndex = Math.Min(index, m_Columns.Items.Count - 1);
            }
            UpdateControls();
        }

        private void OnFormulaChanged(object sender, EventArgs e)
        {
            ReportColumn reportColumn = SelectedReportColumn;
            // Changes made while UpdateControls loads the editors, or made with no report column
            // selected, are not edits.
            if (m_Loading || reportColumn == null)
            {
                return;
            }
            EditedFormulaEditor editor;
            // The pending edit is created from the report column on its first change, so columns
            // that are never touched get no editor.
            if (!m_Editors.TryGetValue(reportColumn.Id, out editor))
            {
                editor = new EditedFormulaEditor(reportColumn);
                m_Editors[reportColumn.Id] = editor;
            }
            editor.Formula = m_Formula.Text;
            editor.HeaderFormula = m_Header.Text;
            editor.UnitFormula = m_Unit.Text;
            editor.Summary = m_Summary.Checked;
        }

        private void UpdateControls()
        {
            m_Loading = true;
            try
            {
                ReportColumn reportColumn = SelectedReportColumn;
                EditedFormulaEditor editor;
                // A column with a pending edit shows the edit rather than its stored formulas;
                // EditedFormulaEditor is used here as a ReportColumn.
                ReportColumn shown = reportColumn != null && m_Editors.TryGetValue(reportColumn.Id, out editor) ? editor : reportColumn;
                m_Formula.Text = shown == null ? string.Empty : shown.Formula;
                m_Header.Text = shown == null ? string.Empty : shown.HeaderFormula;
                m_Unit.Text = shown == null ? string.Empty : shown.UnitFormula;
                m_Summary.Checked = shown != null && shown.Summary;
                // Editing needs a selected report column and neither Disable method having been
                // called. Remove is also blocked while the sequence runs.
                bool editable = reportColumn != null && m_VariablesEnabled && m_DataModificationsEnabled;
                m_Formula.Enabled = m_Header.Enabled = m_Unit.Enabled = m_Summary.Enabled = editable;
                m_Remove.Enabled = editable && !m_SequenceRunning;
                // Up is off on the first row and Down on the last; with no selection (index -1)
                // both are off.
                m_Up.Enabled = m_Columns.SelectedIndex > 0;
                m_Down.Enabled = m_Columns.SelectedIndex >= 0 && m_Columns.SelectedIndex < m_Columns.Items.Count - 1;
            }
            finally
            {
                m_Loading = false;
            }
        }

        /// <summary>A column of the list: its caption.</summary>
        private sealed class ColumnItem
        {
            public ColumnItem(ColumnInfo column)
            {
                Column = column;
            }

            public ColumnInfo Column { get; private set; }

            public override string ToString()
            {
                // An empty header falls back to the column's original name.
                return string.IsNullOrEmpty(Column.HeaderText) ? Column.OriginalName : Column.HeaderText;
            }
        }
    }
}
