/*
 * String identifiers for image, page-layout and print-settings commands, queries and status-change
 * events, kept as public constants so that senders and handlers refer to one value. Page-layout
 * and print-settings ids are built by prepending the class's CommandPrefix at compile time, so
 * "PageLayout" + "Margins" gives "PageLayoutMargins". The image ids and two page-layout event ids
 * carry no prefix. C# inlines const strings into every caller at compile time, so a changed value
 * takes effect elsewhere only after those callers are rebuilt.
 */
#region ImageObjectCommands
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    #region ImageObjectCommand class
    /// <summary>
    /// These ids have no prefix, so their values are just "FlipVertical", "FlipHorizontal",
    /// "RotateLeft90" and "RotateRight90".
    /// </summary>
    public static class ImageObjectCommands
    {
        #region Command Ids
        public const string CommandId_FlipVertical = "FlipVertical";
        public const string CommandId_FlipHorizontal = "FlipHorizontal";
        public const string CommandId_RotateLeft90 = "RotateLeft90";
        public const string CommandId_RotateRight90 = "RotateRight90";
        #endregion
    }
    #endregion
}
#endregion

#region PageLayoutCommands
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    #region PageLayoutCommands class
    public static class PageLayoutCommands
    {
        #region Command Prefix
        /// <summary>
        /// Changing this prefix changes the value of every prefixed id below at once, such as
        /// "PageLayoutOrientation".
        /// </summary>
        public const string CommandPrefix = "PageLayout";
        #endregion

        #region Command Ids
        public const string CommandId_Margins = CommandPrefix + "Margins";
        public const string CommandId_Orientation = CommandPrefix + "Orientation";
        public const string CommandId_PrintArea = CommandPrefix + "PrintArea";
        public const string CommandId_ShowPageBreaks = CommandPrefix + "ShowPageBreaks";
        /// <summary>
        /// The value ends in the singular "PrintTitle", giving "PageLayoutPrintTitle".
        /// </summary>
        public const string CommandId_PrintTitles = CommandPrefix + "PrintTitle";
        public const string CommandId_PaperSize = CommandPrefix + "PaperSize";
        public const string CommandId_PrintScaling = CommandPrefix + "PrintScaling";
        public const string CommandId_PrintGridlines = CommandPrefix + "PrintGridlines";
        public const string CommandId_PrintHeadings = CommandPrefix + "PrintHeadings";
        public const string CommandId_PageSetup = CommandPrefix + "PageSetup";
        public const string CommandId_AddPageBreak = CommandPrefix + "AddPageBreak";
        public const string CommandId_RemovePageBreak = CommandPrefix + "RemovePageBreak";
        public const string CommandId_RemoveAllPageBreaks = CommandPrefix + "RemoveAllPageBreaks";
        /// <summary>
        /// The value is "PageLayoutUpdatePageSettingsOfAllSheets", which differs in wording from
        /// the constant's name.
        /// </summary>
        public const string CommandId_UpdatePrinterSettingsOfAllSheets = CommandPrefix + "UpdatePageSettingsOfAllSheets";
        #endregion

        #region Query Ids
        /// <summary>
        /// Most query ids insert "Current", giving for example "PageLayoutCurrentMargins", which
        /// keeps them distinct from the matching command ids.
        /// </summary>
        public const string QueryId_Margins = CommandPrefix + "CurrentMargins";
        public const string QueryId_Orientation = CommandPrefix + "CurrentOrientation";
        /// <summary>
        /// This has the same value as CommandId_ShowPageBreaks, "PageLayoutShowPageBreaks";
        /// QueryId_PaperSize likewise equals CommandId_PaperSize.
        /// </summary>
        public const string QueryId_ShowPageBreaks = CommandPrefix + "ShowPageBreaks";
        public const string QueryId_PrintTitles = CommandPrefix + "CurrentPrintTitles";
        public const string QueryId_PrintArea = CommandPrefix + "CurrentPrintArea";
        public const string QueryId_PaperSize = CommandPrefix + "PaperSize";
        public const string QueryId_PrintScaling = CommandPrefix + "CurrentPrintScaling";
        public const string QueryId_PrintGridlines = CommandPrefix + "CurrentPrintGridlines";
        public const string QueryId_PrintHeadings = CommandPrefix + "CurrentPrintHeadings";
        public const string QueryId_PageSetup = CommandPrefix + "CurrentPageSetup";
        public const string QueryId_RowPageBreaks = CommandPrefix + "RowPageBreaks";
        #endregion

        #region Event Ids
        public const string StatusChanged_PageLayoutChanged = CommandPrefix + "Changed";
        /// <summary>
        /// This and the next event id skip the prefix, so the value is plain
        /// "PageOrientationChanged", unlike "PageLayoutChanged" above.
        /// </summary>
        public const string StatusChanged_PageOrientationChanged = "PageOrientationChanged";
        public const string StatusChanged_PageSetupChanged = "PageSetupChanged";
        #endregion
    }
    #endregion
}
#endregion

#region PrintSettingsCommands
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    #region PrintSettingsCommands class
    public static class PrintSettingsCommands
    {
        #region Command Prefix
        public const string CommandPrefix = "PrintSettings";
        #endregion

        #region Command Ids
        /// <summary>
        /// The prefix is repeated, so the value is "PrintSettingsUpdatePrintSettings".
        /// </summary>
        public const string CommandId_UpdatePrintSettings = CommandPrefix + "UpdatePrintSettings";
        #endregion

        #region Query Ids
        public const string QueryId_PrintSettings = CommandPrefix + "GetPrintSettings";
        /// <summary>
        /// Returns a bool.
        /// </summary>
        public const string QueryId_HasModifyPrintSettingsPrivilege = CommandPrefix + "HasModifyPrintSettingsPrivilege";
        #endregion

        #region Event Ids
        /// <summary>
        /// The event value is likewise doubled: "PrintSettingsPrintSettingsChanged".
        /// </summary>
        public const string StatusChanged_PrintSettingsChanged = CommandPrefix + "PrintSettingsChanged";
        #endregion
    }
    #endregion
}
#endregion
