/*
 * Writes five property lines describing an instrument method, in fixed order: name, comment, run
 * time, instrument with server, and description. The comment caption is paired with Method.Title,
 * and the description with the method's Comment.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  class OverviewReport : ITextReport
  {
    public OverviewReport(IInstrumentMethod method,
                          InstrumentMethodTextReportSettings settings)
    {
      Method = method;
      Settings = settings;
    }

    public IInstrumentMethod Method { get; private set; }

    public InstrumentMethodTextReportSettings Settings { get; private set; }

    public void WriteReport(TextReportTarget target)
    {
      target.WritePropertyLine(Resources.InstrumentMethodOverviewName, Method.Name);
      target.WritePropertyLine(Resources.InstrumentMethodOverviewComment, Method.Title);

      IMethodRuntimeInfo runTimeInfo = Method.Method.GetRunTimeInfo();
      // Run time is the span of the method's time table range in minutes. For example, a 90-second
      // span gives 1.5 and is written with three decimals as "1.500 [min]", using the target's
      // number format.
      double runTime = runTimeInfo.TimeTableRange.GetSpan().TotalMinutes;
      target.WritePropertyLine(Resources.InstrumentMethodOverviewRunTime, string.Format(target.Settings.NumberFormat, "{0:N3} [min]", runTime));
      // The instrument line is built from a resource format string that receives the instrument
      // first and the server second.
      target.WritePropertyLine(Resources.InstrumentMethodOverviewInstrument, string.Format(Resources.InstrumentMethodOverviewInstrumentFormat, Method.Instrument, Method.Server));
      target.WritePropertyLine(Resources.InstrumentMethodOverviewDescription, Method.Method.Comment);
    }
  }
}
