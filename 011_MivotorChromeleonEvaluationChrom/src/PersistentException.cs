using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  /// <summary>
  /// Represents any kind of exception that does not resolve itself within a short period.
  /// </summary>
  [Serializable]
  public class PersistentException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PersistentException"/> class.
    /// </summary>
    public PersistentException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PersistentException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public PersistentException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PersistentException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The exception that caused this exception to be thrown.</param>
    public PersistentException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PersistentException"/> class.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
    protected PersistentException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
