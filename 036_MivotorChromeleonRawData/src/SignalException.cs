/*
 * Defines an exception type under RawDataException whose constructors each pass their arguments
 * unchanged to the matching base constructor, so a handler catching RawDataException also catches
 * it.
 */
namespace Mivotor.Chromeleon.RawData
{
  using System;
  using System.Runtime.Serialization;

  [Serializable]
  public class SignalException : RawDataException
  {
    public SignalException()
    {
    }

    public SignalException(String message) : base(message)
    {
    }

    public SignalException(String message, RawDataErrorKind kind) : base(message, kind)
    {
    }

    public SignalException(String message, Exception innerException) : base(message, innerException)
    {
    }

    public SignalException(String message, Exception innerException, RawDataErrorKind kind) : base(message, innerException, kind)
    {
    }

    /// <summary>
    /// Used when deserializing, which the Serializable attribute enables; restoring any state is
    /// left to the base constructor.
    /// </summary>
    protected SignalException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
