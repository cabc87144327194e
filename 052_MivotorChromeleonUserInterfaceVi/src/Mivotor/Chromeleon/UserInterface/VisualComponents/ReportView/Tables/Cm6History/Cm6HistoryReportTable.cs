/*
 * Shows change-history entries as a report table: it gathers data items from the current sequence,
 * injection, report definition or a fixed object, groups their history rows, and writes one
 * spreadsheet row per group or per detail row. DoRender drives a render. It writes the header from
 * the column header formulas, calls ReadData to rebuild m_RowGroups from GetDataItems, a RowFilter
 * and a sort, then calls RenderBodyRows or writes a message. Change commands arriving through
 * Execute update the shared TableData, re-render, raise status events and are recorded for undo.
 * DeserializeCM6Data and the Import* helpers turn a legacy Cm6 XML table description into a fresh
 * properties object.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Xml;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
  using Common = Mivotor.Common;
  using Properties = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
  using Tables = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
  using PropertyPages = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
  using ReportTableRibbonControls = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
  using ReportCategories = Mivotor.Chromeleon.Evaluation.ReportCategories;
  using Chromeleon6DataAccess = Mivotor.Chromeleon.Data.Chromeleon6DataAccess;

  /// <content>
  /// Defines the <see cref="Cm6HistoryReportTable"/> class.
  /// </content>
  [Mivotor.Common.Serialization.CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
  internal class Cm6HistoryReportTable : EditableColumnsReportTable
  {
    #region Private fields

    /// <summary>
    /// Holds the columns, source object, filters and sort settings, and is serialized under the
    /// member name "TableData". The TableData getter creates it on first use. DeserializeCM6Data
    /// replaces it as a whole.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMemberAttribute(MemberName="TableData")]
    private Cm6HistoryReportTableProperties m_TableData;
    /// <summary>
    /// Set by ReadData, or by RenderDummyBodyRows in formula and serialization modes, and null
    /// until the first render reaches one of them. The entry counts, CreateReportContext and
    /// RenderBodyRows all read this one instance, so they describe the last render.
    /// </summary>
    private RowGroups m_RowGroups;

    /// <summary>
    /// Built on the first CreateTableProperties call and reused after that; only its
    /// ChangeCommandTarget is refreshed on later calls.
    /// </summary>
    private Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.PropertyWindowContent m_PropertyWindow;
    /// <summary>
    /// Created lazily by the Commands property and bound to this table; the ribbon and the column
    /// property page make their own instances.
    /// </summary>
    private Cm6HistoryReportTableCommands m_Commands;

    /// <summary>
    /// Context that CreateReportContext falls back to while no row groups exist, cached so repeated
    /// queries return the same object.
    /// </summary>
    private ReportCategories.ReportContext.Cm6HistoryReportContext m_EmptyContext;

    #endregion

    #region Public fields

    /// <summary>
    /// The Id used for registration.
    /// </summary>
    public const string TableId = "cm6history";
    public const string RibbonId = "ribbon:cm6history";

    #endregion

    #region Construction and Destruction

    /// <summary>
    /// One entry of a legacy sort field list: a numeric field id and an ascending flag stored as an
    /// int, where any nonzero value means ascending.
    /// </summary>
    private class SortFieldInfo
    {
      public SortFieldInfo()
      { }
      
      public int FieldId { get; set; }
      public int Ascending { get; set; }

      public void ReadFromNode (XmlNode node)
      {
        FieldId = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "FieldID");
        Ascending = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "Ascending");
      }

      /// <summary>
      /// Returns null when the node has no FieldOrderList child. It returns an empty list when that
      /// child holds no SortFieldInfo elements, and callers treat both cases as "no sort". Other
      /// child elements are skipped, and document order is kept, so index 0 is the primary sort key
      /// and index 1 the secondary one.
      /// </summary>
      static public List<SortFieldInfo> ReadFieldOrderListFrom(XmlNode node)
      {
        XmlNode fieldOrderListNode = node.SelectSingleNode("FieldOrderList");
        if (fieldOrderListNode == null)
          return null;
        else
        {
          List<SortFieldInfo> retval = new List<SortFieldInfo>();
          foreach (XmlNode child in fieldOrderListNode)
          {
            if (child.Name == "SortFieldInfo")
            {
              SortFieldInfo sortField = new SortFieldInfo();
              sortField.ReadFromNode(child);
              retval.Add(sortField);
            }
          }
          return retval;
        }
      }
    }

    /// <summary>
    /// Start row and row count of one rendered group in the legacy layout; only RowCount is used,
    /// to size the body when importing.
    /// </summary>
    private class RenderGroupInfo
    {
      public RenderGroupInfo()
      { }

      public int StartRow { get; set; }
      public int RowCount { get; set; }

      public void ReadFromNode(XmlNode node)
      {
        StartRow = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "StartRow");
        RowCount = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "RowCount");
      }
    }

    /// <summary>
    /// Collects the GroupInfo entries under a GroupInfoList node. ReadFromNode clears the list
    /// first, so reading again replaces rather than appends.
    /// </summary>
    private class GroupRendererInfo
    {
      public GroupRendererInfo()
      { }

      public IList<RenderGroupInfo> Groups
      {
        get
        {
          return m_Groups;
        }
      }

      public void ReadFromNode(XmlNode node)
      {
        m_Groups.Clear();
        XmlNode listNode = node.SelectSingleNode("GroupInfoList");
        if (listNode != null)
        {
          foreach (XmlNode child in listNode)
          {
            if (child.Name == "GroupInfo")
            {
              RenderGroupInfo info = new RenderGroupInfo();
              info.ReadFromNode(child);
              m_Groups.Add(info);
            }
          }
        }
      }

      private List<RenderGroupInfo> m_Groups = new List<RenderGroupInfo>();
    }

    #endregion
    
#region Public properties

    #region Properties
    /// <summary>
    /// Lazily created so that tables that never receive column commands never build a command
    /// object.
    /// </summary>
    private Cm6HistoryReportTableCommands Commands
    {
      get
      {
        if (m_Commands == null)
        {
          m_Commands = new Cm6HistoryReportTableCommands(this);
        }
        return m_Commands;
      }
    }

    /// <summary>
    /// The getter never returns null. The setter also swaps null for a fresh default object and
    /// then raises OnPropertiesChanged, so listeners and the report see the replacement.
    /// </summary>
    private Cm6HistoryReportTableProperties TableData
    {
      get
      {
        if (m_TableData == null)
          m_TableData = new Cm6HistoryReportTableProperties();

        return m_TableData;
      }

      set
      {
        if (value == null)
          m_TableData = new Cm6HistoryReportTableProperties();
        else
          m_TableData = value;

        OnPropertiesChanged();
      }
    }

    private IList<Cm6HistoryReportTableColumn> Columns
    {
      get { return TableData.Columns;  }
    }

    /// <summary>
    /// Total number of history rows across all groups after filtering; 0 before any data has been
    /// read.
    /// </summary>
    private int HistoryEntryCount
    {
      get
      {
        if (m_RowGroups == null)
        {
          return 0;
        }

        return m_RowGroups.RowCount;
      }
    }

    /// <summary>
    /// Groups dropped by the row filter, computed as unfiltered group count minus group count; for
    /// example 10 and 7 give 3. DoRender uses this to tell "nothing found" apart from "everything
    /// filtered out".
    /// </summary>
    private int HistoryEntryCountRemovedByFilter
    {
      get
      {
        if (m_RowGroups == null)
        {
          return 0;
        }

        int removedByFilter = m_RowGroups.UnfilteredGroupCount - m_RowGroups.GroupCount;
        return removedByFilter;
      }
    }
    #endregion

    protected override int NumberOfColumns
    {
      get { return Columns.Count; }
    }

    protected override int NumberOfFooterRows
    {
      get { return 0; }
    }

    /// <summary>
    /// Exactly one header row. CanChangeCellContent and RenderErrorMessage use this value as the
    /// first body row index.
    /// </summary>
    protected override int NumberOfHeaderRows
    {
      get { return 1; }
    }

    protected override string TableType
    {
      get { return TableId; }
    }

    protected override string ShortTableName
    {
      get { return Properties.Resources.SHORT_TABLE_NAME_CM6_HISTORY; }
    }

    #endregion 

    #region Public methods
    // for unittesting purposes
    public void SetDefaultColumns()
    {
      TableData.SetDefaultColumns();
    }

    /// <summary>
    /// Skips the update while hidden, so selection changes on another sheet do not overwrite
    /// ColumnSelection or raise status events.
    /// </summary>
    protected override void OnSelectionChanged()
    {
      if (Visible)
      {
        ColumnSelection = GetSelectedColumnsIfOnCurrentSheet();
        OnStatusChanged(
          new Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs("SelectionChanged"));
      }
    }

    /// <summary>
    /// Raises the status event first, so command state can refresh, and then reports the property
    /// change to the hosting report.
    /// </summary>
    private void OnPropertiesChanged()
    {
      OnStatusChanged(new Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs("Cm6HistoryTableProperties"));
      OnReportTablePropertiesChanged();
    }

    // IReportTable
    public override bool CanInsertColumn(int columnIndex)
    {
      // Both conditions are required: the index must be a legal insert or append position, and the
      // spreadsheet must still have a free column.
      return IsValidInsertOrAppendPosition(columnIndex) && IsFreeSpreadsheetColumnAvailable;
    }

    public override void InsertAndEditColumn(int columnIndex)
    {
      Commands.InsertAndEditColumn(columnIndex);
    }

    public override void DeleteColumn(Tables.SharedClasses.ColumnSelection selection)
    {
      Commands.RemoveColumn(selection);
    }

    public override bool CanEditColumn(int columnIndex)
    {
      return IsValidColumnIndex(columnIndex);
    }

    public override void EditColumn(int columnIndex)
    {
      Commands.EditColumn(columnIndex);
    }

    // IReportTable
    public override CellContentChangeType CanChangeCellContent(int row, int column, string newValue)
    {
      // When formula customization is off, no cell may be edited. Otherwise the row decides the
      // result: with one header row, row 0 gives Header, rows 1 to NumberOfRows-1 give Body, and
      // anything beyond or outside the column range gives None.
      if (!IsFormulaCustomizationAllowed)
      {
        return CellContentChangeType.None;
      }

      if (column < 0 || column >= NumberOfColumns)
      {
        return CellContentChangeType.None;
      }

      if (row < NumberOfHeaderRows)
      {
        return CellContentChangeType.Header;
      }
      else if (row < NumberOfRows)
      {
        return CellContentChangeType.Body;
      }
      else
      {
        return CellContentChangeType.None;
      }
    }

    // IReportTable
    public override bool HasEditableProperties
    {
      get
      {
        return true;
      }
    }

    // IReportTable
    protected override Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.IPropertyWindowContent
      CreateTableProperties(Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget commandTarget)
    {
      // The pages are registered once. The column page is supplied as a factory, so its commands
      // object, bound to the given command target, is built only when the page is created.
      if (m_PropertyWindow == null)
      {
        m_PropertyWindow = new Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.PropertyWindowContent();

        m_PropertyWindow.SourceName = Properties.Resources.RIBBON_TAB_TITLE_CM6_HISTORY;

        m_PropertyWindow.Add(Properties.Resources.PAGE_NAME_CM6HISTORY_OBJECT, typeof(PropertiesObject), Chromeleon.Help.HelpTopicId.RepTab_Cm6History_Objects);
        m_PropertyWindow.Add(Properties.Resources.PAGE_NAME_CM6HISTORY_TIME, typeof(PropertiesTime), Chromeleon.Help.HelpTopicId.RepTab_Cm6History_Time);
        m_PropertyWindow.Add(Properties.Resources.PAGE_NAME_CM6HISTORY_USER, typeof(PropertiesUser), Chromeleon.Help.HelpTopicId.RepTab_Cm6History_User);
        m_PropertyWindow.Add(Properties.Resources.PAGE_NAME_CM6HISTORY_OPERATION, typeof(PropertiesOperation), Chromeleon.Help.HelpTopicId.RepTab_Cm6History_Operation);
        m_PropertyWindow.Add(Properties.Resources.PAGE_NAME_CM6HISTORY_SORT, typeof(PropertiesSort), Chromeleon.Help.HelpTopicId.RepTab_Cm6History_Sort);
        m_PropertyWindow.Add(Properties.Resources.PAGE_NAME_REPORT_COLUMN,
          () => new PropertyPages.ColumnPropertiesPropertyPage() { ViewModel = new Cm6HistoryReportTableCommands(commandTarget), IsUnitVisible = false},
          Chromeleon.Help.HelpTopicId.RepTab_Cm6History_ReportColumn);
      }

      // Set on every call, because the cached window would otherwise keep sending changes to the
      // target from its first creation.
      m_PropertyWindow.ChangeCommandTarget = commandTarget;

      return m_PropertyWindow;
    }

    /// <summary>
    /// Returns null for indexes outside 0 to NumberOfColumns-1 instead of throwing, so callers can
    /// probe freely.
    /// </summary>
    internal override ReportTableColumnHeader GetColumnHeader(ColumnIndex columnIndex)
    {
      if (columnIndex < 0)
      {
        return null;
      }
      else if (columnIndex >= NumberOfColumns)
      {
        return null;
      }
      else
      {
        return Columns[columnIndex];
      }
    }

    // IReportTable
    internal override Tables.AdditionalHeaderRows GetVisibleAdditionalHeaderRows()
    {
      return m_TableData.VisibleAdditionalHeaderRows;
    }

    /// <summary>
    /// Always renders right away, regardless of visibility, and raises a status event first so that
    /// ribbon controls pick up the new setting.
    /// </summary>
    internal override void SetVisibleAdditionalHeaderRows(Tables.AdditionalHeaderRows rows)
    {
      m_TableData.VisibleAdditionalHeaderRows = rows;
      OnStatusChanged(new Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
      Render();
    }

    /// <summary>
    /// No additional header rows are offered for this table type.
    /// </summary>
    internal override Tables.AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
    {
      return Tables.AdditionalHeaderRows.None;
    }

    /// <summary>
    /// Formula editing and evaluation need a context object. The first row of the first group is
    /// used when data exists, and otherwise the cached empty context, so callers never receive
    /// null.
    /// </summary>
    protected override Common.ReportFormula.IReportObject CreateReportContext()
    {
      if (m_RowGroups != null && m_RowGroups.GroupCount > 0)
      {
        return m_RowGroups.Groups.First().FirstRow;
      }
      else
      {
        if (m_EmptyContext == null)
        {
          m_EmptyContext = new ReportCategories.ReportContext.Cm6HistoryReportContext();
        }
        return m_EmptyContext;
      }
    }

    // implemented for UnitTesting.
    protected override Common.ReportFormula.IReportObject CreateReportContext(IInjection inj, IChromatogram chm, IPeak peak, IPeakIdentification peakIdentification)
    {
      // The injection, chromatogram, peak and identification arguments are not used; a blank
      // history context is always returned.
      ReportCategories.ReportContext.Cm6HistoryReportContext context = new ReportCategories.ReportContext.Cm6HistoryReportContext();

      return context;
    }

    /// <summary>
    /// The ribbon gets its own commands instance bound to this table. Tool strips appear in the
    /// order they are added: object, sort, columns, then column formula.
    /// </summary>
    protected override ReportTableRibbonControls.IReportTableRibbon CreateReportTableRibbon()
    {
      Cm6HistoryReportTableCommands commands = new Cm6HistoryReportTableCommands(this);
      ReportTableRibbonControls.GenericReportTableRibbon retval =
        new ReportTableRibbonControls.GenericReportTableRibbon(commands);

      retval.Title = Properties.Resources.RIBBON_TAB_TITLE_CM6_HISTORY;
      retval.InteractiveAccelerator = "TC";

      retval.Add(new ObjectRibbonToolStrip());
      retval.Add(new SortRibbonToolStrip());
      retval.Add(new ReportTableRibbonControls.ColumnsRibbonToolStrip());
      retval.Add(new ColumnFormulaRibbonToolStrip());

      return retval;
    }

    private void RenderIfVisible()
    {
      if (Visible)
      {
        Render();
      }
    }

    /// <summary>
    /// Re-renders only for source types that depend on the selected sample or its sequence, and
    /// only while visible, so hidden tables are refreshed by their next render.
    /// </summary>
    protected override void OnSampleChanged(object sender, DataPresentation.Frame.ContextData.SampleContextData.EventArgs e)
    {
      base.OnSampleChanged(sender, e);

      if (TableData.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence ||
          TableData.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection ||
          TableData.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification)
      {
        RenderIfVisible();
      }
    }

    /// <summary>
    /// Only a change to the "reportdefinition" context matters, and only when the source is the
    /// current report template and the table is interactive.
    /// </summary>
    protected override void OnOtherDataObjectChanged(object sender, DataPresentation.Frame.ContextData.OtherContextData.EventArgs e)
    {
      base.OnOtherDataObjectChanged(sender, e);

      if (e.Id == "reportdefinition" &&
        TableData.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate &&
        InteractiveMode)
      {
        RenderIfVisible();
      }
    }

    /// <summary>
    /// Each render checks four cases in order: no columns gives an empty body; formula or
    /// serialization mode gives placeholder rows; no entries gives a message; otherwise the data
    /// rows are rendered. The header is written before any data is read, so it is present even when
    /// a message follows.
    /// </summary>
    protected override void DoRender()
    {
      try
      {
        if (NumberOfColumns < 1)
        {
          ChangeNumberOfBodyRows(0);
          return;
        }

        RenderHeaderRow();

        // In these modes no history is read at all. Dummy rows give the column formulas something
        // to show or serialize.
        if (((IReportTable)this).ShowFormulas || RenderMode == ReportTableRenderMode.ShowFormulas ||
          RenderMode == ReportTableRenderMode.FormattedSerialization)
        {
          RenderDummyBodyRows();
          return;
        }

        ReadData();
        if (HistoryEntryCount < 1)
        {
          // A nonzero removed-by-filter count selects the "no entries after filter" message
          // instead of the plain "no entries" one.
          if (HistoryEntryCountRemovedByFilter < 1)
          {
            RenderErrorMessage(Properties.Resources.ERR_CM6_HISTORY_TABLE_NO_ENTRIES);
          }
          else
          {
            RenderErrorMessage(Properties.Resources.ERR_CM6_HISTORY_TABLE_NO_ENTRIES_AFTER_FILTER);
          }
          return;
        }

        RenderBodyRows();
      }
      catch (Exception e)
      {
        // Any failure while reading or rendering becomes a one-cell message in the table instead
        // of reaching the caller.
        RenderErrorMessage(e.Message);
      }
    }

    /// <summary>
    /// Builds two groups that each hold the same blank context three times. RenderBodyRows
    /// therefore writes 2 rows without detail columns and 6 with them. This overwrites m_RowGroups,
    /// so the placeholders also serve as the report context afterwards.
    /// </summary>
    private void RenderDummyBodyRows()
    {
      ReportCategories.ReportContext.Cm6HistoryReportContext context = new ReportCategories.ReportContext.Cm6HistoryReportContext();

      RowGroup group = new RowGroup(new ReportCategories.ReportContext.Cm6HistoryReportContext[]
        {
          context,
          context,
          context
        });
      m_RowGroups = new RowGroups(new RowGroup[]
        {
          group,
          group
        });

      RenderBodyRows();
    }

    /// <summary>
    /// Shrinks the body to a single row, puts the message in its first cell and clears only the
    /// values in the remaining cells of that row. The cleared range starts at column 1 and uses
    /// NumberOfHeaderRows as the row index, which with one header row is the single body row.
    /// </summary>
    private void RenderErrorMessage(string message)
    {
      if (NumberOfColumns < 1)
      {
        ChangeNumberOfBodyRows(0);
        return;
      }

      ChangeNumberOfBodyRows(1);

      SetBodyCellValue(0, 0, message);
      if (NumberOfColumns > 1)
      {
        int rowIndex = NumberOfHeaderRows;
        Mivotor.Common.Controls.CellRange remainingBodyCellRange = new Mivotor.Common.Controls.CellRange(1, rowIndex, NumberOfColumns - 1, rowIndex) ;
        Renderer.ClearRange(remainingBodyCellRange, Mivotor.Common.Controls.ClearOption.OnlyValues);
      }
    }

    /// <summary>
    /// Returns true only when the formula parses and contains the identifier "history" followed
    /// directly by one of the detail_* identifiers. For example, history.detail_old_value gives
    /// true, while history.operation or an unparsable formula gives false.
    /// </summary>
    private static bool CheckForDetailVariables(Common.ReportFormula.ReportFormula formula)
    {
      if (formula == null)
      {
        return false;
      }

      if (formula.ParseError != null)
      {
        return false;
      }

      foreach (Common.ReportFormula.IFormulaTreeNode node in formula.FindAllReportCategoryNodes())
      {
        if (Common.ReportFormula.FormulaHelper.IsIdentifier(node, "history"))
        {
          Common.ReportFormula.IFormulaTreeNode nextIdentifierNode = Common.ReportFormula.FormulaHelper.NextIdentifierNode(node);
          if (nextIdentifierNode != null)
          {
            if (Common.ReportFormula.FormulaHelper.IsIdentifier(nextIdentifierNode, new string[] { "detail_object",
              "detail_column", "detail_number", "detail_old_value", "detail_new_value", "detail_comment" })
              )
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Chooses the layout from the columns. If no column refers to detail variables, it writes one
    /// row per group. Otherwise it writes one row per history row, so the details of each group
    /// appear as consecutive rows.
    /// </summary>
    private void RenderBodyRows()
    {
      if (m_RowGroups == null)
      {
        ChangeNumberOfBodyRows(0);
        return;
      }

      int numberOfColumns = Columns.Count;

      int numberOfDetailColumns = 0;
      bool[] detailColumns = new bool[numberOfColumns];
      // Marks each column as a detail column or not, so the per-cell choice below is a plain array
      // lookup.
      for (int i = 0; i < numberOfColumns; i++)
      {
        Cm6HistoryReportTableColumn column = Columns[i];
        bool isDetailColumn = CheckForDetailVariables(column.Formula);
        detailColumns[i] = isDetailColumn;
        if (isDetailColumn)
        {
          ++numberOfDetailColumns;
        }
      }

      if (numberOfDetailColumns < 1)
      {
        // Group-level layout: groups with 2, 1 and 4 rows give 3 body rows, each evaluated against
        // its group's first row.
        int numberOfRows = m_RowGroups.GroupCount;
        ChangeNumberOfBodyRows(numberOfRows);
        int currentRow = 0;
        foreach (RowGroup group in m_RowGroups.Groups)
        {
          ReportCategories.ReportContext.Cm6HistoryReportContext context = group.Rows.First();

          for (int iCol = 0; iCol < numberOfColumns; iCol++)
          {
            Cm6HistoryReportTableColumn column = Columns[iCol];
            SetBodyCellValue(currentRow, iCol, column.Formula, context);
          }
          ++currentRow;
        }
      }
      else
      {
        // Detail layout: the same groups give 2+1+4 = 7 body rows.
        int numberOfRows = m_RowGroups.RowCount;
        ChangeNumberOfBodyRows(numberOfRows);
        int currentRow = 0;
        foreach (RowGroup group in m_RowGroups.Groups)
        {
          bool isFirstRow = true;
          foreach (var context in group.Rows)
          {
            for (int iCol = 0; iCol < numberOfColumns; iCol++)
            {
              // In the first row of a group that has no detail data, detail columns show "-"
              // instead of evaluating. In later rows of a group, non-detail columns are left
              // empty, so group-level values appear only once per group.
              if (detailColumns[iCol] && context.HistoryDetail == null && isFirstRow)
              {
                SetBodyCellValue(currentRow, iCol, "-");
              }
              else if (!detailColumns[iCol] && !isFirstRow)
              {
                SetBodyCellValue(currentRow, iCol, String.Empty);
              }
              else
              {
                Cm6HistoryReportTableColumn column = Columns[iCol];
                SetBodyCellValue(currentRow, iCol, column.Formula, context);
              }
            }
            isFirstRow = false;
            ++currentRow;
          }
        }
      }
    }

    private void RenderHeaderRow()
    {
      // Header formulas are evaluated against a general context, not a history row, so headers do
      // not depend on the data.
      ReportCategories.ReportContext.GeneralReportContext context = new ReportCategories.ReportContext.GeneralReportContext();
      int numCols = Columns.Count;
      for (int i = 0; i < numCols; i++)
      {
        Cm6HistoryReportTableColumn column = Columns[i];
        SetHeaderCellValue(0, i, column.HeaderFormula, context);
      }
    }

    /// <summary>
    /// Prefers the sequence in the context. Otherwise it uses the parent of the current sample when
    /// that parent is a sequence, and returns null when neither exists.
    /// </summary>
    private ISequence GetCurrentSequence()
    {
      if (ContextHelper.CurrentSequence != null)
      {
        return ContextHelper.CurrentSequence;
      }
      else if (ContextHelper.CurrentSample != null)
      {
        return ContextHelper.CurrentSample.Parent as ISequence;
      }
      return null;
    }

    /// <summary>
    /// Falls back to the current sequence's preferred report definition, but only when a preferred
    /// name is set; it returns null otherwise.
    /// </summary>
    private IReportDefinition GetCurrentReportDefinition()
    {
      if (ContextHelper.CurrentReportDefinition != null)
      {
        return ContextHelper.CurrentReportDefinition;
      }

      var currentSequence = GetCurrentSequence();
      if (currentSequence != null && !String.IsNullOrEmpty(currentSequence.PreferredReportDefinitionName))
      {
        return currentSequence.PreferredReportDefinition;
      }

      return null;
    }

    /// <summary>
    /// Ignores null and items already in the list; IndexOf compares with the list's default
    /// equality for IDataItem.
    /// </summary>
    private static void AddItemNoDuplicate(List<IDataItem> items, IDataItem item)
    {
      if (item == null)
      {
        return;
      }

      int foundIndex = items.IndexOf(item);
      if (foundIndex >= 0)
      {
        return;
      }

      items.Add(item);
    }

    /// <summary>
    /// Absolute library URLs are looked up directly. Relative ones are appended to the parent of
    /// the method's URL with a "/" separator, and are skipped when the method has no parent.
    /// References missing from the item cache are left out.
    /// </summary>
    private static void AddReferencedSpecLibs(List<IDataItem> items, IProcessingMethod method)
    {
      if (method == null)
      {
        return;
      }

      foreach (var reference in method.SpectraLibraryScreening.LibraryReferences)
      {
        if (reference.Url.IsAbsoluteUri)
        {
          IDataItem item;
          if (ItemCache.TryGetItem(reference.Url, out item))
          {
            AddItemNoDuplicate(items, item);
          }
        }
        else
        {
          if (method.Parent != null)
          {
            var methodUrl = method.Parent.Url;
            var refString = methodUrl.ToString() + "/" + reference.Url.ToString();
            var refUrl = new Uri(refString);
            IDataItem item;
            if (ItemCache.TryGetItem(refUrl, out item))
            {
              AddItemNoDuplicate(items, item);
            }
          }
        }
      }
    }

    /// <summary>
    /// The sequence is added first without a duplicate check, then its non-injection children. With
    /// quantification, the spectra libraries referenced by each child processing method are added
    /// too. The injections themselves are left out.
    /// </summary>
    private static void AddSequence(List<IDataItem> items, ISequence sequence, bool includingQuantification)
    {
      if (sequence == null)
      {
        return;
      }
      items.Add(sequence);

      foreach (var child in sequence.Children)
      {
        if (child is IInjection)
        {
          continue;
        }
        AddItemNoDuplicate(items, child);

        if (includingQuantification)
        {
          var childMethod = child as IProcessingMethod;
          if (childMethod != null)
          {
            AddReferencedSpecLibs(items, childMethod);
          }
        }
      }
    }

    /// <summary>
    /// Adds the injection. With quantification it also adds its processing method and that method's
    /// referenced libraries, but only when the injection names a processing method.
    /// </summary>
    private static void AddInjection(List<IDataItem> items, IInjection injection, bool includingQuantification)
    {
      if (injection == null)
      {
        return;
      }
      items.Add(injection);

      if (!includingQuantification)
      {
        return;
      }

      if (!String.IsNullOrEmpty(injection.ProcessingMethodName))
      {
        items.Add(injection.ProcessingMethod);
        AddReferencedSpecLibs(items, injection.ProcessingMethod);
      }
    }

    /// <summary>
    /// Sequences contribute only their direct non-injection children, without going deeper. Any
    /// other parent item contributes all children, each followed by its own subtree, depth first.
    /// </summary>
    private static void AddSubItems(List<IDataItem> items, IDataItem item)
    {
      var parentItem = item as IParentItem;
      if (parentItem == null)
      {
        return;
      }

      if (parentItem is ISequence)
      {
        // add non-injections only
        foreach (var child in parentItem.Children)
        {
          if (child is IInjection)
          {
            continue;
          }
          items.Add(child);
        }
      }
      else
      {
        foreach (var child in parentItem.Children)
        {
          items.Add(child);
          AddSubItems(items, child);
        }
      }
    }

    /// <summary>
    /// Collects the items whose history is shown, according to the source type. A source type with
    /// no matching case leaves the list empty, and DoRender then shows the "no entries" message.
    /// </summary>
    private List<IDataItem> GetDataItems()
    {
      List<IDataItem> result = new List<IDataItem>();

      var dataSource = TableData.SourceObject;
      switch (dataSource.SourceType)
      {

        case Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence:
        {
          AddSequence(result, GetCurrentSequence(), false);
        }
          break;

        case Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequenceIncludingQuantification:
        {
          AddSequence(result, GetCurrentSequence(), true);
          AddItemNoDuplicate(result, GetCurrentReportDefinition());
        }
          break;

        case Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection:
        {
          AddInjection(result, ContextHelper.CurrentSample, false);
        }
          break;

        case Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification:
        {
          AddInjection(result, ContextHelper.CurrentSample, true);
          AddItemNoDuplicate(result, GetCurrentReportDefinition());
        }
          break;

        case Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate:
        {
          result.Add(GetCurrentReportDefinition());
        }
          break;

        case Cm6HistoryReportTableProperties.HistorySourceType.FixObject:
        {
          IDataItem item;
          // A fixed object counts only when its URL is non-empty and present in the item cache;
          // subitems are added only when the source is marked recursive.
          if (!String.IsNullOrEmpty(dataSource.FixObject) && ItemCache.TryGetItem(new Uri(dataSource.FixObject), out item))
          {
            result.Add(item);
            if (dataSource.Recursive)
            {
              AddSubItems(result, item);
            }
          }
        }
          break;
      }

      return result;
    }

    /// <summary>
    /// Grouping and filtering happen in the RowGroups constructor. Sorting comes after it, so it
    /// orders only the rows that survived the filter.
    /// </summary>
    private void ReadData()
    {
      List<IDataItem> items = GetDataItems();
      var filter = new RowFilter(TableData);
      m_RowGroups = new RowGroups(items, filter);
      m_RowGroups.Sort(TableData);
    }

    /// <summary>
    /// Queries the various aspects of the stuff
    /// </summary>
    public override object QueryStatus(string statusId, object parameter)
    {
      // The status ids give callers access to the table properties, the table itself, a report
      // context and the data context; any other id goes to the base class.
      switch (statusId)
      {
        case "HistoryTableProperties":
          return TableData;

        case "HistoryTable":
          return this;

        case "ReportContext":
          return CreateReportContext();

        case "DataContext":
          return Context;

        default:
          return base.QueryStatus(statusId, parameter);
      }
    }

    public override Common.LogicUtil.Commands.MayExecuteResult MayExecute(Common.LogicUtil.Commands.IChangeCommand command)
    {
      // Column removal and editing are allowed only when the current column selection is valid for
      // this table. A matched case whose selection check fails breaks out to the "No" result
      // below.
      switch (command.CommandId)
      {
        case "InsertColumn":
          return Common.LogicUtil.Commands.MayExecuteResult.Yes;

        case "RemoveColumn":
        case "EditColumn":
          if (ColumnSelection.IsValidFor(this))
          {
            return Common.LogicUtil.Commands.MayExecuteResult.Yes;
          }
          break;

        case "ChangeHistorySource":
        case "ChangeTimeRestrictions":
        case "ChangeFirstSortOrder":
        case "ChangeSecondSortOrder":
        case "ChangeFirstDetailSortOrder":
        case "ChangeSecondDetailSortOrder":
        case "ChangeUserFilter":
        case "ChangeOperationFilter":
          return Common.LogicUtil.Commands.MayExecuteResult.Yes;

        default:
          return base.MayExecute(command);
      }
      return Common.LogicUtil.Commands.MayExecuteResult.No;
    }

    public override void Execute(Common.LogicUtil.Commands.IChangeCommand command)
    {
      // Runs before any command-specific work, and every command, including those passed to the
      // base class, is then added to the undo history with this table as target.
      PrepareCommandExecution();

      switch (command.CommandId)
      {
        case "InsertColumn":
          InsertColumn((Common.LogicUtil.Commands.ChangeCommand<Tables.SharedClasses.ColumnData[], Tables.SharedClasses.ColumnSelection>)command);
          OnPropertiesChanged();
          break;

        case "RemoveColumn":
          RemoveColumn((Common.LogicUtil.Commands.ChangeCommand<Tables.SharedClasses.ColumnSelection, Tables.SharedClasses.ColumnData[]>)command);
          OnPropertiesChanged();
          break;

        case "EditColumn":

          EditColumn((Common.LogicUtil.Commands.ChangeCommand<Tables.SharedClasses.ColumnData[]>)command);
          OnPropertiesChanged();
          break;

        case "ChangeHistorySource":
          ChangeHistorySource((Common.LogicUtil.Commands.ChangeCommand<Cm6HistoryReportTableProperties.HistorySource>)command);
          break;

        case "ChangeTimeRestrictions":
          ChangeTimeRestrictions((Common.LogicUtil.Commands.ChangeCommand<Cm6HistoryReportTableProperties>)command);
          break;

        case "ChangeFirstSortOrder":
          ChangeFirstSortOrder((Common.LogicUtil.Commands.ChangeCommand<string>)command);
          break;

        case "ChangeSecondSortOrder":
          ChangeSecondSortOrder((Common.LogicUtil.Commands.ChangeCommand<string>)command);
          break;

        case "ChangeFirstDetailSortOrder":
          ChangeFirstDetailSortOrder((Common.LogicUtil.Commands.ChangeCommand<string>)command);
          break;

        case "ChangeSecondDetailSortOrder":
          ChangeSecondDetailSortOrder((Common.LogicUtil.Commands.ChangeCommand<string>)command);
          break;

        case "ChangeUserFilter":
          ChangeUserFilter((Common.LogicUtil.Commands.ChangeCommand<Cm6HistoryReportTableProperties.UserFilter>)command);
          break;

        case "ChangeOperationFilter":
          ChangeOperationsFilter((Common.LogicUtil.Commands.ChangeCommand<List<string>>)command);
          break;

        default:
          base.Execute(command);
          break;
      }

      Environment.UndoRedo.AddCommand(command, this);
    }

    /// <summary>
    /// The filter commands below share one pattern: store the value in TableData, re-render so the
    /// table shows the new filter or sort at once, then raise the property change.
    /// </summary>
    private void ChangeOperationsFilter(Common.LogicUtil.Commands.ChangeCommand<List<string>> command)
    {
      if (command == null)
      {
        throw new ArgumentNullException("command");
      }

      TableData.HideOperations = command.Value;

      Render();
      OnPropertiesChanged();
    }

    private void ChangeTimeRestrictions(Common.LogicUtil.Commands.ChangeCommand<Cm6HistoryReportTableProperties> command)
    {
      if (command == null)
      {
        throw new ArgumentNullException("command");
      }

      TableData.SetTimeRestrictions(command.Value);

      Render();
      OnPropertiesChanged();
    }

    private void ChangeFirstSortOrder(Common.LogicUtil.Commands.ChangeCommand<string> command)
    {
      TableData.FirstSortColumn = command.Value;

      Render();
      OnPropertiesChanged();
    }

    private void ChangeSecondSortOrder(Common.LogicUtil.Commands.ChangeCommand<string> command)
    {
      TableData.SecondSortColumn = command.Value;

      Render();
      OnPropertiesChanged();
    }

    private void ChangeFirstDetailSortOrder(Common.LogicUtil.Commands.ChangeCommand<string> command)
    {
      TableData.FirstDetailSortColumn = command.Value;

      Render();
      OnPropertiesChanged();
    }

    private void ChangeSecondDetailSortOrder(Common.LogicUtil.Commands.ChangeCommand<string> command)
    {
      TableData.SecondDetailSortColumn = command.Value;

      Render();
      OnPropertiesChanged();
    }

    private void ChangeUserFilter(Common.LogicUtil.Commands.ChangeCommand<Cm6HistoryReportTableProperties.UserFilter> command)
    {
      if (command == null)
      {
        throw new ArgumentNullException("command");
      }

      m_TableData.Users = command.Value;

      Render();
      OnPropertiesChanged();
    }

    private void ChangeHistorySource(Common.LogicUtil.Commands.ChangeCommand<Cm6HistoryReportTableProperties.HistorySource> command)
    {
      if (command == null)
      {
        throw new ArgumentNullException("command");
      }

      Cm6HistoryReportTableProperties.HistorySource value = command.Value;
      m_TableData.SourceObject = value;

      Render();
      OnPropertiesChanged();
    }

    private void EditColumn(Common.LogicUtil.Commands.ChangeCommand<Tables.SharedClasses.ColumnData[]> command)
    {
      // The delegate replaces the column at each edited index with the edited header, cast to the
      // history column type.
      EditColumns(command, delegate (ColumnIndex i, ReportTableColumnHeader c)
      {
        Columns[i] = (Cm6HistoryReportTableColumn)c;
      }
      );
    }

    private void RemoveColumn(Common.LogicUtil.Commands.ChangeCommand<Tables.SharedClasses.ColumnSelection, Tables.SharedClasses.ColumnData[]> command)
    {
      CurrentSelection.Restore();

      // Indices are processed from last to first, so removing one column does not shift the ones
      // still to be removed. For selection 1 and 3, column 3 goes first and then column 1. Each
      // removal also deletes that spreadsheet column from row 0 to the last row, including any
      // detected extra footer rows.
      foreach (var i in command.Value.Indices.Reverse())
      {
        var index = (int)i;
        if (IsValidColumnIndex(index))
        {
          Columns.RemoveAt(index);
          Renderer.DeleteRange(Mivotor.Common.Controls.ShiftType.Cells, new Mivotor.Common.Controls.CellRange(index, 0, index, NumberOfRows - 1 + DetectAdditionalFooterRows()));
        }
      }

      OnStatusChanged(new Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs("SelectedColumnIndexChanged"));
    }

    private void InsertColumn(Common.LogicUtil.Commands.ChangeCommand<Tables.SharedClasses.ColumnData[], Tables.SharedClasses.ColumnSelection> command)
    {
      // The delegate inserts the new column into the list at the position the base command
      // computed.
      InsertColumn(command, delegate (DescriptionIndex i, ReportTableColumnHeader column)
      {
        Columns.Insert(i.Value, (Cm6HistoryReportTableColumn)column);
      }
      );
    }

    /// <summary>
    /// The base table state is written first, then the table properties, and then a copy of the
    /// column list written without selection information.
    /// </summary>
    public override void WriteTo(Common.Serialization.ICmFormattedSerializationTarget target)
    {
      base.WriteTo(target);

      TableData.WriteTo(target);

      List<Cm6HistoryReportTableColumn> columnList = new List<Cm6HistoryReportTableColumn>(TableData.Columns);
      var columns = new Tables.SharedClasses.ColumnDescriptionList<Cm6HistoryReportTableColumn>(columnList);
      WriteColumnsWithoutSelectionTo(target, columns);
    }

    #endregion 

    #region Internal and private Methods

    /// <summary>
    /// Named in the class's data contract attribute as the known-types provider, so the serializer
    /// can resolve the column and properties types. The list is built on the first call and reused
    /// after that.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (m_KnownTypes == null) // Nur einmal erstellen
      {
        m_KnownTypes = new List<Type>();
        m_KnownTypes.Add(typeof(Cm6HistoryReportTableColumn));
        m_KnownTypes.Add(typeof(Cm6HistoryReportTableProperties));
      }
      return m_KnownTypes;
    }

    private static List<Type> m_KnownTypes; // null normalerweise

    private void ImportGroupRendererNode(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      // Without a GroupRenderer node the body row count is left untouched.
      XmlNode groupRenderer = node.SelectSingleNode("GroupRenderer");
      if (groupRenderer == null)
        return;

      GroupRendererInfo groupRendererInfo = new GroupRendererInfo();
      groupRendererInfo.ReadFromNode(groupRenderer);

      // this does contain the GroupNumberColumn
      int rowCount = 0;
      // The body is sized to the sum of the legacy group row counts; groups of 3 and 5 rows give 8
      // body rows.
      foreach (RenderGroupInfo groupInfo in groupRendererInfo.Groups)
      {
        rowCount += groupInfo.RowCount;
      }
      NumberOfBodyRows = rowCount;
    }

    private static void ImportColumnList(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      // Only "Col" children become columns. When the list node exists, the imported list replaces
      // the default columns, even when it is empty.
      XmlNode repAreaColumnList = node.SelectSingleNode("GroupedRepAreaColumnList");
      if (repAreaColumnList == null)
        return;

      List<Cm6HistoryReportTableColumn> columns = new List<Cm6HistoryReportTableColumn>();
      foreach (XmlNode child in repAreaColumnList)
      {
        if (child.Name != "Col")
          continue;

        Cm6HistoryReportTableColumn newColumn = new Cm6HistoryReportTableColumn((ICustomFormulaSource)null);
        Guid id = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetGuid(child, "Id");
        // A stored id is kept only when it is non-empty, so the column otherwise keeps the id
        // given at construction.
        if (id != Guid.Empty)
        {
          newColumn.ColumnId = id;
        }

        newColumn.SetFormula(Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetString(child, "Formula"));
        newColumn.SetHeaderFormula(Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetString(child, "Header"));
        newColumn.CachedColumnInformation.BodyNumberFormat = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetString(child, "Format");

        columns.Add(newColumn);
      }

      properties.Columns = columns;
    }

    private static void ImportProperties(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      // Each section reader below returns early when its child node is missing, so absent sections
      // keep the defaults of the new properties object.
      XmlNode propertyNode = node.SelectSingleNode("Properties");
      if (propertyNode == null)
        return;

      ImportProperties_Object(properties, propertyNode);
      ImportProperties_Time(properties, propertyNode);
      ImportProperties_DirSort(properties, propertyNode);
      ImportProperties_DiffSort(properties, propertyNode);
      ImportProperties_Operations(properties, propertyNode);
      ImportProperties_Users(properties, propertyNode);
    }

    private static void ImportProperties_Object(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      XmlNode objectNode = node.SelectSingleNode("Object");
      if (objectNode == null)
        return;

      // Type values with no matching case leave the source object at its default.
      int objectType = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(objectNode, "Type");

      switch (objectType)
      {
        case 0: // Current Injection (without quantification)
          properties.SourceObject = new Cm6HistoryReportTableProperties.HistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection);
          break;

        case 1: // Current Sequence (without quantification)
          properties.SourceObject = new Cm6HistoryReportTableProperties.HistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence);
          break;

        case 2: // Current Report Template
          properties.SourceObject = new Cm6HistoryReportTableProperties.HistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate);
          break;

        case 3:  // Current Sequence (with quantification)
          properties.SourceObject = new Cm6HistoryReportTableProperties.HistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequenceIncludingQuantification);
          break;
        case 4:  // Current Injection (incl. Quantification)
          properties.SourceObject = new Cm6HistoryReportTableProperties.HistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification);
          break;

        case 5: // Child of specified directory
          {
            string cm6Uri = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetString(objectNode, "DirFixedObject");
            int recurseFixedObject = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(objectNode, "RecurseFixedObject");

            // A non-empty legacy path is converted to a URL string when the moniker allows it;
            // otherwise the raw string is stored as the fixed object.
            if (!String.IsNullOrEmpty(cm6Uri))
            {
              Chromeleon6DataAccess.Chromeleon6Moniker oldMoniker = new Chromeleon6DataAccess.Chromeleon6Moniker(cm6Uri, true);
              if (oldMoniker.CanBeConvertedToUrl)
              {
                cm6Uri = oldMoniker.ToUrlString();
              }
            }

            // Any nonzero RecurseFixedObject value turns on recursive collection of subitems.
            properties.SourceObject = new Cm6HistoryReportTableProperties.HistorySource(cm6Uri, (recurseFixedObject != 0));
          }
          break;
      }
    }

    /// <summary>
    /// Builds a "recent" time range from a count and a unit; TimeCount 3 with TimeCountType 1 gives
    /// the last 3 days. Unit codes without a case fall back to no time restriction.
    /// </summary>
    private static void ImportProperties_Time_Relative (Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      int timeCount = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "TimeCount");
      int timeCountType = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "TimeCountType");

      switch (timeCountType)
      {
        case 0: // Hour
          {
            properties.RecentTimeRange = new Chromeleon.Common.UserManagement.Data.TimeRange(timeCount, Chromeleon.Common.UserManagement.Data.TimeRangeType.Hours);
          }
          break;
        case 1: // Day
          {
            properties.RecentTimeRange = new Chromeleon.Common.UserManagement.Data.TimeRange(timeCount, Chromeleon.Common.UserManagement.Data.TimeRangeType.Days);
          }
          break;
        case 2: // Week
          {
            properties.RecentTimeRange = new Chromeleon.Common.UserManagement.Data.TimeRange(timeCount, Chromeleon.Common.UserManagement.Data.TimeRangeType.Weeks);
          }
          break;
        case 3: // Month
          {
            properties.RecentTimeRange = new Chromeleon.Common.UserManagement.Data.TimeRange(timeCount, Chromeleon.Common.UserManagement.Data.TimeRangeType.Months);
          }
          break;
        default:
          properties.SetTimeRestrictionsUnlimited();
          break;
      }
    }

    /// <summary>
    /// The legacy values are seconds since the Unix epoch in UTC and are converted to local time
    /// before storing; TimeStart 3600 becomes one hour after the epoch, shown in local time.
    /// </summary>
    private static void ImportProperties_Time_Range(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      long timeStart = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "TimeStart");
      long timeEnd = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "TimeEnd");

      DateTime epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      DateTime startTime;
      DateTime endTime;
      startTime = epoc.AddSeconds(timeStart).ToLocalTime();
      endTime = epoc.AddSeconds(timeEnd).ToLocalTime();

      properties.SetTimeRestrictionsToFixRange(startTime, endTime);
    }

    private static void ImportProperties_Time(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      XmlNode timeNode = node.SelectSingleNode("Time");
      if (timeNode == null)
        return;

      int timeType = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(timeNode, "TimeType");

      // TimeType values without a case leave the time restriction as it was.
      switch (timeType)
      {
        case 0:  // Unlimited
          properties.SetTimeRestrictionsUnlimited();
          break;
        case 1:  // Time count
          ImportProperties_Time_Relative(properties, timeNode);
          break;
        case 2:  // Time range
          ImportProperties_Time_Range(properties, timeNode);
          break;
      }
    }

    /// <summary>
    /// Maps a legacy sort field index and direction to a sort id string; for example, field 3 with
    /// ascending 0 gives "Name_DESC". Unknown indexes give an empty string, meaning no sort.
    /// </summary>
    private static string ImportProperties_DirSortToSortId(int fieldIndex, int ascending)
    {
      bool isAscending = ascending != 0;
      switch (fieldIndex)
      {
        case 0: // "DateTime":
          return isAscending ? "DateTime_ASC" : "DateTime_DESC";
        case 1: // "Operator":
          return isAscending ? "Operator_ASC" : "Operator_DESC";
        case 2: // "Operation":
          return isAscending ? "Operation_ASC" : "Operation_DESC";
        case 3: // "Object":
          return isAscending ? "Name_ASC" : "Name_DESC";
        case 4: // "Path":
          return isAscending ? "Path_ASC" : "Path_DESC";
        case 5: // "Version":
          return isAscending ? "Version_ASC" : "Version_DESC";
        case 6: // "Comment":
          return isAscending ? "Comment_ASC" : "Comment_DESC";
      }

      return "";
    }

    /// <summary>
    /// Same mapping for detail sort fields: index 0 gives the Detail_Number ids, and unknown
    /// indexes give an empty string.
    /// </summary>
    private static string ImportProperties_DiffSortToSortId(int fieldIndex, int ascending)
    {
      bool isAscending = ascending != 0;
      switch (fieldIndex)
      {
        case 0: // "This Sort Field Does Not Apply":
          return isAscending ? "Detail_Number_ASC" : "Detail_Number_DESC";
        case 1: // "Detail_Object":
          return isAscending ? "Detail_Object_ASC" : "Detail_Object_DESC";
        case 2: // "Detail_Column":
          return isAscending ? "Detail_Column_ASC" : "Detail_Column_DESC";
        case 3: // "Detail_Old_Value":
          return isAscending ? "Detail_Old_Value_ASC" : "Detail_Old_Value_DESC";
        case 4: // "Detail_New_Value":
          return isAscending ? "Detail_New_Value_ASC" : "Detail_New_Value_DESC";
        case 5: // "Detail_Comment":
          return isAscending ? "Detail_Comment_ASC" : "Detail_Comment_DESC";
      }

      return "";
    }

    private static void ImportProperties_DirSort(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      XmlNode dirSortNode = node.SelectSingleNode("DirSort");
      if (dirSortNode == null)
        return;

      // The first sort key is cleared before reading. A DirSort node with no usable entries
      // therefore removes the first sort but leaves the second one untouched.
      properties.FirstSortColumn = "";

      List<SortFieldInfo> sortFieldInfoList = SortFieldInfo.ReadFieldOrderListFrom(dirSortNode);
      if ((sortFieldInfoList == null) || (sortFieldInfoList.Count < 1))
      {
        return;
      }

      SortFieldInfo columnInfo = sortFieldInfoList[0];
      properties.FirstSortColumn = ImportProperties_DirSortToSortId(columnInfo.FieldId, columnInfo.Ascending);

      // With a single entry, the second sort key is cleared, so a value from the defaults does not
      // remain as a secondary key.
      if (sortFieldInfoList.Count < 2)
      {
        properties.SecondSortColumn = "";
      }
      else
      {
        columnInfo = sortFieldInfoList[1];
        properties.SecondSortColumn = ImportProperties_DirSortToSortId(columnInfo.FieldId, columnInfo.Ascending);
      }
    }

    private static void ImportProperties_DiffSort(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      XmlNode diffSortNode = node.SelectSingleNode("DiffSort");
      if (diffSortNode == null)
        return;

      // Same reset rule as the plain sort: the first detail sort is cleared, and the second is set
      // only when at least one entry exists.
      properties.FirstDetailSortColumn = "";

      List<SortFieldInfo> sortFieldInfoList = SortFieldInfo.ReadFieldOrderListFrom(diffSortNode);
      if ((sortFieldInfoList == null) || (sortFieldInfoList.Count < 1))
      {
        return;
      }

      SortFieldInfo columnInfo = sortFieldInfoList[0];
      properties.FirstDetailSortColumn = ImportProperties_DiffSortToSortId(columnInfo.FieldId, columnInfo.Ascending);

      if (sortFieldInfoList.Count < 2)
      {
        properties.SecondDetailSortColumn = "";
      }
      else
      {
        columnInfo = sortFieldInfoList[1];
        properties.SecondDetailSortColumn = ImportProperties_DiffSortToSortId(columnInfo.FieldId, columnInfo.Ascending);
      }
    }

    private static void ImportProperties_Operations(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      XmlNode operationNode = node.SelectSingleNode("Operations");
      if (operationNode == null)
        return;

      XmlNode useOperationsNode = operationNode.SelectSingleNode("UseOperation");
      if (useOperationsNode == null)
        return;
      
      // These must be ordered as in Cm6HistoryDisplay's definition,
      // it's the order as in the CM6 file.
      string[] cm6OperationTypes = new string[]
        {
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CREATED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CREATED_SAVE_AS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CHANGED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_COPIED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_MOVED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_DELETED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_RENAMED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_SAVE_MANIPULATIONS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_DELETE_MANIPULATIONS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_START_BATCH,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_END_BATCH,
          
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_ABORT_BATCH,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_PRINT_BATCH,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_EXPORT_BATCH,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_SAVE_RESULTS_TO_DB,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_SAVE_CALIBRATION,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_DISABLE_HISTORY,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_ENABLE_HISTORY,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_ENABLE_HISTORY_NOCOMMENT,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_LOCK_DIR,
          
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_UNLOCK_DIR,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CHANGE_ACCESS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_BACKUP,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_RESTORE,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CHANGED_UDC,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_SAVE_PEAK_IDENTIFICATION,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_DELETE_PEAK_IDENTIFICATION,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_SIGN_RESULTS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_UNDO_SIGN_RESULTS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CHANGE_AVAILABILITY,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CHANGE_SIGN_REQUIREMENTS,
          
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CHANGE_MULTIPLE,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_RESTORE_VERIFIED,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_OVERWRITTEN,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_DELETED_CONTENT,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_SIGN_PGM_ERROR,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_CREATE_SMP_GUID_COL,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_PROTECT_DATASOURCE,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_START_DIAGNOSTICS,
          Chromeleon6DataAccess.Cm6HistoryConstants.OPERATION_END_DIAGNOSTICS,
        };

      // Flags are positional. The n-th "Value" child refers to the n-th operation in the array,
      // and other elements do not advance the index. Values 1, 0, 1 hide only the second
      // operation. Values beyond the array length are ignored, and the resulting list replaces the
      // previous hidden set.
      int index = 0;
      List<string> hiddenOperations = new List<string>();
      foreach (XmlNode child in useOperationsNode)
      {
        if (child.Name != "Value")
          continue;

        if (index < cm6OperationTypes.Length)
        {
          string operation = cm6OperationTypes[index];
          if (child.InnerText == "0") // Hide this operation type
          {
            hiddenOperations.Add(operation);
          }
        }
        ++index;
      }
      properties.HideOperations = hiddenOperations;
    }

    private static void ImportProperties_Users(Cm6HistoryReportTableProperties properties, XmlNode node)
    {
      XmlNode operatorNode = node.SelectSingleNode("Operators");
      if (operatorNode == null)
        return;

      int operatorsType = Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(operatorNode, "Type");

      // Only types 1 and 2 read an operator list; type 2 also makes the filter apply to creators
      // rather than operators.
      bool selected = false;
      bool createSelected = false;

      switch (operatorsType)
      {
        case 0:  // All operators
          properties.Users = new Cm6HistoryReportTableProperties.UserFilter();
          break;
        case 1:  // Selected operators
          selected = true;
          createSelected = false;
          break;
        case 2:  // Selected creators
          selected = true;
          createSelected = true;
          break;
        default:
          // Not defined  -- should not happen ...
          properties.Users = new Cm6HistoryReportTableProperties.UserFilter();
          break;
      }

      if (!selected) // nothing to do anymore.
        return;

      // A missing OperatorList node gives an empty list rather than a fallback to all users.
      List<string> operatorList = new List<string>();
      XmlNode operatorNameListNode = operatorNode.SelectSingleNode("OperatorList");
      if (operatorNameListNode != null)
      {
        foreach (XmlNode child in operatorNameListNode)
        {
          if (child.Name == "OperatorName")
          {
            operatorList.Add(child.InnerText);
          }
        }
      }

      properties.Users = new Cm6HistoryReportTableProperties.UserFilter(operatorList, createSelected);
    }

    /// <summary>
    /// The base state is read first. The imported settings are built in a new properties object and
    /// assigned only after all import steps finish, so an exception leaves the previous table data
    /// in place.
    /// </summary>
    protected override void DeserializeCM6Data(XmlNode node)
    {
      try
      {
        base.DeserializeCM6Data(node);

        Cm6HistoryReportTableProperties tableData = new Cm6HistoryReportTableProperties();

        ImportGroupRendererNode(tableData, node);
        ImportColumnList(tableData, node);
        ImportProperties(tableData, node);

        m_TableData = tableData;
      }
      catch (Exception)
      {
        throw;
      }
    }

    #endregion 
  }
}
