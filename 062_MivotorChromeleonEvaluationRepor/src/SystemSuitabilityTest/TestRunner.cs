using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// Runs all system suitability tests of a processing method for injections.
    /// </summary>
    public class TestRunner
    {
        private readonly List<TestCaseRunner> m_Runners;

        public TestRunner(IFormulaEvaluator evaluator, IEnumerable<ISystemSuitabilityTest> tests)
        {
            m_Runners = tests == null
                ? new List<TestCaseRunner>()
                : tests.Select(test => new TestCaseRunner(evaluator, test)).ToList();
        }

        /// <summary>
        /// The results of every test for the injection, test by test.
        /// </summary>
        public IEnumerable<TestCaseResult> EnumerateResults(IInjection injection)
        {
            return m_Runners.SelectMany(runner => runner.EnumerateResults(injection, false));
        }
    }
}
