using System;
using System.Collections.Generic;
using System.Diagnostics;
using log4net;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// This class is an abstract base class of <see cref="StatementCounter"/>.
    /// A counter instance is intended to be used within a using statement.
    /// When it gets disposed, a performance message is written into the log.
    /// If enabled, performance data of child counters are split and shown separately.
    /// </summary>
    /// <typeparam name="T">Counter type.</typeparam>
    public abstract class PerformanceCounter<T> : IDisposable
    {
        /// <summary>
        /// Value of this counter.
        /// </summary>
        public abstract T Value { get; }

        /// <summary>
        /// Sum up two counter values. This is called during child counter value consolidation.
        /// </summary>
        /// <param name="value1">Counter value.</param>
        /// <param name="value2">Counter value.</param>
        /// <returns>Sum of two counter values.</returns>
        protected abstract T SumValues(T value1, T value2);

        /// <summary>
        /// Format performance log data.
        /// </summary>
        /// <param name="instance">Instance name of this counter.</param>
        /// <param name="category">Category of this counter.</param>
        /// <param name="value">Counter value.</param>
        /// <param name="count">Executed command count.</param>
        /// <returns>Log message template and data formatted with the template.</returns>
        protected abstract Tuple<string, object[]> FormatLog(string instance, string category, T value, int count = 0);

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="category">Category of this counter.</param>
        /// <param name="count">Number of commands associated to the category.</param>
        /// <param name="instance">Instance of this counter.</param>
        /// <param name="log">Logger to be used for the performance message.</param>
        /// <exception cref="ArgumentNullException">If category, instance or log is null-ref.</exception>
        protected PerformanceCounter(string category, int count, string instance, ILog log)
        {
            if (category == null)
            {
                throw new ArgumentNullException(nameof(category));
            }
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
            // The new counter becomes the current one for this thread and remembers the one it
            // replaces, so counters nest in the order they are created within a using block.
            m_Previous = s_Current;
            s_Current = this;
            if (Previous != null)
            {
                // Descendant values are collected only if some ancestor logs at debug level,
                // because only such an ancestor prints the split per-category lines.
                IsAncestorsDebugEnabled = Previous.IsAncestorsDebugEnabled || Previous.Log.IsDebugEnabled;
            }
            else
            {
                IsAncestorsDebugEnabled = false;
            }
            Category = category;
            Count = count;
            Instance = instance;
            Log = log;
            // Keys are the logger name and category joined with a dot, so equal categories from
            // different loggers stay apart.
            DescendantValues = new Dictionary<string, PerformanceValue>();
        }

        /// <summary>
        /// Category of this counter.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Instance name of this counter.
        /// </summary>
        public string Instance { get; private set; }

        /// <summary>
        /// Command count of this counter.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// true means this counter has already been disposed.
        /// </summary>
        protected bool Disposed { get; private set; }

        /// <summary>
        /// Flattened descendant counter values.
        /// </summary>
        private IDictionary<string, PerformanceValue> DescendantValues { get; set; }

        /// <summary>
        /// true means this counter needs to have its counter value consolidated into its ancestor counters.
        /// </summary>
        protected bool IsAncestorsDebugEnabled { get; set; }

        /// <summary>
        /// Consolidate the descendants performance data.
        /// </summary>
        /// <param name="descendant">Descendant of this counter.</param>
        protected virtual void SumUpDescendantValues(PerformanceCounter<T> descendant)
        {
            // Entries with the same qualified key are merged by adding both count and value; new
            // keys take the descendant's PerformanceValue object itself.
            foreach (var value in GetAllDescendantValues(descendant))
            {
                PerformanceValue acc;
                if (DescendantValues.TryGetValue(value.Key, out acc))
                {
                    acc.Count += value.Value.Count;
                    acc.Value = SumValues(acc.Value, value.Value.Value);
                }
                else
                {
                    // The stored object is the one yielded by the descendant; later merges into
                    // this key change that same object.
                    DescendantValues.Add(value.Key, value.Value);
                }
            }
        }

        /// <summary>
        /// Get current counter.
        /// </summary>
        protected static PerformanceCounter<T> Current { get { return s_Current; } }

        /// <summary>
        /// Get directly preceding counter.
        /// </summary>
        protected PerformanceCounter<T> Previous { get { return m_Previous; } }

        /// <summary>
        /// Get flattened descendant counter values.
        /// </summary>
        /// <param name="descendant">Descendant of this counter.</param>
        /// <returns>Counter values flattened and annotated with instance/category qualified names.</returns>
        protected IEnumerable<KeyValuePair<string, PerformanceValue>> GetAllDescendantValues(PerformanceCounter<T> descendant)
        {
            // The prefix is the descendant's logger name, for example "A.B.", giving keys such as
            // "A.B.Query".
            var prefix = descendant.Log.Logger.Name + ".";
            // Count and value of the descendant.
            yield return new KeyValuePair<string, PerformanceValue>(
                prefix + descendant.Category,
                new PerformanceValue
                    {
                        Count = descendant.Count,
                        Value = descendant.Value
                    });
            // Count and value of all the descendants of the descendant.
            foreach (var value in descendant.DescendantValues)
            {
                // Values already gathered by the descendant from its own children are passed up
                // unchanged, so a whole subtree ends up flattened into one ancestor.
                yield return value;
            }
        }

        /// <summary>
        /// Logger to be used for performance messages.
        /// </summary>
        protected ILog Log { get; private set; }

        /// <summary>
        /// Write a performance message into the log.
        /// Also consolidate descendant Performance value.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Write a performance message into the log.
        /// Also consolidate descendant Performance value.
        /// </summary>
        /// <param name="disposing">true if called from Dispose().</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!Disposed)
                {
                    // Logging also runs when only an ancestor has debug enabled, because this
                    // branch is the only place values are handed to Previous.
                    if (Log.IsInfoEnabled || IsAncestorsDebugEnabled)
                    {
                        // Format performance message.
                        var formatted = FormatLog(Instance, Category, Value, Count);
                        Log.InfoFormat(formatted.Item1, formatted.Item2);
                        // Split descendant counter values, shown with trimmed qualified names.
                        if (Log.IsDebugEnabled)
                        {
                            // Leading name segments shared by this logger and the key are blanked.
                            // With logger "A.B" and key "A.B.C.Query" the parts become "", "",
                            // "C", "Query", which join to "..C.Query".
                            var loggerParts = Log.Logger.Name.Split('.');
                            foreach (var pair in DescendantValues)
                            {
                                var categoryParts = pair.Key.Split('.');
                                // Trim longest common prefix.
                                var i = 0;
                                while (
                                    (i < loggerParts.Length) &&
                                    (i < categoryParts.Length) &&
                                    (loggerParts[i] == categoryParts[i]))
                                {
                                    categoryParts[i++] = string.Empty;
                                }
                                var instance = string.Join(".", categoryParts);
                                formatted = FormatLog(Instance, instance, pair.Value.Value, pair.Value.Count);
                                Log.DebugFormat(formatted.Item1, formatted.Item2);
                            }
                        }
                        // Consolidate counter values into the previous counter if ancestor debug is enabled.
                        if ((Previous != null) && IsAncestorsDebugEnabled)
                        {
                            // Consolidation happens after this counter has printed its own lines,
                            // so the parent receives both this counter's value and its flattened
                            // descendants.
                            Previous.SumUpDescendantValues(this);
                        }
                    }
                    // Restore current counter.
                    if (Current == this)
                    {
                        // When counters are disposed out of order, this walks past ancestors that
                        // are already disposed so the current counter is never a disposed one.
                        var previous = Previous;
                        // The loop body is empty on purpose; all the work is in the for header.
                        for (; previous != null && previous.Disposed; previous = previous.Previous) { }
                        s_Current = previous;
                    }
                }
            }
            // This is set even when disposing is false, so a later Dispose(true) neither logs nor
            // restores the current counter.
            Disposed = true;
        }

        /// <summary>
        /// Represents an accumulation of counter count/value for a category.
        /// </summary>
        protected class PerformanceValue
        {
            /// <summary>
            /// Counter value.
            /// </summary>
            public T Value { get; set; }

            /// <summary>
            /// Accumulated counter count for the category.
            /// </summary>
            public int Count { get; set; }
        }
        
        /// <summary>
        /// Current performance counter.
        /// </summary>
        [ThreadStatic]
        private static PerformanceCounter<T> s_Current;

        /// <summary>
        /// Parent (previous) performance counter.
        /// </summary>
        private readonly PerformanceCounter<T> m_Previous;
    }
}
