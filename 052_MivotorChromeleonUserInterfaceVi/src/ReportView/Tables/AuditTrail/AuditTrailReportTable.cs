/*
 * Renders the current sample's audit trail as a sheet table: a caption header row plus an optional
 * unit row, then one body row per message that passes the level and category filter. DoRender
 * drives each pass, resizing columns to the ShowDayTime and ShowDevice options before writing. The
 * body becomes an error row when there is no sample, no audit trail, no matching message or a data
 * adapter failure. Option changes arrive as change commands recorded for undo and re-render
 * through the properties Changed event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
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
using Mivotor.InstrumentServerInterfaces;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail
{
  /// <summary>
  /// KnownTypes names the private static GetKnownTypes method, which hands the properties type to
  /// the serializer.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  internal class AuditTrailReportTable : ReportTableBase, ICmSerializable
  {
    #region Constructors

    /// <summary>
    /// m_Properties is assigned by its field initializer before this body runs, so the subscription
    /// targets the instance the table keeps for its lifetime.
    /// </summary>
    public AuditTrailReportTable()
    {
      Properties.Changed += Properties_Changed;
    }

    #endregion


    #region Public methods and properties

    #region IReportTable

    /// <summary>
    /// TableType returns this key, the creator reports it as its type id, and RibbonId prefixes it
    /// with "ribbon:".
    /// </summary>
    public const string TableId = "audittrail";
    public const string RibbonId = "ribbon:" + TableId;

    #endregion
    #endregion


    #region Protected methods and properties

    #region AuditTrailReportTable

    public AuditTrailReportTableProperties Properties
    {
      get
      {
        return m_Properties;
      }
    }

    #endregion


    #region ReportTableBase

    protected override string TableType
    {
      get
      {
        return TableId;
      }
    }

    protected override RibbonControls.IReportTableRibbon CreateReportTableRibbon()
    {
      return new AuditTrailReportTableRibbonTabs();
    }

    protected override IReportObject CreateReportContext()
    {
      return null;
    }

    /// <summary>
    /// Reads tables stored in the older CM6 XML form: the body row count comes from the "nRows"
    /// value, and the header is fixed at one row, so the unit row is not shown for such tables.
    /// </summary>
    protected override void DeserializeCM6Data( XmlNode node )
    {
      base.DeserializeCM6Data( node );

      int numberOfBodyRows = ReadXmlUtilities.GetInt( node, "nRows" );
      NumberOfBodyRows = numberOfBodyRows;
      m_NumberOfHeaderRows = 1;

      Properties.ReadXml( node );
    }

    protected override int NumberOfHeaderRows
    {
      get
      {
        return m_NumberOfHeaderRows;
      }
    }

    protected override int NumberOfFooterRows
    {
      get
      {
        return 0;
      }
    }

    protected override int NumberOfColumns
    {
      get
      {
        return m_NumberOfColumns;
      }
    }

    protected override string ShortTableName
    {
      get
      {
        return Resources.SHORT_TABLE_NAME_AUDITTRAIL;
      }
    }


    protected override void DoRender()
    {
      try
      {
        base.CurrentSelection.Restore();

        IInjection sample = base.ContextHelper.CurrentSample;
        // A missing sample is handled the same way as a sample without an audit trail.
        IAuditTrail auditTrail = ( sample != null ) ? sample.AuditTrail : null;

        // The header is written even without an audit trail, so the column layout always follows
        // the current options.
        RenderAuditTrailHeader( auditTrail );

        if ( auditTrail != null )
        {
          // Counting uses the same ShouldMessageBeRendered filter as the rendering pass, so the
          // body is sized to the rows actually written, apart from truncation.
          int rows = AuditTrailReportTableRows( auditTrail );
          if ( rows > 0 )
          {
            RenderAuditTrailMessages( auditTrail, rows );
          }
          else
          {
            RenderErrorMessage( Resources.ERROR_NO_AUDIT_TRAIL_MESSAGES );
          }
        }
        else
        {
          RenderErrorMessage( Resources.ERROR_NO_AUDIT_TRAIL );
        }
      }
      catch ( DataAdapterException ex )
      {
        // Data access failures during rendering are shown in the table body instead of
        // propagating.
        RenderErrorMessage( ex.Message );
      }

    }

    /// <summary>
    /// Resizes the sheet, then writes captions left to right: optional day-time, retention time,
    /// optional device, and the message column last. With two header rows, the second row holds the
    /// first message's UTC offset under day-time, the minutes unit under retention time, and blanks
    /// elsewhere.
    /// </summary>
    private void RenderAuditTrailHeader( IAuditTrail auditTrail )
    {
      ChangeNumberOfColumns( Properties.RequiredNumberOfColumns );

      int column = 0;

      if ( Properties.ShowDayTime )
      {
        SetHeaderCellValue( 0, column++, Resources.AUDIT_TRAIL_REPORT_HEADER_DAY_TIME );
      }

      SetHeaderCellValue( 0, column++, Resources.AUDIT_TRAIL_REPORT_HEADER_RETENTION_TIME );

      if ( Properties.ShowDevice )
      {
        SetHeaderCellValue( 0, column++, Resources.AUDIT_TRAIL_REPORT_HEADER_DEVICE );
      }

      SetHeaderCellValue( 0, column, Resources.AUDIT_TRAIL_REPORT_HEADER_COMMAND_TIME );

      column = 0;
      if ( NumberOfHeaderRows > 1 )
      {
        if ( Properties.ShowDayTime )
        {
          // Only the first message's offset is shown. For example, +01:30 passes hours 1 and
          // minutes 30 to the format, and a negative offset makes both parts negative.
          var message = auditTrail != null ? auditTrail.Messages.FirstOrDefault() : null;
          if ( message != null )
          {
            string cellValue = string.Format( CultureInfo.CurrentCulture, Resources.AUDIT_TRAIL_REPORT_HEADER_UTC_OFFSET,
              message.Time.Offset.Hours, message.Time.Offset.Minutes );
            SetHeaderCellValue( 1, column++, cellValue );
          }
          else
          {
            SetHeaderCellValue( 1, column++, string.Empty );
          }
        }

        SetHeaderCellValue( 1, column++, Resources.UNIT_MIN );

        if ( Properties.ShowDevice )
        {
          SetHeaderCellValue( 1, column++, string.Empty );
        }

        SetHeaderCellValue( 1, column, string.Empty );
      }
    }

    /// <summary>
    /// Brings the sheet to newColumnCount columns, never fewer than two, by inserting or deleting
    /// at column 1 so that column 0 and the last column are kept. Widths captured from the old
    /// first and last columns are reapplied afterwards: every column but the last gets the first
    /// width. For example, going from 3 to 4 inserts one column at index 1.
    /// </summary>
    protected void ChangeNumberOfColumns( int newColumnCount )
    {
      if ( m_NumberOfColumns == newColumnCount )
        return;

      double firstColumnWidth = Renderer.Sheet.GetColumnWidth( 0 );
      // This must be read before any column moves, while m_NumberOfColumns still refers to the old
      // last column.
      double lastColumnWidth = Renderer.Sheet.GetColumnWidth( m_NumberOfColumns - 1 );

      int columnCount = newColumnCount;
      if ( columnCount < 2 )
      {
        // force a width of two columns for runs without RT
        columnCount = 2;
      }

      int columnInsertion = columnCount - m_NumberOfColumns;

      if ( columnInsertion > 0 )
      {
        // insert columns before the last column (message)
        for ( int i = 0; i < columnInsertion; i++ )
        {
          // Each insert at column 1 shifts the existing cells right, so the new columns follow
          // column 0.
          Renderer.InsertRange( ShiftType.Horizontal, new CellRange( 1, 0, 1, NumberOfRows ), FixupType.None );
        }
      }
      else if ( columnInsertion < 0 )
      {
        // delete columns before the last column
        int firstColumnToBeDeleted = 1;
        // columnInsertion is negative here; for example, going from 4 columns to 2 gives -2 and
        // deletes columns 1 through 2.
        int lastColumnToBeDeleted = firstColumnToBeDeleted - columnInsertion - 1;
        Renderer.DeleteRange( ShiftType.Horizontal, new CellRange( firstColumnToBeDeleted, 0, lastColumnToBeDeleted, NumberOfRows ) );
      }

      // also restore some column widths
      Renderer.Sheet.SetColumnWidth( new CellRange( 0, 0, columnCount - 2, NumberOfRows ), firstColumnWidth, false );
      Renderer.Sheet.SetColumnWidth( new CellRange( columnCount - 1, 0 ), lastColumnWidth, false );
      // This is stored only after the sheet has been changed, so the next call compares against
      // the real layout.
      m_NumberOfColumns = columnCount;
    }

    /// <summary>
    /// Counts the messages that pass the filter; a count of zero makes DoRender show the
    /// no-messages error instead.
    /// </summary>
    private int AuditTrailReportTableRows( IAuditTrail auditTrail )
    {
      int rows = 0;

      foreach ( AuditTrailMessage auditMessage in auditTrail.Messages )
      {
        if ( ShouldMessageBeRendered( auditMessage ) )
        {
          rows++;
        }
      }

      return rows;
    }

    /// <summary>
    /// Sizes the body, then writes one row per filtered message in audit trail order. When the last
    /// body row would reach the sheet's MaximumRow, rows is reduced, and the final kept row becomes
    /// a marker with dashes and the truncation text.
    /// </summary>
    private void RenderAuditTrailMessages( IAuditTrail auditTrail, int rows )
    {
      int lastRow = Renderer.RendererRowToSheetRow( rows );
      bool truncated = lastRow >= Renderer.MaximumRow;
      if ( truncated )
      {
        int firstRow = Renderer.RendererRowToSheetRow( 0 );
        // Example, assuming sheet rows are renderer rows plus a fixed offset: with firstRow 10,
        // rows 100, lastRow 110, MaximumRow 50 and two header rows, rows drops by 110-10-50+2 = 52
        // to 48, giving 47 messages plus the marker row.
        rows -= ( lastRow - firstRow - Renderer.MaximumRow + NumberOfHeaderRows );
      }

      ChangeNumberOfBodyRows( rows );
      int row = 0;

      // Retention times use invariant formatting with three decimals, so 1234.5 becomes
      // "1,234.500" in any culture. The clone is needed because the invariant NumberFormat
      // instance is read-only.
      NumberFormatInfo n = ( NumberFormatInfo ) CultureInfo.InvariantCulture.NumberFormat.Clone();
      n.NumberDecimalDigits = 3;
      foreach ( AuditTrailMessage auditMessage in auditTrail.Messages )
      {
        if ( ShouldMessageBeRendered( auditMessage ) )
        {
          int column = 0;
          // The marker takes the place of the message that would fill the last kept row, and the
          // loop stops there.
          if ( truncated && row == ( rows - 1 ) )
          {
            if ( Properties.ShowDayTime )
            {
              SetBodyCellValue( row, column++, "-" );
            }
            SetBodyCellValue( row, column++, "-" );
            if ( Properties.ShowDevice )
            {
              SetBodyCellValue( row, column++, "-" );
            }
            SetBodyCellValue( row, column, Resources.AUDIT_TRAIL_REPORT_TRUNCATED );
            break;
          }

          if ( Properties.ShowDayTime )
          {
            var dateTime = new ReportDateTimeOffset( auditMessage.Time, false );
            var cellContent = FormatUtilities.Format( Properties.DayTimeFormat, dateTime, true );
            SetBodyCellValue( row, column++, cellContent );

          }

          var retTimeCellContent = string.Empty;
          // A message without a retention time leaves the cell empty.
          if ( auditMessage.RetentionTime != null )
          {
            retTimeCellContent = string.Format( n, "{0:N}", auditMessage.RetentionTime.Value );
          }
          SetBodyCellValue( row, column++, retTimeCellContent );

          if ( Properties.ShowDevice )
          {
            SetBodyCellValue( row, column++, auditMessage.Device == null ? string.Empty : auditMessage.Device );
          }

          // A triggered command is shown with its trigger name through a localized format.
          if ( auditMessage.Category == AuditTrailMessageCategory.TriggeredCommand )
          {
            var cellContent = string.Format( CultureInfo.CurrentCulture, Resources.TRIGGERED_COMMAND_FORMATTER, auditMessage.TriggerName, auditMessage.Message );
            SetBodyCellValue( row, column, cellContent );
          }
          else
          {
            SetBodyCellValue( row, column, auditMessage.Message );
          }
          row++;
        }
      }

      // With a single body row, a blank row 1 is still written, as RenderErrorMessage also does.
      if ( rows == 1 )
      {
        RenderEmptyMessageRow( 1, string.Empty );
      }
    }

    /// <summary>
    /// A message passes when its level is at or above the selected AuditLevel in enum order.
    /// Precondition messages then follow ShowPreconditions, and all other categories follow
    /// ShowRun.
    /// </summary>
    private bool ShouldMessageBeRendered( AuditTrailMessage auditMessage )
    {
      if ( auditMessage.Level >= Properties.AuditLevel )
      {
        if ( auditMessage.Category == AuditTrailMessageCategory.Precondition )
        {
          return Properties.ShowPreconditions;
        }

        return Properties.ShowRun;
      }

      return false;
    }

    /// <summary>
    /// Shrinks the body to one row and puts the error text in the message column, leaving the other
    /// columns blank.
    /// </summary>
    private void RenderErrorMessage( string errorMessage )
    {
      ChangeNumberOfBodyRows( 1 );

      RenderEmptyMessageRow( 0, errorMessage );
      RenderEmptyMessageRow( 1, string.Empty );
    }

    /// <summary>
    /// Blanks the leading columns that the current options show and writes message into the last
    /// column, matching the header layout.
    /// </summary>
    private void RenderEmptyMessageRow( int row, string message )
    {
      int column = 0;
      if ( Properties.ShowDayTime )
      {
        SetBodyCellValue( row, column++, string.Empty );
      }
      SetBodyCellValue( row, column++, string.Empty );
      if ( Properties.ShowDevice )
      {
        SetBodyCellValue( row, column++, string.Empty );
      }
      SetBodyCellValue( row, column, message );
    }


    protected override void OnSampleListChanged( object sender, SampleListContextData.EventArgs e )
    {
      // Everything might have changed => need to force update
      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    protected override void OnSampleChanged( object sender, SampleContextData.EventArgs e )
    {
      // sample has changed => need to force update
      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    /// <summary>
    /// The status notification uses the properties status id from AuditTrailReportTableCommands.
    /// OnReportTablePropertiesChanged runs only after the new output has been rendered.
    /// </summary>
    private void Properties_Changed( object sender, EventArgs e )
    {
      OnStatusChanged( new StatusChangedEventArgs( AuditTrailReportTableCommands.StatusChanged_AuditTrailTableProperties ) );

      // output has changed => need to force update
      ItemDependencies.HasSomethingChanged = true;

      // redraw output
      Render();

      OnReportTablePropertiesChanged();
    }

    #endregion

    #region IChangeCommandTarget

    /// <summary>
    /// Applies one of the six options by casting the command to the ChangeCommand type its builder
    /// creates; a mismatched type throws InvalidCastException. Every command, including those
    /// passed to the base class, is recorded for undo and redo after it has been applied.
    /// </summary>
    public override void Execute( IChangeCommand command )
    {
      PrepareCommandExecution();
      switch ( command.CommandId )
      {
        case AuditTrailReportTableCommands.CommandId_AuditLevel:
          Properties.AuditLevel = ( ( ChangeCommand<AuditLevel> ) command ).Value;
          break;
        case AuditTrailReportTableCommands.CommandId_ShowPreconditions:
          Properties.ShowPreconditions = ( ( ChangeCommand<bool> ) command ).Value;
          break;
        case AuditTrailReportTableCommands.CommandId_ShowRun:
          Properties.ShowRun = ( ( ChangeCommand<bool> ) command ).Value;
          break;
        case AuditTrailReportTableCommands.CommandId_ShowDayTime:
          Properties.ShowDayTime = ( ( ChangeCommand<bool> ) command ).Value;
          break;
        case AuditTrailReportTableCommands.CommandId_DayTimeFormat:
          Properties.DayTimeFormat = ( ( ChangeCommand<string> ) command ).Value;
          break;
        case AuditTrailReportTableCommands.CommandId_ShowDevice:
          Properties.ShowDevice = ( ( ChangeCommand<bool> ) command ).Value;
          break;

        default:
          base.Execute( command );
          break;
      }
      Environment.UndoRedo.AddCommand( command, this );
    }

    /// <summary>
    /// The six option commands are always allowed; any other command is decided by the base class.
    /// </summary>
    public override MayExecuteResult MayExecute( IChangeCommand command )
    {
      switch ( command.CommandId )
      {
        case AuditTrailReportTableCommands.CommandId_AuditLevel:
        case AuditTrailReportTableCommands.CommandId_ShowPreconditions:
        case AuditTrailReportTableCommands.CommandId_ShowRun:
        case AuditTrailReportTableCommands.CommandId_ShowDayTime:
        case AuditTrailReportTableCommands.CommandId_DayTimeFormat:
        case AuditTrailReportTableCommands.CommandId_ShowDevice:
          return MayExecuteResult.Executable;
        default:
          // check for common commands
          return base.MayExecute( command );
      }
    }

    #endregion

    #region IStatusProvider

    /// <summary>
    /// Returns the live properties object or the table itself for the two table-specific query ids.
    /// </summary>
    public override object QueryStatus( string statusId, object parameter )
    {
      switch ( statusId )
      {
        case AuditTrailReportTableCommands.QueryId_AuditTrailTableProperties:
          return Properties;
        case AuditTrailReportTableCommands.QueryId_Table:
          return this;
        default:
          return base.QueryStatus( statusId, parameter );
      }
    }

    #endregion

    #region ICmSerializable
    private static List<Type> m_KnownTypes;

    /// <summary>
    /// The list is built on first use and reused afterwards.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if ( m_KnownTypes == null )
      {
        m_KnownTypes = new List<Type>();
        m_KnownTypes.Add( typeof( AuditTrailReportTableProperties ) );
      }
      return m_KnownTypes;
    }

    /// <summary>
    /// Tables stored without a column count get 3, matching the field default. Properties is passed
    /// as the existing instance, so the Changed subscription set up in the constructor stays with
    /// it.
    /// </summary>
    public override void ReadFrom( ICmSerializationSource source )
    {
      base.ReadFrom( source );
      int columnNumber;
      bool hasColumnNumber = source.ReadInteger( "NumberOfColumns", out columnNumber, false );
      if ( hasColumnNumber )
      {
        m_NumberOfColumns = columnNumber;
      }
      else
      {
        m_NumberOfColumns = 3;
      }

      source.ReadObject( "Properties", Properties, false );
    }

    /// <summary>
    /// Before writing, an audit level at or below ServiceInformation in enum order is replaced by
    /// Information. This also changes the live Properties, not only the stored copy.
    /// </summary>
    public override void WriteTo( ICmSerializationTarget target )
    {
      base.WriteTo( target );

      target.WriteInteger( "NumberOfColumns", m_NumberOfColumns );

      if ( Properties.AuditLevel <= AuditLevel.ServiceInformation )
      {
        Properties.AuditLevel = AuditLevel.Information;
      }
      target.WriteObject( "Properties", Properties );
    }

    public override void WriteTo( ICmFormattedSerializationTarget target )
    {
      base.WriteTo( target );
      target.WriteReportTable( this, Properties );
    }
    #endregion

    #region IReportTable

    public override bool HasEditableProperties
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Builds a single property page for the filter and time options, whose control is handed
    /// commandTarget.
    /// </summary>
    protected override IPropertyWindowContent CreateTableProperties( IChangeCommandTarget commandTarget )
    {
      var propertyPage = new PropertyWindowContent { ChangeCommandTarget = commandTarget, SourceName = Resources.REPORT_OBJECT_AUDITTRAIL_TABLE };
      propertyPage.Add(
        Resources.PAGE_NAME_AUDIT_TRAIL_FILTER_AND_TIME,
        typeof( AuditTrailReportTablePropertiesControl ),
        Help.HelpTopicId.RepTab_AuditTrail_FilterAndTime
        );
      return propertyPage;
    }

    #endregion

    #endregion


    #region Private methods and properties

    private AuditTrailReportTableProperties m_Properties = new AuditTrailReportTableProperties();

    /// <summary>
    /// Two header rows (captions and units) unless restored otherwise; CM6 import sets one.
    /// </summary>
    [DefaultValue( 2 )]
    [CmDataMember( MemberName = "NumberOfHeaderRows" )]
    private int m_NumberOfHeaderRows = 2;

    /// <summary>
    /// The current sheet column count, which ChangeNumberOfColumns compares against and which is
    /// persisted as NumberOfColumns.
    /// </summary>
    private int m_NumberOfColumns = 3;

    #endregion
  }
}
