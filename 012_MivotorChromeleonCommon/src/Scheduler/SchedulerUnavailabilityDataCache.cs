/*
 * Caches planned unavailability windows per data vault URL, loaded through discovery, together
 * with the identifiers of the tasks that reference each vault. The public External methods take
 * one static lock and call private methods that assume it is held. IsOnline creates or refreshes
 * the entry for a vault and records the task, GetChangedStartTime and GetDelayTime consult every
 * entry that references the task, and RemoveTaskReference and SynchronizeCacheEntries drop
 * references and evict entries left with none. Failures are logged and a default result returned,
 * and the audit trail records entries added and removed and changes in whether downtimes apply.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using static Scheduler;
  using Common.DataVaultUnavailability;
  using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

  public class SchedulerUnavailabilityDataCache : IDataVaultUnavailabilityDataCache
  {
    /// <summary>
    /// Static, so every cache instance in the process serializes on this same lock.
    /// </summary>
    private static readonly object s_CacheLock = new object();
    private readonly ISchedulerEngineTime m_EngineTime;
    private readonly bool m_IsUnitTest;
    private readonly SchedulerAuditTrail m_SchedulerAuditTrail;
    /// <summary>
    /// One entry per vault URL; an entry is removed once its last task reference is removed.
    /// </summary>
    private readonly Dictionary<Uri, CacheData> m_TaskCacheDataEntryList = new Dictionary<Uri, CacheData>();
    private IDiscoveryAccessProvider m_DiscoveryAccessProvider;

    public SchedulerUnavailabilityDataCache(bool isUnitTest, ISchedulerEngineTime engineTime, SchedulerAuditTrail schedulerAuditTrail)
    {
      m_IsUnitTest = isUnitTest;
      m_EngineTime = engineTime;
      m_SchedulerAuditTrail = schedulerAuditTrail;
    }

    /// <summary>
    /// Returns one window per listed weekday, in local time: the window of that server weekday
    /// that still runs at now, or else the next one. Returns an empty list when loading fails or the
    /// schedule is empty, never null.
    /// </summary>
    public static IEnumerable<DownTime> GetDownTimes(IDiscoveryAccessProvider discoveryAccessProvider, Uri requestedDataVaultUrl, DateTime now)
    {
      IList<DownTime> downtimeList = new List<DownTime>();

      UnavailabilitySchedule unavailability;
      Exception exception;
      if (!UnavailabilitySchedule.TryLoadViaDiscovery(discoveryAccessProvider, requestedDataVaultUrl, out unavailability, out exception))
      {
        if (exception != null)
        {
          TaskEngineLogger.LogError(exception, false);
        }
      }
      else if (unavailability != null && !unavailability.IsEmpty)
      {
        // Marking the value Unspecified keeps ConvertTime from rejecting a Utc kind against the
        // local source zone; serverNow is then on the vault's clock.
        DateTime serverNow = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(now, DateTimeKind.Unspecified), TimeZoneInfo.Local, unavailability.TimeZone);

        foreach (DayOfWeek dayOfWeek in unavailability.Days)
        {
          // Starts a day back in server time, so a window that began yesterday and still runs past
          // midnight is found; the listed days are server weekdays. It advances at most seven days,
          // keeping the same time of day.
          var serverStartTime = serverNow.Date.AddDays(-1).Add(unavailability.StartTime);
          // Example: a Saturday window at 22:00 lasting four hours, server time Sunday 01:00; the
          // search starts at Saturday 22:00, which matches the day and ends at 02:00, after now,
          // so that running window is returned.
          while (serverStartTime.DayOfWeek != dayOfWeek || serverStartTime.Add(unavailability.Duration) <= serverNow)
          {
            serverStartTime = serverStartTime.AddDays(1);
          }
          // Converted back to local time, matching the local now the caller passed in.
          var startTime = TimeZoneInfo.ConvertTime(serverStartTime, unavailability.TimeZone, TimeZoneInfo.Local);

          var downTime = new DownTime { StartBoundry = startTime };
          downTime.EndBoundry = downTime.StartBoundry.Add(unavailability.Duration);

          downtimeList.Add(downTime);
        }
      }

      return downtimeList;
    }

    /// <summary>
    /// Each External method runs its private counterpart under the static lock; the private methods
    /// take no lock of their own.
    /// </summary>
    public TimeSpan ExternalGetDelayTime(string taskIdentifier)
    {
      lock (s_CacheLock)
      {
        return GetDelayTime(taskIdentifier);
      }
    }

    public bool ExternalIsOnline(Uri requestedDataVaultUrl, string taskIdentifier, out DateTime nextUptime)
    {
      lock (s_CacheLock)
      {
        return IsOnline(requestedDataVaultUrl, taskIdentifier, out nextUptime);
      }
    }

    public void ExternalRemoveTaskReference(string taskIdentifier)
    {
      lock (s_CacheLock)
      {
        RemoveTaskReference(taskIdentifier);
      }
    }

    public void ExternalSynchronizeTaskReferences(IList<string> taskIdentifiers)
    {
      lock (s_CacheLock)
      {
        SynchronizeCacheEntries(taskIdentifiers);
      }
    }

    public DateTime ExternalUpdateDelayedStartTime(string taskIdentifier, DateTime currentStartBoundry)
    {
      lock (s_CacheLock)
      {
        return GetChangedStartTime(taskIdentifier, currentStartBoundry);
      }
    }

    private static CacheData CreateNewCacheDataEntry(IDiscoveryAccessProvider discoveryAccessProvider, Uri requestedDataVaultUrl, string taskIdentifier, ISchedulerEngineTime engineTime)
    {
      var cacheData = new CacheData(requestedDataVaultUrl, taskIdentifier, engineTime);

      // Downtimes are loaded once here; later calls refresh them through UpdateDownTimes.
      IEnumerable<DownTime> downTimeList = GetDownTimes(discoveryAccessProvider, requestedDataVaultUrl, engineTime.Now);
      if (downTimeList != null)
      {
        foreach (DownTime downTime in downTimeList)
        {
          cacheData.AddDownTime(downTime);
        }
      }
      return cacheData;
    }

    /// <summary>
    /// Across all entries referencing the task, takes the latest NextUptime among those in
    /// maintenance and at least now for those that are not. Example: now 12:00, one vault down
    /// until 14:00, another online, result 14:00. With no referencing entry, or after an exception,
    /// the given boundary comes back unchanged.
    /// </summary>
    private DateTime GetChangedStartTime(string taskIdentifier, DateTime currentStartBoundary)
    {
      DateTime changedStartBoundry = currentStartBoundary;
      try
      {
        List<CacheData> cacheDataList = m_TaskCacheDataEntryList.Where(keyValuePair => keyValuePair.Value.ContainsTaskReference(taskIdentifier)).Select(keyValuePair => keyValuePair.Value).ToList();
        DateTime maxUpdateDownTime = DateTime.MinValue;
        foreach (CacheData cacheData in cacheDataList)
        {
          UpdateDownTimes(cacheData);

          if (cacheData.EvaluatePlannedMaintenance())
          {
            if (maxUpdateDownTime < cacheData.NextUptime)
            {
              maxUpdateDownTime = cacheData.NextUptime;
            }
          }
          else
          {
            if (maxUpdateDownTime < m_EngineTime.Now)
            {
              maxUpdateDownTime = m_EngineTime.Now;
            }
          }
        }

        // Once any entry references the task the result replaces the given boundary, even when
        // that boundary was later.
        if (maxUpdateDownTime != DateTime.MinValue)
        {
          changedStartBoundry = maxUpdateDownTime;
        }
      }
      catch (Exception ex)
      {
        TaskEngineLogger.LogError(ex, m_IsUnitTest);
      }
      return changedStartBoundry;
    }

    private void UpdateDownTimes(CacheData cacheData)
    {
      // Read before the replacement, so the audit messages below are written only when downtimes
      // appear or disappear.
      bool containedDowntimes = cacheData.ContainsDowntimes;
      IEnumerable<DownTime> downTimes = GetDownTimes(DiscoveryAccessProvider, cacheData.DataVaultUrl, m_EngineTime.Now);
      cacheData.ReplaceDownTimes(downTimes);
      // The "considered" message is written only if downtimes now exist, the "not considered"
      // message only if none remain.
      if (!containedDowntimes)
      {
        WriteToAuditTrailThatDowntimeWillBeConsidered(cacheData);
      }
      else
      {
        WriteToAuditTrailThatDowntimeWillBeNotConsidered(cacheData);
      }
    }

    /// <summary>
    /// Does not reload downtimes; it uses each entry as last loaded.
    /// </summary>
    private TimeSpan GetDelayTime(string taskIdentifier)
    {
      var delayedTime = TimeSpan.Zero;
      try
      {
        List<CacheData> cacheDataList = m_TaskCacheDataEntryList.Where(keyValuePair => keyValuePair.Value.ContainsTaskReference(taskIdentifier)).Select(keyValuePair => keyValuePair.Value).ToList();
        // Returns the remaining time of the first entry in maintenance, in dictionary order; zero
        // when none is, or on error.
        foreach (CacheData cacheData in cacheDataList.Where(data => data.EvaluatePlannedMaintenance()))
        {
          return cacheData.LeftTimeSpan();
        }
      }
      catch (Exception ex)
      {
        TaskEngineLogger.LogError(ex, m_IsUnitTest);
      }
      return delayedTime;
    }

    private bool IsOnline(Uri requestedDataVaultUrl, string taskIdentifier, out DateTime nextUptime)
    {
      // Defaults to online, so an exception before evaluation reports online with nextUptime left
      // at DateTime.MinValue.
      var isOnline = true;
      nextUptime = DateTime.MinValue;
      try
      {
        CacheData cacheData;
        if (m_TaskCacheDataEntryList.ContainsKey(requestedDataVaultUrl))
        {
          cacheData = m_TaskCacheDataEntryList[requestedDataVaultUrl];
          if (!cacheData.ContainsTaskReference(taskIdentifier))
          {
            // Recording the task lets later delay and start-time queries and reference removal
            // find this entry.
            cacheData.AddTaskReference(taskIdentifier);
          }

          // An existing entry is reloaded on every call, so schedule changes show up without
          // recreating it.
          UpdateDownTimes(cacheData);
        }
        else
        {
          // A new entry starts with this task as its only reference and the downtimes just loaded.
          cacheData = CreateNewCacheDataEntry(DiscoveryAccessProvider, requestedDataVaultUrl, taskIdentifier, m_EngineTime);
          if (cacheData != null)
          {
            m_TaskCacheDataEntryList.Add(cacheData.DataVaultUrl, cacheData);
            string message = string.Format(CultureInfo.CurrentCulture, SchedulerResources.AddedPlannedDowntimeSettingsToCache, cacheData.DataVaultUrl);
            m_SchedulerAuditTrail.Append(AuditTrailAction.SchedulerServiceDetails, message);
            WriteToAuditTrailThatDowntimeWillBeConsidered(cacheData);
          }
        }

        isOnline = !cacheData.EvaluatePlannedMaintenance();
        nextUptime = cacheData.NextUptime;
      }
      catch (Exception ex)
      {
        TaskEngineLogger.LogError(ex, m_IsUnitTest);
      }
      return isOnline;
    }

    private IDiscoveryAccessProvider DiscoveryAccessProvider
    {
      // Resolved through the service locator on first use and kept afterwards.
      get { return m_DiscoveryAccessProvider ?? (m_DiscoveryAccessProvider = ServiceLocator.GetService<IDiscoveryAccessProvider>()); }
    }

    private void RemoveTaskReference(string taskIdentifier)
    {
      // URLs are collected first and removed afterwards, since a Dictionary cannot be changed
      // while it is enumerated.
      IList<Uri> listOfUri = new List<Uri>();
      foreach (CacheData cacheData in m_TaskCacheDataEntryList.Select(entry => entry.Value))
      {
        cacheData.RemoveTaskReference(taskIdentifier);
        if (cacheData.ReferencedTaskCount == 0)
        {
          listOfUri.Add(cacheData.DataVaultUrl);
        }
      }

      foreach (Uri downTimeUrl in listOfUri)
      {
        m_TaskCacheDataEntryList.Remove(downTimeUrl);
        string message = string.Format(CultureInfo.CurrentCulture, SchedulerResources.RemovedPlannedDowntimeSettingsFromCache, downTimeUrl);
        m_SchedulerAuditTrail.Append(AuditTrailAction.SchedulerServiceDetails, message);
      }
    }

    private void SynchronizeCacheEntries(ICollection<string> taskIdentifiers)
    {
      // Gathers, without duplicates, every reference not in the given list; removal runs after the
      // loop because RemoveTaskReference changes the dictionary.
      IList<string> identifierToRemove = new List<string>();
      foreach (var keyValuePair in m_TaskCacheDataEntryList)
      {
        var data = keyValuePair.Value;
        foreach (string taskRef in data.TaskReferences)
        {
          if ((!taskIdentifiers.Contains(taskRef) && !identifierToRemove.Contains(taskRef)))
          {
            identifierToRemove.Add(taskRef);
          }
        }
      }

      foreach (string taskIdentifier in identifierToRemove)
      {
        RemoveTaskReference(taskIdentifier);
      }
    }

    private void WriteToAuditTrailThatDowntimeWillBeConsidered(CacheData cacheData)
    {
      if (!cacheData.ContainsDowntimes)
      {
        return;
      }
      string message = string.Format(CultureInfo.CurrentCulture,SchedulerResources.FoundPlannedDowntimeSettingsToConsider,cacheData.DataVaultUrl);
      m_SchedulerAuditTrail.Append(AuditTrailAction.SchedulerServiceDetails, message);
    }

    private void WriteToAuditTrailThatDowntimeWillBeNotConsidered(CacheData cacheData)
    {
      if (cacheData.ContainsDowntimes)
      {
        return;
      }
      string message = string.Format(CultureInfo.CurrentCulture,SchedulerResources.FoundNoPlannedDowntimeSettingsToConsider,cacheData.DataVaultUrl);
      m_SchedulerAuditTrail.Append(AuditTrailAction.SchedulerServiceDetails, message);
    }
  }
}
