namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Commands
{
    /// <summary>
    /// The command interface of the printer layout editor
    /// </summary>
    internal class PrinterLayoutEditorCommands
    {
        /// <summary>
        /// Activate page preview mode
        /// </summary>
        public const string CommandId_OpenPagePreview = "OpenPagePreview";

        /// <summary>
        /// Close page preview mode
        /// </summary>
        public const string CommandId_ClosePagePreview = "ClosePagePreview";
    }
}
