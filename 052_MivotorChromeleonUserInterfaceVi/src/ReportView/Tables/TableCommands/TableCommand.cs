/*
 * Defines undoable edits on a report table, where each command applies one change and is paired
 * with an inverse command that reverses it. The base class builds the inverse on the first
 * Execute, before the change is applied, so the inverse can capture the table's prior state. It
 * also links the two commands to each other, so undo and redo move between the same pair of
 * objects. ChangeCellValueCommand instead creates its inverse in its constructor, recording the
 * old value and the cell's format. Before writing, it maps its stored cell position onto the
 * table's current size. ChangeSheetNameCommand's inverse records the sheet name that was current
 * at its first execution.
 */
#region using Directives

using System;
using System.Globalization;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.TableCommands
{
    internal abstract class TableCommand : IInverseChangeCommand
    {
        /// <summary>
        /// Returned by the base CommandId and by UndoCommandId.
        /// </summary>
        public const string TableCommandId = "TableCommand";

        /// <summary>
        /// The command that undoes this one. It is set either by a derived constructor through
        /// InverseCommand or during the first Execute.
        /// </summary>
        private TableCommand m_InverseCommand;
        private string m_CommandName;
        private ChangeCommandType m_CommandType;

        protected abstract void DoExecute(IReportTable table);
        /// <summary>
        /// Called only from Execute, only while no inverse exists, and always before DoExecute. It
        /// must therefore read the table state that DoExecute is about to change.
        /// </summary>
        protected abstract TableCommand BuildInverseCommand(IReportTable table);

        public virtual void Execute(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // Building the inverse before DoExecute lets it capture the old state. If these steps
            // were swapped, the inverse would record the new state and undo would change nothing.
            if (m_InverseCommand == null)
            {
                m_InverseCommand = BuildInverseCommand(table);
                // Links back only when the inverse has no partner yet. When the inverse itself
                // executes later, it finds its partner already set and reuses this object rather
                // than building another command.
                if (m_InverseCommand.m_InverseCommand == null)
                {
                    m_InverseCommand.m_InverseCommand = this;
                }
            }

            DoExecute(table);
        }

        #region IChangeCommand Members

        public virtual string CommandId
        {
            get
            {
                return TableCommandId;
            }
        }

        public virtual ChangeCommandType CommandType
        {
            get
            {
                return m_CommandType;
            }

            protected set
            {
                m_CommandType = value;
            }
        }

        public virtual IChangeCommand InverseCommand
        {
            get
            {
                // Before the first Execute this throws, unless a constructor has already set the
                // inverse, as ChangeCellValueCommand does.
                if (m_InverseCommand == null)
                {
                    string str = "The inverse command has not been build by executing the command (" + Name + ").";
                    throw new InvalidOperationException(str);
                }

                return m_InverseCommand;
            }

            protected set
            {
                // A value that is not a TableCommand is stored as null.
                m_InverseCommand = value as TableCommand;
            }
        }

        public string UndoCommandId
        {
            get { return TableCommandId; }
        }

        public string Description
        {
            get { return Name; }
        }

        public string UndoDescription
        {
            // Uses this command's own name while no inverse has been built yet.
            get { return m_InverseCommand != null ? m_InverseCommand.Name : Name; }
        }

        public IChangeCommand CreateInverse()
        {
            // Returns the stored inverse rather than creating a new one, so it throws in the same
            // case as InverseCommand.
            return InverseCommand;
        }

        #endregion

        #region IActionUndoCommand Members

        public string Name
        {
            get
            {
                return m_CommandName;
            }

            protected set
            {
                m_CommandName = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// A cell edit that remembers the table's row and column counts at creation time. When it is
    /// replayed later, it can shift its target cell if rows or columns have been added or removed
    /// in the meantime.
    /// </summary>
    internal class ChangeCellValueCommand : TableCommand
    {
        private int m_Column;
        private int m_Row;
        /// <summary>
        /// Row and column counts snapshotted when the command pair is created. They are the
        /// baseline for GetCurrentRow and GetCurrentColumn.
        /// </summary>
        private int m_NumberOfTableRows;
        private int m_NumberOfTableColumns;
        private string m_Value;
        /// <summary>
        /// Format applied along with the value. It is null for the forward command, which therefore
        /// writes only the value; the inverse carries the cell's previous format and restores it.
        /// </summary>
        private string m_Format;

        public int Row
        {
            get
            {
                return m_Row;
            }
        }

        public int Column
        {
            get
            {
                return m_Column;
            }
        }

        public int NumberOfTableRows
        {
            get
            {
                return m_NumberOfTableRows;
            }
        }

        public int NumberOfTableColumns
        {
            get
            {
                return m_NumberOfTableColumns;
            }
        }

        public string Value
        {
            get
            {
                return m_Value;
            }
        }

        public string Format
        {
            get
            {
                return m_Format;
            }
        }

        /// <summary>
        /// Builds only the inverse side. The forward command is passed as inverseCommand, which
        /// links the pair in both directions, so Execute never reaches BuildInverseCommand for
        /// either command.
        /// </summary>
        private ChangeCellValueCommand(int column, int row, int numberOfTableColumns, int numberOfTableRows, string value, string format, ChangeCellValueCommand inverseCommand)
        {
            Name = string.Format(CultureInfo.CurrentCulture, ReportViewResources.NAME_COMMAND_CHANGE_CELL_CONTENT_1, value);
            m_Column = column;
            m_Row = row;
            m_Value = value;
            m_NumberOfTableColumns = numberOfTableColumns;
            m_NumberOfTableRows = numberOfTableRows;
            m_Format = format;
            InverseCommand = inverseCommand;
        }

        public ChangeCellValueCommand(int column, int row, IReportTable table, string oldValue, string value)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            var renderer = table.Renderer;

            if (renderer == null)
            {
                throw new InvalidOperationException();
            }

            Name = string.Format(CultureInfo.CurrentCulture, ReportViewResources.NAME_COMMAND_CHANGE_CELL_CONTENT_1, value);
            m_NumberOfTableColumns = table.NumberOfColumns;
            m_NumberOfTableRows = table.NumberOfRows;
            m_Column = column;
            m_Row = row;
            m_Value = value;

            // Read before anything changes, so the inverse restores the cell's format as it was
            // when this command was created.
            var format = renderer.GetFormat(row, column);
            InverseCommand = new ChangeCellValueCommand(column, row, NumberOfTableColumns, NumberOfTableRows, oldValue, format, this);
        }

        public int GetCurrentColumn(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            var column = Column;

            // Only columns at or beyond the recorded column count, in rows within the recorded row
            // count, shift by the change in column count. For example, column 6 recorded with 5
            // columns in row 2 of 10 becomes 6 + (7 - 5) = 8 once the table has 7 columns.
            if (column >= NumberOfTableColumns && Row < NumberOfTableRows)
            {
                column += table.NumberOfColumns - NumberOfTableColumns;
            }

            return column;
        }

        public int GetCurrentRow(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            var row = Row;

            // Header rows keep their index, and rows below them shift by the change in row count.
            // For example, row 12 recorded with 20 rows becomes 12 + (18 - 20) = 10 in an 18-row
            // table with 3 header rows.
            if (row >= table.NumberOfHeaderRows)
            {
                row += table.NumberOfRows - NumberOfTableRows;

                // this means that the command was applied on a pinned header row which was removed since then
                if (row < table.NumberOfHeaderRows)
                {
                    // Marks a row that no longer exists. DoExecute passes it to IsCellVisible like
                    // any other row.
                    return -1;
                }
            }

            return row;
        }

        public static bool IsCellVisible(Mivotor.Common.Controls.ICellRenderer renderer, int row, int column)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException("renderer");
            }

            // The minimum bounds are inclusive and the maximum bounds exclusive.
            return row >= renderer.MinimumRow && row < renderer.MaximumRow && column >= renderer.MinimumColumn && column < renderer.MaximumColumn;
        }

        protected override void DoExecute(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            var renderer = table.Renderer;

            if (renderer == null)
            {
                throw new InvalidOperationException();
            }

            var column = GetCurrentColumn(table);
            var row = GetCurrentRow(table);

            // A cell outside the renderer's range is skipped silently: no value, no format and no
            // modified flag.
            if (IsCellVisible(renderer, row, column))
            {
                var newRange = new Mivotor.Common.Controls.CellRange(column, row);
                // The cell is selected first because the value is written through renderer.Entry,
                // which takes no cell position of its own.
                renderer.Selection = newRange;
                renderer.Entry = m_Value;
                if (m_Format != null)
                {
                    renderer.SetFormat(newRange, m_Format);
                }

                if (table.Environment != null)
                {
                    table.Environment.VisualizationData.VisualizationModified = true;
                }
            }
        }

        protected override TableCommand BuildInverseCommand(IReportTable table)
        {
            // Not reached, because both constructors set the inverse and Execute therefore never
            // builds one.
            throw new NotSupportedException();
        }
    }

    internal class ChangeSheetNameCommand : TableCommand
    {
        private string m_NewName;

        public ChangeSheetNameCommand(string newName)
        {
            m_NewName = newName;
            Name = string.Format(CultureInfo.CurrentCulture, ReportViewResources.NAME_COMMAND_CHANGE_SHEET_NAME, newName);
        }

        protected override void DoExecute(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (table.Renderer == null)
            {
                throw new InvalidOperationException();
            }

            if (table.Renderer.Sheet == null)
            {
                throw new InvalidOperationException();
            }

            table.Renderer.Sheet.Name = m_NewName;

            if (table.Environment != null)
            {
                table.Environment.VisualizationData.VisualizationModified = true;
            }

            // Only tables derived from ReportTableBase get the formula-selection notification;
            // other tables are renamed without it.
            var tableBase = table as ReportTableBase;
            if (tableBase != null)
            {
                tableBase.NotifyFormulaSelectionChanged();
            }
        }

        protected override TableCommand BuildInverseCommand(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (table.Renderer == null)
            {
                throw new InvalidOperationException();
            }

            if (table.Renderer.Sheet == null)
            {
                throw new InvalidOperationException();
            }

            // Runs before DoExecute, so the inverse holds the sheet name as it was before the
            // rename. Its constructor also uses that name for the undo display text.
            return new ChangeSheetNameCommand(table.Renderer.Sheet.Name);
        }
    }
}
