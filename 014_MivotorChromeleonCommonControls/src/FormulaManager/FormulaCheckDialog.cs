/*
 * Builds its list, formula box and buttons in code and fills the list from the report set through
 * FormulaCheckObject. Each row keeps its formula info in the row's Tag. Selecting a row copies its
 * formula into the edit box. Editing and Repair are enabled only when the report allows
 * customization and the location isn't read-only. Repair hands the edited text to the report for
 * the selected location, inside an undo/redo scope when a service was given, and then rebuilds the
 * list.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    /// <summary>
    /// Lists the incorrect formulas of a report and lets the user correct them: each row gives the
    /// formula's location, the formula and what is wrong with it; a corrected formula is handed to
    /// the formula check object's repair (one undo step each) and the list is checked again.
    /// </summary>
    public class FormulaCheckDialog : Form
    {
        private readonly IUndoRedo m_UndoRedo;
        private readonly ListView m_List;
        private readonly TextBox m_Formula;
        private readonly Button m_Repair;
        private IFormulaCheckObject m_FormulaCheckObject;

        public FormulaCheckDialog(IUndoRedo undoRedo, HelpTopicId helpTopic, ICustomFormulaSource customFormulaSource, ISequence sequence)
        {
            m_UndoRedo = undoRedo;
            HelpTopic = helpTopic;
            CustomFormulaSource = customFormulaSource;
            Sequence = sequence;

            m_List = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Dock = DockStyle.Fill };
            m_List.Columns.Add("Location", 140);
            m_List.Columns.Add("Formula", 180);
            m_List.Columns.Add("Error", 220);
            m_Formula = new TextBox { Dock = DockStyle.Fill };
            m_Repair = new Button { Text = "Repair", Dock = DockStyle.Right, Enabled = false };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            // The extra eight pixels cover the 4-pixel padding above and below the text box.
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = m_Formula.PreferredHeight + 8, Padding = new Padding(4) };
            bottom.Controls.Add(m_Formula);
            bottom.Controls.Add(m_Repair);
            bottom.Controls.Add(close);
            // The list is added before the bottom panel because docking is laid out from the
            // last-added control back. The panel takes the bottom strip first and the list fills
            // the rest. In the panel the same rule puts Close at the far right, Repair to its left
            // and the text box in the remaining width.
            Controls.Add(m_List);
            Controls.Add(bottom);

            Text = "Check Formulas";
            ClientSize = new Size(560, 300);
            ShowInTaskbar = false;
            CancelButton = close;
            close.Click += (sender, e) => Close();
            m_List.SelectedIndexChanged += OnSelectedIndexChanged;
            m_Repair.Click += OnRepairClick;
        }

        public HelpTopicId HelpTopic { get; private set; }

        /// <summary>Where the custom formulas the report's formulas may name are kept.</summary>
        public ICustomFormulaSource CustomFormulaSource { get; private set; }

        public ISequence Sequence { get; private set; }

        /// <summary>The report whose formulas are checked.</summary>
        public IFormulaCheckObject FormulaCheckObject
        {
            get { return m_FormulaCheckObject; }
            set
            {
                m_FormulaCheckObject = value;
                // While the dialog is hidden the list is not rebuilt, so CheckFormulas has to be
                // called before the rows match a newly set report.
                if (Visible)
                    CheckFormulas();
            }
        }

        /// <summary>Lists the incorrect formulas of the report (none without a report).</summary>
        public void CheckFormulas()
        {
            m_List.BeginUpdate();
            try
            {
                // Clearing comes before the null check, so with no report the list ends up empty,
                // and the finally block ends the update even on that early return.
                m_List.Items.Clear();
                if (m_FormulaCheckObject == null)
                    return;
                foreach (IFormulaInfo info in m_FormulaCheckObject.GetIncorrectFormulas())
                {
                    // The error column reads as category, colon, details; for example, category
                    // Syntax with details "missing )" gives "Syntax: missing )".
                    string error = info.Error == null ? string.Empty : info.Error.ErrorCategory + ": " + info.Error.ErrorDetails;
                    string location = info.Location == null ? string.Empty : info.Location.LocationName;
                    var item = new ListViewItem(new[] { location, info.Formula, error }) { Tag = info };
                    m_List.Items.Add(item);
                }
            }
            finally
            {
                m_List.EndUpdate();
            }
            // Resets the edit box and the Repair button to match the selection, which after a
            // rebuild is always empty.
            OnSelectedIndexChanged(this, EventArgs.Empty);
        }

        private IFormulaInfo SelectedFormula
        {
            get { return m_List.SelectedItems.Count == 0 ? null : (IFormulaInfo)m_List.SelectedItems[0].Tag; }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            IFormulaInfo info = SelectedFormula;
            m_Formula.Text = info == null ? string.Empty : info.Formula;
            // A formula without a location counts as editable; one whose location is read-only
            // does not.
            bool canRepair = info != null && m_FormulaCheckObject != null && m_FormulaCheckObject.IsFormulaCustomizationAllowed
                             && (info.Location == null || !info.Location.IsReadOnly);
            m_Formula.ReadOnly = !canRepair;
            m_Repair.Enabled = canRepair;
        }

        private void OnRepairClick(object sender, EventArgs e)
        {
            IFormulaInfo info = SelectedFormula;
            if (info == null || m_FormulaCheckObject == null)
                return;
            if (m_UndoRedo != null)
            {
                // The repair runs inside the scope so it is recorded on the given undo/redo
                // service, labelled with the dialog caption; without a service it is applied
                // directly.
                using (new UndoRedoCommandScope(m_UndoRedo, Text, Text))
                {
                    m_FormulaCheckObject.RepairFormula(info.Location, m_Formula.Text);
                }
            }
            else
            {
                m_FormulaCheckObject.RepairFormula(info.Location, m_Formula.Text);
            }
            // Rebuilding drops the row if the repaired formula is now correct and clears the
            // selection, which disables Repair again.
            CheckFormulas();
        }
    }
}
