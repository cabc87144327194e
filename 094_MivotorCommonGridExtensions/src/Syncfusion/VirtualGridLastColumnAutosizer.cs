using System;
using global::Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>
    /// Keeps the last column of a grid that asks its data (a virtual GridControl) as wide as the
    /// room the other columns leave in the grid, and never narrower than MinimumLastColumnWidth.
    /// </summary>
    public class VirtualGridLastColumnAutosizer
    {
        private readonly GridControl m_Grid;
        private int m_MinimumLastColumnWidth = 50;
        private bool m_Resizing;

        public VirtualGridLastColumnAutosizer(GridControl grid)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");
            m_Grid = grid;
            m_Grid.SizeChanged += (sender, e) => Resize();
            m_Grid.Model.SizeChanged += (sender, e) => Resize();
            Resize();
        }

        public int MinimumLastColumnWidth
        {
            get { return m_MinimumLastColumnWidth; }
            set
            {
                m_MinimumLastColumnWidth = value;
                Resize();
            }
        }

        /// <summary>Gives the last column the width the grid's client area has left.</summary>
        public void Resize()
        {
            int last = m_Grid.Model.ColCount;
            if (m_Resizing || last <= 0)
                return;
            m_Resizing = true;
            try
            {
                int used = 0;
                for (int col = 0; col < last; col++)
                {
                    if (!m_Grid.Model.HideCols[col])
                        used += m_Grid.Model.ColWidths[col];
                }
                int width = Math.Max(m_MinimumLastColumnWidth, m_Grid.GridRectangle.Width - used);
                if (m_Grid.Model.ColWidths[last] != width)
                    m_Grid.Model.ColWidths[last] = width;
            }
            finally
            {
                m_Resizing = false;
            }
        }
    }
}
