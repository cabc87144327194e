/*
 * Supplies a grid row header whose renderer labels each displayed row with the one-based source
 * position of its parent record, and leaves rows without a parent record blank.
 */
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.GridExtensions.Syncfusion;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
  internal class SequenceEditorRowHeaderCellModel : GridRowHeaderCellModel
  {
    public SequenceEditorRowHeaderCellModel(GridModel grid)
      : base(grid)
    {
    }

    /// <summary>
    /// Each control gets its own renderer bound to this model.
    /// </summary>
    public override GridCellRendererBase CreateRenderer(GridControlBase control)
    {
      return new SequenceEditorRowHeaderCellRenderer(control, this);
    }
  }

  internal class SequenceEditorRowHeaderCellRenderer : GridRowHeaderCellRenderer
  {
    public SequenceEditorRowHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
      : base(grid, cellModel)
    {
    }

    protected override string GetRowHeaderText(int rowIndex, int colIndex, GridStyleInfo style)
    {
      var num = 0;
      if (TableControl.Table.DisplayElements[rowIndex].ParentRecord != null)
        // the record index is zero based
        num = TableControl.Table.DisplayElements[rowIndex].ParentRecord.GetSourceIndex() + 1;

      // A record at source index 4 shows "5"; with no parent record, or a source index of -1, num
      // stays at or below zero and the header is empty.
      return num <= 0 ? string.Empty : num.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }

  }

}
