/*
 * Query ids used with QueryStatus on a link target's command target.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class LinkTargetCommands
    {
        public const string QueryId_LinkSettings = "LinkSettings";
        public const string QueryId_Environment = "Environment";
    }
}
