/*
 * Holds the string ids used to send preview commands, run queries and report status changes for
 * report previews. The electronic-report subclass adds injection navigation ids. Neither class can
 * be created from outside: the base constructor is protected and the subclass constructor is
 * private. They are used only for their constants, which are inherited, so the subclass exposes
 * both sets of ids.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Commands
{
    public class PreviewCommands
    {
        #region Command ids
        public const string CommandId_GotoPage = "GotoPage";

        public const string CommandId_GotoNextPage = "GotoNextPage";

        public const string CommandId_GotoPreviousPage = "GotoPreviousPage";

        public const string CommandId_Print = "Print";

        public const string CommandId_GotoSheet = "GotoSheet";

        public const string CommandId_ZoomIn = "ZoomIn";

        public const string CommandId_ZoomOut = "ZoomOut";

        public const string CommandId_ChangeZoomFactor = "ChangeZoomFactor";
        #endregion

        #region Query ids
        public const string QueryId_ZoomFactor = "ZoomFactor";

        public const string QueryId_ChannelNavigationAvailable = "ChannelNavigationAvailable";

        public const string QueryId_PrintPreviewerAvailable = "PrintPreviewerAvailable";

        public const string QueryId_NotInterpretedPageHeader = "NotInterpretedPageHeader";

        public const string QueryId_NotInterpretedPageFooter = "NotInterpretedPageFooter";

        public const string QueryId_SheetListAvailable = "SheetListAvailable";
        #endregion

        #region Status changed ids

        /// <summary>
        /// The value is "SheetChanged", not "CurrentSheetChanged", so listeners must compare
        /// against this constant and not against the field name.
        /// </summary>
        public const string StatusChanged_CurrentSheetChanged = "SheetChanged";

        public const string StatusChanged_SelectedSheetChanged = "SelectedSheetChanged";

        public const string StatusChanged_CurrentPageChanged = "CurrentPageChanged";

        public const string StatusChanged_ChannelChanged = "ChannelChanged";

        public const string StatusChanged_PeakChanged = "PeakChanged";

        public const string StatusChanged_InjectionChanged = "InjectionChanged";

        public const string StatusChanged_PrintPreviewerInitialized = "PrintPreviewerInitialized";

        public const string StatusChanged_ZoomFactorChanged = "ZoomFactorChanged";
        #endregion

        #region Constructor

        /// <summary>
        /// Protected so that only subclasses such as ElectronicReportPreviewCommands can derive
        /// from it; instances are never needed.
        /// </summary>
        protected PreviewCommands()
        {
        }

        #endregion
    }

    public class ElectronicReportPreviewCommands : PreviewCommands
    {
        #region Command ids
        public const string CommandId_GotoNextInjection = "GotoNextInjection";

        public const string CommandId_GotoPreviousInjection = "GotoPreviousInjection";
        #endregion

        #region Constructor

        /// <summary>
        /// Private, and there are no factory members, so this class is never instantiated; it only
        /// adds injection navigation ids.
        /// </summary>
        private ElectronicReportPreviewCommands()
        {
        }

        #endregion
    }
}
