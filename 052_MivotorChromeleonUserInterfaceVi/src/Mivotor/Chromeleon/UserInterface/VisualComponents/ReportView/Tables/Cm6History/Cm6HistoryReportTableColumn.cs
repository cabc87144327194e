/*
 * Defines a report table column header that also holds a custom formula source; cloning goes
 * through the copy constructor, and the base class reads and replaces the source through the
 * get/set overrides.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History;

[CmDataContract]
internal class Cm6HistoryReportTableColumn : ReportTableColumnHeader {
  /// <summary>
  /// Leaves CustomFormulaSource null until SetCustomFormulaSource assigns one.
  /// </summary>
  public Cm6HistoryReportTableColumn() { }

  public Cm6HistoryReportTableColumn(ICustomFormulaSource customFormulaSource) => this.CustomFormulaSource = customFormulaSource;

  /// <summary>
  /// Copies the base header state, then shares the other column's formula source reference instead
  /// of duplicating it.
  /// </summary>
  public Cm6HistoryReportTableColumn(Cm6HistoryReportTableColumn other)
    : base((ReportTableColumnHeader)other) => this.CustomFormulaSource = other.CustomFormulaSource;

  public ICustomFormulaSource CustomFormulaSource { get; protected set; }

  public override ReportTableColumnHeader Clone() => (ReportTableColumnHeader)new Cm6HistoryReportTableColumn(this);

  /// <summary>
  /// Adds nothing to the base serialization.
  /// </summary>
  public override void WriteTo(ICmFormattedSerializationTarget target) => base.WriteTo(target);

  public override ICustomFormulaSource GetCustomFormulaSource() => this.CustomFormulaSource;

  public override void SetCustomFormulaSource(ICustomFormulaSource source) => this.CustomFormulaSource = source;
}
