using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model
{
    /// <summary>A series of a sheet chart: a named range of cells on a sheet (by the sheet's id).</summary>
    public class SheetChartingVariable
    {
        public SheetChartingVariable(string name, string sheetId, CellRange range)
        {
            Name = name;
            SetRange(sheetId, range);
        }

        public string Name { get; set; }

        public string SheetId { get; private set; }

        public CellRange Range { get; private set; }

        public void SetRange(string sheetId, CellRange range)
        {
            SheetId = sheetId;
            Range = range;
        }
    }
}
