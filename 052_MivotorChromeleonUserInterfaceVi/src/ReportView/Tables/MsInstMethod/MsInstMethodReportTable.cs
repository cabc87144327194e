/*
 * Shows the instrument method text of the current sample's first MS raw item as a one-column
 * report table, one row per text line. Rendering builds a DataTable in LoadData, sizes the body to
 * its row count, then writes each cell. Any exception thrown during this replaces the content with
 * an error header and the exception message. Sample and channel changes mark the item dependencies
 * as changed before re-rendering, and CM6 deserialization restores the stored body row count.
 */
#region

using System;
using System.Data;
using System.Xml;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsInstMethod
{
    /// <summary>
    /// A report table that displays the MS Instrument Method.
    /// </summary>
    [CmDataContract]
    internal class MsInstMethodReportTable : ReportTableBase
    {
        #region Declarations

        /// <summary>
        /// Shared by TableType and by the creator's ObjectTypeID, so the table and its creator
        /// report the same key.
        /// </summary>
        public const string TableId = "MsInstMethod";

        #endregion

        #region OVERRIDE

        /// <summary>
        /// <see cref="ReportTableBase.TableType" />
        /// </summary>
        protected override string TableType => TableId;

        /// <summary>
        /// <see cref="ReportTableBase.NumberOfColumns" />
        /// </summary>
        protected override int NumberOfColumns => 1;

        /// <summary>
        /// <see cref="ReportTableBase.NumberOfHeaderRows" />
        /// </summary>
        protected override int NumberOfHeaderRows => 0;

        /// <summary>
        /// <see cref="ReportTableBase.NumberOfFooterRows" />
        /// </summary>
        protected override int NumberOfFooterRows => 0;

        /// <summary>
        /// <see cref="ReportTableBase.CreateReportContext()" />
        /// </summary>
        protected override IReportObject CreateReportContext()
        {
            return null;
        }

        /// <summary>
        /// Updates the Tables content.
        /// </summary>
        protected override void DoRender()
        {
            // A failure while loading or writing cells is shown inside the table instead of
            // propagating to the caller.
            try
            {
                DataTable dataTable = LoadData();
                
                Render(dataTable);
            }
            catch (Exception e)
            {
                RenderError(e);
            }
        }

        /// <summary>
        /// Method that gets called when the current sample changes.
        /// </summary>
        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            base.OnSampleChanged(sender, e);
            ItemDependencies.HasSomethingChanged = true; // Forces update
            Render();
        }

        /// <summary>
        /// Method that gets called when the current channel changes.
        /// </summary>
        protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            base.OnChannelChanged(sender, e);
            // Same forced refresh as for a sample change.
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        #endregion

        /// <summary>
        /// Builds a table with one unnamed column. Its rows are either the method text lines or a
        /// single message row.
        /// </summary>
        private DataTable LoadData()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add();

            // A missing helper, a missing sample or an empty MSRawItems list each yield the single
            // no-method message row.
            if (ContextHelper == null || ContextHelper.CurrentSample == null || ContextHelper.CurrentSample.MSRawItems.Count < 1)
            {
                dataTable.Rows.Add(new object[] { Resources.ERROR_MSINSTMETHOD_NOMETHOD });
                return dataTable;
            }

            // Only the first raw item is read. If it is not an MSRawItem, the else branch adds the
            // no-method message.
            MSRawItem msRawItem = ContextHelper.CurrentSample.MSRawItems[0] as MSRawItem;
            if (msRawItem != null)
            {
                var methods = msRawItem.GetInstrumentMethods();
                foreach (string method in methods)
                {
                    // Splitting on '\n' and then TrimEnd strips a trailing '\r' and spaces. For
                    // example, "Scan\r\nMass\r\n" gives the rows "Scan", "Mass" and "", followed
                    // by the blank separator row.
                    string[] lines = method.Split('\n');
                    foreach (string line in lines)
                    {
                        string trimmedLine = line.TrimEnd();
                        dataTable.Rows.Add(new object[] { trimmedLine });
                    }
                    // A blank row after each method keeps consecutive methods visually apart.
                    dataTable.Rows.Add(new object[] { string.Empty });
                }
            }
            else
                dataTable.Rows.Add(new object[] { Resources.ERROR_MSINSTMETHOD_NOMETHOD });

            // Above the renderer's row limit, every row is dropped and one too-many-rows message
            // replaces them. With a limit of 1000, for example, 1001 lines collapse to that single
            // row.
            if (dataTable.Rows.Count > Renderer.MaximumRow)
            {
                dataTable.Clear();
                dataTable.Rows.Add(new object[] { Resources.ERROR_TOO_MANY_ROWS });
            }

            return dataTable;
        }

        /// <summary>
        /// Collapses the body to one row that holds the exception message under the error header
        /// text.
        /// </summary>
        private void RenderError(Exception exception)
        {
            // Init table
            ChangeNumberOfBodyRows(1);

            // Error message
            SetHeaderCellValue(0, 0, Resources.ReportTable_ErrorHeader);
            SetBodyCellValue(0, 0, exception.Message);
        }

        private void RenderBody(DataTable dataTable)
        {
            // DataTable row and column indices map directly to body cell coordinates. With the
            // single column, row i fills cell (i, 0).
            for (int rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
            {
                DataRow dataRow = dataTable.Rows[rowIndex];
                for (int columnIndex = 0; columnIndex < dataTable.Columns.Count; columnIndex++)
                {
                    SetBodyCellValue(rowIndex, columnIndex, dataRow[columnIndex]);
                }
            }
        }

        private void Render(DataTable dataTable)
        {
            // The body is resized first so that every row index written by RenderBody exists.
            SetTableSize(dataTable);
            RenderBody(dataTable);
        }

        private void SetTableSize(DataTable dataTable)
        {
            // Init table
            ChangeNumberOfBodyRows(dataTable.Rows.Count);
        }

        /// <summary>
        /// Override due to changes in data type for SetBodyCellValue() to string
        /// </summary>
        private new void SetBodyCellValue(int row, int column, object value)
        {
            // Hides the base method, so every cell write in this class passes through here. A
            // value that TryCreate cannot convert (null result) is written as an empty string.
            ReportValue reportValue = ReportValue.TryCreate(value);
            if (reportValue != null)
            {
                base.SetBodyCellValue(row, column, reportValue);
                return;
            }

            base.SetBodyCellValue(row, column, string.Empty);
        }

        // Override to read the row count.
        protected override void DeserializeCM6Data(XmlNode node)
        {
            base.DeserializeCM6Data(node);
            // Read after the base data, so the stored RowCount sets the body row count.
            NumberOfBodyRows = ReadXmlUtilities.GetInt(node, "RowCount");
        }
    }
}
