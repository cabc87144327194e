using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Contains information about linked sheet objects
    /// </summary>
    public class LinkedSheetObjectInfo
    {
        /// <summary>
        /// Sheet object id
        /// </summary>
        public string SheetObjectId { get; private set; }
        
        /// <summary>
        /// Link source type
        /// </summary>
        public LinkSourceType LinkSourceType { get; private set; }
        
        /// <summary>
        /// Id of linked source
        /// </summary>
        public string LinkedSourceId { get; private set; }

        /// <summary>
        /// Constructs the LinkedSheetObjectInfo.
        /// </summary>
        /// <param name="sheetObjectId">Sheet object id</param>
        /// <param name="linkSourceType">Link source type</param>
        /// <param name="linkedSourceId">Id of linked source</param>
        public LinkedSheetObjectInfo(string sheetObjectId, LinkSourceType linkSourceType, string linkedSourceId)
        {
            // All three values are stored unchecked. Nothing here checks that LinkedSourceId
            // matches LinkSourceType.
            SheetObjectId = sheetObjectId;
            LinkSourceType = linkSourceType;
            LinkedSourceId = linkedSourceId;
        }
    }
}
