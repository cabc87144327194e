using System;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary>
  /// Temporary exception
  /// </summary>
  public sealed class TemporaryException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TemporaryException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="errorCode">The error code.</param>
    internal TemporaryException(string message, int? errorCode)
      : base(message)
    {
      // Null means no error code came with the failure; only code in this assembly can create the
      // exception.
      ErrorCode = errorCode;
    }

    /// <summary>
    /// Gets the error code.
    /// </summary>
    public int? ErrorCode
    {
      get; private set;
    }
  }
}
