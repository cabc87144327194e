namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
    /// <summary>
    /// Defines the level of the ribbon presence.
    /// </summary>
    public enum RibbonLevel
    {
        /// <summary>
        /// Implies that the ribbon presence is a direct child presence
        /// of the main window presence. In this case the owner id of the
        /// ribbon presence is null.
        /// </summary>
        FrameWork,

        /// <summary>
        /// Implies that the ribbon presence is a child of a data presentation view
        /// </summary>
        DataPresentationCategory,

        /// <summary>
        /// Implies that the ribbon presence is a child presence
        /// of another data presentation object presence. For example: A
        /// ribbon presence belongs to the data presentation simple pane.
        /// </summary>
        DataPresentationObject,

        /// <summary>
        /// Implies that the ribbon presence is a child presence
        /// of another data presentation object sub presence. For example: A
        /// ribbon presence belongs to the HTML-view, as simple pane.
        /// </summary>
        DataPresentationSubObject,

        /// <summary>
        /// Implies that the ribbon presence is a child presence
        /// of a auto ribbon presence. For example: A
        /// ribbon presence belongs to the selected pane or column.
        /// </summary>
        DataPresentationObjectContext
    }
}
