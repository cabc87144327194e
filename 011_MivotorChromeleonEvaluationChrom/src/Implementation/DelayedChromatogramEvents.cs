/*
 * Defers chromatogram change events on the current thread: while the outermost instance is alive,
 * chromatogram event sources register with it and record which processing methods and sequences
 * were already visited, and disposing it raises the pending events in registration order. The
 * constructor also opens an evaluation cache scope for the duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using log4net;
using Mivotor.Common.Utilities.Memoization;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
    internal class DelayedChromatogramEvents : IDisposable
    {
        public DelayedChromatogramEvents()
        {
            // Only the first instance on a thread becomes current; a nested instance leaves its
            // fields null, so its Dispose does nothing.
            if (s_Current == null)
            {
                m_ChromatogramsToIndex = new Dictionary<ChromatogramEvents, int>();
                m_VisitedProcessingMethods = new HashSet<IProcessingMethod>();
                m_VisitedSequences = new HashSet<ISequence>();
                // When the current cache is a NullEvaluationCache, an in-memory cache is used
                // instead, so results are cached while events are delayed.
                m_EvaluationCacheScope = new EvaluationCacheScope(
                            EvaluationCache.Current is NullEvaluationCache
                                ? new InMemoryEvaluationCache()
                                : EvaluationCache.Current);
                s_Current = this;
            }
        }

        public static bool IsDelaying
        {
            get { return s_Current != null; }
        }

        public static void Register(ChromatogramEvents chromatogram)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");

            if (!IsDelaying)
                throw new InvalidOperationException("");

            // Registering again overwrites the index with a higher count, so the chromatogram
            // fires at its latest position; e.g. A gets 0, B gets 1, A again gets 2, giving B then
            // A.
            s_Current.m_ChromatogramsToIndex[chromatogram] = s_Current.m_RegistrationCount++;
        }

        public void Dispose()
        {
            // The cache scope is ended before any pending event is raised.
            if(m_EvaluationCacheScope != null)
                ((IDisposable)m_EvaluationCacheScope).Dispose();

            if (s_Current == this)
            {
                var chro = m_ChromatogramsToIndex
                    .OrderBy(kvp => kvp.Value);

                try
                {
                    foreach (var entry in chro)
                        entry.Key.RaisePendingChangedEventsImmediately();
                }
                finally
                {
                    // Cleared in finally so that a throwing handler still leaves the thread free
                    // for a new outermost scope.
                    s_Current = null;
                }
            }
        }

        internal static bool IsVisited(IProcessingMethod method)
        {
            // With no active scope nothing counts as visited.
            return s_Current != null
                && method != null
                && s_Current.m_VisitedProcessingMethods.Contains(method);
        }

        internal static void MarkVisited(IProcessingMethod method)
        {
            if (s_Current != null && method != null)
            {
                s_Current.m_VisitedProcessingMethods.Add(method);
            }
        }

        internal static bool IsVisited(ISequence sequence)
        {
            return s_Current != null
                && sequence != null
                && s_Current.m_VisitedSequences.Contains(sequence);
        }

        internal static void MarkVisited(ISequence sequence)
        {
            if (s_Current != null && sequence != null)
            {
                s_Current.m_VisitedSequences.Add(sequence);
            }
        }

        /// <summary>
        /// Each thread has its own current scope.
        /// </summary>
        [ThreadStatic]
        private static DelayedChromatogramEvents s_Current;

        private int m_RegistrationCount;
        private readonly Dictionary<ChromatogramEvents, int> m_ChromatogramsToIndex;
        private readonly HashSet<IProcessingMethod> m_VisitedProcessingMethods;
        private readonly HashSet<ISequence> m_VisitedSequences;
        private readonly EvaluationCacheScope m_EvaluationCacheScope;
    }
}
