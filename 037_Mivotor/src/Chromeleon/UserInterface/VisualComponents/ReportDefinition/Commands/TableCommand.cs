/*
 * Change command that also carries the id of the table it applies to. Its inverse swaps the
 * command ids, names and values but keeps the same TableId, so both directions act on the same
 * table.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    public class TableCommand<T> : ChangeCommand<T>
    {
        public string TableId { get; private set; }


        public TableCommand(string tableId, string commandId, string inverseCommandId, string name, string inverseName, T value, T inverseValue)
            : base(commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
            TableId = tableId;
        }

        protected override ChangeCommand<T, T> CreateInverseCommand()
        {
            return new TableCommand<T>(TableId, InverseCommandId, CommandId, InverseName, Name, InverseValue, Value);
        }

    }
}
