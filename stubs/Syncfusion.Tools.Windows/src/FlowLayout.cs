// Stand-in for Syncfusion.Windows.Forms.Tools.FlowLayout and GridBagLayout (Syncfusion.Tools.Windows): layout
// components for a container control. FlowLayout places the children in rows from the left (Near), the
// center or the right, wrapping at the container's width. GridBagLayout keeps a cell position for each child;
// the children are ordered by it (column, then row) from the left along the container's bottom edge.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum FlowAlignment
    {
        Near,
        Center,
        Far,
    }

    public class FlowLayout : Component, ISupportInitialize
    {
        private Control m_Container;

        public FlowLayout()
        {
        }

        public FlowLayout(IContainer container)
        {
            container?.Add(this);
        }

        public FlowAlignment Alignment { get; set; }

        public int HGap { get; set; } = 4;

        public int VGap { get; set; } = 4;

        public Control ContainerControl
        {
            get { return m_Container; }
            set
            {
                if (m_Container != null)
                {
                    m_Container.Layout -= OnLayout;
                }
                m_Container = value;
                if (m_Container != null)
                {
                    m_Container.Layout += OnLayout;
                    m_Container.PerformLayout();
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void OnLayout(object sender, LayoutEventArgs e)
        {
            int width = m_Container.ClientSize.Width;
            int top = VGap;
            var row = new List<Control>();
            int rowWidth = HGap;
            foreach (Control child in m_Container.Controls.Cast<Control>().Where(c => c.Visible))
            {
                if (row.Count > 0 && rowWidth + child.Width + HGap > width)
                {
                    top = PlaceRow(row, rowWidth, top, width);
                    row.Clear();
                    rowWidth = HGap;
                }
                row.Add(child);
                rowWidth += child.Width + HGap;
            }
            PlaceRow(row, rowWidth, top, width);
        }

        private int PlaceRow(List<Control> row, int rowWidth, int top, int width)
        {
            if (row.Count == 0)
            {
                return top;
            }
            int left = Alignment == FlowAlignment.Near ? HGap : Alignment == FlowAlignment.Center ? (width - rowWidth) / 2 + HGap : width - rowWidth + HGap;
            int height = 0;
            foreach (Control child in row)
            {
                child.Location = new System.Drawing.Point(left + m_Container.AutoScrollOffset.X, top);
                left += child.Width + HGap;
                height = Math.Max(height, child.Height);
            }
            return top + height + VGap;
        }
    }

    public class GridBagConstraints
    {
        internal event EventHandler Changed;

        private int m_GridPosX;
        private int m_GridPosY;

        public int GridPosX
        {
            get { return m_GridPosX; }
            set { m_GridPosX = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public int GridPosY
        {
            get { return m_GridPosY; }
            set { m_GridPosY = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class GridBagLayout : Component, ISupportInitialize
    {
        private readonly Dictionary<Control, GridBagConstraints> m_Constraints = new Dictionary<Control, GridBagConstraints>();

        public GridBagLayout()
        {
        }

        public GridBagLayout(IContainer container)
        {
            container?.Add(this);
        }

        /// <summary>Raised when a child's position changed.</summary>
        public event EventHandler LayoutChanged;

        /// <summary>
        /// The container is only stored here and nothing in this class moves its children, unlike
        /// Syncfusion's GridBagLayout, which lays them out in its grid cells.
        /// </summary>
        public Control ContainerControl { get; set; }

        /// <summary>
        /// Creates and stores constraints on the first request for a control, so every control that
        /// is asked about ends up in OrderedControls.
        /// </summary>
        public GridBagConstraints GetConstraintsRef(Control control)
        {
            GridBagConstraints constraints;
            if (!m_Constraints.TryGetValue(control, out constraints))
            {
                constraints = new GridBagConstraints();
                constraints.Changed += (sender, e) => LayoutChanged?.Invoke(this, EventArgs.Empty);
                m_Constraints[control] = constraints;
            }
            return constraints;
        }

        /// <summary>
        /// Returns the stored object itself, so changes to it reach the layout; Syncfusion's
        /// GetConstraints returns a copy, and only GetConstraintsRef gives the stored object.
        /// </summary>
        public GridBagConstraints GetConstraints(Control control)
        {
            return GetConstraintsRef(control);
        }

        /// <summary>The children with a position, ordered by column and row.</summary>
        public IEnumerable<Control> OrderedControls()
        {
            return m_Constraints.OrderBy(p => p.Value.GridPosX).ThenBy(p => p.Value.GridPosY).Select(p => p.Key);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
