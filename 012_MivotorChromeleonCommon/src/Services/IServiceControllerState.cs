namespace Mivotor.Chromeleon.Common.Services
{
  /// <summary>
  /// A caller's view of one service controller: whether a start or stop is still running, whether
  /// access was refused, and a message to show.
  /// </summary>
  public interface IServiceControllerState
  {
    /// <summary>
    /// Gets or sets a value whether the service state is in progress
    /// (e.g. starting, stopping).
    /// </summary>
    bool IsInProgress { get; set; }

    /// <summary>
    /// Gets or sets a value whether or not the current user has the permission to
    /// access the service controller or not.
    /// 
    /// Required Permissions to start a service:
    /// - Membership of the local admin group OR
    ///   Administrator rights for the given service instance
    /// </summary>
    bool ServiceControllerAccessDenied { get; set; }

    /// <summary>
    /// Gets or sets the message of the service controller.
    /// </summary>
    string Message { get; set; }
  }
}
