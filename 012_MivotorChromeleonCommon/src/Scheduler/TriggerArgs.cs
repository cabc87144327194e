/*
 * Carries the observer type, task identifier and instance count that a cache observer combines
 * into a trigger key.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  internal class TriggerArgs : ITriggerArgs
  {
    public TriggerArgs(SpecialTaskObserverType specialTaskObserverType)
    {
      TaskObserverType = specialTaskObserverType;
      // Default args give the key "TaskEngine 0", so after one reset they are ignored until 49
      // newer keys push it out of the history.
      TaskIdentifier = "TaskEngine";
      LastInstanceCount = 0;
    }

    public TriggerArgs(SpecialTaskObserverType specialTaskObserverType, string taskIdentifier, long lastInstanceCount)
    {
      TaskObserverType = specialTaskObserverType;
      TaskIdentifier = taskIdentifier;
      LastInstanceCount = lastInstanceCount;
    }

    public SpecialTaskObserverType TaskObserverType { get; private set; }
    public string TaskIdentifier { get; private set; }
    public long LastInstanceCount { get; private set; }
  }
}
