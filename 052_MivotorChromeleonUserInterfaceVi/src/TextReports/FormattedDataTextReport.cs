/*
 * Writes a formatted serialization source as indented text by walking its tree recursively. The
 * root writes no caption and puts its properties at the target's own level. Each sub-source writes
 * its display name on its own line, then its properties one level deeper, then recurses into its
 * own sub-sources.
 */
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
  class FormattedDataTextReport : ITextReport
  {
    public FormattedDataTextReport(ICmFormattedSerializationSource source)
    {
      Source = source;
    }

    public ICmFormattedSerializationSource Source { get; private set; }

    public void WriteReport(TextReportTarget target)
    {
      ReportSubTarget(target, Source, true);
    }

    private void ReportSubTarget(TextReportTarget target, ICmFormattedSerializationSource source, bool propertiesOnly)
    {
      // Example: a root with property A and child C holding property B writes A unindented, then C
      // indented, then B indented further.
      if (!propertiesOnly)
      {
        target.BeginLine();
        target.Write(source.DisplayName);
      }

      // No properties subtarget is created for a source without properties, so no empty block is
      // produced.
      if (source.Properties.Any())
      {
        TextReportTarget propertiesSubtarget = propertiesOnly ? target.CreateSubtargetNoIndent() : target.CreateSubtarget();
        foreach (var property in source.Properties)
        {
          ReportProperty(propertiesSubtarget, property);
        }
      }

      foreach (var item in source.SubSources)
      {
        ReportSubTarget(target.CreateSubtarget(), item, false);
      }
    }

    private void ReportProperty(TextReportTarget target, IObjectProperty property)
    {
      target.WritePropertyLine(property.DisplayName, property.Value);
    }
  }
}
