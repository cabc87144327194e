using System;
using System.Globalization;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  /// <summary>
  /// Represents a complex peak parameter verification exception that contains additional information to distinguish conditions,
  /// such as the boundaries or the retention time of the peak.
  /// </summary>
  [Serializable]
  public class VerificationFailedException : PersistentException
  {
    private readonly string m_Location;

    /// <summary>
    /// Initializes a new instance of the <see cref="VerificationFailedException" /> class.
    /// </summary>
    public VerificationFailedException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VerificationFailedException" /> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public VerificationFailedException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VerificationFailedException" /> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="location">The location, for example peak boundary.</param>
    private VerificationFailedException(string message, string location)
      : base(message)
    {
      // Only ForPeak and ForTime reach this constructor, so a Location is set only by those
      // factories.
      m_Location = location;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VerificationFailedException" /> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The exception that caused this exception to be thrown.</param>
    public VerificationFailedException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VerificationFailedException" /> class.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
    protected VerificationFailedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // A null location is stored as a null value, so GetString returns null here rather than
      // failing.
      if (info != null)
      {
        m_Location = info.GetString("m_Location");
      }
    }

    /// <summary>
    /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with information about the exception.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context"> The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);

      if (info != null)
      {
        // The key must match the one read in the serialization constructor. Renaming either side
        // stops Location from surviving a round trip.
        info.AddValue("m_Location", m_Location);
      }
    }

    /// <summary>
    /// Gets the location of the exception.
    /// </summary>
    /// <value>The location of the exception.</value>
    public string Location
    {
      get { return m_Location; }
    }

    /// <summary>
    /// This only builds the exception. The caller must throw it.
    /// </summary>
    [JetBrains.Annotations.Pure]
    internal static VerificationFailedException ForPeak(IPeak peak, string message)
    {
      var location = FormatAsLocation(peak);
      return new VerificationFailedException(message, location);
    }

    [JetBrains.Annotations.Pure]
    internal static VerificationFailedException ForTime(double time, string message)
    {
      var location = string.Format(CultureInfo.CurrentCulture, Resources.MessagePartRetentionTime_1, FormatTime(time));
      return new VerificationFailedException(message, location);
    }

    private static string FormatAsLocation(IPeak peak)
    {
      if (peak == null)
      {
        // A missing peak leaves Location null, the same as the public constructors do.
        return null;
      }

      var peakStart = peak.StartPoint;
      // When start and end coincide within the Accuracy tolerance, a single time is reported
      // instead of a range of zero width.
      if (Accuracy.EpsilonEquals(peakStart.X, peak.EndPoint.X))
      {
        return string.Format(CultureInfo.CurrentCulture, Resources.MessagePartPeakAt_1, FormatTime(peak.StartPoint.X));
      }

      return string.Format(CultureInfo.CurrentCulture, Resources.MessagePartPeakFromTo_2, FormatTime(peak.StartPoint.X), FormatTime(peak.EndPoint.X));
    }

    private static string FormatTime(double time)
    {
      // This always gives three decimals in the current culture, so 1.23456 becomes "1.235", or
      // "1,235" where a comma is the decimal separator.
      return string.Format(CultureInfo.CurrentCulture, "{0:0.000}", time);
    }
  }
}
