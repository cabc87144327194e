using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Change command for ICellRange objects
    /// </summary>
    public class SimpleCellRangeChangeCommand : SimpleChangeCommand, ICellRangeChangeCommand
    {
        /// <summary>
        /// Id of the sheet of the command
        /// </summary>
        public string SheetId { get; private set; }

        /// <summary>
        /// Range of the command
        /// </summary>
        public CellRange Range { get; set; }

        /// <summary>
        /// Number of overlying table rows (only relevant for data expressions)
        /// </summary>
        public int? NumberOfOverlyingReportTableRows { get; private set; }

        /// <summary>
        /// Creates a new instance of the SimpleCellRangeChangeCommand class. ChangeCommandType will be ChangeCommandType.UndoRedoable.
        /// The inverse command is constructed automatically.
        /// </summary>
        /// <param name="sheet">Sheet of the command</param>
        /// <param name="range">Range of the command</param>
        /// <param name="numberOfOverlyingTableRows">Number of overlying table rows (only relevant for data expressions)</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        public SimpleCellRangeChangeCommand(ISheetDescription sheet,
            CellRange range,
            int? numberOfOverlyingTableRows,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName) :
            base(commandId, inverseCommandId, name, inverseName)
        {
            // Only the sheet id is kept, so sheet must not be null. Range has a public setter and
            // can be changed after construction.
            SheetId = sheet.Id;
            Range = range;
            NumberOfOverlyingReportTableRows = numberOfOverlyingTableRows;
        }

        /// <summary>
        /// Creates a new instance of the SimpleCellRangeChangeCommand class. The inverse command is constructed automatically.
        /// </summary>
        /// <param name="commandType">Type of the command</param>
        /// <param name="sheet">Sheet of the command</param>
        /// <param name="range">Range of the command</param>
        /// <param name="numberOfOverlyingTableRows">Number of overlying table rows (only relevant for data expressions)</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        public SimpleCellRangeChangeCommand(ChangeCommandType commandType,
            ISheetDescription sheet,
            CellRange range,
            int? numberOfOverlyingTableRows,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName) :
            base(commandType, commandId, inverseCommandId, name, inverseName)
        {
            // Same as the other public constructor, but the caller chooses the command type.
            SheetId = sheet.Id;
            Range = range;
            NumberOfOverlyingReportTableRows = numberOfOverlyingTableRows;
        }

        /// <summary>
        /// Creates a new instance of the SimpleCellRangeChangeCommand class. Is called by CreateInverseCommand.
        /// </summary>
        /// <param name="sheetId">Id of the sheet of the command</param>
        /// <param name="range">Range of the command</param>
        /// <param name="numberOfOverlyingTableRows">Number of overlying table rows (only relevant for data expressions)</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="inverseCommand">Inverse command</param>
        private SimpleCellRangeChangeCommand(string sheetId,
            CellRange range,
            int? numberOfOverlyingTableRows,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            SimpleChangeCommand inverseCommand) :
                base(commandId, inverseCommandId, name, inverseName, inverseCommand)
        {
            // Receives the id string from the original command so the inverse refers to the same
            // sheet.
            SheetId = sheetId;
            Range = range;
            NumberOfOverlyingReportTableRows = numberOfOverlyingTableRows;
        }

        /// <summary>
        /// Constructs the inverse command
        /// </summary>
        protected override IChangeCommand CreateInverseCommand()
        {
            // A simple command carries no values, so only the ids and names are swapped. The range
            // and row count are copied, so the inverse covers the cells the range holds at the
            // moment the inverse is built.
            return new SimpleCellRangeChangeCommand(SheetId, Range, NumberOfOverlyingReportTableRows, InverseCommandId,
                CommandId, InverseName, Name, this);
        }
    }
}
