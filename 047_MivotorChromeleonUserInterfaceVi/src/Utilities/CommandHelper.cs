/*
 * Builds a change command that uses the given command ID for every one of its four identifying
 * strings.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities
{
    internal class CommandHelper
    {
        public static IChangeCommand CreateMayExecuteCommand(string commandId)
        {
            return new SimpleChangeCommand(commandId, commandId, commandId, commandId);
        }
    }
}
