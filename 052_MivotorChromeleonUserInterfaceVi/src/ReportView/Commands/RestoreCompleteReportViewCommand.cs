/*
 * Captures the whole report view state when it is constructed: the ReportTables serialized to an
 * XML string, the table undo/redo ids, the current table index and that table's selection.
 * DoExecute writes all of this back. Because the snapshot is taken in the constructor, creating
 * the command records the state, and executing it later restores that same state. The restore
 * order matters: the tables are read first, then the ids, then the index, and the selection last,
 * because the selection is set on whatever CurrentTable is after the index has been restored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    #region RestoreCompleteReportViewCommand

    /// <summary>
    /// Command that restores the whole ReportView.
    /// </summary>
    internal class RestoreCompleteReportViewCommand : ReportViewCommand
    {
        private string m_SerializedData;
        private int m_SelectedTableIndex;
        private CellRange m_SelectedCellRange;
        private List<Guid> m_ReportTableIds;

        public RestoreCompleteReportViewCommand(string commandName, ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }
            Name = commandName;
            m_ReportTableIds = reportView.ReportTables.CreateTableUndoRedoIdsSnapshot();
            
            m_SelectedTableIndex = reportView.ReportTables.CurrentTableIndex;
            // The constructor needs a current table; it reads CurrentTable.Renderer with no null
            // check.
            m_SelectedCellRange = reportView.ReportTables.CurrentTable.Renderer.Selection;

            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject("ReportViewData", reportView.ReportTables);
            // The snapshot is kept as an XML string, so later edits to the live tables do not
            // change it.
            m_SerializedData = writer.XmlDocument.OuterXml;
        }


        protected override void DoExecute(ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_SerializedData);

            CmDataReader reader = new CmDataReader(doc);
            reader.Source.ReadObject("ReportViewData", reportView.ReportTables, true);
            // The ids are restored after the read, so the snapshot's ids are the ones that remain.
            reportView.ReportTables.RestoreTableUndoRedoIds(m_ReportTableIds);

            reportView.ReportTables.CurrentTableIndex = m_SelectedTableIndex;

            reportView.ReportTables.CurrentTable.Renderer.Selection = m_SelectedCellRange;

            reportView.Environment.VisualizationData.VisualizationModified = true;

            // The check-formulas dialog is re-initialized last, once the tables, index and
            // selection are back.
            reportView.InitializeCheckFormulasDialog();
        }
    }
    #endregion
}
