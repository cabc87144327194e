using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// A report context that report formulas of a scheduler task are evaluated against when no
    /// sequence is at hand; <see cref="SequenceReportContext"/> finds its implementation.
    /// </summary>
    public interface ICommonReportContext : IReportObject
    {
    }

    /// <summary>
    /// A report context for one sequence; <see cref="SequenceReportContext"/> finds its
    /// implementation.
    /// </summary>
    public interface ISequenceReportContext : ICommonReportContext
    {
    }
}
