/*
 * Immutable record of everything a redo of a sheet insertion needs. It holds the sheet's index and
 * name, its description, a snapshot of its cell contents, its row heights and column widths, the
 * indexes of hidden rows and columns, and the renderer settings serialized as XML. The constructor
 * only stores the references it receives, so the lists, the content snapshot and the XML document
 * are shared with the caller and not copied.
 */
using System.Collections.Generic;
using System.Xml;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    internal class RedoInsertSheetCommandValue
    {
        public int SheetIndex { get; private set; }

        public string SheetName { get; private set; }

        public ISheetDescription SheetDescription { get; private set; }

        public CellRangeContent CellRangeContent { get; private set; }

        public IList<double> RowHeights { get; private set; }

        public IList<double> ColumnWidths { get; private set; }

        public IList<int> HiddenRows { get; private set; }

        public IList<int> HiddenColumns { get; private set; }

        public XmlDocument SerializedRendererSettings { get; private set; }

        public RedoInsertSheetCommandValue(int sheetIndex,
                                           string sheetName,
                                           ISheetDescription sheetDescription,
                                           CellRangeContent cellRangeContent,
                                           IList<double> rowHeights,
                                           IList<double> columnWidths,
                                           IList<int> hiddenRows,
                                           IList<int> hiddenColumns,
                                           XmlDocument serializedRendererSettings)
        {
            SheetIndex = sheetIndex;
            SheetName = sheetName;
            SheetDescription = sheetDescription;
            CellRangeContent = cellRangeContent;
            RowHeights = rowHeights;
            ColumnWidths = columnWidths;
            HiddenRows = hiddenRows;
            HiddenColumns = hiddenColumns;
            SerializedRendererSettings = serializedRendererSettings;
        }
    }
}
