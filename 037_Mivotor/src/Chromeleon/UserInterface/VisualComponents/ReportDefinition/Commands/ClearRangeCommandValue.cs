using System.Collections.Generic;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command value object for ClearRange command
    /// </summary>
    public class ClearRangeCommandValue
    {
        /// <summary>
        /// Both fields are set once. The stored references are kept as given, and null is not
        /// rejected.
        /// </summary>
        private readonly RangeClearedEventArgs m_RangeClearedEventArgs;
        private readonly IList<SheetObjectCommandValue> m_DeletedSheetObjects;
      
        /// <summary>
        /// Creates a new instance of the ClearRangeCommandValue class
        /// </summary>
        /// <param name="rangeClearedEventArgs">Clear range event args</param>
        /// <param name="deletedSheetObjects">List of deleted sheet objects</param>
        public ClearRangeCommandValue(RangeClearedEventArgs rangeClearedEventArgs, IList<SheetObjectCommandValue> deletedSheetObjects)
        {
            // The list is stored as passed in, so later changes the caller makes to it still show
            // through this value.
            m_RangeClearedEventArgs = rangeClearedEventArgs;
            m_DeletedSheetObjects = deletedSheetObjects;
        }

        /// <summary>
        /// Clear range event args
        /// </summary>
        public RangeClearedEventArgs RangeClearedEventArgs
        {
            get { return m_RangeClearedEventArgs; }
        }

        /// <summary>
        /// List of deleted sheet objects
        /// </summary>
        public IList<SheetObjectCommandValue> DeletedSheetObjects
        {
            get { return m_DeletedSheetObjects; }
        }
    }
}
