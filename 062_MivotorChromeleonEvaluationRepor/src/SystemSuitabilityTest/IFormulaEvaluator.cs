using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// Evaluates the formulas of a system suitability test against report objects of the injections,
    /// chromatograms and peaks it looks at.
    /// </summary>
    public interface IFormulaEvaluator
    {
        IReportObject CreateContext(IInjection injection);

        IReportObject CreateContext(IPeak peak);

        IReportObject CreateContext(IChromatogram chromatogram);

        ReportValue EvaluateForInjection(IInjection injection, string invariantFormula);

        ReportValue EvaluateForInjection(IInjection injection, IInterpretedFormulaString formula,
            ReportValue.ValueType expectedValueType);

        ReportValue EvaluateForInjection(IInjection injection, IFormulaString formula);

        ReportValue Evaluate(IReportObject context, IFormulaString formulaString);

        ReportValue Evaluate(IReportObject context, ReportFormula formula);

        bool RequiresChannel(ReportFormula formula);

        bool RequiresPeak(ReportFormula formula);
    }
}
