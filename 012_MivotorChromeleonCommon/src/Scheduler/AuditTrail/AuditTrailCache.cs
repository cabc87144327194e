/*
 * Keeps a local copy of audit trail entries fetched through IAdminSchedulerClient for a requested
 * time range. On each Refresh it asks the server only for the parts of the range it has not
 * fetched yet. Two bounds track what is cached: OldestRequest, the earliest From ever sent, and
 * MostRecentEntry, the latest Timestamp received in Add. Refresh compares the new range with them,
 * clears the cache when the range no longer overlaps, builds at most two filters for the missing
 * head and tail, and pages through each filter by chunk identifier. RefreshStarted is raised
 * before any work and RefreshFinished after it, even when the range is rejected or a request
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    /// <summary>
    /// Class is not thread safe. Callers must make sure that
    /// no more that one thread accesses the cache a time.
    /// </summary>
    internal class AuditTrailCache
    {
        #region Constructor

        public AuditTrailCache(IAdminSchedulerClient model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            m_SchedulerClient = model;
            m_AuditTrail = new AuditTrailEntries();
            // These are sentinels: MinValue and MaxValue make any real timestamp newer, and any
            // real From older, on the first comparison.
            MostRecentEntry = DateTimeOffset.MinValue;
            OldestRequest = DateTimeOffset.MaxValue;
        }
        #endregion
        #region Public Functions
        public AuditTrailEntries AuditTrail
        {
            get
            {
                return m_AuditTrail;
            }
        }

        public void Refresh(DateTimeOffset from, DateTimeOffset to)
        {
            try
            {
                lock (m_Sync)
                {
                    RaiseRefreshStartedEvent();
                    if (from >= to)
                    {
                        // invalid range, delete all
                        Clear();
                        return;
                    }

                    // The overlap test works on calendar dates. For example, with requests cached
                    // from day 10 and the newest entry on day 12, a new range from day 8 to day 13
                    // keeps the cache, since day 13 is not before day 10 and day 8 is not after
                    // day 12.
                    if (AuditTrail.Any())
                    {
                        // the currently available entries cover a certain range
                        var sameRange = to.Date >= OldestRequest.Date
                            && from.Date <= MostRecentEntry.Date;

                        if (!sameRange)
                        {
                            // time scope changed, clear all
                            Clear();
                        }
                    }

                    // determine filter to apply (at most two)
                    var filtersToApply = new List<AuditTrailFilter>();

                    if (!AuditTrail.Any())
                    {
                        // no entries at all, request everything
                        filtersToApply.Add(new AuditTrailFilter()
                        {
                            From = from.Date,
                            To = to
                        });
                        // MostRecentEntry is set in Add()
                    }
                    else
                    {
                        // Continuing that example with from at day 8 09:00 and to at day 13 12:00:
                        // OldestRequest's day 10 is after day 8, so the head filter covers day 8
                        // 00:00 up to one tick before day 10 00:00. Day 13 is not before day 12,
                        // so the tail filter starts one tick after the newest entry and ends at
                        // to. The tail is skipped only when to falls on an earlier day than the
                        // newest entry.
                        var requestedAtLeastFrom = OldestRequest.Date <= from.Date;
                        var requestedAtMostTo = (to.Date < MostRecentEntry.Date);


                        // have we requested all days back to 'from'?
                        if (!requestedAtLeastFrom)
                        {
                            filtersToApply.Add(new AuditTrailFilter()
                            {
                                From = from.Date,
                                To = OldestRequest.AddTicks(-1)
                            });
                        }

                        // have we requested all days after MostRecentEntry?
                        if (!requestedAtMostTo)
                        {
                            filtersToApply.Add(new AuditTrailFilter()
                            {
                                From = MostRecentEntry.AddTicks(1),
                                To = to
                            });
                            // MostRecentEntry is set in Add()
                        }
                    }

                    // OldestRequest moves back before each request is sent, so it records what was
                    // asked for even when the server returns nothing. MostRecentEntry only moves
                    // as entries arrive, so an empty answer leaves the cache empty and the next
                    // Refresh asks for the full range again.
                    foreach (var filter in filtersToApply)
                    {
                        if (filter.From < OldestRequest)
                        {
                            OldestRequest = filter.From;
                        }   
                        RequestAuditTrail(filter);
                    }
                }
            }
            finally
            {
                // The finished event is delayed artificially so that listeners
                // do not receive it while further refreshes are about to be raised
                // in a short time frame.
                Thread.Sleep(2000);
                RaiseRefreshFinishedEvent();
            }
        }
        #endregion
        #region Events
        public event EventHandler RefreshStarted
        {
            add
            {
                m_RefreshStartedEventManager.Add(value);
            }
            remove
            {
                m_RefreshStartedEventManager.Remove(value);
            }
        }

        public event EventHandler RefreshFinished
        {
            add
            {
                m_RefreshFinishedEventManager.Add(value);
            }
            remove
            {
                m_RefreshFinishedEventManager.Remove(value);
            }
        }
        #endregion
        #region Private members

        private object m_Sync = new object();
        private readonly EventManager m_RefreshStartedEventManager = new EventManager();
        private readonly EventManager m_RefreshFinishedEventManager = new EventManager();

        private IAdminSchedulerClient m_SchedulerClient;
        private readonly AuditTrailEntries m_AuditTrail;
        private DateTimeOffset OldestRequest { get; set; }
        private DateTimeOffset MostRecentEntry { get; set; }

        /// <summary>
        /// Also resets both bounds to their sentinels, so the next Refresh treats the cache as
        /// never filled.
        /// </summary>
        private void Clear()
        {
            AuditTrail.Clear();
            OldestRequest = DateTimeOffset.MaxValue;
            MostRecentEntry = DateTimeOffset.MinValue;
        }
        private void RequestAuditTrail(AuditTrailFilter filter)
        {
            RequestAuditTrail(filter, null);
        }

        /// <summary>
        /// Pages through one filter: each response's ChunkIdentifier is sent back to fetch the next
        /// page, and paging stops when the identifier is empty or a page has no entries. Each page
        /// is one recursive call.
        /// </summary>
        private void RequestAuditTrail(AuditTrailFilter filter, string chunkId)
        {
            var req = new GetAuditTrailRequest()
            {
                Filter = filter,
                ChunkIdentifier = string.IsNullOrEmpty(chunkId) ? null : chunkId
            };
            var response = m_SchedulerClient.GetAuditTrail(req);
            if (response.AuditTrailEntries != null)
            {
                Add(response.AuditTrailEntries);
            }
            if (!string.IsNullOrEmpty(response.ChunkIdentifier)
                && response.AuditTrailEntries != null
                && response.AuditTrailEntries.Count() > 0)
            {
                RequestAuditTrail(filter, response.ChunkIdentifier);
            }
        }

        /// <summary>
        /// Entries are appended as received, with no duplicate check; only MostRecentEntry is
        /// updated from their timestamps.
        /// </summary>
        private void Add(IEnumerable<AuditTrailEntry> entries)
        {
            foreach (var entry in entries)
            {
                if (entry.Timestamp > MostRecentEntry)
                {
                    MostRecentEntry = entry.Timestamp;
                }
                AuditTrail.Add(entry);
            }
        }

        private void RaiseRefreshStartedEvent()
        {
            m_RefreshStartedEventManager.RaiseEvent(EventArgs.Empty, this);
        }

        private void RaiseRefreshFinishedEvent()
        {
            m_RefreshFinishedEventManager.RaiseEvent(EventArgs.Empty, this);
        }
        #endregion
    }
}
