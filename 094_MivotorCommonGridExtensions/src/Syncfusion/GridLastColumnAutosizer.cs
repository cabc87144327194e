using System;
using System.Linq;
using global::Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>
    /// Keeps the last shown column of a grouping grid as wide as the room the other columns leave in the
    /// grid, and never narrower than MinimumLastColumnWidth.
    /// </summary>
    public class GridLastColumnAutosizer
    {
        private readonly GridGroupingControl m_Grid;
        private int m_MinimumLastColumnWidth = 50;

        public GridLastColumnAutosizer(GridGroupingControl grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }
            m_Grid = grid;
            m_Grid.SizeChanged += OnChanged;
            m_Grid.TableModel.SizeChanged += OnChanged;
            m_Grid.TableDescriptor.ColumnsChanged += OnChanged;
            Resize();
        }

        /// <summary>Whether the autosizer follows the grid's changes (while false it leaves the last column as it is).</summary>
        public bool Attached { get; set; } = true;

        /// <summary>Stops following the grid for good.</summary>
        public void Detach()
        {
            Attached = false;
            m_Grid.SizeChanged -= OnChanged;
            m_Grid.TableModel.SizeChanged -= OnChanged;
            m_Grid.TableDescriptor.ColumnsChanged -= OnChanged;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (Attached)
            {
                Resize();
            }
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

        private bool m_Resizing;

        /// <summary>Gives the last column the width the grid's client area has left.</summary>
        public void Resize()
        {
            int last = m_Grid.TableDescriptor.ShownColumns.Length;
            if (m_Resizing || last == 0)
            {
                return;
            }
            m_Resizing = true;
            try
            {
                int used = m_Grid.TableModel.ColWidths.GetTotal(0, last - 1);
                int width = Math.Max(m_MinimumLastColumnWidth, m_Grid.TableControl.GridRectangle.Width - used);
                if (m_Grid.TableModel.ColWidths[last] != width)
                {
                    m_Grid.TableModel.ColWidths[last] = width;
                }
            }
            finally
            {
                m_Resizing = false;
            }
        }
    }
}
