using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// A report column as the column manager edits it: a copy of the layout's column whose formulas the user
    /// changes; on OK the layout's column takes them (<see cref="ReportColumn.UpdateFrom"/>). Written from the
    /// callers in 038.
    /// </summary>
    public class EditedFormulaEditor : ReportColumn
    {
        public EditedFormulaEditor(ReportColumn column)
            : base(column.Id, column.Formula, column.HeaderFormula, column.UnitFormula, column.Summary)
        {
            Column = column;
        }

        /// <summary>The layout's column being edited.</summary>
        public ReportColumn Column { get; private set; }
    }
}
