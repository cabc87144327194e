/*
 * Builds a two-column field and value report table from one mass-spectrometry status log entry of
 * the current sample's first raw item, chosen by entry number, by retention time, or by the apex
 * of a component's peak. DoRender gets a DataTable from LoadData and passes it to Render, which
 * resizes the sheet and writes a two-row header and then the body; if either step throws, a
 * one-cell error table is shown instead. Change commands set the properties, and property changes
 * and sample, channel or peak changes mark dependencies as changed and re-render. Tables read from
 * older CM6 data may lack header rows; their count is kept and serialized, and FixCm6Table inserts
 * those rows once a renderer exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsStatusLog
{
  [CmDataContract]
  internal class MsStatusLogReportTable : ReportTableBase
  {
    #region Constants

    // This is the report table ID which uniquely identifies this report table type.
    // It is necessary within the processing form and is a part of the result object ID,
    // so it is user visible. 
    public const string TableId = "MsStatusLog";

    /// <summary>
    /// Key for the properties object in serialization, in QueryStatus and in the status-changed
    /// event raised on property changes.
    /// </summary>
    private const string PropertiesId = "Properties";

    /// <summary>
    /// Component value meaning "use the component selected in the context" instead of a fixed name.
    /// </summary>
    internal const string CurrentComponentId = "currentComponent";

    /// <summary>
    /// Serialization key for the missing header row count; it is only written when the count is
    /// nonzero.
    /// </summary>
    private const string MissingHeaderRowsInCm6BlobId = "MissingHeaderRowsInCm6Blob";

    #endregion

    #region Member variables

    /// <summary>
    /// The constructor subscribes to Changed, so every property change re-renders the table.
    /// </summary>
    private readonly MsStatusLogReportTableProperties m_Properties = new MsStatusLogReportTableProperties();

    /// <summary>
    /// Starts at 2 for Field and Value; ChangeNumberOfColumns updates it, and CM6 data overrides it
    /// only with counts above 2.
    /// </summary>
    private int m_NumberOfColumns;

    /// <summary>
    /// Number of header rows the CM6 layout lacked, 2 minus its HeaderLineCount when that is below
    /// 2; it lowers NumberOfHeaderRows until FixCm6Table inserts the rows and resets it to 0.
    /// </summary>
    private int m_MissingHeaderRowsInCm6Blob;
    /// <summary>
    /// Set once the missing rows are inserted, so the insert happens at most once per instance.
    /// </summary>
    private bool m_FixedCm6Table;

    /// <summary>
    /// Retention time of the entry shown, set by number and component selection; while null the
    /// header uses the shorter text.
    /// </summary>
    private double? m_StatusLogRetentionTime;

    #endregion Member variables

    #region Constructors

    public MsStatusLogReportTable()
    {
      m_Properties.Changed += OnPropertiesChanged;
      m_NumberOfColumns = 2;
    }

    #endregion Constructors

    #region ReportTableBase

    protected override string TableType
    {
      get
      {
        return TableId;
      }
    }


    protected override int NumberOfColumns
    {
      get { return m_NumberOfColumns; }
    }

    protected override int NumberOfHeaderRows
    {
      // For example, CM6 data with HeaderLineCount 1 gives one missing row, so this reports 1
      // until the fix inserts it.
      get { return 2 - m_MissingHeaderRowsInCm6Blob; }
    }

    protected override int NumberOfFooterRows
    {
      get { return 0; }
    }

    protected override IReportObject CreateReportContext()
    {
      return null;
    }

    protected override void DoRender()
    {
      // Failures while loading or rendering are shown in the table rather than passed on.
      try
      {
        DataTable dataTable = LoadData();
        Render(dataTable);
      }
      catch (Exception ex)
      {
        RenderError(ex);
      }
    }

    #endregion ReportTableBase

    #region AbstractChangeCommandTarget

    public override void Execute(IChangeCommand command)
    {
      PrepareCommandExecution();

      switch (command.CommandId)
      {
        case MsStatusLogReportTableCommands.CommandId_SetSelectionType:
          // The casts assume each command id comes with a value of the matching type.
          Properties.SelectionType = ((ChangeCommand<MsStatusLogReportTableProperties.StatusLogSelectionType>)command).Value;
          break;
        case MsStatusLogReportTableCommands.CommandId_SetScanNumber:
          Properties.StatusLogNumber = ((ChangeCommand<int>)command).Value;
          break;
        case MsStatusLogReportTableCommands.CommandId_SetRetentionTime:
          Properties.RetentionTime = ((ChangeCommand<double>)command).Value;
          break;
        case MsStatusLogReportTableCommands.CommandId_SetPeakName: 
          Properties.Component = ((ChangeCommand<string>)command).Value;
          break;
        default:
          base.Execute(command);
          break;
      }
      // Every command, including those handled by the base class, is recorded for undo and redo
      // after it runs.
      Environment.UndoRedo.AddCommand(command, this);
    }

    public override MayExecuteResult MayExecute(IChangeCommand command)
    {
      switch (command.CommandId)
      {
        case MsStatusLogReportTableCommands.CommandId_SetSelectionType:
        case MsStatusLogReportTableCommands.CommandId_SetScanNumber:
        case MsStatusLogReportTableCommands.CommandId_SetRetentionTime:
        case MsStatusLogReportTableCommands.CommandId_SetPeakName:
          // The four table commands are always allowed; all others are decided by the base class.
          return MayExecuteResult.Yes;
        default:
          return base.MayExecute(command);
      }
    }

    public override object QueryStatus(string statusId, object parameter)
    {
      switch (statusId)
      {
        case PropertiesId:
          return Properties;
        case MsStatusLogReportTableCommands.QueryId_Environment:
          return Environment;
        default:
          return base.QueryStatus(statusId, parameter);
      }
    }

    #endregion AbstractChangeCommandTarget

    #region AutoUpdateTable

    public override bool HasEditableProperties
    {
      get { return true; }
    }

    protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
    {
      PropertyWindowContent content = new PropertyWindowContent
      {
        ChangeCommandTarget = commandTarget,
      };
      content.SourceName = ShortTableName;
      content.Add(Resources.PAGE_NAME_MS_SCAN_REPORT_PROPERTIES,
                  typeof(MsStatusLogPropCtrl),
                  HelpTopicId.RepTab_MsStatusLog_StatusLogOf);
      return content;
    }

    protected override IReportTableRibbon CreateReportTableRibbon()
    {
      return new MsStatusLogRibbonTab();
    }

    #endregion AutoUpdateTable

    #region Serialization

    public override void ReadFrom(ICmSerializationSource source)
    {
      base.ReadFrom(source);

      source.ReadObject(PropertiesId, Properties, false);

      // This is necessary to read the blob of older report tables.
      // It is necessary for VisualComponents only.
      // Save its value to check it later.
      if (!source.ReadInteger(MissingHeaderRowsInCm6BlobId, out m_MissingHeaderRowsInCm6Blob, false))
      {
        // A missing key means no header rows need inserting.
        m_MissingHeaderRowsInCm6Blob = 0;
      }
    }

    public override void WriteTo(ICmSerializationTarget target)
    {
      base.WriteTo(target);

      target.WriteObject(PropertiesId, Properties);

      // Tables with nothing missing get no key, and ReadFrom then falls back to 0.
      if (m_MissingHeaderRowsInCm6Blob != 0)
      {
        target.WriteInteger(MissingHeaderRowsInCm6BlobId, m_MissingHeaderRowsInCm6Blob);
      }
    }

    #endregion Serialization

    #region Auto update

    protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
    {
      base.OnSampleChanged(sender, e);

      // Marked as changed before re-rendering so the table follows the new sample; the channel and
      // peak handlers below do the same.
      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
    {
      base.OnChannelChanged(sender, e);

      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    protected override void OnPeakChanged(object sender, PeakContextData.EventArgs e)
    {
      base.OnPeakChanged(sender, e);

      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    #endregion Auto update

    #region Public methods

    public MsStatusLogReportTableProperties Properties
    {
      get { return m_Properties; }
    }

    #endregion Public methods

    #region Private methods
    
    private DataTable LoadData()
    {
      // Cleared first so a value from an earlier load never reaches the header when this load
      // fails or selects by retention time.
      m_StatusLogRetentionTime = null;
      bool errorOccurred = false;
      DataTable dataTable = new DataTable();

      // Error messages are added as one-value rows, so they fill only the Field column.
      dataTable.Columns.Add(Resources.MsStatusLog_FieldColumnHeader, typeof(string));
      dataTable.Columns.Add(Resources.MsStatusLog_ValueColumnHeader, typeof(string));

      // check that the current sample is not null and that the current sample has any status logs
      if (ContextHelper == null || ContextHelper.CurrentSample == null || ContextHelper.CurrentSample.MSRawItems.Count < 1)
      {
        dataTable.Rows.Add(Resources.ERROR_MSSTATUSLOG_NOLOG);
        return dataTable;
      }

      // Only the first raw item is used; an item that is not an MSRawItem gives null here.
      MSRawItem msRawItem = ContextHelper.CurrentSample.MSRawItems[0] as MSRawItem;

      // check that the current sample has at least one raw item
      if (msRawItem == null)
      {
        dataTable.Rows.Add(Resources.ERROR_MSSTATUSLOG_NOLOG);
        return dataTable;
      }

      IStatusLog statusLog = msRawItem.GetStatusLog();
      
      string[] statusLogData = null;

      switch (Properties.SelectionType)
      {

        case MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber:
          statusLogData = GetValuesForStatusLogNumber(statusLog, out errorOccurred);
          break;
        case MsStatusLogReportTableProperties.StatusLogSelectionType.Component:
          // Stays 0 and is ignored when an error occurred.
          double retentionTimeFromComponent = 0;
          
          // check the component selection property
          if (String.Equals(Properties.Component, CurrentComponentId, StringComparison.InvariantCultureIgnoreCase))
          {
            // if the component name refers to the current component
            //      check that a component is selected. if not, return
            //      attempt to get RT max from selected component
            if (ContextHelper.CurrentComponent != null)
            {
              try
              {
                // Looks the name up among the peaks of the chromatogram chosen in
                // GetRetentionTimeForComponentName.
                retentionTimeFromComponent = GetRetentionTimeForComponentName(ContextHelper.CurrentComponent.Name.Value);
              }
              catch (InvalidItemNameException)
              {
                statusLogData = new string[] { string.Format(Resources.ERR_COMPONENT_NOT_FOUND, ContextHelper.CurrentComponent.Name.Value) };
                errorOccurred = true;
              }
            }
            else
            {
              statusLogData = new string[] { Resources.ERR_NO_COMPONENT_SELECTED };
              errorOccurred = true;
            }
          }
          else
          {
            try
            {
              retentionTimeFromComponent = GetRetentionTimeForComponentName(Properties.Component);
            }
            catch (InvalidItemNameException)
            {
              statusLogData = new string[] { string.Format(Resources.ERR_COMPONENT_NOT_FOUND, Properties.Component) };
              errorOccurred = true;
            }
          }

          // if a retention time has been obtained
          //      set the status log retention time
          //      get the entry and the values
          //      set the values
          if (!errorOccurred)
          {
            // The peak apex time is used as the retention time; the delay time is added in the
            // lookup.
            statusLogData = GetStatusLogDataValuesForRetentionTime(statusLog, retentionTimeFromComponent);
            m_StatusLogRetentionTime = retentionTimeFromComponent;
          }
          
          break;

        case MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime:
          statusLogData = GetStatusLogDataValuesForRetentionTime(statusLog, Properties.RetentionTime);
          break;

        // selection type was not set: fall back to the status log number
        default:
          // Unset selection is stored as number selection, and a number below 1 is raised to 1, so
          // the first entry is shown.
          Properties.SelectionType = MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber;
          if (Properties.StatusLogNumber < 1)
          {
            Properties.StatusLogNumber = 1;
          }
          statusLogData = GetValuesForStatusLogNumber(statusLog, out errorOccurred);
          break;
      }

      // Null data leaves the table with only its column headers.
      if (statusLogData != null)
      {
        if (errorOccurred)
        {
          // Error arrays hold one message, placed in the Field column.
          dataTable.Rows.Add(statusLogData[0]);
        }
        else
        {
          for (int i = 0; i < statusLogData.Length; i++)
          {
            // Value i is labelled by header item i; a null header item gives an empty label.
            string label = statusLog.HeaderItems[i] == null ? string.Empty : statusLog.HeaderItems[i].Label;
            dataTable.Rows.Add(label, statusLogData[i]);
          }
        }
      }

      // More rows than the renderer allows are replaced by a single message row.
      if (dataTable.Rows.Count > Renderer.MaximumRow)
      {
        dataTable.Clear();
        dataTable.Rows.Add(Resources.ERROR_TOO_MANY_ROWS);
      }
      return dataTable;
    }

    private string[] GetValuesForStatusLogNumber(IStatusLog logs, out bool errorOccurred)
    {
      string[] values;
      errorOccurred = false;

      // check that the spin box value is within range
      if (Properties.StatusLogNumber <= logs.Entries.Length && Properties.StatusLogNumber > 0)
      {
        // StatusLogNumber is 1-based: with 5 entries, 3 reads Entries[2], while 0 or 6 yields the
        // not-found message with that number.
        values = logs.Entries[Properties.StatusLogNumber - 1].Values;
        m_StatusLogRetentionTime = logs.Entries[Properties.StatusLogNumber - 1].RetentionTime;
      }
      else
      {
        values = new string[] { string.Format(Resources.MsStatusLog_DataSetNotFound, Properties.StatusLogNumber) };
        errorOccurred = true;
      }
      return values;
    }

    private double GetRetentionTimeForComponentName(string componentName)
    {
      IChromatogram currentChromatogram;
      // On the channel named "MS_Quantitation" the chromatogram is built from the current
      // component's MS quantitation channel; otherwise the current chromatogram is used, even when
      // a fixed component name was given.
      if (ContextHelper.CurrentChannel != null && ContextHelper.CurrentChannel.ChannelName == "MS_Quantitation")
      {
        // Get MS Quantitation channel taking Global Disable setting into account
        IChannel presentationQuantChannel = ContextHelper.CurrentComponent.GetMSQuantitationChannelIfEnabled();
        ChromatogramReference chromatogram = new ChromatogramReference(ContextHelper.CurrentSample, presentationQuantChannel);
        currentChromatogram = chromatogram.Chromatogram;
      }
      else
        currentChromatogram = ContextHelper.CurrentChromatogram;

      if (currentChromatogram != null)
        foreach (IPeak peak in currentChromatogram.Peaks)
        {
          // The first peak whose name matches, ignoring case, gives the retention time through its
          // apex X value.
          if (String.Equals(peak.Name, componentName, StringComparison.InvariantCultureIgnoreCase))
          {
            return peak.ApexPoint.X;
          }
        }

      // No chromatogram or no matching peak ends here; LoadData turns this into the
      // component-not-found message.
      throw new InvalidItemNameException();
    }

    private string[] GetStatusLogDataValuesForRetentionTime(IStatusLog statusLogs, double retentionTime)
    {
      double delayTime = CalculateDelayTime();
      // For example, retention time 2.5 with dead time 0.1 and second detector delay 0.05 looks up
      // the entry at 2.65.
      IStatusLogEntry entry = statusLogs.AtTime(retentionTime + delayTime);
      return entry.Values;
    }

    private double CalculateDelayTime()
    {
      // Built from the environment context rather than reusing ContextHelper.
      DataPresentationContextHelper helper = new DataPresentationContextHelper(Environment.Context);
      double delayTime = 0;
      if (helper.CurrentChromatogram != null && helper.CurrentChromatogram.ProcessingMethod != null)
      {
        // add each delay time that has been set
        IDelayTimeSettings settings = helper.CurrentChromatogram.ProcessingMethod.DelayTimeSettings;

        // Unset delays add nothing, and without a processing method the delay is 0.
        if (settings.DeadTime.Value != null)
          delayTime += settings.DeadTime.Value.Value;
        if (settings.SecondDetectorDelayTime.Value != null)
          delayTime += settings.SecondDetectorDelayTime.Value.Value;
        if (settings.ThirdDetectorDelayTime.Value != null)
          delayTime += settings.ThirdDetectorDelayTime.Value.Value;
      }
      return delayTime;
    }

    private void RenderError(Exception exception)
    {
      // The error layout is one column and one body row; the title row is hidden, the error
      // heading goes into the second header row and the message into the body.
      SetTableSize(1, 1);

      Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(0), 1);
      SetHeaderCellValue(1, 0, Resources.ReportTable_ErrorHeader);
      SetBodyCellValue(0, 0, exception.Message);
    }

    private void RenderHeader(DataTable dataTable)
    {
      // Shown again because RenderError may have hidden it.
      Renderer.Sheet.UnhideRows(Renderer.RendererRowToSheetRow(0), 1);

      string headerText = string.Empty;
      string statusLogSelectionTypeStr, strFormatString, statusLogNumberStr, fullPeakName;
      switch (Properties.SelectionType)
      {
        case MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime:
          strFormatString = Resources.MsStatusLog_SelectionType_RetentionTime;
          // Retention time selection shows the property value in current culture, not the stored
          // entry time.
          string retentionTimeStr = Properties.RetentionTime.ToString(System.Globalization.CultureInfo.CurrentCulture) + " " + Resources.UNIT_MIN;
          headerText = string.Format(Resources.MsStatusLog_HeaderText, strFormatString, retentionTimeStr);
          break;
        case MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber:
          statusLogSelectionTypeStr = Resources.MsStatusLog_SelectionType_StatusLogNumber;
          statusLogNumberStr = Properties.StatusLogNumber.ToString(System.Globalization.CultureInfo.CurrentCulture);
            if (m_StatusLogRetentionTime.HasValue)
            {
              // The extended header adds the entry's retention time to four decimals, for example
              // 1.23456 becomes 1.2346 plus the minute unit.
              headerText = string.Format(Resources.MsStatusLog_ExtendedHeaderText, statusLogSelectionTypeStr, statusLogNumberStr, m_StatusLogRetentionTime.Value.ToString("0.0000") + " " + Resources.UNIT_MIN);
            }
            else
            {
              headerText = string.Format(Resources.MsStatusLog_HeaderText, statusLogSelectionTypeStr, statusLogNumberStr);
            }
          break;
        case MsStatusLogReportTableProperties.StatusLogSelectionType.Component:
          statusLogSelectionTypeStr = Resources.MsStatusLog_SelectionType_Component;
          fullPeakName = string.Empty;

          // The current component id is replaced by the selected component's name, or left empty
          // when none is selected.
          if (String.Equals(Properties.Component, CurrentComponentId, StringComparison.OrdinalIgnoreCase))
          {
            if (ContextHelper != null && ContextHelper.CurrentComponent != null)
            {
              fullPeakName = ContextHelper.CurrentComponent.Name;
            }
          }
          else
          {
            fullPeakName = Properties.Component;
          }

          if (m_StatusLogRetentionTime.HasValue)
          {
            headerText = string.Format(Resources.MsStatusLog_ExtendedHeaderText, statusLogSelectionTypeStr, fullPeakName, m_StatusLogRetentionTime.Value.ToString("0.0000") + " " + Resources.UNIT_MIN);
          }
          else
          {
            headerText = string.Format(Resources.MsStatusLog_HeaderText, statusLogSelectionTypeStr, fullPeakName);
          }
          break;
      }

      CellRange tableRange = new CellRange(0, 0, 1, 0);
      Renderer.ClearRange(tableRange, ClearOption.Regular);
      // The title goes into the first header row.
      SetHeaderCellValue(0, 0, headerText);

      // The second header row gets the column captions, the Field and Value headers from LoadData.
      for (int i = 0; i < dataTable.Columns.Count; i++)
      {
        DataColumn dataColumn = dataTable.Columns[i];
        SetHeaderCellValue(1, i, dataColumn.Caption);
      }
    }

    private void RenderBody(DataTable dataTable)
    {
      for (int row = 0; row < dataTable.Rows.Count; ++row)
      {
        DataRow rowToInsert = dataTable.Rows[row];
        for (int column = 0; column < dataTable.Columns.Count; ++column)
        {
          SetBodyCellValue(row, column, rowToInsert[column]);
        }
      }
    }

    private void Render(DataTable dataTable)
    {
      // Missing CM6 header rows are inserted before sizing, so the header rows written below
      // exist.
      if (!m_FixedCm6Table)
      {
        FixCm6Table();
      }

      CurrentSelection.Restore();

      SetTableSize(dataTable);
      RenderHeader(dataTable);
      RenderBody(dataTable);
    }

    protected override void RenderForComparison(int numberOfBodyRows)
    {
      // Without a renderer there is nothing to draw.
      if (Renderer == null)
      {
        return;
      }

      base.RenderForComparison(numberOfBodyRows);

      // After the base comparison render, any missing CM6 header rows are inserted.
      FixCm6Table();
    }

    private void SetTableSize(DataTable dataTable)
    {
      SetTableSize(dataTable.Columns.Count, dataTable.Rows.Count);
    }

    private void SetTableSize(int numColumns, int numRows)
    {
      // At least one column is kept; zero body rows are allowed.
      ChangeNumberOfColumns(Math.Max(1, numColumns));
      ChangeNumberOfBodyRows(numRows);
    }

    private void ChangeNumberOfColumns(int newNumberOfColumns)
    {
      // For example, going from 2 columns to 1 gives -1 and deletes one column starting at column
      // 0; a positive difference inserts columns after the existing ones, covering all rows plus
      // any extra footer rows.
      int numColumnsToAdd = newNumberOfColumns - NumberOfColumns;

      if (numColumnsToAdd > 0)
      {
        Renderer.InsertRange(ShiftType.Right, new CellRange(NumberOfColumns, 0, NumberOfColumns + numColumnsToAdd - 1, NumberOfRows + DetectAdditionalFooterRows()), FixupType.NoFormula);
      }
      else if (numColumnsToAdd < 0)
      {
        Renderer.DeleteRange(ShiftType.Right, new CellRange(0, 0, -numColumnsToAdd - 1, NumberOfRows + DetectAdditionalFooterRows()));
      }

      // Updated only after the sheet changed, because the ranges above are computed from the old
      // count.
      m_NumberOfColumns = newNumberOfColumns;
    }

    /// <summary>
    /// Hides the base method: values that ReportValue.TryCreate cannot convert are written as empty
    /// strings.
    /// </summary>
    private new void SetBodyCellValue(int row, int column, object value)
    {
      ReportValue reportValue = ReportValue.TryCreate(value);
      if(reportValue != null)
      {
        base.SetBodyCellValue(row, column, reportValue);
      }
      else
      {
        base.SetBodyCellValue(row, column, string.Empty);
      }
    }

    // called when one of the report table properties has been changed
    // causes the table to be re-rendered
    private void OnPropertiesChanged(object sender, EventArgs e)
    {
      // Raised with PropertiesId so listeners can fetch the properties again through QueryStatus.
      OnStatusChanged(new StatusChangedEventArgs(PropertiesId));
      ItemDependencies.HasSomethingChanged = true;
      Render();
      OnReportTablePropertiesChanged();
    }

    private void FixCm6Table()
    {
      // Returns early when already fixed, when nothing is missing, or when no renderer exists yet;
      // in the last case Render calls this again later.
      if (m_FixedCm6Table)
      {
        return;
      }

      if (m_MissingHeaderRowsInCm6Blob == 0)
      {
        return;
      }

      if (Renderer == null)
      {
        return;
      }

      CurrentSelection.Restore();

      // Inserts the missing header rows, shifting cells down, then resets the count so
      // NumberOfHeaderRows returns 2.
      Renderer.InsertRange(ShiftType.Down, new CellRange(0, 1, 0, m_MissingHeaderRowsInCm6Blob), FixupType.NoFormula);
      m_MissingHeaderRowsInCm6Blob = 0;
      m_FixedCm6Table = true;
    }

    protected override void DeserializeCM6Data(System.Xml.XmlNode node)
    {
      base.DeserializeCM6Data(node);

      // For example, HeaderLineCount 1 gives one missing row, 0 gives two, and 2 or more gives
      // none.
      int numHeaderRows = node.GetInt("HeaderLineCount");

      //do not subtract from a value of less than zero
      m_MissingHeaderRowsInCm6Blob = 0;
      if (numHeaderRows < 2)
      {
        m_MissingHeaderRowsInCm6Blob = 2 - numHeaderRows;
      }

      NumberOfBodyRows = node.GetInt("RowCount");

      int columnCount = node.GetInt("ColCount");
      // Only counts above 2 override the default of two columns.
      if (columnCount > 2)
      {
        m_NumberOfColumns = columnCount;
      }

      ((ICM6Deserializable)Properties).ReadXml(node);

      // Fixes at once if a renderer exists; otherwise the first Render does it.
      FixCm6Table();
    }

    #endregion Private methods

    #region IFormattedReportTable methods

    public override void WriteTo(ICmFormattedSerializationTarget target)
    {
      base.WriteTo(target);
      // The formatted output holds the base table data followed by the properties.
      Properties.WriteTo(target);
    }

    #endregion

  }
}
