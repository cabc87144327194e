// Written from the callers in 034 (the eWorkflow editor's general page tests a new custom formula in this context).
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>What a <see cref="CustomFormulaReportContext"/> is made of: the source whose custom formulas it offers.</summary>
    public class CustomFormulaReportContextInitializer
    {
        public ICustomFormulaSource CustomFormulaSource { get; set; }
    }
}
