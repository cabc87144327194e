using System.Collections.Generic;
using System.Drawing;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities
{
    /// <summary>Marks the cells a chart reads on a sheet, and takes the marks away again.</summary>
    public class ChartRangeSelector
    {
        private static readonly Color s_MarkerColor = Color.Blue;

        private readonly ISheet m_Sheet;
        private readonly List<CellRange> m_MarkedRanges = new List<CellRange>();

        public ChartRangeSelector(ISheet sheet)
        {
            m_Sheet = sheet;
        }

        /// <summary>Marks the ranges (the marks of an earlier selection go).</summary>
        public void Select(IEnumerable<CellRange> ranges)
        {
            Restore();
            if (m_Sheet == null)
            {
                return;
            }
            foreach (CellRange range in ranges)
            {
                m_Sheet.CellRenderer.SetMarkers(range, MarkerType.Drag, s_MarkerColor);
                m_MarkedRanges.Add(range);
            }
        }

        /// <summary>Takes the marks away.</summary>
        public void Restore()
        {
            if (m_Sheet != null)
            {
                foreach (CellRange range in m_MarkedRanges)
                {
                    m_Sheet.CellRenderer.SetMarkers(range, MarkerType.None, Color.Empty);
                }
            }
            m_MarkedRanges.Clear();
        }
    }
}
