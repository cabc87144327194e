using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Change command for sheet objects
    /// </summary>
    public class SheetObjectChangeCommand<TValue, TInverseValue> : ChangeCommand<TValue, TInverseValue>, ISheetChangeCommand
    {
        /// <summary>
        /// Id of the sheet of the command
        /// </summary>
        public string SheetId { get; private set; }
        
        /// <summary>
        /// Name of the sheet object of the command
        /// </summary>
        public string SheetObjectName { get; private set; }
        
        /// <summary>
        /// Creates a new instance of the SheetObjectChangeCommand class. ChangeCommandType will be ChangeCommandType.UndoRedoable.
        /// The inverse command is constructed automatically.
        /// </summary>
        /// <param name="sheet">Sheet of the command</param>
        /// <param name="objectName">Name of the sheet object of the command</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="value">Command value</param>
        /// <param name="inverseValue">Command value of inverse command</param>
        public SheetObjectChangeCommand(ISheetDescription sheet,
            string objectName,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            TValue value,
            TInverseValue inverseValue) :
            base(commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
            // Only the sheet's id is stored, not the sheet, and the id carries over to the
            // inverse. The sheet must not be null here, because its Id is read.
            SheetId = sheet.Id;
            SheetObjectName = objectName;
        }

        /// <summary>
        /// Creates a new instance of the SheetObjectChangeCommand class. The inverse command is constructed automatically.
        /// </summary>
        /// <param name="changeCommandType">Type of the change command</param>
        /// <param name="sheet">Sheet of the command</param>
        /// <param name="objectName">Name of the sheet object of the command</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="value">Command value</param>
        /// <param name="inverseValue">Command value of inverse command</param>
        public SheetObjectChangeCommand(ChangeCommandType changeCommandType,
            ISheetDescription sheet,
            string objectName,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            TValue value,
            TInverseValue inverseValue) :
            base(changeCommandType, commandId, inverseCommandId, name, inverseName, value,
                inverseValue)
        {
            // Same as the other public constructor. Only sheet.Id is kept.
            SheetId = sheet.Id;
            SheetObjectName = objectName;
        }

        /// <summary>
        /// Creates a new instance of the SheetObjectChangeCommand class. Is called by CreateInverseCommand.
        /// </summary>
        /// <param name="sheetId">Id of the sheet of the command</param>
        /// <param name="objectName">Name of the sheet object of the command</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="value">Command value</param>
        /// <param name="inverseValue">Command value of inverse command</param>
        /// <param name="inverseCommand">Inverse command</param>
        protected SheetObjectChangeCommand(string sheetId, string objectName,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            TValue value,
            TInverseValue inverseValue,
            SheetObjectChangeCommand<TInverseValue, TValue> inverseCommand) :
            base(commandId, inverseCommandId, name, inverseName, value, inverseValue, inverseCommand)
        {
            // The inverse receives the id string directly because it has no sheet object to read
            // it from.
            SheetId = sheetId;
            SheetObjectName = objectName;
        }

        /// <summary>
        /// Constructs the inverse command
        /// </summary>
        protected override ChangeCommand<TInverseValue, TValue> CreateInverseCommand()
        {
            // Ids, names and values are swapped while the sheet and object name stay the same.
            // Passing this links the two commands as each other's inverse.
            return new SheetObjectChangeCommand<TInverseValue, TValue>(SheetId, SheetObjectName, InverseCommandId,
                CommandId,
                InverseName, Name, InverseValue, Value, this);
        }
    }

    /// <summary>
    /// Change command for sheet objects, where both of the underlying change commands have the same value type.
    /// </summary>
    public class SheetObjectChangeCommand<TValue> : SheetObjectChangeCommand<TValue, TValue>
    {
        /// <summary>
        /// Same-typed variant whose value and inverse value share one type.
        /// </summary>
        public SheetObjectChangeCommand(ISheetDescription sheet, string objectName, string commandId, string inverseCommandId, string name,
            string inverseName, TValue value, TValue inverseValue) :
            base(sheet, objectName, commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
        }

        /// <summary>
        /// The same as the previous constructor, but the caller chooses the ChangeCommandType.
        /// </summary>
        public SheetObjectChangeCommand(ChangeCommandType changeCommandType, ISheetDescription sheet,
            string objectName,
            string commandId, string inverseCommandId,
            string name, string inverseName, TValue value, TValue inverseValue) :
            base(changeCommandType, sheet, objectName, commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
        }

        /// <summary>
        /// Used only by CreateInverseCommand.
        /// </summary>
        private SheetObjectChangeCommand(string sheetId, string objectName,
            string commandId, string inverseCommandId,
            string name, string inverseName, TValue value, TValue inverseValue,
            SheetObjectChangeCommand<TValue, TValue> inverseCommand) :
            base(sheetId, objectName, commandId, inverseCommandId, name, inverseName, value,
                inverseValue, inverseCommand)
        {
        }

        /// <summary>
        /// Constructs the inverse command
        /// </summary>
        protected override ChangeCommand<TValue, TValue> CreateInverseCommand()
        {
            // This override keeps the inverse as a SheetObjectChangeCommand of TValue, the same
            // class as this command.
            return new SheetObjectChangeCommand<TValue>(SheetId, SheetObjectName, InverseCommandId, CommandId,
                InverseName, Name, InverseValue, Value, this);
        }
    }
}
