using Syncfusion.Windows.Forms.Grid;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Handles modifications to the cell renderer for a specific cell
    /// </summary>
    public class GridPushButtonImageCellModel : GridPushButtonCellModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridPushButtonImageCellModel"/>class.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The destination  for this serialization.</param>
        protected GridPushButtonImageCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Use this model for cells whose BackgroundImage should be painted on a push button.
        /// </summary>
        public GridPushButtonImageCellModel(GridModel grid) : base(grid)
        {
        }

        /// <summary>
        /// Every grid control gets its own renderer, built with this model.
        /// </summary>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridPushButtonImageCellRenderer(control, this);
        }
    }
}
