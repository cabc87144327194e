using System;

namespace Mivotor.Chromeleon.Common
{
  /// <summary>
  /// Represents the exceptions thrown when a <see cref="IUriHandler"/> fails activating an URI.
  /// </summary>
  public class UriActivationException : Exception
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public UriActivationException(string message) : base(message) { }

    /// <summary>
    /// Constructor.
    /// </summary>
    public UriActivationException(string message, Exception innerException) : base(message, innerException) { }
  }
}
