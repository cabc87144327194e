/*
 * Specializes the two-type sheet change command for a value and inverse value of one type, so the
 * inverse is the same closed type. Public constructors take a sheet description; the private one
 * takes a sheet id and the forward command and is only called by CreateInverseCommand.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Change command for sheets, where both of the underlying change commands have the same value type.
    /// </summary>
    public class SheetChangeCommand<TValue> : SheetChangeCommand<TValue, TValue>
    {
        public SheetChangeCommand(ISheetDescription sheet, string commandId, string inverseCommandId, string name, 
            string inverseName, TValue value, TValue inverseValue) :
            base(sheet, commandId, inverseCommandId, name, inverseName, value, inverseValue)
        { }

        public SheetChangeCommand(ChangeCommandType changeCommandType, ISheetDescription sheet, string commandId, string inverseCommandId, 
            string name, string inverseName, TValue value, TValue inverseValue) :
            base(changeCommandType, sheet, commandId, inverseCommandId, name, inverseName, value, inverseValue)
        { }

        private SheetChangeCommand(string sheetId, string commandId, string inverseCommandId,
            string name, string inverseName, TValue value, TValue inverseValue, 
            SheetChangeCommand<TValue, TValue> inverseCommand) : 
            base(sheetId, commandId, inverseCommandId, name, inverseName, value, inverseValue, inverseCommand)
        { }

        /// <summary>
        /// Constructs the inverse command
        /// </summary>
        protected override ChangeCommand<TValue, TValue> CreateInverseCommand()
        {
            // Swaps ids, names and values and passes this as the new command's inverse: id A,
            // inverse id B, value 1, inverse value 2 yield id B, inverse id A, value 2, inverse
            // value 1.
            return new SheetChangeCommand<TValue>(SheetId, InverseCommandId, CommandId,
                InverseName, Name, InverseValue, Value, this);
        }
    }
}
