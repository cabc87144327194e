/*
 * An immutable record that pairs a link target with a source type and the source id it is linked
 * to. Its properties are set only by the constructor.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    internal class LinkedTargetInfo
    {
        public LinkedTargetInfo(ILinkTarget linkTarget, LinkSourceType linkSourceType, string linkedSourceId)
        {
            LinkTarget = linkTarget;
            LinkSourceType = linkSourceType;
            LinkedSourceId = linkedSourceId;
        }

        public ILinkTarget LinkTarget
        {
            get; private set;
        }

        public LinkSourceType LinkSourceType
        {
            get; private set;
        }

        public string LinkedSourceId
        {
            get; private set; 
        }
    }
}
