/*
 * Defines a Syncfusion static grid cell model that draws through LinkLabelCellRenderer. It exposes
 * a LinkClicked event that callers raise for a given row and column.
 */
using System;
using System.Runtime.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.EventsHelper;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class LinkLabelCellModel : GridStaticCellModel
    {
        /// <summary>
        /// Backing delegate behind the explicit add and remove accessors.
        /// </summary>
        private EventHandler<GridCellEventArgs> m_LinkClicked;

        public event EventHandler<GridCellEventArgs> LinkClicked
        {
            add
            {
                m_LinkClicked += value;
            }
            remove
            {
                m_LinkClicked -= value;
            }
        }
        /// <summary>
        /// Get or sets function for checking value
        /// of 'Is cell visited' for specified cell.
        /// Used for testing purposes only.
        /// </summary>
        public Func<int, int, bool> IsCellVisited { get; set; }
        
        /// <summary>
        /// Serialization constructor that hands the stored state to the base model.
        /// </summary>
        protected LinkLabelCellModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public LinkLabelCellModel(GridModel grid) : base(grid)
        {
            // With floating off, long link text does not spread into neighbouring empty cells.
            AllowFloating = false;
        }

        public override GridCellRendererBase CreateRenderer(Syncfusion.Windows.Forms.Grid.GridControlBase control)
        {
            return new LinkLabelCellRenderer(control, this);
        }

        public void RaiseLinkClicked(int rowIndex, int colIndex)
        {
            // Fire comes from the events helper; the arguments carry the clicked cell's row and
            // column.
            m_LinkClicked.Fire(this, new GridCellEventArgs(rowIndex, colIndex));
        }
    }
}
