/*
 * Shows the tune data of the current sample's first MS raw item as a two-column report table of
 * field labels and values. DoRender calls LoadData, which builds a DataTable from either all tune
 * sets or one numbered set, and then Render sizes the grid and writes the header and body cells.
 * Any exception raised on that path replaces the table with a 1x1 error layout. Property edits
 * arrive either as change commands through Execute or as the properties' Changed event, and both
 * lead to a re-render. Tables imported from CM6 data lack one header row, which
 * m_MissingHeaderRowsInCm6Blob records until FixCm6Table inserts it once.
 */
#region Using directives
using System;
using System.Data;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsTune
{
    [CmDataContract]
    public class MsTuneReportTable : ReportTableBase
    {
        /// <summary>
        /// Returned as TableType here and as ObjectTypeID by MsTuneReportTableCreator, so both
        /// report the same table type.
        /// </summary>
        public const string TableId = "MsTune";

        // ICommandTarget
        private const string PropertiesId = "Properties";

        // ICmSerializable
        private const string MissingHeaderRowsInCm6BlobId = "MissingHeaderRowsInCm6Blob";

        /// <summary>
        /// Subscribing here makes every real property change re-render the table through
        /// OnProperties_Changed.
        /// </summary>
        public MsTuneReportTable()
        {
            Properties.Changed += OnProperties_Changed;
            // Two columns match the field and value columns that LoadData always creates.
            m_NumberOfColumns = 2;
        }

        #region Variables

        private readonly MsTuneReportTableProperties m_Properties = new MsTuneReportTableProperties();

        private int m_NumberOfColumns;

        /// <summary>
        /// Header rows absent from a CM6 blob: 0 for native tables, set to 1 by DeserializeCM6Data,
        /// and reset to 0 once FixCm6Table has inserted them.
        /// </summary>
        private int m_MissingHeaderRowsInCm6Blob;

        /// <summary>
        /// Becomes true after FixCm6Table inserts the rows, so the insertion happens at most once
        /// per instance.
        /// </summary>
        private bool m_FixedCm6Table;

        #endregion

        #region IReportTable Members

        protected override string TableType
        {
            get { return TableId; }
        }

        #endregion

        #region ReportTableBase

        protected override int NumberOfColumns
        {
            get
            {
                return m_NumberOfColumns;
            }
        }

        protected override int NumberOfHeaderRows
        {
            get
            {
                // Native tables have 2 header rows, the set caption row 0 and the column caption
                // row 1; a CM6 table before its fix has 2 - 1 = 1.
                return 2 - m_MissingHeaderRowsInCm6Blob;
            }
        }

        protected override int NumberOfFooterRows
        {
            get
            {
                return 0;
            }
        }

        protected override IReportObject CreateReportContext()
        {
            return null;
        }

        protected override void DoRender()
        {
            // An exception from either loading or rendering is not propagated; it is shown as the
            // table's content instead.
            try
            {
                DataTable dataTable = LoadData();
                Render(dataTable);
            }
            catch (Exception exception)
            {
                RenderError(exception);
                return;
            }
        }

        #endregion

        #region ICommandTarget/ChangeCommand<>

        public override void Execute(IChangeCommand command)
        {
            PrepareCommandExecution();

            // After the switch, every command is added to the undo/redo history, including
            // commands handled by the base class.
            switch (command.CommandId)
            {
                case MsTuneReportTableCommands.CommandId_SetAllTuneDataSets:
                    {
                        // The setter raises Changed only when the value differs, and that event
                        // re-renders the table.
                        Properties.AllTuneDataSets = ((ChangeCommand<bool>)command).Value;
                        break;
                    }

                case MsTuneReportTableCommands.CommandId_SetSetNumber:
                    {
                        Properties.SetNumber = ((ChangeCommand<int>)command).Value;
                        break;
                    }

                default:
                    {
                        base.Execute(command);
                        break;
                    }
            }

            ((IUndoRedo)Environment.UndoRedo).AddCommand(command, this);
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case MsTuneReportTableCommands.CommandId_SetAllTuneDataSets:
                // Both own commands are always allowed, with no check of the value.
                case MsTuneReportTableCommands.CommandId_SetSetNumber:
                    {
                        return MayExecuteResult.Yes;
                    }

                default:
                    {
                        return base.MayExecute(command);
                    }
            }
        }

        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                // This answers the "Properties" query that MsTuneReportTableCommands.GetProperties
                // sends, because QueryId_Properties has the same string.
                case PropertiesId:
                    return Properties;
                default:
                    return base.QueryStatus(statusId, parameter);
            }
        }

        #endregion

        #region IReportTable Members

        public override bool HasEditableProperties
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The page is bound to the command target, so edits made in the window go through Execute
        /// and can be undone.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            PropertyWindowContent properties =
                new PropertyWindowContent
                {
                    ChangeCommandTarget = commandTarget,
                };

            properties.SourceName = ShortTableName;
            properties.Add(Resources.PAGE_NAME_MS_TUNE_PROPERTIES, typeof(MsTunePropCtrl), HelpTopicId.RepTab_MsTune_TuneData);

            return properties;
        }

        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            return new MsTuneRibbonTab();
        }

        #endregion

        #region ICmSerializable

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            source.ReadObject(PropertiesId, Properties, false);

            // If the entry is absent from stored data, the table is treated as native with no
            // missing rows.
            if (!source.ReadInteger(MissingHeaderRowsInCm6BlobId, out m_MissingHeaderRowsInCm6Blob, false))
            {
                m_MissingHeaderRowsInCm6Blob = 0;
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteObject(PropertiesId, Properties);

            // The value is written only when it is nonzero, so native tables carry no entry and
            // reading them falls back to 0.
            if (m_MissingHeaderRowsInCm6Blob != 0)
            {
                target.WriteInteger(MissingHeaderRowsInCm6BlobId, m_MissingHeaderRowsInCm6Blob);
            }
        }

        /// <summary>
        /// The formatted target receives the two settings as readable text.
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            Properties.WriteTo(target);
        }

        #endregion

        #region ReportTableBase:

        protected override void OnSampleChanged(object sender, Frame.ContextData.SampleContextData.EventArgs e)
        {
            base.OnSampleChanged(sender, e);
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        protected override void OnChannelChanged(object sender, Frame.ContextData.ChannelContextData.EventArgs e)
        {
            base.OnChannelChanged(sender, e);
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        #endregion

        #region Private members

        public MsTuneReportTableProperties Properties
        {
            get
            {
                return m_Properties;
            }
        }

        /// <summary>
        /// Two string columns are always created. For example, with AllTuneDataSets on and 2
        /// entries of 3 values each, the table gets 2 separator rows plus 6 label/value rows, 8
        /// rows in total.
        /// </summary>
        private DataTable LoadData()
        {
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add(Resources.MsTune_FieldColumnHeader, typeof(string));
            dataTable.Columns.Add(Resources.MsTune_ValueColumnHeader, typeof(string));

            // With no sample or no MS raw items, a single message row stands in for the data.
            if ((ContextHelper.CurrentSample == null) || (ContextHelper.CurrentSample.MSRawItems.Count < 1))
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow[0] = Resources.ERROR_MSTUNEREPORT_NOTUNEDATA;
                dataTable.Rows.Add(dataRow);
                return dataTable;
            }
            else
            {
                // Only the first raw item is read, and an item that is not an MSRawItem gets the
                // same no-data row.
                MSRawItem msRawItem = ContextHelper.CurrentSample.MSRawItems[0] as MSRawItem;
                if (msRawItem != null)
                {
                    ITuneData tuneData = msRawItem.GetTuneData();

                    if (Properties.AllTuneDataSets)
                    {
                        for (int i = 0; i < tuneData.Entries.Length; i++)
                        {
                            DataRow dataRow = dataTable.NewRow();
                            // Separators are numbered from 1, so entry index 0 is shown as set 1.
                            dataRow[0] = string.Format(Resources.MsTune_SetSeparatorLine, i + 1);
                            dataTable.Rows.Add(dataRow);

                            ITuneLogEntry entry = tuneData.Entries[i];
                            for (int j = 0; j < entry.Values.Length; j++)
                            {
                                // Labels are matched to values by position, and a null header item
                                // gives an empty label.
                                IMSLogHeaderItem headerItem = tuneData.HeaderItems[j];
                                string label = (headerItem == null) ? String.Empty : headerItem.Label;
                                dataRow = dataTable.NewRow();
                                dataRow[0] = label;
                                dataRow[1] = entry.Values[j];
                                dataTable.Rows.Add(dataRow);
                            }
                        }
                    }
                    else if (Properties.SetNumber <= tuneData.Entries.Length)
                    {
                        ITuneLogEntry entry = tuneData.Entries[Properties.SetNumber - 1];
                        for (int j = 0; j < entry.Values.Length; j++)
                        {
                            IMSLogHeaderItem headerItem = tuneData.HeaderItems[j];
                            string label = (headerItem == null) ? String.Empty : headerItem.Label;
                            DataRow dataRow = dataTable.NewRow();
                            dataRow[0] = label;
                            dataRow[1] = entry.Values[j];
                            dataTable.Rows.Add(dataRow);
                        }
                    }
                    else
                    {
                        DataRow dataRow = dataTable.NewRow();
                        dataRow[0] = string.Format(Resources.MsTune_DataSetNotFound, Properties.SetNumber);
                        dataRow[1] = string.Empty;
                        dataTable.Rows.Add(dataRow);
                    }
                }
                else
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow[0] = Resources.ERROR_MSTUNEREPORT_NOTUNEDATA;
                    dataTable.Rows.Add(dataRow);
                }
            }

            // If the result exceeds the renderer's row limit, all rows are discarded and a single
            // message row is kept.
            if (dataTable.Rows.Count > Renderer.MaximumRow)
            {
                dataTable.Clear();

                DataRow dataRow = dataTable.NewRow();
                dataRow[0] = Resources.ERROR_TOO_MANY_ROWS;
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// The table is reduced to one cell, the set caption row is hidden, the error header goes
        /// into the column caption row and the exception message into the only body cell.
        /// </summary>
        private void RenderError(Exception exception)
        {
            // table size must be at least 1x1

            SetTableSize(1, 1);
            Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(0), 1);
            SetHeaderCellValue(1, 0, Resources.ReportTable_ErrorHeader);
            SetBodyCellValue(0, 0, exception.Message);
        }

        private void RenderHeader(DataTable dataTable)
        {
            // The set caption row is visible only in single-set mode; in all-sets mode the
            // separator rows carry the numbering.
            if (!Properties.AllTuneDataSets)
            {
                Renderer.Sheet.UnhideRows(Renderer.RendererRowToSheetRow(0), 1);

                SetHeaderCellValue(0, 0, string.Format(Resources.MsTuneData_HeaderText, Properties.SetNumber));
            }
            else
            {
                Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(0), 1);
            }

            // Header row 1 receives each column's Caption, which ADO.NET returns as the column
            // name when no caption is set.
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                DataColumn dataColumn = dataTable.Columns[i];
                SetHeaderCellValue(1, i, dataColumn.Caption);
            }
        }

        private void RenderBody(DataTable dataTable)
        {
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dataRow = dataTable.Rows[i];
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    // Each value passes through the SetBodyCellValue overload below, which
                    // converts it to a ReportValue.
                    SetBodyCellValue(i, j, dataRow[j]);
                }
            }
        }

        private void Render(DataTable dataTable)
        {
            // The CM6 header rows are inserted before resizing, so the sizing and the header
            // writes see the full two header rows.
            if (!m_FixedCm6Table)
            {
                FixCm6Table();
            }

            CurrentSelection.Restore();

            SetTableSize(dataTable);

            RenderHeader(dataTable);
            RenderBody(dataTable);
        }

        /// <summary>
        /// Without a renderer nothing is drawn; after the base comparison render, any pending CM6
        /// fix is applied.
        /// </summary>
        protected override void RenderForComparison(int numberOfBodyRows)
        {
            if (Renderer == null)
            {
                return;
            }

            base.RenderForComparison(numberOfBodyRows);

            FixCm6Table();
        }

        private void SetTableSize(DataTable dataTable)
        {
            SetTableSize(dataTable.Columns.Count, dataTable.Rows.Count);
        }

        /// <summary>
        /// At least one column is kept even when the DataTable has none.
        /// </summary>
        private void SetTableSize(int numColumns, int numRows)
        {
            ChangeNumberOfColumns(Math.Max(1, numColumns));
            ChangeNumberOfBodyRows(numRows);
        }

        private void ChangeNumberOfColumns(int newNumberOfColumns)
        {
            // The delta is computed against the current count. For example, going from 1 to 2
            // columns gives +1 and inserts a range starting at index 1; going from 2 to 1 gives -1
            // and deletes the range from 0 to 0.
            int numColumnsDelta = newNumberOfColumns - NumberOfColumns;

            if (numColumnsDelta > 0)
            {
                Renderer.InsertRange(ShiftType.InsertionGoesDown,
                                        new CellRange(NumberOfColumns, 0, (NumberOfColumns + numColumnsDelta) - 1, NumberOfRows + DetectAdditionalFooterRows()),
                                        FixupType.None);
            }
            else if (numColumnsDelta < 0)
            {
                Renderer.DeleteRange(ShiftType.InsertionGoesDown,
                                        new CellRange(0, 0, -numColumnsDelta - 1, NumberOfRows + DetectAdditionalFooterRows()));
            }

            // The new count is stored only after the grid change, because the range computation
            // above relies on NumberOfColumns still returning the old count.
            m_NumberOfColumns = newNumberOfColumns;
        }

        /// <summary>
        /// This hides the base method. When ReportValue.TryCreate returns null, an empty string is
        /// written instead.
        /// </summary>
        private new void SetBodyCellValue(int row, int column, object value)
        {
            ReportValue reportValue = ReportValue.TryCreate(value);
            if (reportValue != null)
            {
                base.SetBodyCellValue(row, column, reportValue);
            }
            else
            {
                base.SetBodyCellValue(row, column, string.Empty);
            }
        }

        /// <summary>
        /// Status listeners for "Properties" are notified first, then the table re-renders, then
        /// table-property listeners are informed.
        /// </summary>
        void OnProperties_Changed(object sender, EventArgs e)
        {
            OnStatusChanged(new StatusChangedEventArgs(PropertiesId));

            ItemDependencies.HasSomethingChanged = true;
            Render();

            OnReportTablePropertiesChanged();
        }

        /// <summary>
        /// For CM6 import, we need to mimic the CM7 table settings when a new table is created
        /// </summary>
        private void FixCm6Table()
        {
            if (m_FixedCm6Table)
            {
                return;
            }

            // CM6 table is arranged as CM7 table, less the missing header rows

            if (m_MissingHeaderRowsInCm6Blob == 0)
            {
                // Zero missing rows means a native table, so nothing is inserted and the flag is
                // left false.
                return;
            }

            // Without a renderer the flag stays false, so a later Render or RenderForComparison
            // retries the fix.
            if (Renderer == null)
            {
                return;
            }

            CurrentSelection.Restore();

            // A cell range sized by the number of missing header rows is inserted to bring the
            // layout up to the native header layout.
            Renderer.InsertRange(ShiftType.InsertionGoesLeft,
                                    new CellRange(0, 1, 0, m_MissingHeaderRowsInCm6Blob),
                                    FixupType.None);
            // Resetting the count makes NumberOfHeaderRows return 2 again and stops WriteTo from
            // storing the count.
            m_MissingHeaderRowsInCm6Blob = 0;
            m_FixedCm6Table = true;
        }

        #endregion ReportTableBase:

        #region CM6

        /// <summary>
        /// CM6 import marks one missing header row, takes the body row and column counts from the
        /// XML, reads the properties, then attempts the fix.
        /// </summary>
        protected override void DeserializeCM6Data(XmlNode node)
        {
            base.DeserializeCM6Data(node);

            m_MissingHeaderRowsInCm6Blob = 1;
            NumberOfBodyRows = ReadXmlUtilities.GetInt(node, "DataLineCount");
            m_NumberOfColumns = ReadXmlUtilities.GetInt(node, "ColumnCount");

            ((ICM6Deserializable)Properties).ReadXml(node);

            FixCm6Table();
        }

        #endregion
    }
}
