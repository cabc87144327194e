/*
 * Contract for a print sheet that is filled with headlines, name and value properties, text,
 * images, check states, grouping grids and printable objects, and that exposes its renderer and
 * its owning print document. Every write method returns an int, and all but WriteImage take a
 * starting row. IPrintableObject.WriteTo has the same row-in, int-out shape as WriteObject.
 */
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    public interface IPrintSheet
    {
        ISheet Renderer { get; }

        IPrintDocument PrintDocument { get; }

        int WriteHeadline(string text, int row);

        int WriteProperty(string name, string value, int row);

        int WriteProperty(string name, string value, string unit, int row);

        int WritePropertyYesNo(string name, bool value, int row);

        int WritePropertyName(string propertyName, int row);

        int WritePropertyValue(string propertyValue, int row);

        int WritePropertyValue(string propertyValue, Color color, int row);

        int WriteText(string text, int col, int row, Font font, Color color);

        /// <summary>
        /// Unlike the other writers, this one takes no row, because the cell range sets where the
        /// image goes.
        /// </summary>
        int WriteImage(Image image, GraphicalObjectCellRange cellRange);

        int WriteCheckState(CheckState checkState, string text, int row);

        int WriteGridGroupingControl(GridGroupingControl grid, int row);

        int WriteGridGroupingControl(GridGroupingControl grid, int row, bool includeUnits);

        /// <summary>
        /// options chooses whether only the selected rows are printed (with units).
        /// </summary>
        int WriteGridGroupingControl(GridGroupingControl grid, int row, Syncfusion.GridHelperClasses.GroupingGridConverter.ConverterOptions options);

        int WriteObject(IPrintableObject printableObject, int row);

        void AutoFitValueColumnWidth();
    }
}
