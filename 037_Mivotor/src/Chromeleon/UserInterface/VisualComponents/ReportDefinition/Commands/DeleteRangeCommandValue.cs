using System.Collections.Generic;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command value object for DeleteRange command
    /// </summary>
    public class DeleteRangeCommandValue : ClearRangeCommandValue
    {
        /// <summary>
        /// List of deleted columns widths/row heights
        /// </summary>
        private readonly IList<double> m_ColumnRowSizes;

        /// <summary>
        /// Creates a new instance of the DeleteRangeCommandValue class
        /// </summary>
        /// <param name="columnRowSizes">List of deleted columns widths/row heights</param>
        /// <param name="rangeClearedEventArgs">Clear range event args</param>
        /// <param name="deletedSheetObjects">List of deleted sheet objects</param>
        public DeleteRangeCommandValue(IList<double> columnRowSizes,
            RangeClearedEventArgs rangeClearedEventArgs,
            IList<SheetObjectCommandValue> deletedSheetObjects)
            : base(rangeClearedEventArgs, deletedSheetObjects)
        {
            // Sizes are stored as given. The code does not check that there is one size per
            // deleted column or row.
            m_ColumnRowSizes = columnRowSizes;
        }

        /// <summary>
        /// List of deleted columns widths/row heights
        /// </summary>
        public IList<double> ColumnRowSizes
        {
            get { return m_ColumnRowSizes; }
        }
    }
}
