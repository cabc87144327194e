/*
 * Adds a SheetId string to the change-command contract for sheet commands.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    interface ISheetChangeCommand : IChangeCommand
    {
        string SheetId { get; }
    }
}
