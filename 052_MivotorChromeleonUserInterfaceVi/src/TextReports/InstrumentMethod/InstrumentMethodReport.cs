/*
 * Assembles an instrument method text report from up to four sections, chosen by the flags in the
 * settings. The sections are always written in the same order: overview, script, startup/shutdown,
 * then other data blocks. Only the overview and script get a section header here. Each section
 * writes into a non-indented subtarget of the same target.
 */
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.FormattedData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  public class InstrumentMethodReport : ITextReport
  {
    public InstrumentMethodReport(IInstrumentMethod method,
                                  InstrumentMethodTextReportSettings settings)
    {
      Method = method;
      Settings = settings;
    }

    public InstrumentMethodTextReportSettings Settings { get; private set; }

    public IInstrumentMethod Method { get; private set; }

    public void WriteReport(TextReportTarget target)
    {
      // HasFlag is true only when every bit of the given flag is set in Components.
      if (Settings.Components.HasFlag(InstrumentMethodReportComponents.Overview))
      {
        target.WriteSectionHeader(Resources.InstrumentMethodOverviewCaption);
        var overviewReport = new OverviewReport(Method, Settings);
        overviewReport.WriteReport(target.CreateSubtargetNoIndent());
      }

      if (Settings.Components.HasFlag(InstrumentMethodReportComponents.Script))
      {
        target.WriteSectionHeader(Resources.InstrumentMethodScriptCaption);
        var scriptReport = new ScriptReport(Method.Method, Settings);
        scriptReport.WriteReport(target.CreateSubtargetNoIndent());
      }

      if (Settings.Components.HasFlag(InstrumentMethodReportComponents.StartupShutdown))
      {
        // This section is written by SmartXReport with no section header added here.
        var startUpShutDownReport = new SmartXReport(Method.Method, Settings);
        startUpShutDownReport.WriteReport(target.CreateSubtargetNoIndent());
      }

      if (Settings.Components.HasFlag(InstrumentMethodReportComponents.OtherDataBlocks))
      {
        // Only data blocks that implement IFormattableMethodDataBlock are reported, in MethodData
        // order; others are skipped silently. Each block writes its own section header in
        // MethodDataBlockTextReport. The Select is lazy, so each report is created just before it
        // writes.
        var dataBlocks = Method.Method.MethodData.OfType<IFormattableMethodDataBlock>();
        var methodDataBlockReports = dataBlocks.Select(bl => new MethodDataBlockTextReport(bl));
        foreach (var methodDataBlockReport in methodDataBlockReports)
        {
          methodDataBlockReport.WriteReport(target.CreateSubtargetNoIndent());
        }
      }
    }
  }
}
