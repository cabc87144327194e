namespace Mivotor.Chromeleon.Instruments.Server
{
    using System.Collections.Generic;
    using System.Linq;
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;

    /// <summary>
    /// Runs the system suitability tests of a finished injection's processing method during the queue's run
    /// (intelligent run control): each result goes to the queue's audit trail, and a failed test whose run-control
    /// step pauses or aborts the queue asks for the queue to pause after the injection.
    /// </summary>
    internal class TestRunnerIRC
    {
        private readonly IFormulaEvaluator m_Evaluator;
        private readonly IInjection m_Injection;
        private readonly InstrumentServerQueue m_Queue;

        public TestRunnerIRC(IFormulaEvaluator evaluator, IInjection injection, InstrumentServerQueue queue)
        {
            m_Evaluator = evaluator;
            m_Injection = injection;
            m_Queue = queue;
        }

        /// <summary>Whether a failed test asks the queue to pause (or stop) after the injection.</summary>
        public bool PauseRequested { get; private set; }

        /// <summary>Whether a test's actions changed the sequence, so that the queue reloads it.</summary>
        public bool UpdateRequested { get; private set; }

        public void RunAllTests()
        {
            IProcessingMethod method = m_Injection.ProcessingMethod;
            if (method == null || method.SystemSuitabilityTests == null)
                return;
            List<ISystemSuitabilityTest> tests = method.SystemSuitabilityTests.Cast<ISystemSuitabilityTest>().ToList();
            if (tests.Count == 0)
                return;
            var runner = new TestRunner(m_Evaluator, tests);
            foreach (TestCaseResult result in runner.EnumerateResults(m_Injection))
            {
                if (!result.Outcome.IsExecuted)
                    continue;
                bool failed = result.Outcome == Outcome.Failed;
                m_Queue.LogAuditTrailMessage(result.Test.Name + ": " + result.GetMessage(), failed ? AuditLevel.Warning : AuditLevel.Information);
                var test = result.Test as Data.SystemSuitabilityTest;
                if (failed && test != null && test.IRCStep != null &&
                    (test.IRCStep.ErrorActionFail == IRCErrorActionType.PauseQueue || test.IRCStep.ErrorActionFail == IRCErrorActionType.AbortQueue))
                {
                    PauseRequested = true;
                }
            }
        }
    }
}
