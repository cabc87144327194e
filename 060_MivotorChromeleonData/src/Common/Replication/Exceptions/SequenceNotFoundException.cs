using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary> An exception that represents failing to find the specified sequence. </summary>
  public class SequenceNotFoundException : Exception
  {
    /// <inheritdoc /> 
    protected SequenceNotFoundException ()
    {
    }

    /// <inheritdoc />
    public SequenceNotFoundException (Uri sequenceUri) : base(ErrorMessages.SequenceUrlNotFound)
    {
      // SequenceUrl is set only by the public constructors. Instances built by the protected ones
      // leave it null.
      SequenceUrl = sequenceUri;
    }

    /// <inheritdoc />
    public SequenceNotFoundException (Uri sequenceUri, string message) : base(message)
    {
      SequenceUrl = sequenceUri;
    }

    /// <inheritdoc />
    public SequenceNotFoundException (Uri sequenceUri, string message, Exception innerException)
      : base(message, innerException)
    {
      SequenceUrl = sequenceUri;
    }

    /// <inheritdoc />
    protected SequenceNotFoundException (SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary> The URL of the sequence that could not be found. </summary>
    public Uri SequenceUrl { get; private set; }
  }
}
