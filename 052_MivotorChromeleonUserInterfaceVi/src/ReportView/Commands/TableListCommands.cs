/*
 * Commands that change the report view's tables or their formatting, each carrying an undo that
 * restores a complete snapshot of the view. SnapshotUndoReportViewCommand.DoExecute attaches a
 * RestoreCompleteReportViewCommand built from the still unchanged view, then calls the subclass's
 * Apply, then marks the visualization data as modified. The insert, delete and auto format
 * commands supply only Apply, the undo name and, where needed, an extra MayExecute check.
 * ReplaceAllReportViewDataCommand takes no snapshot itself: it gets two snapshots, executes the
 * one taken after the change, and keeps the one taken before as its inverse.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    /// <summary>
    /// A command on the report view whose undo brings back the whole report view as it was before
    /// the command first ran (its tables, their formats and the selection).
    /// </summary>
    internal abstract class SnapshotUndoReportViewCommand : ReportViewCommand
    {
        protected abstract string UndoName { get; }

        protected abstract void Apply(ReportViewControl reportView);

        protected sealed override void DoExecute(ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }
            // Only the first execution builds the inverse; a later run such as a redo keeps it, so
            // undo still returns to the state before the first run. It is built before Apply so
            // that it sees the view unchanged.
            if (InverseCommand == null)
            {
                AttachInverseCommand(new RestoreCompleteReportViewCommand(UndoName, reportView));
            }
            Apply(reportView);
            // This flag is set after every Apply, including re-runs.
            reportView.Environment.VisualizationData.VisualizationModified = true;
        }
    }

    /// <summary>Inserts a new table of a type at a page index; it becomes the current page.</summary>
    internal class InsertTableCommand : SnapshotUndoReportViewCommand
    {
        private readonly int m_SheetIndex;
        private readonly string m_TableTypeId;
        /// <summary>
        /// The guid is created once per command instance, so a redo inserts the table under the
        /// same guid as the first run.
        /// </summary>
        private readonly Guid m_TableGuid = Guid.NewGuid();

        public InsertTableCommand(int sheetIndex, string tableTypeId)
        {
            if (string.IsNullOrEmpty(tableTypeId))
            {
                throw new ArgumentNullException("tableTypeId");
            }
            m_SheetIndex = sheetIndex;
            m_TableTypeId = tableTypeId;
            // The shown type name comes from the factory, or is the raw id if the lookup fails.
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_INSERT_TABLE_1, GetTableTypeName(tableTypeId));
        }

        protected override string UndoName
        {
            // Undoing an insert removes the table, so the undo carries the delete name.
            get { return string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_DELETE_TABLE_1, GetTableTypeName(m_TableTypeId)); }
        }

        protected override void Apply(ReportViewControl reportView)
        {
            reportView.ReportTables.InsertReportTable(m_SheetIndex, m_TableTypeId, m_TableGuid);
        }

        private static string GetTableTypeName(string tableTypeId)
        {
            // Any exception from the factory lookup falls back to the id, so building a command
            // name never fails.
            try
            {
                return ReportTableFactory.GetTableTypeName(tableTypeId);
            }
            catch (Exception)
            {
                return tableTypeId;
            }
        }
    }

    /// <summary>Deletes the table of a page; the last table cannot be deleted.</summary>
    internal class DeleteTableCommand : SnapshotUndoReportViewCommand
    {
        private readonly int m_SheetIndex;

        public DeleteTableCommand(int sheetIndex, IReportTable table)
        {
            m_SheetIndex = sheetIndex;
            // A null table gives an empty table name in both the command name and the undo name.
            string tableName = table != null ? table.ShortTableName : string.Empty;
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_DELETE_TABLE_1, tableName);
            RestoreName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_RESTORE_DELETED_TABLE_1, tableName);
        }

        private string RestoreName { get; set; }

        protected override string UndoName
        {
            get { return RestoreName; }
        }

        public override bool MayExecute(ReportViewControl reportView)
        {
            // Deleting needs at least two tables and an index inside the list. With 3 tables,
            // indices 0 to 2 pass; with 1 table nothing passes.
            return base.MayExecute(reportView) && reportView.ReportTables.NumberOfTables > 1
                && m_SheetIndex >= 0 && m_SheetIndex < reportView.ReportTables.NumberOfTables;
        }

        protected override void Apply(ReportViewControl reportView)
        {
            reportView.ReportTables.DeleteReportTable(m_SheetIndex);
        }
    }

    /// <summary>Formats the current table with an auto format style.</summary>
    internal class AutoFormatTableCommand : SnapshotUndoReportViewCommand
    {
        private readonly TableAutoFormatStyle m_Style;

        public AutoFormatTableCommand(TableAutoFormatStyle style)
        {
            if (style == null)
            {
                throw new ArgumentNullException("style");
            }
            m_Style = style;
            Name = style.Name;
        }

        protected override string UndoName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_TABLE_AUTO_FORMAT; }
        }

        public override bool MayExecute(ReportViewControl reportView)
        {
            // Apply dereferences CurrentTable, so the command is offered only while a table is
            // current.
            return base.MayExecute(reportView) && reportView.ReportTables.CurrentTable != null;
        }

        protected override void Apply(ReportViewControl reportView)
        {
            reportView.ReportTables.CurrentTable.ApplyAutoFormat(m_Style);
        }
    }

    /// <summary>
    /// Brings the report view to a state captured after a change made directly (e.g. by the format
    /// dialog); its undo brings back the state captured before.
    /// </summary>
    internal class ReplaceAllReportViewDataCommand : ReportViewCommand
    {
        private readonly RestoreCompleteReportViewCommand m_NewData;

        public ReplaceAllReportViewDataCommand(RestoreCompleteReportViewCommand newData, RestoreCompleteReportViewCommand oldData)
        {
            if (newData == null)
            {
                throw new ArgumentNullException("newData");
            }
            if (oldData == null)
            {
                throw new ArgumentNullException("oldData");
            }
            m_NewData = newData;
            Name = newData.Name;
            // The inverse is the caller's snapshot from before the direct change, because by the
            // time this runs the view no longer shows that state.
            AttachInverseCommand(oldData);
        }

        protected override void DoExecute(ReportViewControl reportView)
        {
            // Running the after-change snapshot brings the view back to the changed state, for
            // example on redo.
            m_NewData.Execute(reportView);
        }
    }
}
