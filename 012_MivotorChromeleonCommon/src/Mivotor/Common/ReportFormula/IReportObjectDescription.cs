namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Describes a report object (020 names it in its messages).
    /// </summary>
    public interface IReportObjectDescription
    {
        /// <summary>
        /// The name of the object, e.g. the sequence a context stands for.
        /// </summary>
        string ObjectName { get; }
    }
}
