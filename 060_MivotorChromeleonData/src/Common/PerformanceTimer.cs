/*
 * Times the scope between construction and Dispose and writes the elapsed time at info level. When
 * an enclosing timer has debug logging on, nested timings also roll up into that timer. A
 * per-thread stack holds the active timers. The constructor pushes a timer only when it is timed,
 * and Dispose pops it and merges its own value and its accumulated descendant values into the new
 * top. Timers on one thread should be disposed in reverse order of creation, as nested using
 * blocks do. Descendant values are keyed by logger name plus category, so repeated nested timers
 * with the same key add up their counts and durations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using log4net;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// IMPORTANT: If you change or remove public members you must modify the 
    /// TrafficView performance analysis tool accordingly, to avoid runtime exceptions!
    /// </summary>
    public class PerformanceTimer : IDisposable
    {
        /// <summary>
        /// The stack is per thread, so nesting is tracked only among timers created on the same
        /// thread.
        /// </summary>
        [ThreadStatic]
        private static Stack<PerformanceTimer> s_Ancestors;

        public PerformanceTimer(string category, string instance)
            : this(category, instance, null)
        {
        }

        public PerformanceTimer(string category, string instance, ILog log)
            : this(category, 0, instance, log)
        {
        }

        public PerformanceTimer(string category, int count, string instance, ILog log)
        {
            if (category == null) throw new ArgumentNullException("category");
            if (instance == null) throw new ArgumentNullException("instance");

            // A ThreadStatic field starts null on every thread, so each thread creates its own
            // stack when it builds its first timer.
            if (s_Ancestors == null)
            {
                s_Ancestors = new Stack<PerformanceTimer>();
            }

            if (Ancestors.Count > 0)
            {
                PerformanceTimer parent = Ancestors.Peek();
                // Debug interest is inherited, so a timer under any debug-enabled ancestor is
                // timed and pushed even if its own log is null or below info level. Its time then
                // reaches that ancestor.
                IsAncestorsDebugEnabled = parent.IsAncestorsDebugEnabled || (parent.Log != null && parent.Log.IsDebugEnabled);
            }
            else
            {
                IsAncestorsDebugEnabled = false;
            }

            Category = category;
            Count = count;
            Instance = instance;
            Log = log;
            DescendantValues = new Dictionary<string, TimerValue>();
            // Only timers that are info-logged or under a debug ancestor get a stopwatch and are
            // pushed. Dispose tests the same condition before stopping and popping.
            if ((Log != null && Log.IsInfoEnabled) || IsAncestorsDebugEnabled)
            {
                Ancestors.Push(this);
                Stopwatch = Stopwatch.StartNew();
            }
        }

        #region Properties

        public string Category { get; private set; }

        public string Instance { get; private set; }

        public int Count { get; private set; }

        public TimeSpan Value
        {
            get { return Stopwatch.Elapsed; }
        }

        private IDictionary<string, TimerValue> DescendantValues { get; set; }

        private bool IsAncestorsDebugEnabled { get; set; }

        #endregion

        /// <summary>
        /// Matching keys add count and duration into the existing entry, and unseen keys are
        /// inserted as new entries.
        /// </summary>
        internal void SumUpDescendantValues(PerformanceTimer descendant)
        {
            TimerValue timerValue;
            foreach (var descendantValue in GetAllDescendantValues(descendant))
            {
                if (DescendantValues.TryGetValue(descendantValue.Key, out timerValue))
                {
                    timerValue.Count += descendantValue.Value.Count;
                    timerValue.Duration += descendantValue.Value.Duration;
                }
                else
                {
                    DescendantValues.Add(descendantValue.Key, descendantValue.Value);
                }
            }
        }

        private static Stack<PerformanceTimer> Ancestors
        {
            get { return s_Ancestors; }
        }

        private IEnumerable<KeyValuePair<string, TimerValue>> GetAllDescendantValues(PerformanceTimer descendant)
        {
            // For example, logger "Data.Common.Foo" with category "Read" gives the key
            // "Data.Common.Foo.Read". Without a log, the key is just the category.
            string callPath = string.Empty;
            if (descendant.Log != null)
            {
                callPath = descendant.Log.Logger.Name + ".";
            }

            yield return new KeyValuePair<string, TimerValue>(callPath + descendant.Category, new TimerValue {Count = descendant.Count, Duration = descendant.Value});

            foreach (var directDescendant in descendant.DescendantValues)
            {
                yield return new KeyValuePair<string, TimerValue>(directDescendant.Key, directDescendant.Value);
            }
        }

        private Stopwatch Stopwatch { get; set; }

        internal ILog Log { get; private set; }

        public void Dispose()
        {
            if ((Log != null && Log.IsInfoEnabled) || IsAncestorsDebugEnabled)
            {
                Stopwatch.Stop();
                if (Log != null)
                {
                    if (Count > 0)
                    {
                        Log.InfoFormat("[{0}] {1}[{3}]={2}", Instance, Category, Value, Count);
                    }
                    else
                    {
                        Log.InfoFormat("[{0}] {1}={2}", Instance, Category, Value);
                    }

                    if (Log.IsDebugEnabled)
                    {
                        // Leading name segments shared with this logger are blanked to shorten the
                        // output. With logger "Data.Common.Foo" and key "Data.Common.Bar.Read",
                        // the segments become "", "", "Bar", "Read", which join as "..Bar.Read".
                        string[] myName = Log.Logger.Name.Split('.');
                        foreach (var descendantValue in DescendantValues)
                        {
                            string[] descendantName = descendantValue.Key.Split('.');
                            int i = 0;
                            while (i < myName.Length && i < descendantName.Length && myName[i] == descendantName[i])
                            {
                                descendantName[i++] = string.Empty;
                            }
                            string displayName = string.Join(".", descendantName);

                            if (descendantValue.Value.Count != 0)
                            {
                                Log.DebugFormat("[{0}] {1}[{3}]={2}", Instance, displayName, descendantValue.Value.Duration, descendantValue.Value.Count);
                            }
                            else
                            {
                                Log.DebugFormat("[{0}] {1}={2}", Instance, displayName, descendantValue.Value.Duration);
                            }

                        }
                    }
                }

                // The timer pops only when it is on top, so an out-of-order dispose leaves other
                // timers on the stack.
                if (Ancestors.Peek() == this)
                {
                    Ancestors.Pop();
                }
                // After the pop, the new top is the enclosing timer, which absorbs this timer's
                // time and all its descendant totals. Totals therefore move up one level per
                // dispose.
                if (Ancestors.Count > 0 && IsAncestorsDebugEnabled)
                {
                    Ancestors.Peek().SumUpDescendantValues(this);
                }
            }
        }

        #region TimerValue

        private class TimerValue
        {
            public TimeSpan Duration { get; set; }

            public int Count { get; set; }
        }

        #endregion
    }
}
