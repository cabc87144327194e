namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    // presentation object associated with the control object pane
    // used to detect, whether a control object is a possible link source
    public interface ILinkSourcePrinterLayoutPresentationObject
    {
        /// <summary>
        /// The link source of the control object.
        /// </summary>
        ILinkSource LinkSource { get; }

        /// <summary>
        /// If True, than the control object can send linking events.
        /// If False, than the control object does not emit any linking event
        /// </summary>
        bool SendLinkingEvents { get; set; }
    }
}
