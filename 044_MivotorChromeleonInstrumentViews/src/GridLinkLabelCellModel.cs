using System;
using Syncfusion.Windows.Forms.Grid;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Handles modifications to the cell renderer for a specific cell
    /// </summary>
    public class GridLinkLabelCellModel : GridStaticCellModel
    {
        private Action<GridStyleInfo> m_LinkAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridLinkLabelCellModel"/>class.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The destination  for this serialization.</param>
        protected GridLinkLabelCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Without a link action, clicks on this cell do nothing.
        /// </summary>
        public GridLinkLabelCellModel(GridModel grid)
            : base(grid)
        {
            // Needed to fix Ticket #270320 Issue#29047 - Column moving confusion
            AllowFloating = false;
        }

        public GridLinkLabelCellModel(GridModel grid, Action<GridStyleInfo> linkAction)
            : base(grid)
        {
            // Needed to fix Ticket #270320 Issue#29047 - Column moving confusion
            AllowFloating = false;

            m_LinkAction = linkAction;
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            // Every renderer gets the same action. It may be null, and then clicks are ignored.
            return new GridLinkLabelCellRenderer(control, this, m_LinkAction);
        }
    }
}
