using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  /// <summary>
  /// Represents a temporary error related to a chromatogram.
  /// </summary>
  [Serializable]
  public class TransientChromatogramException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TransientChromatogramException" /> class.
    /// </summary>
    public TransientChromatogramException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransientChromatogramException" /> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public TransientChromatogramException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransientChromatogramException" /> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The exception that caused this exception to be thrown.</param>
    public TransientChromatogramException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransientChromatogramException" /> class.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo" />.</param>
    /// <param name="context">The <see cref="StreamingContext" />.</param>
    public TransientChromatogramException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
