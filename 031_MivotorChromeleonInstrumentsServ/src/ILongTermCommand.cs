namespace Mivotor.Chromeleon.Instruments.Server
{
  using System;

  //
  // ILongTermCommand
  //
  // Interface for long running commands of the instrument thread. These
  // commands allow the handling of longer tasks without blocking the
  // instrument thread.
  //
  internal interface ILongTermCommand : IDisposable
  {
    // True if the command is a Ready Check command, which does not
    // generate an audit trail entry, but nevertheless affects the
    // instrument state and blocks further commands.
    bool IsReadyCheckCommand { get; }
    /// <summary>
    /// Polled to see if the command is done.
    /// </summary>
    bool IsFinished { get; }
    /// <summary>
    /// Pipe and message type that the response is sent with.
    /// </summary>
    string ResponsePipeId { get; }
    string ResponseMessageType { get; }

    /// <summary>
    /// Starts the command.
    /// </summary>
    void Begin();
    /// <summary>
    /// Called repeatedly so the work advances in steps without blocking the thread.
    /// </summary>
    void ContinueExecutionIfPossible();
  }
}
