// Work in progress: types that 062 names and no part declares, declared here only in the shape 062's
// declarations need so that its method bodies can be compiled and counted. Each one leaves this file when it
// is written for real in the part (or new part) whose namespace it continues:
// - Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest: the suitability test runner (also named by 031, 052);
// - Mivotor.Chromeleon.Evaluation.Spectrum (092): spectrum evaluators, the UV spectrum filter, the collection of library search hits, purity;
// - Mivotor.Common.LogicUtil.TrayLayout: the tray description of the fraction collector (also 034, 038, 039);
// - Mivotor.Chromeleon.Evaluation.Spectrum.Ms.Adducts (092): the known MS adducts;
// - Brimerel.Chromeleon.Peptide: peptide sequences and their formulas;
// - BrimerelFisher.CommonCore.Element.Simulation: the MS vendor's mass simulation (a stand-in);
// - 062's own ReportValueList category (count, minimum, maximum, average, sum, ranges, deviations of a list).
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    public interface IFormulaEvaluator
    {
    }

    public class TestCaseRunner
    {
    }

    public class TestCaseResult
    {
    }

    public enum Outcome
    {
    }
}

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    public interface ISpectrumEvaluator
    {
    }

    public class SpectrumFilter : ISpectrumFilter
    {
    }

    public class SearchHitCollection : Collection<SearchHit>
    {
    }

    public class PeakPurityResults
    {
    }
}

namespace Mivotor.Common.LogicUtil.TrayLayout
{
    public class RackDescription
    {
    }
}

namespace Mivotor.Chromeleon.Evaluation.Spectrum.Ms.Adducts
{
    public static class AdductHelper
    {
    }
}

namespace Brimerel.Chromeleon.Peptide
{
    public static class PeptideHelper
    {
    }
}

namespace BrimerelFisher.CommonCore.Element.Simulation
{
    public class MassSimulator
    {
    }

    public enum Concentration
    {
        One,
        Low,
        High,
        HundredPercent
    }
}

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList
{
    public class ReportValueListReportObject
    {
    }

    public class ReportValueListReportCategory
    {
    }
}
