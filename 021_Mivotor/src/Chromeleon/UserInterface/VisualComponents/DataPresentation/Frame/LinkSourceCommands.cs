/*
 * Query ids used with QueryStatus on a link source's command target.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class LinkSourceCommands
    {
        public const string QueryId_CurrentLinkSource = "CurrentLinkSource";
        public const string QueryId_Environment = "Environment";
    }
}
