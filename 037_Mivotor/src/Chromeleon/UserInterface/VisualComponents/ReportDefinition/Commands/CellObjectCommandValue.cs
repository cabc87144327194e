/*
 * Holds a cell object together with a snapshot of the contents of a cell range, taken from the
 * parent's cell renderer at construction, for use as a command value. The one-argument constructor
 * snapshots the object's own range, and the snapshot covers every content option except row
 * heights.
 */
using System;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    internal class CellObjectCommandValue : SheetObjectCommandValue
    {
                public CellObjectCommandValue(ICellObject cellObject)
            : this(cellObject, cellObject.Range)
        {
        }

        public CellObjectCommandValue(ICellObject cellObject, CellRange range)
            : base(cellObject)
        {
            m_CellRangeContent = cellObject.Parent.Renderer.CellRenderer.SaveCellContents(range, ContentOption.All & ~ContentOption.RowHeight, false);
        }

        public CellRangeContent CellRangeContent
        {
            get { return m_CellRangeContent; }
        }

        public new ICellObject SheetObject
        {
            get { return base.SheetObject as ICellObject; }
        }

        private CellRangeContent m_CellRangeContent;
    }
}
