namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // StopSequenceQueueRequest
  //
  // On instrument thread level this enum represents a user request
  // to stop a queue.
  //
  internal enum StopSequenceQueueRequest
  {
    /// <summary>
    /// None is 0, the default when no stop has been requested.
    /// </summary>
    None                    = 0,
    /// <summary>
    /// Values 1 to 3; any code that compares them relies on this order.
    /// </summary>
    AfterCurrentSequence    = 1,
    AfterCurrentInjection   = 2,
    Immediately             = 3
  }
}
