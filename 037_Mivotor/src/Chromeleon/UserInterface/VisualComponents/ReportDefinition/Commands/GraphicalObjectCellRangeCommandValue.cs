using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// A command value needed for the checker to check the minimum distance between two graphical objects
    /// </summary>
    internal class GraphicalObjectCellRangeCommandValue
    {

        /// <summary>
        /// Constructor for the command value
        /// </summary>
        public GraphicalObjectCellRangeCommandValue(string objId, GraphicalObjectCellRange cellRange)
        {
            // Holds the object id and its target range together so one object's range can be
            // checked against the others.
            ObjectId = objId;
            CellRange = cellRange;
        }

        /// <summary>
        /// ID of the graphical object being moved
        /// </summary>
        public string ObjectId { get; private set; }
        /// <summary>
        /// New cell range of the graphical object
        /// </summary>
        public GraphicalObjectCellRange CellRange { get; private set; }
    }
}
