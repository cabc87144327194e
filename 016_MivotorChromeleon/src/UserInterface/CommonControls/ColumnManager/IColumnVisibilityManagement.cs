// Written from the callers in 038 (and 034).
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>What a column layout keeps of one column.</summary>
    public interface IColumnVisibilityManagement : System.ICloneable
    {
        /// <summary>The column's name in the grid.</summary>
        string OriginalName { get; }

        string HeaderText { get; set; }

        bool Visible { get; set; }

        int Width { get; set; }

        bool IsCustom { get; }

        GridFontInfo CellFont { get; set; }

        GridHorizontalAlignment HorizontalAlignment { get; set; }
    }
}
