using System;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Change command for ICellRange objects
    /// </summary>
    public class CellRangeChangeCommand<TValue, TInverseValue> : SheetChangeCommand<TValue, TInverseValue>, ICellRangeChangeCommand
    {
        /// <summary>
        /// Range of the command
        /// </summary>
        public CellRange Range { get; internal set; }

        /// <summary>
        /// Number of overlying table rows (only relevant for data expressions)
        /// </summary>
        public int? NumberOfOverlyingReportTableRows { get; private set; }

        /// <summary>
        /// Indicates whether this command is a redo command (which uses a cache for overlying table outline values).
        /// Should be set after the construction of the command.
        /// </summary>
        public bool IsRedoCommand { get; internal set; }

        /// <summary>
        /// Creates a new instance of the CellRangeChangeCommand class. ChangeCommandType will be ChangeCommandType.UndoRedoable.
        /// The inverse command is constructed automatically.
        /// </summary>
        /// <param name="sheet">Sheet of the command</param>
        /// <param name="range">Range of the command</param>
        /// <param name="numberOfOverlyingTableRows">Number of overlying table rows (only relevant for data expressions)</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="value">Command value</param>
        /// <param name="inverseValue">Command value of inverse command</param>
        public CellRangeChangeCommand(ISheetDescription sheet,
            CellRange range,
            int? numberOfOverlyingTableRows,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            TValue value,
            TInverseValue inverseValue) :
            base(sheet, commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
            // Range and the overlying row count are set only after the base constructor has run,
            // so the base constructor cannot see them yet.
            Range = range;
            NumberOfOverlyingReportTableRows = numberOfOverlyingTableRows;
        }

        /// <summary>
        /// Creates a new instance of the CellRangeChangeCommand class. The inverse command is constructed automatically.
        /// </summary>
        /// <param name="changeCommandType">Type of the change command</param>
        /// <param name="sheet">Sheet of the command</param>
        /// <param name="range">Range of the command</param>
        /// <param name="numberOfOverlyingTableRows">Number of overlying table rows (only relevant for data expressions)</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="value">Command value</param>
        /// <param name="inverseValue">Command value of inverse command</param>
        public CellRangeChangeCommand(ChangeCommandType changeCommandType,
            ISheetDescription sheet,
            CellRange range,
            int? numberOfOverlyingTableRows,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            TValue value,
            TInverseValue inverseValue) :
            base(changeCommandType, sheet, commandId, inverseCommandId, name, inverseName, value,
                inverseValue)
        {
            // Same ordering as the other public constructor: the base constructor runs first, then
            // Range and the row count are set.
            Range = range;
            NumberOfOverlyingReportTableRows = numberOfOverlyingTableRows;
        }

        /// <summary>
        /// Creates a new instance of the CellRangeChangeCommand class. Is called by CreateInverseCommand.
        /// </summary>
        /// <param name="sheetId">Id of the sheet of the command</param>
        /// <param name="range">Range of the command</param>
        /// <param name="numberOfOverlyingTableRows">Number of overlying table rows (only relevant for data expressions)</param>
        /// <param name="commandId">Id of the command</param>
        /// <param name="inverseCommandId">Id of the inverse command</param>
        /// <param name="name">Name of the command</param>
        /// <param name="inverseName">Name of the inverse command</param>
        /// <param name="value">Command value</param>
        /// <param name="inverseValue">Command value of inverse command</param>
        /// <param name="inverseCommand">Inverse command</param>
        protected CellRangeChangeCommand(string sheetId,
            CellRange range,
            int? numberOfOverlyingTableRows,
            string commandId,
            string inverseCommandId,
            string name,
            string inverseName,
            TValue value,
            TInverseValue inverseValue,
            CellRangeChangeCommand<TInverseValue, TValue> inverseCommand) :
                base(sheetId, commandId, inverseCommandId, name, inverseName, value, inverseValue, inverseCommand)
        {
            // The inverse copies the same range and row count, so undo and redo act on the same
            // cells.
            Range = range;
            NumberOfOverlyingReportTableRows = numberOfOverlyingTableRows;
        }

        /// <summary>
        /// Constructs the inverse command
        /// </summary>
        protected override ChangeCommand<TInverseValue, TValue> CreateInverseCommand()
        {
            // Ids, names and values are swapped while the range stays the same. Passing this links
            // the pair, so the inverse of the inverse is this command again.
            return new CellRangeChangeCommand<TInverseValue, TValue>(SheetId, Range,
                NumberOfOverlyingReportTableRows, InverseCommandId, CommandId,
                InverseName, Name, InverseValue, Value, this);
        }

        /// <summary>
        /// The explicit interface implementation makes Range writable through
        /// ICellRangeChangeCommand, even though the public setter is internal.
        /// </summary>
        CellRange ICellRangeChangeCommand.Range
        {
            get { return Range; }
            set { Range = value; }
        }
    }

    /// <summary>
    /// Change command for ICellRange objects, where both of the underlying change commands have the same value type.
    /// </summary>
    public class CellRangeChangeCommand<TValue> : CellRangeChangeCommand<TValue, TValue>
    {
        /// <summary>
        /// Same-typed variant whose value and inverse value share one type.
        /// </summary>
        public CellRangeChangeCommand(ISheetDescription sheet, CellRange range, int? numberOfOverlyingTableRows,
            string commandId, string inverseCommandId, string name,
            string inverseName, TValue value, TValue inverseValue) :
            base(sheet, range, numberOfOverlyingTableRows, commandId, inverseCommandId, name, inverseName, value,
                inverseValue)
        { }

        /// <summary>
        /// The same as the previous constructor, but the caller chooses the ChangeCommandType.
        /// </summary>
        public CellRangeChangeCommand(ChangeCommandType changeCommandType, ISheetDescription sheet, CellRange range, int? numberOfOverlyingTableRows,
            string commandId, string inverseCommandId,
            string name, string inverseName, TValue value, TValue inverseValue) :
            base(changeCommandType, sheet, range, numberOfOverlyingTableRows, commandId, inverseCommandId, name, inverseName, value, inverseValue)
        { }

        /// <summary>
        /// Used only by CreateInverseCommand to build the linked inverse.
        /// </summary>
        private CellRangeChangeCommand(string sheetId, CellRange range, int? numberOfOverlyingTableRows,
            string commandId, string inverseCommandId,
            string name, string inverseName, TValue value, TValue inverseValue,
            CellRangeChangeCommand<TValue, TValue> inverseCommand) :
            base(sheetId, range, numberOfOverlyingTableRows, commandId, inverseCommandId, name, inverseName, value,
                inverseValue, inverseCommand)
        {
        }

        /// <summary>
        /// Constructs the inverse command
        /// </summary>
        protected override ChangeCommand<TValue, TValue> CreateInverseCommand()
        {
            // This override keeps the inverse as a CellRangeChangeCommand of TValue instead of the
            // two-type base, so the inverse is of the same class as this command.
            return new CellRangeChangeCommand<TValue>(SheetId, Range, NumberOfOverlyingReportTableRows,
                InverseCommandId, CommandId, InverseName, Name, InverseValue, Value, this);
        }
    }
}
