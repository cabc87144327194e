using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// What a test case needs of the data: a channel where its test or reference value formulas need one,
    /// a peak where they need a peak (and then a channel too).
    /// </summary>
    public class TestCaseEvaluationData
    {
        public TestCaseEvaluationData(IFormulaEvaluator evaluator, ISystemSuitabilityTest test)
        {
            Test = test;
            ITestCondition condition = test.Condition;
            IFormulaString[] formulas = condition == null
                ? new IFormulaString[0]
                : new[] { condition.TestValueFormula, condition.CompareValueFormula1, condition.CompareValueFormula2 };
            foreach (IFormulaString formula in formulas)
            {
                if (formula == null || string.IsNullOrEmpty(formula.CultureInvariantFormula))
                    continue;
                var reportFormula = formula.ToReportFormula();
                RequiresPeak |= evaluator.RequiresPeak(reportFormula);
                RequiresChannel |= evaluator.RequiresChannel(reportFormula);
            }
            RequiresChannel |= RequiresPeak;
        }

        public ISystemSuitabilityTest Test { get; }

        public bool RequiresChannel { get; }

        public bool RequiresPeak { get; }
    }
}
