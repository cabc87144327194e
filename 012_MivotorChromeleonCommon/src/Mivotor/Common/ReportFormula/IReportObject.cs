namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// An object that report formulas are evaluated against.
    /// </summary>
    public interface IReportObject
    {
    }
}
