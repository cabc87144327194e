/*
 * Reloads injections in the background after a delay. Reload queues an injection by URL and starts
 * a WinForms timer; each tick picks up to s_WorkCount queued items whose backoff has elapsed, asks
 * the item cache which of them or their children changed externally, and reloads those injections.
 * After each tick the work list is pruned, and the timer is restarted or torn down depending on
 * whether work remains. Everything runs on the timer's thread, so the work list needs no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    internal class LazyInjectionReloader
    {
        static readonly int s_WorkInterval = 1000; // ms
        static readonly int s_WorkCount = 5;       // <s_WorkCount> URIs per interval
        static readonly int s_MaxReloadAttempts = 20;

        /// <summary>
        /// One entry per URI under UriHelper.UriComparer, so queuing the same injection again
        /// replaces its entry.
        /// </summary>
        readonly Dictionary<Uri, WorkItem> m_WorkList = new Dictionary<Uri, WorkItem>(UriHelper.UriComparer);
        Timer m_ReloadTimer;

        /// <summary>
        /// Add <paramref name="injection"/> to our queue for a background-reload.
        /// Then, it will be a reloaded several thousands milliseconds later. This is our lazy part.
        /// If the injection was already queued for a reload, it is added again to the queue.
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="reloadedCallback">This delegate is called after the action has been executed
        /// (i.e. after the reload aws attempted); the given value is the injection that appears to be
        /// reloaded. If the delegate returns true, the item is remove from the work list.</param>
        public void Reload(IInjection injection, Func<IInjection, bool> reloadedCallback)
        {
            // The replacing WorkItem starts with zero attempts, so the retry count and backoff
            // begin again.
            m_WorkList[injection.Url] = new WorkItem(reloadedCallback);
            StartReloadTimer();
        }

        void OnReload(object sender, EventArgs e)
        {
            // Stopped during the work so a slow pass cannot overlap the next tick; the finally
            // block starts it again.
            PauseReloadTimer();

            // Without a current cache nothing can be looked up, so all queued work is dropped.
            if (ItemCache.Current == null)
            {
                StopReloadTimer();
                m_WorkList.Clear();
                return;
            }

            try
            {
                var changedItems = GetChangedDataItems();
                if (changedItems != null && changedItems.Any())
                {
                    // An injection counts as changed if it changed itself or if one of its
                    // children did.
                    var changedInjections = changedItems.OfType<IInjection>().Union(changedItems.Select(item => item.Parent).OfType<IInjection>());
                    foreach (var injection in changedInjections)
                    {
                        if (m_WorkList.TryGetValue(injection.Url, out var work))
                        {
                            bool isDone;
                            try
                            {
                                // Recursive reload is chosen when a changed child belongs to this
                                // injection; if only the injection itself changed, None is used.
                                isDone = work.Reload(injection, changedItems.Any(item => item.Parent == injection) ? ItemReloadOptions.Recursive : ItemReloadOptions.None);
                            }
                            catch
                            {
                                // A failing reload or callback removes the item instead of
                                // retrying it.
                                isDone = true;
                            }

                            if (isDone)
                                m_WorkList.Remove(injection.Url);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs even after an exception, so expired or finished items are still dropped and
                // the timer is still rescheduled.
                CleanUpWorkList();

                if (m_WorkList.Count == 0)
                    StopReloadTimer();
                else
                    StartReloadTimer();
            }
        }

        private IEnumerable<IDataItem> GetChangedDataItems()
        {
            try
            {
                var results = new List<IDataItem>();

                // Only items whose backoff has elapsed are taken, at most s_WorkCount (5) per
                // tick.
                var workList = m_WorkList.Where(item => item.Value.ReloadReady).Take<KeyValuePair<Uri, WorkItem>>(s_WorkCount);
                foreach (var workItem in workList)
                {
                    // Counting the attempt before the lookup also stamps the time, so the item is
                    // skipped until its next backoff has passed even if it is no longer cached.
                    workItem.Value.ReloadAttempts++;

                    IInjection injection;
                    if (ItemCache.TryGetItem(workItem.Key, out injection))
                    {
                        results.Add(injection);
                        results.AddRange(injection.Children);
                    }
                }

                // A failure here returns null, which OnReload treats as no changes.
                return results.HaveChangedExternally();
            }
            catch
            {
            }

            return null;
        }

        private void CleanUpWorkList()
        {
            foreach (var item in m_WorkList.ToList())
            {
                if (item.Value.IsCompleted(item.Key))
                    m_WorkList.Remove(item.Key);
            }
        }

        void StartReloadTimer()
        {
            if (m_ReloadTimer == null)
            {
                m_ReloadTimer = new Timer();
                m_ReloadTimer.Tick += OnReload;
                m_ReloadTimer.Interval = s_WorkInterval;
            }

            m_ReloadTimer.Start();
        }

        void PauseReloadTimer()
        {
            if (m_ReloadTimer != null)
            {
                m_ReloadTimer.Stop();
            }
        }

        void StopReloadTimer()
        {
            if (m_ReloadTimer != null)
            {
                m_ReloadTimer.Stop();
                m_ReloadTimer.Tick -= OnReload;
                m_ReloadTimer.Dispose();
                m_ReloadTimer = null;
            }
        }

        class WorkItem
        {
            private readonly Func<IInjection, bool> m_ReloadedCallback;
            private int m_ReloadAttempts;
            private int m_LastReloadAttemptTick;

            /// <summary>
            /// Backoff grows with each attempt: after 2 attempts the item waits 3000 ms, so with
            /// the 1000 ms tick it is skipped for about three ticks.
            /// </summary>
            public bool ReloadReady => System.Environment.TickCount - m_LastReloadAttemptTick >= (int)TimeSpan.FromSeconds(m_ReloadAttempts + 1).TotalMilliseconds;

            public int ReloadAttempts
            {
                get => m_ReloadAttempts;
                set
                {
                    if (value != m_ReloadAttempts)
                    {
                        m_ReloadAttempts = value;
                        // The time is stamped only when the count changes, and the increment in
                        // GetChangedDataItems always changes it.
                        m_LastReloadAttemptTick = System.Environment.TickCount;
                    }
                }
            }

            public WorkItem(Func<IInjection, bool> reloadedCallback)
            {
                m_ReloadedCallback = reloadedCallback;
            }

            public bool Reload(IInjection injection, ItemReloadOptions options)
            {
                injection.Reload(options);
                return m_ReloadedCallback.Invoke(injection);
            }

            public bool IsCompleted(Uri injectionUri)
            {
                // An injection that is no longer in the cache counts as finished.
                if (!ItemCache.TryGetItem(injectionUri, out IInjection injection))
                    return true;

                return IsCompleted(injection);
            }

            public bool IsCompleted(IInjection injection)
            {
                // Finished after more than s_MaxReloadAttempts attempts, or when the callback
                // accepts the injection. Cleanup calls this on every tick, so the callback runs
                // for each queued item even when nothing was reloaded.
                return ReloadAttempts > s_MaxReloadAttempts || m_ReloadedCallback.Invoke(injection);
            }
        }
    }
}
