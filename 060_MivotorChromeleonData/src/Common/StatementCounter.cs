using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Performance counter that keeps track of number of SELECT/EXECUTE commands executed in the context.
    /// </summary>
    public class StatementCounter : PerformanceCounter<Tuple<int, int>>
    {
        /// <summary>
        /// Value of this counter.
        /// </summary>
        public override Tuple<int, int> Value { get { return m_Value; } }

        /// <summary>
        /// Create a new statement counter.
        /// </summary>
        /// <param name="category">Category of this counter.</param>
        /// <param name="instance">Instance of this counter.</param>
        /// <param name="log">Logger to be used for the performance message.</param>
        public StatementCounter(string category, string instance, log4net.ILog log) :
            this(category, 0, instance, log)
        {
        }

        /// <summary>
        /// Create a new statement counter.
        /// </summary>
        /// <param name="category">Category of this counter.</param>
        /// <param name="count">Number of commands associated to the category.</param>
        /// <param name="instance">Instance of this counter.</param>
        /// <param name="log">Logger to be used for the performance message.</param>
        public StatementCounter(string category, int count, string instance, log4net.ILog log) :
            base(category, count, instance, log)
        {
        }

        /// <summary>
        /// Increment SELECT command count by 1.
        /// No effect if current PerformanceCounter is not a statement counter.
        /// </summary>
        public static void AddSelect()
        {
            // The current counter of this thread may be some other PerformanceCounter kind, or
            // there may be none; in either case the call is ignored.
            var current = Current as StatementCounter;
            if (current != null)
            {
                current.AddSelectCurrent();
            }
        }

        /// <summary>
        /// Increment EXECUTE command count by 1.
        /// No effect if current PerformanceCounter is not a statement counter.
        /// </summary>
        public static void AddExecute()
        {
            var current = Current as StatementCounter;
            if (current != null)
            {
                current.AddExecuteCurrent();
            }
        }

        /// <summary>
        /// Sum up two command count values.
        /// </summary>
        /// <param name="value1">Command count for SELECT and EXECUTE.</param>
        /// <param name="value2">Command count for SELECT and EXECUTE.</param>
        /// <returns>Sum of two command count.</returns>
        protected override Tuple<int, int> SumValues(Tuple<int, int> value1, Tuple<int, int> value2)
        {
            // Item1 holds the SELECT count and Item2 the EXECUTE count. For example (2,1)+(3,0)
            // gives (5,1).
            return new Tuple<int, int>(
                value1.Item1 + value2.Item1,
                value1.Item2 + value2.Item2);
        }

        /// <summary>
        /// Consolidate the descendants performance data and statement counters.
        /// </summary>
        /// <param name="descendant">Descendant of this counter.</param>
        protected override void SumUpDescendantValues(PerformanceCounter<Tuple<int, int>> descendant)
        {
            // The base call first adds the values to the per-category map. This counter's own
            // totals also grow by every descendant value, so the parent's logged total includes
            // its children.
            base.SumUpDescendantValues(descendant);
            foreach (var value in GetAllDescendantValues(descendant))
            {
                // Each descendant value is added once through its flattened entry. Nested values
                // reach this counter only through its direct child, so nothing is counted twice.
                m_Value = SumValues(m_Value, value.Value.Value);
            }
        }

        /// <summary>
        /// Format performance log data.
        /// </summary>
        /// <param name="instance">Instance name of this counter.</param>
        /// <param name="category">Category of this counter.</param>
        /// <param name="value">Counter value.</param>
        /// <param name="count">Executed command count.</param>
        /// <returns>Log message template and data formatted with the template.</returns>
        protected override Tuple<string, object[]> FormatLog(string instance, string category, Tuple<int, int> value, int count = 0)
        {
            // Argument slots are 0 instance, 1 category, 2 total, 3 SELECT count, 4 EXECUTE count,
            // and 5 the command count when one is given.
            var objs = new List<object> { instance, category, value.Item1 + value.Item2, value.Item1, value.Item2 };
            string msg;
            // A count of zero or less leaves out the bracketed count, so a count that was never
            // supplied does not show as "[0]".
            if (count > 0)
            {
                objs.Add(count);
                msg = "[{0}] {1}[{5}]={2} (Select={3}, Execute={4})";
            }
            else
            {
                msg = "[{0}] {1}={2} (Select={3}, Execute={4})";
            }
            return new Tuple<string, object[]>(msg, objs.ToArray());
        }

        /// <summary>
        /// Increment SELECT command count by 1.
        /// </summary>
        protected void AddSelectCurrent()
        {
            // Tuples are immutable, so every increment replaces the whole value.
            m_Value = new Tuple<int, int>(
                m_Value.Item1 + 1,
                m_Value.Item2);
        }

        /// <summary>
        /// Increment EXECUTE command count by 1.
        /// </summary>
        protected void AddExecuteCurrent()
        {
            m_Value = new Tuple<int, int>(
                m_Value.Item1,
                m_Value.Item2 + 1);
        }

        /// <summary>
        /// SELECT/EXECUTE command count.
        /// </summary>
        private Tuple<int, int> m_Value = new Tuple<int, int>(0, 0);
    }
}
