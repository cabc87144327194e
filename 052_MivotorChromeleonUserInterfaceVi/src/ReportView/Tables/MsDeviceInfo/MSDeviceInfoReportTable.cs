using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDeviceInfo
{
    /// <summary>
    /// The report table class for the ms device info report table
    /// </summary>
    [CmDataContract]
    public class MsDeviceInfoReportTable : ReportTableBase
    {
        #region Public members

        /// <summary>
        /// ID of the ms device info report table
        /// </summary>
        public const string TableId = "MsDeviceInformation";
        
        #endregion

        #region Protected methods

        /// <summary>
        /// Returns the table ID of this report table
        /// </summary>
        protected override string TableType
        {
            get { return TableId; }
        }

        /// <summary>
        /// Gets the number of columns this report table contains.
        /// </summary>
        protected override int NumberOfColumns
        {
            get { return m_NumberOfColumns; }
        }

        /// <summary>
        /// Returns the number of header rows. This property is used by the 
        /// RenderInternal method.
        /// </summary>
        protected override int NumberOfHeaderRows
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns the number of footer rows. This property is used by the 
        /// RenderInternal method.
        /// </summary>
        protected override int NumberOfFooterRows
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns null, so this table provides no report formula context.
        /// </summary>
        protected override IReportObject CreateReportContext()
        {
            return null;
        }

        /// <summary>
        /// This method is called to show the tables data 
        /// </summary>
        protected override void DoRender()
        {
            // Any failure during loading or rendering becomes a one-cell error table instead of
            // propagating to the report view.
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

        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            base.OnSampleChanged(sender, e);
            // The dependencies are marked changed before Render, so the table redraws with the new
            // sample or channel.
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }
        
        protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            base.OnChannelChanged(sender, e);
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }
        #endregion

        #region Private methods

        DataTable LoadData()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(Resources.MsDeviceInfo_FieldColumnHeader, typeof(string));
            dataTable.Columns.Add(Resources.MsDeviceInfo_ValueColumnHeader, typeof(string));

            // The table has two columns but this row has one value, so the message goes in the
            // first column and the value cell stays empty.
            if (ContextHelper == null || ContextHelper.CurrentSample == null || ContextHelper.CurrentSample.MSRawItems.Count < 1)
            {
                dataTable.Rows.Add(new object[] { Resources.ERROR_MSDEVICEINFO_NOINFO });
                return dataTable;
            }

            // MSRawItem is the first item in RawItemList
            MSRawItem mSrawitem = ContextHelper.CurrentSample.MSRawItems[0] as MSRawItem;

            if (mSrawitem != null)
            {
                dataTable.Rows.Add(new object[] { Resources.MsDeviceInfo_DeviceNameLabel, mSrawitem.FileHeader.Name });
                dataTable.Rows.Add(new object[] { Resources.MsDeviceInfo_DeviceModelLabel, mSrawitem.FileHeader.Model });
                dataTable.Rows.Add(new object[] { Resources.MsDeviceInfo_FirmwareLabel, mSrawitem.FileHeader.SoftwareVersion });
                dataTable.Rows.Add(new object[] { Resources.MsDeviceInfo_HardwareLabel, mSrawitem.FileHeader.HardwareVersion });
            }
            else {
                dataTable.Rows.Add(new object[] { Resources.ERROR_MSDEVICEINFO_NOINFO });
            }

            // With at most four rows this limit is rarely reached, but any overflow replaces the
            // whole content with a single message row.
            if (dataTable.Rows.Count > Renderer.MaximumRow)
            {
                dataTable.Clear();
                dataTable.Rows.Add(new object[] { Resources.ERROR_TOO_MANY_ROWS });
            }
            return dataTable;
        }

        void RenderError(Exception exception)
        {
            // Error layout is one column by one body row; the error header replaces the column
            // captions.
            SetTableSize(1, 1);
            SetHeaderCellValue(0, 0, Resources.ReportTable_ErrorHeader);
            SetBodyCellValue(0, 0, exception.Message);
        }

        void RenderHeader(DataTable dataTable)
        {
            for (int col = 0; col < dataTable.Columns.Count; col++)
            {
                DataColumn column = dataTable.Columns[col];
                SetHeaderCellValue(0, col, column.Caption);
            }
        }

        void RenderBody(DataTable dataTable)
        {
            // Body row indexes start at 0 and are separate from the single header row.
            for (int row = 0; row < dataTable.Rows.Count; row++)
            {
                DataRow dataRow = dataTable.Rows[row];

                for (int col = 0; col < dataTable.Columns.Count; col++)
                {
                    SetBodyCellValue(row, col, dataRow[col]);
                }
            }
        }

        void Render(DataTable dataTable)
        {
            SetTableSize(dataTable);
            RenderHeader(dataTable);
            RenderBody(dataTable);
        }

        void SetTableSize(DataTable dataTable)
        {
            SetTableSize(dataTable.Rows.Count, dataTable.Columns.Count);
        }

        void SetTableSize(int rows, int columns)
        {
            ChangeNumberOfColumns(columns);
            ChangeNumberOfBodyRows(rows);
        }

        void SetBodyCellValue(int row, int column, object value)
        {
            // A value that ReportValue.TryCreate cannot convert, including DBNull from a short
            // row, is written as an empty string.
            ReportValue reportValue = ReportValue.TryCreate(value);
            if (reportValue != null)
            {
                base.SetBodyCellValue(row, column, reportValue);
                return;
            }

            base.SetBodyCellValue(row, column, string.Empty);
        }

        void ChangeNumberOfColumns(int newNumberOfColumns)
        {
            // The difference is signed: a positive value inserts columns after the existing ones,
            // and a negative value deletes that many from the left. For example, going from 2 to 1
            // deletes column 0.
            int diff = newNumberOfColumns - NumberOfColumns;

            if (diff > 0)
                Renderer.InsertRange(ShiftType.ShiftDown, new CellRange(NumberOfColumns, 0, NumberOfColumns + diff - 1, NumberOfRows + DetectAdditionalFooterRows()), FixupType.None);
            else if (diff < 0)
                Renderer.DeleteRange(ShiftType.ShiftDown, new CellRange(0, 0, -diff - 1, NumberOfRows + DetectAdditionalFooterRows()));

            // The count is stored only after the renderer has been resized, because the range math
            // above reads the old value.
            m_NumberOfColumns = newNumberOfColumns;
        }
        #endregion


        #region Save & Load

        protected override void DeserializeCM6Data(System.Xml.XmlNode node)
        {
            // read base class stuff first
            base.DeserializeCM6Data(node);

            // read derived class stuff second
            NumberOfBodyRows = ReadXmlUtilities.GetInt(node, "RowCount");
            // Only a saved column count above 2 replaces the default of 2; smaller values keep the
            // default.
            int numberOfColumns = ReadXmlUtilities.GetInt(node, "ColCount");
            if (numberOfColumns > 2)
                m_NumberOfColumns = numberOfColumns;
        }

        #endregion

        #region members
        int m_NumberOfColumns = 2; // two colums for the table, fix for the moment
        #endregion
    }

    /// <summary>
    /// MS Device Info Report Table Creator
    /// </summary>
    public class MsDeviceInfoReportTableCreator : IReportTableCreator, Frame.IObjectWithTypeId
    {

        #region IReportTableCreator Members

        /// <summary>
        /// The method creates an empty ms device info table
        /// </summary>
        /// <param name="environment">The evironment for the report table</param>
        /// <param name="guid">The guid for the report table</param>
        /// <returns>Returns a ms device info table</returns>
        public IReportTable CreateTable(Frame.IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        #endregion

        #region  IReportTableCreator Members

        /// <summary>
        /// Method to create the default mass spec device information report table
        /// </summary>
        /// <param name="environment">The evironment for the report table</param>
        /// <param name="guid">The guid for the report table</param>
        /// <returns>Returns a ms device info table</returns>
        public IReportTable CreateDefaultTable(Frame.IDataPresentationEnvironment environment, Guid guid)
        {
            // Each call returns a new table bound to the given environment and guid.
            var table = new MsDeviceInfoReportTable
            {
                Environment = environment,
                TableGuid = guid
            };
            return table;
        }

        #endregion

        #region IObjectWithTypeId

        /// <summary>
        /// Gets the type id of the created report table
        /// </summary>
        public string ObjectTypeID
        {
            get { return MsDeviceInfoReportTable.TableId; }
        }

        #endregion
    }
}
