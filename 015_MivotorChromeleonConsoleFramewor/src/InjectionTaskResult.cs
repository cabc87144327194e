using System;

namespace Mivotor.Chromeleon.ConsoleFramework
{
  /// <summary>
  /// Represents the result of a task.
  /// </summary>
  public class InjectionTaskResult
  {
    /// <summary>
    /// A constant returned when no errors were encountered during task execution.
    /// </summary>
    public static readonly InjectionTaskResult Succeeded = new InjectionTaskResult(InjectionTaskStatus.Succeeded);


    /// <summary>
    /// Gets the task status.
    /// </summary>
    public InjectionTaskStatus Status { get; private set; }

    /// <summary>
    /// Gets extra information regarding the reason why the task failed, if applicable.
    /// </summary>
    /// <remarks>
    /// This value may be null if this object represents a successful task execution or there was no exception reported.
    /// </remarks>
    public Exception Exception { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="InjectionTaskResult"/> class.
    /// </summary>
    /// <param name="status">The status value.</param>
    public InjectionTaskResult(InjectionTaskStatus status)
      : this(status, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InjectionTaskResult"/> class.
    /// </summary>
    /// <param name="status">The status value.</param>
    /// <param name="exception">The exception.</param>
    public InjectionTaskResult(InjectionTaskStatus status, Exception exception)
    {
      // Both properties are set only here. This is why the shared Succeeded instance cannot change
      // after creation.
      Status = status;
      // The exception may be null for any status. The task master passes the caught exception for
      // Failed and none for InjectionMissing.
      Exception = exception;
    }
  }
}
