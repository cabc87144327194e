namespace Mivotor.Chromeleon.Instruments.Server
{
  using System.IO;
  using Mivotor.Chromeleon.Instruments.Server.Bridge;

  /// <summary>
  /// This object is used in the exec thread to asynchronously send
  /// response messages in form of strings that contain an XML document.
  /// </summary>
  /// <remarks>
  /// Usage:
  /// 1. Create a dispatcher with the well know pipe-id from a pipe listener.
  /// 2. Call <see cref="ConnectPipe"/> method from the exec thread as soon
  /// as the client of the pipe i.e. WCF is known to connect to the pipe.
  /// 3. Use the <see cref="ClosePipe"/> method to close the pipe prior
  /// to disposal (unitialization) of the object.
  /// </remarks>
  internal class WcfResponseDispatcher : PipeMessageDispatcher
  {
    /// <summary>
    /// Initializes the object and provides it with the pipe-id.
    /// </summary>
    /// <param name="pipeId">The well known pipe-id.</param>
    public WcfResponseDispatcher(string pipeId) : base(pipeId) {}

    /// <summary>
    /// Connects as the client end of the pipe, in both directions and in protected message mode;
    /// the third argument is passed as zero. Returns the result of the connect.
    /// </summary>
    public bool ConnectPipe()
    {
      return Pipe.ConnectClientSide(
        PipeDirection.InOut,
        PipeMode.Message,
        0);
    }

    /// <summary>
    /// Toggles the pipe: an open pipe is closed and a closed pipe is connected again. The error
    /// code is not used here.
    /// </summary>
    public override void ReconnectPipe(int errorCode)
    {
      if (Pipe.IsOpen)
        ClosePipe();
      else
        ConnectPipe();
    }

    public override void DispatchMessages()
    {
      try
      {
        // Sending is skipped while the pipe is closed, so waiting messages stay queued until a
        // later connect.
        if (Pipe.IsOpen)
          SendWaitingMessages();
      }
      catch (PipeException e)
      {
        // Ignore the exception since we don't care about responses when
        // the WCF client is gone or has closed the pipe because it timed-out.
        // The exception indicates a "broken pipe".
        if (e.ErrorCode != Win32ErrorCodes.ERROR_BROKEN_PIPE)
          throw;
      }
    }
  }
}
