using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
  /// <summary>
  /// A report table that knows how display the method data blocks.
  /// </summary>
  internal class ExtendedReportTable : ReportTableBase, Mivotor.Common.Serialization.ICmSerializable, IPreparePrinting
  {

    /// <summary>
    /// Identifier stored with the table and used as the creator's object type id; changing it would
    /// stop tables saved under this id from being matched to this type.
    /// </summary>
    public const string TableId = "instrument_method_extended";
    public const string RibbonId = "ribbon:instrument_method_extended";
    private const int PropertyColumnIndex = 0;
    private const int ValueColumnIndex = 1;
    /// <summary>
    /// A table read from CM6 report XML starts with one column; the first on-screen render widens
    /// it to three through ChangeNumberOfColumns.
    /// </summary>
    private const int NofColumnsCM6 = 1;
    private const int NofColumnsPrintMode = 2;
    private const int NofColumnsReportMode = 3;

    private int m_NumberOfColumns;
    private bool m_PrintMode;
    /// <summary>
    /// Set only by PrepareForPrinting, which rejects anything that is not a PrintOption; in print
    /// mode RenderToPrintSheet relies on it being non-null.
    /// </summary>
    private PrintOption m_PrintOption = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ExtendedReportTable()
    {
      m_NumberOfColumns = NofColumnsReportMode;
    }

    /// <summary>
    /// The type of this table.
    /// </summary>
    protected override string TableType
    {
      get { return TableId; }
    }

    /// <summary>
    /// The number of header rows.
    /// </summary>
    protected override int NumberOfHeaderRows
    {
      get { return 1; }
    }

    /// <summary>
    /// The number of footer rows.
    /// </summary>
    protected override int NumberOfFooterRows
    {
      get { return 0; }
    }

    /// <summary>
    /// The number of columns.
    /// </summary>
    protected override int NumberOfColumns
    {
      get { return m_NumberOfColumns; }
    }

    protected override string ShortTableName
    {
      get { return Resources.InstrumentMethodComponentsTableName; }
    }

    /// <summary>
    /// Creates the report context for the report table formula.
    /// </summary>
    /// <returns>
    /// Always <see langword="null"/> because report formulas are not supported.
    /// </returns>
    protected override Mivotor.Common.ReportFormula.IReportObject CreateReportContext()
    {
      return null;
    }

    /// <summary>
    /// Deserializes the table-specific CM6 report XML.
    /// </summary>
    /// <param name="node">The report XML.</param>
    protected override void DeserializeCM6Data(XmlNode node)
    {
      base.DeserializeCM6Data(node);

      // The row count comes from the stored XML rather than from the method, so the body keeps the
      // saved size until the next render recomputes it.
      var nofBodyRows = Mivotor.Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "RowCount");
      NumberOfBodyRows = nofBodyRows;
      m_NumberOfColumns = NofColumnsCM6;
    }

    /// <summary>
    /// Renders this table in the current context.
    /// </summary>
    protected override void DoRender()
    {
      // Without a current sample there is nothing to report, and the table is left exactly as it
      // was.
      var sample = ContextHelper.CurrentSample;
      if (null == sample)
      {
        return;
      }

      try
      {
        // Restored first so that resizing rows or columns during the render does not lose the
        // user's selection.
        CurrentSelection.Restore();
        var instrumentMethod = DataPresentationHelpers.TryGetInstrumentMethod(ContextHelper);
        if (null != instrumentMethod)
        {
          if (m_PrintMode)
          {
            RenderToPrintSheet(instrumentMethod.Method);
          }
          else
          {
            RenderToReportView(instrumentMethod.Method);
          }
        }
        else if (string.IsNullOrEmpty(sample.InstrumentMethodName))
        {
          RenderErrorMessage(Resources.ERROR_INSTRUMENT_METHOD_NOT_SPECIFIED);
        }
        else
        {
          var errorMessage
            = string.Format(CultureInfo.CurrentCulture, Resources.ERROR_INSTRUMENT_METHOD_NOT_AVAILABLE, sample.InstrumentMethodName);
          RenderErrorMessage(errorMessage);
        }
      }
      catch (Exception e)
      {
        var errorMessage
          = string.Format(CultureInfo.CurrentCulture, Resources.ERROR_INSTRUMENT_METHOD_READING, sample.InstrumentMethodName, e.Message);
        RenderErrorMessage(errorMessage);
      }
    }

    /// <summary>
    /// Renders the formattable data blocks of the method in three columns: component, property and value.
    /// </summary>
    /// <param name="method">the method to be rendered</param>
    private void RenderToReportView(Chromeleon.InstrumentMethod.Interfaces.IMethod method)
    {
      var formattedBlocks = method.MethodData.OfType<Chromeleon.InstrumentMethod.Interfaces.FormattedData.IFormattableMethodDataBlock>();
      var assemblies = new List<FormattableMethodDataRenderer>(formattedBlocks.Select(bl => new FormattableMethodDataRenderer(bl)));
      // Total body rows are the sum over all blocks, because each block is written directly below
      // the one before it.
      var rowCount = assemblies.Sum(rend => rend.RowCount);

      // Columns are inserted or deleted only when the count differs, for example after a CM6 load
      // (1) or a print render (2).
      var changeStructure = NumberOfColumns != NofColumnsReportMode;
      if (changeStructure)
      {
        ChangeNumberOfColumns(NofColumnsReportMode);
      }

      SetHeaderCellValue(0, PropertyColumnIndex, Resources.InstrumentMethodComponentsComponentColumn);
      SetHeaderCellValue(0, ValueColumnIndex, Resources.InstrumentMethodComponentsPropertyColumn);
      SetHeaderCellValue(0, 2, Resources.InstrumentMethodComponentsValueColumn);

      ChangeNumberOfBodyRows(rowCount);
      // After a structure change, cells that were shifted into the body may still hold old text,
      // so the body is blanked before the blocks are written.
      if (changeStructure)
      {
        CleanBodyArea(rowCount);
      }

      var runningRowIndex = 0;
      foreach (var assembly in assemblies)
      {
        assembly.RenderTable(this, runningRowIndex, 0);
        // Example: blocks with 4 and 6 rows are written starting at rows 0 and 4, filling 10 rows.
        runningRowIndex += assembly.RowCount;
      }
    }

    private void CleanBodyArea(int requiredRows)
    {
      for (int colIndex = 0; colIndex < m_NumberOfColumns; colIndex++)
        {
          for (int rowIndex = 0; rowIndex < requiredRows; rowIndex++)
          {
            SetBodyCellValue(rowIndex, colIndex, string.Empty);
          }
        }
    }

    /// <summary>
    /// Special render method when creating a print sheet.The method settings are shown in two columns property and value.
    /// If a print option is given in the context only the specified block is rendered to the print sheet
    /// </summary>
    private void RenderToPrintSheet(Chromeleon.InstrumentMethod.Interfaces.IMethod method)
    {
      // The field is set directly without inserting or deleting columns, so the grid itself is not
      // restructured here.
      m_NumberOfColumns = NofColumnsPrintMode;

      //Set the table caption Property,Value for print export
      SetHeaderCellValue(0, PropertyColumnIndex, Resources.InstrumentMethodComponentsPropertyColumn);
      SetHeaderCellValue(0, ValueColumnIndex, Resources.InstrumentMethodComponentsValueColumn);

      //only print the block/table if it specified in print options
      var reference = m_PrintOption.SubObject as Chromeleon.InstrumentMethod.Interfaces.FormattedData.IFormattableMethodDataBlock;
      // A block is matched by both ID and Instance, so several instances of one block type are
      // told apart. When nothing matches, only the headers are written.
      var blockToRender = method.MethodData.OfType<Chromeleon.InstrumentMethod.Interfaces.FormattedData.IFormattableMethodDataBlock>().FirstOrDefault(
        bl => StringComparer.InvariantCulture.Equals(reference.ID, bl.ID) && StringComparer.InvariantCulture.Equals(reference.Instance, bl.Instance));

      if (null == blockToRender)
      {
        return;
      }
      //needed to get two column captions in the print pdf
      SetHeaderCellValue(0, PropertyColumnIndex, Resources.InstrumentMethodComponentsPropertyColumn);
      SetHeaderCellValue(0, ValueColumnIndex, Resources.InstrumentMethodComponentsValueColumn);

      var renderer = new FormattableMethodDataRenderer(blockToRender);

      // Only the block's body rows are rendered in print mode; the component column used on screen
      // is left out.
      ChangeNumberOfBodyRows(renderer.BodyRenderer.Rows.Count);

      renderer.BodyRenderer.RenderTable(this, 0, 0);
      ApplyPrintLayout(renderer);
    }

    private void ApplyPrintLayout(FormattableMethodDataRenderer renderer)
    {
      //Setting up formatting for the cells
      var textLength = renderer.BodyRenderer.GetMaxCharactersInColumn(PropertyColumnIndex);
      //100 pixels ... ~10 Chars
      if (textLength < 10)
      {
        this.SetColumnWidth(PropertyColumnIndex, 100);
        this.SetColumnWidth(ValueColumnIndex, 450);
      }
      else
      {
        this.SetColumnWidth(PropertyColumnIndex, 350);
        this.SetColumnWidth(ValueColumnIndex, 200);
      }
      this.ApplyDefaultPrintLayout();
    }

    private void RenderErrorMessage(string errorMessage)
    {
      // The table is reduced to a single body row so that the message replaces any earlier
      // content.
      ChangeNumberOfBodyRows(1);
      SetBodyCellValue(0, 0, errorMessage);
    }

    /// <summary>
    /// Changes the <see cref="ReportTableBase.NumberOfColumns"/> by inserting or deleting columns.
    /// </summary>
    /// <param name="newNumberOfColumns">The new number of columns of this table.</param>
    private void ChangeNumberOfColumns(int newNumberOfColumns)
    {
      // Get the delta
      var delta = newNumberOfColumns - NumberOfColumns;
      // Positive delta appends columns after the last one; negative delta removes columns starting
      // from column 0, on the left. Rows counted are all rows plus any extra footer rows.
      if (delta > 0)
      {
        // Insert delta columns
        Renderer.InsertRange(Mivotor.Common.Controls.ShiftType.Right, new Mivotor.Common.Controls.CellRange(NumberOfColumns, 0, NumberOfColumns + delta - 1, NumberOfRows + DetectAdditionalFooterRows()), Mivotor.Common.Controls.FixupType.None);
      }
      else if (delta < 0)
      {
        // Otherwise delete the columns
        Renderer.DeleteRange(Mivotor.Common.Controls.ShiftType.Left, new Mivotor.Common.Controls.CellRange(0, 0, -delta - 1, NumberOfRows + DetectAdditionalFooterRows()));
      }
      // Updated only after the grid has changed, because the ranges above are computed from the
      // old column count.
      m_NumberOfColumns = newNumberOfColumns;
    }

    /// <summary>
    /// Triggered when the sample list has been changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">Event arguments, containing the sample list context data.</param>
    protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
    {
      // Marks the dependencies as stale before re-rendering, so the new sample's method is read
      // instead of cached data.
      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    /// <summary>
    /// Triggered when the sample has been changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">Event arguments, containing the sample context data.</param>
    protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
    {
      ItemDependencies.HasSomethingChanged = true;
      Render();
    }

    /// <summary>
    /// Reads the instance's data from a CM data stream.
    /// </summary>
    /// <param name="source">The CM data source.</param>
    public override void ReadFrom(Mivotor.Common.Serialization.ICmSerializationSource source)
    {
      base.ReadFrom(source);
    }

    /// <summary>
    /// Writes the instance's data to a CM data stream.
    /// </summary>
    /// <param name="target">The CM data target.</param>
    public override void WriteTo(Mivotor.Common.Serialization.ICmSerializationTarget target)
    {
      base.WriteTo(target);
    }

    /// <summary>
    /// Writes the instance's data to a CM data stream.
    /// </summary>
    /// <param name="target">The CM data target.</param>
    public override void WriteTo(Mivotor.Common.Serialization.ICmFormattedSerializationTarget target)
    {
      base.WriteTo(target);
    }

    #region IPreparePrinting Interface

    public void PrepareForPrinting(object options)
    {
      // Throws unless a PrintOption is passed, because print rendering needs its SubObject to
      // choose which block to print.
      m_PrintOption = options as PrintOption;
      if (null == m_PrintOption)
      {
        throw new InvalidOperationException("Wrong print options");
      }
      m_PrintMode = true;
    }

    #endregion

  }
}
