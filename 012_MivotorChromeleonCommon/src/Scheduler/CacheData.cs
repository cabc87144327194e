/*
 * Tracks, for one data vault, the task references using it and a list of planned downtime windows,
 * and answers whether the engine's current time lies inside one. Time always comes from the
 * injected ISchedulerEngineTime. EvaluatePlannedMaintenance prunes finished windows and records
 * the active one, which NextUptime and LeftTimeSpan then read. ReplaceDownTimes resets both the
 * list and the active window. No member takes a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class CacheData
    {
        // On single machine, the SchedulerEngineTime servive is reponsible to give CurrentTime
        private readonly ISchedulerEngineTime m_EngineTime;
        private readonly IList<string> m_TaskReferences;

        // Currently we do not separate the Downtime already passed. In the future if we find it really
        // affects performance, we can optmize it.
        private readonly List<DownTime> m_DownTimes;

        // Used for Read only during the Scheduler running, so we don't need any lock
        private readonly Uri m_DataVaultUrl;

        private DownTime m_CurrentDowntime;

        public CacheData(Uri dataVaultUrl, string firstTaskReference, ISchedulerEngineTime engineTime)
        {
            m_DownTimes = new List<DownTime>();
            // Starts with the reference that created this entry, so ReferencedTaskCount is at
            // least one until RemoveTaskReference runs. The list accepts duplicates.
            m_TaskReferences = new List<string> { firstTaskReference };
            m_DataVaultUrl = dataVaultUrl;

            m_EngineTime = engineTime;

            m_CurrentDowntime = null;
        }

        // Return Value means System in Downtime or not
        public bool EvaluatePlannedMaintenance()
        {
            // Windows that ended before now are queued and removed after the loop, because
            // removing from a List during foreach throws. The loop stops at the first window that
            // contains now, so ended windows later in the list stay until a later call. Both
            // bounds are exclusive: a window whose StartBoundry equals now is not yet active.
            var leftInDownTime = false;
            DateTime now = m_EngineTime.Now;
            IList<DownTime> downtimeToRemove = new List<DownTime>();
            foreach (DownTime downtime in m_DownTimes)
            {
                if (downtime.EndBoundry < now)
                {
                    downtimeToRemove.Add(downtime);
                }

                if (downtime.StartBoundry < now && now < downtime.EndBoundry)
                {
                    m_CurrentDowntime = downtime;
                    leftInDownTime = true;
                    break;
                }
            }
            
            foreach (DownTime downtime in downtimeToRemove)
            {
                m_DownTimes.Remove(downtime);
            }

            return leftInDownTime;
        }

        public int ReferencedTaskCount
        {
            get { return m_TaskReferences.Count; }
        }

        public Uri DataVaultUrl
        {
            get { return m_DataVaultUrl; }
        }

        public IEnumerable<string> TaskReferences
        {
            get { return m_TaskReferences; }
        }

        public DateTime NextUptime
        {
            // Returns the end of the window last found active by EvaluatePlannedMaintenance, or
            // DateTime.MinValue if none was found since construction or the last ReplaceDownTimes.
            get { return m_CurrentDowntime == null ? DateTime.MinValue : m_CurrentDowntime.EndBoundry; }
        }

        public bool ContainsDowntimes
        {
            get { return m_DownTimes != null && m_DownTimes.Count > 0; }
        }

        public bool ContainsTaskReference(string taskIdentifier)
        {
            return m_TaskReferences.Contains(taskIdentifier);
        }

        public void AddTaskReference(string taskIdentifier)
        {
            m_TaskReferences.Add(taskIdentifier);
        }

        public void RemoveTaskReference(string taskIdentifier)
        {
            m_TaskReferences.Remove(taskIdentifier);
        }

        public void AddDownTime(DownTime downTime)
        {
            DateTime now = m_EngineTime.Now;
            // A window that is already over is not stored. One ending exactly now is also dropped,
            // since the test is strictly now < EndBoundry.
            if (now < downTime.EndBoundry)
            {
                m_DownTimes.Add(downTime);
            }
        }

        public TimeSpan LeftTimeSpan()
        {
            DateTime currentTime = m_EngineTime.Now;
            if (m_CurrentDowntime != null && m_CurrentDowntime.StartBoundry < currentTime && currentTime < m_CurrentDowntime.EndBoundry)
            {
                // Both instants are cut to whole seconds before subtracting. For example, an end
                // at second 30.9 and a current time at second 10.2 give 20 seconds. The stored
                // active window is checked first, then the list is searched for any window that
                // contains now.
                return m_CurrentDowntime.EndBoundry.Truncate(DateTimeExtensions.TruncateTo.Second).Subtract(currentTime.Truncate(DateTimeExtensions.TruncateTo.Second));
            }

            foreach (var downTime in m_DownTimes.Where(downTime => downTime.StartBoundry < currentTime && currentTime < downTime.EndBoundry))
            {
                return downTime.EndBoundry.Truncate(DateTimeExtensions.TruncateTo.Second).Subtract(currentTime.Truncate(DateTimeExtensions.TruncateTo.Second));
            }

            // Zero means no known window contains the current time.
            return TimeSpan.Zero;
        }

        public void ReplaceDownTimes(IEnumerable<DownTime> downTimes)
        {
            m_DownTimes.Clear();
            m_CurrentDowntime = null;
            foreach (var downTime in downTimes)
            {
                AddDownTime(downTime);
            }
        }
    }
}
