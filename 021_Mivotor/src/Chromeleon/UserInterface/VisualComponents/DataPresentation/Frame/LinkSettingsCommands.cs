/*
 * Holds the ids shared by link settings commands and status messages. It also builds the command
 * that moves a settings entry from one source id to another.
 */
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class LinkSettingsCommands
    {
        public const string CommandId_ChangeLinkedSource = "ChangeLinkedSource";
        public const string QueryId_SelectedLinkSource = "SelectedLinkSource";
        public const string StatusChanged_LinkSettings = "LinkSettingsChanged";

        /// <summary>
        /// As in the chromatogram factories, the new id reaches the command before the old one.
        /// Unlink passes string.Empty as the new id to remove a link.
        /// </summary>
        public static IChangeCommand CreateChangeLinkSourceCommand(LinkSourceType linkSourceType, string oldLinkSourceId, string newLinkSourceId)
        {
            return new ChangeLinkSourceCommand(linkSourceType, CommandId_ChangeLinkedSource, CommandId_ChangeLinkedSource, Properties.Resources.ChangeCommand_LinkSource, Properties.Resources.ChangeCommand_LinkSource, newLinkSourceId, oldLinkSourceId);
        }
    }
}
