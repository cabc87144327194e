namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // EventMessages
  //
  public static class EventMessages
  {
    // The pipe-id of the pipe on which exec will send and receive events.
    public const string PipeId = "Events";

    // Messages sent on pipe created by exec on behalf of WCF.
    public const string PublishEvent = "PublishEvent";
    /// <summary>
    /// Argument names carried by PublishEvent.
    /// </summary>
    public const string Name = "Name";
    public const string StageName = "StageName";
    /// <summary>
    /// Carries the injection URL, not a name.
    /// </summary>
    public const string Injection = "Injection"; // Url of the injection
    public const string ReplicateId = "ReplicateId";
    public const string NewQueueState = "NewQueueState";
    /// <summary>
    /// Event names published for the injection lifecycle and recording starts.
    /// </summary>
    public const string InjectionPreparationStarted = "InjectionPreparationStarted";
    public const string InjectionStart = "InjectionStart";
    public const string InjectionFinished = "InjectionFinished";
    public const string InjectionInterrupted = "InjectionInterrupted";
    public const string StartedSignalRecording = "StartedSignalRecording";
    public const string Started3DFieldRecording = "Started3DFieldRecording";
    public const string StartedMSChannelRecording = "StartedMSChannelRecording";
    /// <summary>
    /// Broadcast event names.
    /// </summary>
    public const string BroadcastInjectResponse = "BroadcastInjectResponse";
    public const string BroadcastRetentionZeroCrossed = "BroadcastRetentionZeroCrossed";
    public const string BroadcastStageChanged = "BroadcastStageChanged";
    /// <summary>
    /// The same string value is used as LogMessage in the other message classes.
    /// </summary>
    public const string LogMessage = "LogMessage";
  }
}
