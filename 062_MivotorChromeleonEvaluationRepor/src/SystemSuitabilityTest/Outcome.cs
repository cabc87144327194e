using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// The outcome of a test case for one injection (and peak). The name is the text reports show.
    /// Outcomes are ordered by how bad they are: not executed, passed, incomputable taken as passed,
    /// failed, incomputable taken as failed.
    /// </summary>
    public sealed class Outcome
    {
        public static readonly Outcome NotExecuted = new Outcome("NotExecuted", false, 0);
        public static readonly Outcome Passed = new Outcome("Passed", true, 1);
        public static readonly Outcome Failed = new Outcome("Failed", true, 3);

        private static readonly Outcome s_IncomputablePassed = new Outcome("Incomputable", true, 2);
        private static readonly Outcome s_IncomputableFailed = new Outcome("Incomputable", true, 4);

        private readonly string m_Name;

        private Outcome(string name, bool isExecuted, int severity)
        {
            m_Name = name;
            IsExecuted = isExecuted;
            Severity = severity;
        }

        /// <summary>
        /// The outcome of a test whose values cannot be computed, taken as passed or failed as the test says.
        /// </summary>
        public static Outcome Incomputable(IncomputableInterpretation interpretation)
        {
            return interpretation == IncomputableInterpretation.Passed ? s_IncomputablePassed : s_IncomputableFailed;
        }

        public bool IsExecuted { get; }

        public bool IsIncomputable => this == s_IncomputablePassed || this == s_IncomputableFailed;

        internal int Severity { get; }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
