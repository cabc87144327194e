/*
 * Shows the result of a user-set OLE DB query as a report table. On each render, DoRender expands
 * report formulas in the query text against the current sample and injection, fills a DataTable
 * through the stored connection string, then resizes the sheet, writes or hides the header row and
 * writes the cell values. If any of these steps throws, the table is instead shrunk to one error
 * cell. Property edits arrive as change commands in Execute and are written to
 * ReportTableProperties, whose Changed event sends a status notification and re-renders. The
 * column count is held in m_NumberOfColumns and saved with the properties.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using EvaUtils = Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
    [CmDataContract]
	internal class ReportTable : ReportTableBase
	{
        /// <summary>
        /// TableType also returns this value.
        /// </summary>
        public const string TableId = "queryresult"; // note: don't change the value, it must match the tableId given by ReportTableCreator.ObjectTypeID
        /// <summary>
        /// Serves as the status ID answered by QueryStatus, as the ID of the status change raised
        /// in Properties_Changed, and as the key for the saved properties. Its text equals
        /// ReportTableCommands.QueryId_Properties and StatusChanged_Properties, which the command
        /// helpers and the ribbon use to reach this table.
        /// </summary>
        private const string PropertiesID = "Properties";
        /// <summary>
        /// Key for the column count, used both in the current format and in CM6 XML nodes.
        /// </summary>
        private const string NumberOfColumnsID = "NumberOfColumns";

        private ReportTableProperties m_Properties;
        /// <summary>
        /// Column count of the sheet as last set. ChangeNumberOfColumns compares against it to
        /// choose between inserting and deleting columns. It starts at 1 because SetTableSize never
        /// allows fewer than one column.
        /// </summary>
        private int m_NumberOfColumns = 1;
        
        public ReportTable()
        {
            m_Properties = new ReportTableProperties();
            // Every effective change to a property, from a command or from the property window,
            // reaches Properties_Changed and re-renders the table.
            m_Properties.Changed += new EventHandler(Properties_Changed);
        }

        #region Commands

        #region Properties
        public ReportTableProperties Properties
        {
            get { return m_Properties; }
        }
        #endregion
        #endregion
        #region Rendering
        
        protected override string TableType
        {
            get { return TableId; }
        }

        protected override int NumberOfColumns { get { return m_NumberOfColumns; } }
        /// <summary>
        /// There is always exactly one header row. When ShowColumnNames is false it is hidden
        /// rather than removed, so body row indices do not shift.
        /// </summary>
        protected override int NumberOfHeaderRows { get { return 1; } }
        protected override int NumberOfFooterRows { get { return 0; } }

        protected override void DoRender()
        {
            // Failures in the connection, formula expansion, query or rendering are caught here
            // and shown in the table instead of propagating.
            try
            {
                var resultTable = GetQueryResult();
                Render(resultTable);
            }
            catch (Exception exception)
            {
                RenderError(exception);
            }
        }

        private void RenderError(Exception exception)
        {
            // Header row visibility is left as it was, so with column names off only the message
            // cell shows.
            SetTableSize(1, 1);
            SetHeaderCellValue(0, 0, "Error");
            SetBodyCellValue(0, 0, exception.Message);
        }

        private void SetTableSize(DataTable resultTable)
        {
            SetTableSize(resultTable.Columns.Count, resultTable.Rows.Count);
        }

        private void SetTableSize(int numColumns, int numRows)
        {
            // Math.Max keeps at least one column. For example, a result with 0 columns and 5 rows
            // gives 1 column and 5 body rows.
            ChangeNumberOfColumns(Math.Max(1, numColumns));
            ChangeNumberOfBodyRows(numRows);
        }

        private DataTable GetQueryResult()
        {
            // The adapter opens and closes the connection itself during FillSchema and Fill. The
            // using block disposes the connection on every path, including a failed query.
            using (OleDbConnection con = new OleDbConnection(Properties.ConnectionString))
            {
                var expandedQuery = ExpandReportVariables(Properties.Query);
                OleDbDataAdapter adapter = new OleDbDataAdapter(expandedQuery, con);
                var ds = new System.Data.DataSet("DataSetName");
                // Loading the source schema first gives each DataColumn its database type.
                // UpdateToCompatibleBodyFormats relies on that type to spot DateTime columns.
                adapter.FillSchema(ds, SchemaType.Source);
                adapter.Fill(ds);
                // Only the first result table is shown. Further result sets from the same command
                // text are ignored.
                return ds.Tables[0];
            }
        }

        private string ExpandReportVariables(string queryTemplate)
        {
            // The formula source, the injection item and the current sample form the context in
            // which FormatFormulaInterpreter resolves the formulas in the template. The returned
            // text is used as the SQL command.
            var source = GetCustomFormulaSource(Environment, InteractiveMode);
            var injectionQuery = GetInjectionQueryDataItem(Environment);
            var context = ContextHelper.CurrentSample;
            var reportContext = new InjectionReportContext(context, injectionQuery, source);
            return FormatFormulaInterpreter.InterpretFormula(queryTemplate, reportContext);
        }

        private void Render(DataTable resultTable)
        {
            // The size must be set first, because the header and body writes address cells that
            // only exist after the columns and rows have been inserted.
            SetTableSize(resultTable);
            RenderOrHideHeader(resultTable);
            RenderBody(resultTable);
	    }

        private void RenderOrHideHeader(DataTable resultTable)
        {
            if (Properties.ShowColumnNames)
            {
                // RendererRowToSheetRow(0) maps the table's header row to its sheet row. Unhiding
                // restores the header when ShowColumnNames is switched back on.
                Renderer.Sheet.UnhideRows(Renderer.RendererRowToSheetRow(0), 1);
                RenderHeader(resultTable);
            }
            else
            {
                Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(0), 1);
            }
        }

        private void ChangeNumberOfColumns(int newNumberOfColumns)
        {
            // Example: from 3 columns to 5 gives a difference of 2, so columns 3..4 are inserted
            // and content shifts right. From 5 columns to 2 gives -3, so columns 0..2 are deleted
            // and content shifts left. The row range covers every row plus any extra footer rows,
            // so the whole column changes.
            int difference = newNumberOfColumns - NumberOfColumns;

            if (difference > 0)
            {
                Renderer.InsertRange(
                    ShiftType.Right,
                    new CellRange(NumberOfColumns, 0, NumberOfColumns + difference - 1, NumberOfRows + DetectAdditionalFooterRows()),
                    FixupType.None);
            }
            else
                if (difference < 0)
                {
                    Renderer.DeleteRange(
                        ShiftType.Left,
                        new CellRange(0, 0, -difference - 1, NumberOfRows + DetectAdditionalFooterRows()));
                }

            // Updated only at the end, because NumberOfColumns is read while the ranges above are
            // built.
            m_NumberOfColumns = newNumberOfColumns;
        }

        private void RenderHeader(DataTable resultTable)
        {
            for (int i = 0; i < resultTable.Columns.Count; i++)
            {
                var column = resultTable.Columns[i];
                // Caption defaults to ColumnName when the provider sets no caption.
                SetHeaderCellValue(0, i, column.Caption);
            }
        }

        private void RenderBody(DataTable resultTable)
        {
            // Formats are fixed before values are written, so each value lands in a cell whose
            // format suits its column type.
            UpdateToCompatibleBodyFormats(resultTable);
            RenderBodyValues(resultTable);
        }

        #region RenderBody
        private void RenderBodyValues(System.Data.DataTable resultTable)
        {
            var rows = resultTable.Rows;
            for (int rowIndex = 0; rowIndex < rows.Count; ++rowIndex)
            {
                var row = rows[rowIndex];
                // The loop bound is the count set from this same result in SetTableSize, so it
                // equals the result's column count whenever that count is at least 1.
                for (int columnIndex = 0; columnIndex < NumberOfColumns; ++columnIndex)
                {
                    SetBodyCellValue(rowIndex, columnIndex, row[columnIndex]);
                }
            }
        }

        private void SetBodyCellValue(int rowIndex, int columnIndex, object value)
        {
            var textValue = ReportValue.TryCreate(value);
            // When no report value can be made, the cell is set to an empty string. This also
            // overwrites anything left over from an earlier render.
            if (textValue != null)
                base.SetBodyCellValue(rowIndex, columnIndex, textValue);
            else
                base.SetBodyCellValue(rowIndex, columnIndex, "");
        }

        private void UpdateToCompatibleBodyFormats(System.Data.DataTable resultTable)
        {
            for (int columnIndex = 0; columnIndex < NumberOfColumns; ++columnIndex)
            {
                // Reads the format of the first body row (row index NumberOfHeaderRows) as the
                // format of the whole column. A user-chosen format is kept unless it fails the
                // compatibility check.
                string format = Renderer.GetFormat(NumberOfHeaderRows, columnIndex);
                var columnType = resultTable.Columns[columnIndex].DataType;
                if (!IsCompatibleFormat(format, columnType))
                {
                    SetBodyCellFormat(columnIndex, GetDefaultFormat(columnType));
                }
            }
        }

        private static bool IsCompatibleFormat(string format, Type columnType)
        {
            // Only DateTime columns are checked. Their format passes if it contains "yy" in any
            // case, so "dd.MM.yyyy" passes and "0.00" fails. Columns of any other type are always
            // compatible.
            return columnType != typeof(DateTime) || format.ToLower().Contains("yy");
        }

        private static string GetDefaultFormat(Type columnType)
        {
            return columnType == typeof(DateTime) ? EvaUtils.Constants.DateTimeFormat : EvaUtils.Constants.GeneralFormat;
        }
        #endregion
        #endregion

        #region Status & Commands

        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                case PropertiesID:
                    // Returns the table's own properties object. ReportTableCommands.GetProperties
                    // reads current values through this path.
                    return Properties;
                default:
                    return base.QueryStatus(statusId, parameter);
            }
        }

        /// <summary>
        /// Executes a command on the target.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <exception cref="InvalidOperationException">If the command cannot be executed.</exception>
        public override void Execute(IChangeCommand command)
        {
            // A property setter raises Changed only when the value differs, and that re-renders
            // the table. The casts require the command's type argument to match: bool for
            // SetShowColumnNames and string for the other two, otherwise an InvalidCastException
            // is thrown.
            PrepareCommandExecution();

            switch (command.CommandId)
            {
                case ReportTableCommands.CommandId_SetConnectionString:
                    Properties.ConnectionString = ((ChangeCommand<string>)command).Value;
                    break;

                case ReportTableCommands.CommandId_SetQuery:
                    Properties.Query = ((ChangeCommand<string>)command).Value;
                    break;

                case ReportTableCommands.CommandId_SetShowColumnNames:
                    Properties.ShowColumnNames = ((ChangeCommand<bool>)command).Value;
                    break;

                default:
                    base.Execute(command);
                    break;
            }

            // Every executed command is recorded for undo and redo, including those the base class
            // handled.
            Environment.UndoRedo.AddCommand(command, this);
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case ReportTableCommands.CommandId_SetConnectionString:
                case ReportTableCommands.CommandId_SetQuery:
                case ReportTableCommands.CommandId_SetShowColumnNames:
                    // The three property commands are always allowed.
                    return MayExecuteResult.OK;
                default:
                    return base.MayExecute(command);
            }
        }

        #endregion

        public override void ReadFrom(ICmSerializationSource source)
        {
                base.ReadFrom(source);
                // Fills the existing properties object instead of replacing it, so the Changed
                // subscription made in the constructor stays in place.
                source.ReadObject(PropertiesID, Properties, false);
            int numberOfColumns;
            source.ReadInteger(NumberOfColumnsID, out numberOfColumns, true);
            // The count is assigned directly, without inserting or deleting sheet columns.
            m_NumberOfColumns = numberOfColumns;
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteInteger(NumberOfColumnsID, NumberOfColumns);
            target.WriteObject(PropertiesID, Properties);
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            // The formatted output is the base table's entries followed by the three properties as
            // labelled values.
            Properties.WriteTo(target);
        }

        #region Cm6 support
        protected override void DeserializeCM6Data(XmlNode node)
        {
            base.DeserializeCM6Data(node);
            // Legacy nodes carry the row and column counts under these names. They are assigned
            // directly, and the properties load through ICM6Deserializable, which sets fields
            // without raising Changed, so nothing re-renders here.
            NumberOfBodyRows = ReadXmlUtilities.GetInt(node, "NumberOfRows");
            m_NumberOfColumns = ReadXmlUtilities.GetInt(node, NumberOfColumnsID);
            ((ICM6Deserializable)Properties).ReadXml(node);
        }
        #endregion

        #region Table Properties
        public override bool HasEditableProperties
        {
            get { return true; }
        }

        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            // The single page added below is page 0, which the ribbon opens through
            // ShowTableProperties(..., 0).
            var content = new PropertyWindowContent()
                {
                    ChangeCommandTarget = commandTarget,
                    SourceName = ShortTableName
                };
            content.Add(ReportView.Properties.Resources.PAGE_NAME_QUERY_RESULTS_PROPERTIES, typeof(ReportTablePropertiesControl), HelpTopicId.PW_PG_QueryResultsTableProperties);
            return content;
        }
        #endregion
        #region Ribbon
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            return new ReportTableRibbonTabs();
        }
        #endregion
     
        protected override IReportObject CreateReportContext()
        {
            // This table supplies no report context object.
            return null;
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            // The status notification comes first, so listeners such as the ribbon's check box
            // update before the table re-renders. Then dependencies are marked changed, the table
            // is rendered, and the property change is raised.
            OnStatusChanged(new StatusChangedEventArgs(PropertiesID));
            ItemDependencies.HasSomethingChanged = true;
            Render();
            OnReportTablePropertiesChanged();
        }

        protected override void OnSampleChanged(object sender, Frame.ContextData.SampleContextData.EventArgs e)
        {
            // Re-rendering on a sample change matters because the query's formulas are expanded
            // against ContextHelper.CurrentSample.
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

	}
}
