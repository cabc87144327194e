using System;
using System.Drawing;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
  /// <summary>
  /// A report table that knows how display the name of an instrument method.
  /// </summary>
  internal class OverviewReportTable : ReportTableBase, IPreparePrinting
  {
    /// <summary>
    /// Table type id, which the creator also returns as its object type id.
    /// </summary>
    public const string TableId = "instrument_method_overview";
    private const int PropertyColumnIndex = 0;
    private const int ValueColumnIndex = 1;

    private bool m_PrintMode;

    protected override int NumberOfColumns
    {
      get { return 2; }
    }

    /// <summary>
    /// The number of header rows.
    /// </summary>
    protected override int NumberOfHeaderRows
    {
      get { return 0; }
    }

    /// <summary>
    /// The number of footer rows.
    /// </summary>
    protected override int NumberOfFooterRows
    {
      get { return 0; }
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
    /// Renders this table in the current context.
    /// </summary>
    protected override void DoRender()
    {
      var currentMethod = DataPresentationHelpers.TryGetInstrumentMethod(ContextHelper);
      if (currentMethod == null)
      {
        return;
      }
      // The first pass only counts rows, so the body can be sized before the second pass writes
      // the values into cells.
      var context = new RenderBodyContext(this, true);
      RenderBody(currentMethod, context);
      // CurrentRowIndex after the counting pass equals the number of rows, since every property
      // row ends with NextRow.
      ChangeNumberOfBodyRows(context.CurrentRowIndex);

      context = new RenderBodyContext(this, false);
      RenderBody(currentMethod, context);
      base.DoRender();
      if (m_PrintMode)
      {
        ApplyPrintLayout();
      }
    }

    /// <summary>
    /// The type of this table.
    /// </summary>
    protected override string TableType
    {
      get { return TableId; }
    }

    /// <summary>
    /// Renders the general properties of the method.
    /// </summary>
    /// <param name="method">the method to be rendered</param>
    private static void RenderBody(Data.IInstrumentMethod method, RenderBodyContext context)
    {
      context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewName);
      context.SetCellValue(ValueColumnIndex, method.Name);
      context.NextRow();
      context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewDataVault);
      // The row is always added, even when the vault is unknown, so both passes produce the same
      // row count.
      if (method.DataSource != null)
      {
        context.SetCellValue(ValueColumnIndex, method.DataSource.Name);
      }
      context.NextRow();
      context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewPath);
      // Unescaped so that characters such as %20 appear in the path as spaces.
      context.SetCellValue(ValueColumnIndex, Uri.UnescapeDataString(method.Url.AbsoluteUri));
      context.NextRow();
      context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewComment);
      context.SetCellValue(ValueColumnIndex, method.Title);
      context.NextRow();

      // CM6 methods show only the instrument name; other methods also show description, run time
      // and the instrument together with its server.
      if (!method.IsCm6Method)
      {
        context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewDescription);
        context.SetCellValue(ValueColumnIndex, method.Method.Comment);
        context.NextRow();
        var runTimeInfo = method.Method.GetRunTimeInfo();
        var runTime = runTimeInfo.TimeTableRange.GetSpan().TotalMinutes;
        context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewRunTime);
        context.SetCellValue(ValueColumnIndex, string.Format("{0:N3} [min]", runTime));
        context.NextRow();
        context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewInstrument);
        context.SetCellValue(ValueColumnIndex, string.Format(Resources.InstrumentMethodOverviewInstrumentFormat, method.Instrument, method.Server));
        context.NextRow();
      }
      else
      {
        context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewInstrument);
        context.SetCellValue(ValueColumnIndex, method.Instrument);
        context.NextRow();
      }
      context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewCreated);
      if (method.CreationLogEntry != null)
      {
        context.SetCellValue(ValueColumnIndex, method.CreationLogEntry.StartTime + " " + method.CreationLogEntry.User.Name);
      }
      context.NextRow();
      context.SetCellValue(PropertyColumnIndex, Resources.InstrumentMethodOverviewLastUpdate);
      if (method.LastUpdateLogEntry != null)
      {
        context.SetCellValue(ValueColumnIndex, method.LastUpdateLogEntry.StartTime + " " + method.LastUpdateLogEntry.User.Name);
      }
      context.NextRow();
    }

    /// <summary>
    /// Apply the special layout for printable sheets. Italic text formatting in first column, bold second column
    /// </summary>
    private void ApplyPrintLayout()
    {
      //Changing the property column to italic
      var range = new CellRange(PropertyColumnIndex, 0, PropertyColumnIndex, NumberOfBodyRows - 1);
      this.SetFontStyle(range, FontStyle.Italic);

      //Changing the value column to bold
      range = new CellRange(ValueColumnIndex, 0, ValueColumnIndex, NumberOfBodyRows - 1);
      this.SetFontStyle(range, FontStyle.Bold);

      this.SetColumnWidth(0, 100);
      this.SetColumnWidth(1, 400);

      this.AdjustCellAlignment();
    }

    /// <summary>
    /// Triggered when the sample list has been changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">Event arguments, containing the sample list context data.</param>
    protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
    {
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

    #region IPreparePrinting Interface

    public void PrepareForPrinting(object options)
    {
      // The options are ignored; the table only switches to the print layout of fixed widths and
      // font styles.
      m_PrintMode = true;
    }

    #endregion
  }
}
