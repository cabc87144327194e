using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing
    {
    /// <summary>
    /// Defines command identifiers for data processing framework.
    /// </summary>
    internal class DataProcessingCommands
        {
        #region Commands

        /// <summary>
        /// Identifier of command to change the current pane layout.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Documents
        ///     Row 1 = Active document
        /// </remarks>
        public const string CommandId_ChangeLayout = "ChangeLayout";

        /// <summary>
        /// Identifier of command to change the source id of a specified target.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Pane id (panes which are not linked of every pane if null).
        ///     Column 2 = Time reference used as string ("T0", "T1", "T2", "T3").
        ///     Column 3 = Id of the source.
        /// </remarks>
        public const string CommandId_ChangeLinkedSourceIdOfTarget = "ChangeLinkedSourceIdOfTarget";
        #endregion Commands

        #region Queries

        /// <summary>
        /// Identifier of query for the current pane layout.
        /// </summary>
        /// <returns>
        /// The current pane layout, or null.
        /// </returns>
        public const string QueryId_CurrentPaneLayout = "CurrentPaneLayout";

        /// <summary>
        /// Identifier of query for the pane layout manager.
        /// </summary>
        /// <returns>
        ///	Null if the query fails for some reason; otherwise, the pane layout manager for the view.
        /// </returns>
        public const string QueryId_PaneLayoutManager = "PaneLayoutManager";

        /// <summary>
        /// Identifier of query to determine whether all panes are linked.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Pane id of panes which should be checked if they are linked or null to check all panes.
        /// </remarks>
        /// <returns>
        /// True if all panes are linked, otherwise false.
        /// </returns>
        public const string QueryId_AreAllVisiblePanesLinked = "AreAllVisiblePanesLinked";

        /// <summary>
        /// Identifier of query to determine whether a pane is a linked pane.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Pane id of the pane which should be checked if it is linked or null to check the selected pane.
        /// </remarks>
        /// <returns>
        /// True if the pane is linked, otherwise false.
        /// </returns>
        public const string QueryId_IsSelectedPaneLinked = "IsSelectedPaneLinked";

        /// <summary>
        /// Identifier of query to retrieve the infos of the linked targets of all panes including their linked targets.
        /// </summary>
        /// <returns>
        /// The infos of the linked targets of all the panes in a table.
        /// </returns>
        public const string QueryId_LinkedTargetInfoOfAllPanesAndAllTargets = "LinkedTargetInfoOfAllPanesAndAllTargets";

        /// <summary>
        /// Identifier of query to retrieve the infos of a pane's linked targets.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Pane id of the pane to retrieve the linked target infos.
        /// </remarks>
        /// <returns>
        /// The Linked targets and the source id of the corresponding linked source.
        /// </returns>
        public const string QueryId_LinkedTargetInfoOfPaneAndAllTargets = "LinkedTargetInfoOfPaneAndAllTargets";

        /// <summary>
        /// Identifier of query to retrieve the info of the selected pane and its given linked target.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Time reference used as string ("T0", "T1", "T2", "T3").
        /// </remarks>
        /// <returns>
        /// The Linked target and the source id of the corresponding linked source.
        /// </returns>
        public const string QueryId_LinkedTargetInfoOfSelectedPaneAndCurrentTarget = "LinkedTargetInfoOfSelectedPaneAndCurrentTarget";

        /// <summary>
        /// Identifier of query to retrieve the infos of the linked targets of all panes including their linked targets.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     Obligatory
        ///     Column 1 = Time reference used as string ("T0", "T1", "T2", "T3").
        /// </remarks>
        /// <returns>
        /// The infos of the linked targets of all the panes in a table.
        /// </returns>
        public const string QueryId_LinkedTargetInfoOfAllPanesAndCurrentTarget = "LinkedTargetInfoOfAllPanesAndCurrentTarget";

        /// <summary>
        /// Identifier of query to retrieve the source id of the linked source.
        /// </summary>
        /// <returns>
        /// The source id.
        /// </returns>
        public const string QueryId_LinkSourceId = "LinkSourceId";

        /// <summary>
        /// Identifier of query for retrieving visible link target presentation objects.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     None.
        /// </remarks>
        /// <returns>
        /// The link target presentation objects.
        /// </returns>
        public const string QueryId_VisibleLinkTargetPresentationObjects = "VisibleLinkTargetPresentationObjects";

        /// <summary>
        /// Identifier of query for retrieving selected link target presentation objects.
        /// </summary>
        /// <remarks>
        /// Parameters:
        ///     None.
        /// </remarks>
        /// <returns>
        /// The link target presentation object.
        /// </returns>
        public const string QueryId_SelectedLinkTargetPresentationObject = "SelectedLinkTargetPresentationObject";

        #endregion Queries

        #region StatusChanged

        /// <summary>
        /// Identifier for the status changed notification of layout.
        /// </summary>
        public const string StatusChanged_Layout = "Layout";

        #endregion StatusChanged

        #region Constructor & Destructor

        /// <summary>
        /// Private constructor to avoid construction of an instance.
        /// </summary>
        private DataProcessingCommands()
            { }

        #endregion Constructor & Destructor
        }
    }
