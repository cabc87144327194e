using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.UserInterface.VisualComponents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.RackView;
using System.Linq;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl.RackView
{
  /// <summary>
  /// Handles Rack View retrieval behavior for the Console
  /// </summary>
  internal class RackViewDisplayAdapter
  {
    public event EventHandler<DataEventArgs<Uri>> RackDescriptionUpdated
    {
      add { m_RackDescriptionUpdated.Add(value); }
      remove { m_RackDescriptionUpdated.Remove(value); }
    }

    public InjectionTaskSubscriber TaskSubscriber { get; private set; }

    private readonly Dictionary<Guid, string> m_RackDescriptionCache = new Dictionary<Guid, string>();
    private readonly object m_Lock = new object();
    private readonly DataEventManager<Uri> m_RackDescriptionUpdated = new DataEventManager<Uri>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="owner">Owner object</param>
    public RackViewDisplayAdapter(System.Windows.Forms.Control owner)
    {
      // Tasks have no start callback; completion raises RackDescriptionUpdated.
      TaskSubscriber = new InjectionTaskSubscriber(owner, (Action<SequenceTask>)null, ReportTaskCompletion);
    }

    /// <summary>
    /// Requests the offline retrieval of the tray description associated with each injection in the sequence
    /// </summary>
    /// <param name="sequence">Sequence containing the injection</param>
    public void AddOfflineTrayInfoRetrievalTasks(ISequence sequence)
    {
      if (sequence == null) return;

      InjectionTaskMaster.Instance.AddSequenceTask(
        sequence.Url,
        string.Empty,
        null,
        CreateOfflineTrayInfoRetrievalTask,
        TaskSubscriber);
    }

    /// <summary>
    /// Tells the INJECTION_TASK_MASTER that the requests for a description have been
    /// superceeded and should be demoted so that they run after all other requests have been fullfilled.
    /// </summary>
    public void DemoteOfflineTrayInfoRetrievalTasks(IEnumerable<IInjection> injectionsToDemote)
    {
      // Failures while demoting are swallowed, so demotion is best effort only.
      try
      {
        var subscribers = new List<InjectionTaskSubscriber> { TaskSubscriber };
        InjectionTaskMaster.Instance.DemoteInjectionTasks(injectionsToDemote, string.Empty, subscribers);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns a string which consists of all device names connected which could possibly play the provided injections
    /// </summary>
    /// <param name="injection">Injection to get Rack View names for</param>
    /// <returns>String which consists of all device names connected which could possibly play the provided injections</returns>
    public string ExtractInstrumentMethodTrayInfo(IInjection injection)
    {
      if (injection == null)
        return string.Empty;

      lock (m_Lock)
      {
        var trayDescription = RackViewCustomControl.GetDescriptionFromDevice(injection);
        if (!string.IsNullOrEmpty(trayDescription))
        {
          // Swapping in the equal string already held in the cache makes every entry share one
          // string instance.
          var matchingTray = m_RackDescriptionCache.Values.FirstOrDefault(tray => trayDescription.Equals(tray));
          if (!string.IsNullOrEmpty(matchingTray))
            trayDescription = matchingTray;
        }

        if (injection.InstrumentMethod != null)
        {
          m_RackDescriptionCache[injection.InstrumentMethod.Id] = trayDescription;
          // The cache holds two kinds of entry: the method Id maps to the tray description, and
          // the injection Id maps to the method Id as text. Injections that share a method
          // therefore share one description.
          m_RackDescriptionCache[injection.Id] = injection.InstrumentMethod.Id.ToString();
        }
        else
        {
          // Guid.Empty as text marks an injection without an instrument method, so later lookups
          // still find a cached entry for it.
          m_RackDescriptionCache[injection.Id] = Guid.Empty.ToString();
        }

        return trayDescription;
      }
    }

    /// <summary>
    /// Returns a string which consists of all device names connected which could possibly play the provided injections
    /// </summary>
    /// <param name="injection">Injection to get Rack View names for</param>
    /// <returns>String which consists of all device names connected which could possibly play the provided injections</returns>
    public string ExtractOfflineTrayInfo(IInjection injection)
    {
      lock (m_Lock)
      {
        var found = false;
        var trayDescription = string.Empty;

        // A finished or interrupted injection takes its tray from its audit trail first. Only when
        // that gives nothing is the device asked.
        if (InjectionStatusHelper.IsFinishedOrInterrupted(injection))
        {
          var auditTrail = injection.AuditTrail as AuditTrail;
          if (auditTrail != null)
          {
            var messages = auditTrail.Messages;
            trayDescription = RackViewCustomControl.CheckAuditTrailForDescription(messages);
          }
        }

        if (string.IsNullOrEmpty(trayDescription))
        {
          if (injection.InstrumentMethod == null)
          {
            // Returns early because the two-level entry below needs the method Id.
            m_RackDescriptionCache[injection.Id] = Guid.Empty.ToString();
            return trayDescription;
          }

          try
          {
            trayDescription = RackViewCustomControl.GetDescriptionFromDevice(injection);
          }
          catch (Exception)
          {
            // just return an empty tray description
          }

          // Found is set even when the device lookup throws, so the empty result is still cached
          // under the method Id.
          found = true;
        }

        if (!string.IsNullOrEmpty(trayDescription))
        {
          var matchingTray = m_RackDescriptionCache.Values.FirstOrDefault(tray => trayDescription.Equals(tray));
          if (!string.IsNullOrEmpty(matchingTray))
            trayDescription = matchingTray;
        }

        if (found)
        {
          m_RackDescriptionCache[injection.InstrumentMethod.Id] = trayDescription;
          m_RackDescriptionCache[injection.Id] = injection.InstrumentMethod.Id.ToString();
        }
        else
        {
          // A tray description taken from the audit trail is stored directly under the injection
          // Id, not through the method Id.
          m_RackDescriptionCache[injection.Id] = trayDescription;
        }

        return trayDescription;
      }
    }

    public bool TryGetCachedTrayDescriptionInstrumentMethodId(IInjection injection, out Guid instrumentMethodId)
    {
      instrumentMethodId = Guid.Empty;

      if (injection == null)
        return false;

      string trayDescription;

      lock (m_Lock)
      {
        // An injection that is not cached gives false; a cached Guid-text entry gives true.
        if (!m_RackDescriptionCache.TryGetValue(injection.Id, out trayDescription))
          return false;

        if (Guid.TryParse(trayDescription, out instrumentMethodId))
          return true;
      }

      return false;
    }

    public bool TryGetCachedTrayDescription(IInjection injection, out string trayDescription)
    {
      trayDescription = string.Empty;

      if (injection == null)
        return false;

      Guid instrumentMethodId;

      lock (m_Lock)
      {
        if (!m_RackDescriptionCache.TryGetValue(injection.Id, out trayDescription))
          return false;

        // A cached string that does not parse as a Guid is already the final description.
        if (!Guid.TryParse(trayDescription, out instrumentMethodId))
          return true;    //The cached string is a tray description
        // For an entry holding a Guid, the result is true when the injection has no instrument
        // method, and then the description is empty.
        if (injection.InstrumentMethod == null)
        {
          trayDescription = string.Empty;
          return true;
        }
        return m_RackDescriptionCache.TryGetValue(instrumentMethodId, out trayDescription);    //The cached string is an IMSet Guid. Need to use that ID to get the real description.
      }
    }

    public void RemoveCachedTrayDescription(IInjection injection)
    {
      lock (m_Lock)
      {
        if (m_RackDescriptionCache.ContainsKey(injection.Id))
          m_RackDescriptionCache.Remove(injection.Id);
      }
    }

    /// <summary>
    /// Task contained a uri for an Injection and which task it corresponds to.
    /// Raises the event to step through all the injections and get the new icon.
    /// </summary>
    /// <param name="task">Task that completed</param>
    /// <param name="result">Result of task completion. Not used.</param>
    private void ReportTaskCompletion(InjectionTask task, InjectionTaskResult result)
    {
      // Only the injection Uri goes out; listeners read the new description from the cache.
      m_RackDescriptionUpdated.RaiseEvent(task.InjectionUri, this);
    }

    /// <summary>
    /// If an injection needs a new description, create a task to do so.
    /// </summary>
    /// <param name="injection">Injection to create a task for</param>
    /// <param name="channel">Not used</param>
    /// <param name="workData">Not used</param>
    /// <param name="subscriber">InjectorTaskSubscriber to register the task with</param>
    private void CreateOfflineTrayInfoRetrievalTask(IInjection injection, string channel, object workData,
      InjectionTaskSubscriber subscriber)
    {
      string trayDescription;
      // A cached injection gets no task, so already resolved injections are not queued again.
      if (TryGetCachedTrayDescription(injection, out trayDescription))
        return;

      InjectionTaskMaster.Instance.AddInjectionTask(
        injection.Url,
        String.Empty,
        null,
        ExtractOfflineTrayInfoTaskAction,
        TaskSubscriber);
    }

    /// <summary>
    /// Gets the tray description for an injection and then adds it to the cache if it is not already there.
    /// </summary>
    /// <param name="injection">Injection to generate a description for.</param>
    /// <param name="task">Task this is being performed in. Not used</param>
    /// <returns>Returns always InjectionTaskResult.Succeeded</returns>
    private InjectionTaskResult ExtractOfflineTrayInfoTaskAction(IInjection injection, InjectionTask task)
    {
      // The lock is taken here and again inside TryGetCachedTrayDescription and
      // ExtractOfflineTrayInfo; Monitor locks are reentrant, so this works and makes the cache
      // check and the fill one atomic step.
      lock (m_Lock)
      {
        var trayDescription = string.Empty;
        //If we have it already then we can exit
        if (TryGetCachedTrayDescription(injection, out trayDescription))
          return InjectionTaskResult.Succeeded;

        ExtractOfflineTrayInfo(injection);
      }

      return InjectionTaskResult.Succeeded;
    }
  }
}
