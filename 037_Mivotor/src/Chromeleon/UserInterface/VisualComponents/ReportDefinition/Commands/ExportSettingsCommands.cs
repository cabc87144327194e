namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command ids for settings report definition export parameters.
    /// </summary>
    public static class ExportSettingsCommands
    {
        /// <summary>
        /// Command definition prefix
        /// </summary>
        internal const string CommandPrefix = "ExportSettings";

        /// <summary>
        /// Command Id. Updates the export settings
        /// </summary>
        public const string CommandId_UpdateExportSettings = "ExportSettingsUpdateExportSettings";

        /// <summary>
        /// Query id. Gets the export settings
        /// </summary>
        public const string QueryId_ExportSettings = "ExportSettingsGetExportSettings";

        /// <summary>
        /// Query id. Gets query that says if the user has privilege to modify export settings
        /// </summary>
        public const string QueryId_HasModifyExportSettingsPrivilege = "ExportSettingsHasModifyExportSettingsPrivilege";
    }
}
