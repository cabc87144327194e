namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command definitions for auto repeat areas.
    /// </summary>
    public static class AutorepeatAreaCommands
    {
        /// <summary>
        /// Command definition prefix
        /// </summary>
        public const string CommandPrefix = "AutorepeatArea";

        /// <summary>
        /// Command Id. Defines new autorepeat area to current range of selected cells
        /// </summary>
        public const string CommandId_DefineAutorepeatArea = "AutorepeatAreaDefineAutorepeatArea";

        /// <summary>
        /// Command Id. Releases the autorepeat area.
        /// </summary>
        public const string CommandId_ReleaseAutorepeatArea = "AutorepeatAreaReleaseAutorepeatArea";

        /// <summary>
        /// Command Id. Performs autorepeat area setup; presents a dialog to the user to enter autorepeat settings.
        /// </summary>
        public const string CommandId_AutorepeatAreaSetup = "AutorepeatAreaAutorepeatAreaSetup";

        /// <summary>
        /// Command Id. Set the vsisiblity of the autorepeat frame.
        /// </summary>
        /// <remarks>
        /// CommandData must be from type bool, TRUE means visible, FALSE not visible.
        /// </remarks>
        public const string CommandId_ShowAutorepeatArea = "AutorepeatAreaShowAutorepeatArea";

        /// <summary>
        /// Command Id. Ensures that current cell selection includes report tables which are partially included in the selection
        /// </summary>
        public const string CommandId_ExpandSelectionToIncludeReportTable = "AutorepeatAreaExpandSelectionToIncludeReportTable";
        
        /// <summary>
        /// Query Id. Gets the autorepeat area description.
        /// </summary>
        public const string QueryId_AutorepeatAreaDescription = "AutorepeatAreaCurrentAutorepeatArea";

        /// <summary>
        /// Query Id. Determines whether the current selection includes report tables only partially. This means that a command to define an autorepeat area for it would fail.
        /// </summary>
        public const string QueryId_IncludedObjectOnlyPartially = "AutorepeatAreaIncludedReportTableOnlyPartially";

        /// <summary>
        /// Query Id. Determines whether the current sheet support autorepeating or not.
        /// </summary>
        public const string QueryId_SupportAutorepeating = "AutorepeatAreaSupportAutorepeating";

        /// <summary>
        /// Query Id. Determines whether an exist a link by zoom area, which identifies situations that prevent a linking by zoom area grouping.
        /// </summary>
        public const string QueryId_ExistsLinkByZoomArea = "AutorepeatAreaExistsLinkByZoomArea";

        /// <summary>
        /// Status change Id. Message send, when autorepeat area setup has changed.
        /// </summary>
        public const string StatusChanged_AutorepeatAreaSetupChanged = "AutorepeatAreaSetupChanged";
    }
}
