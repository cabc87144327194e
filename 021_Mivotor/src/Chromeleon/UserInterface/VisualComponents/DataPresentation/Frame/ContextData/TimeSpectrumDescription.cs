using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
  /// <summary>
  /// Describes the properties of the time spectrum for which the context setting is stored.
  /// </summary>
  public class TimeSpectrumDescription
  {
    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private IInjection m_Injection;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private string m_ChannelName;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private double m_StartTime;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private double m_EndTime;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private double? m_Background1StartTime = null;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private double? m_Background1EndTime = null;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private double? m_Background2StartTime = null;

    /// <summary>
    /// Backing field for the aforementioned property.
    /// </summary>
    private double? m_Background2EndTime = null;


    /// <summary>
    /// Gets or sets the injection.
    /// </summary>
    /// <value>The injection.</value>
    public IInjection Injection
    {
      get { return m_Injection; }
      set { m_Injection = value; }
    }


    /// <summary>
    /// Gets or sets the name of the channel.
    /// </summary>
    /// <value>The name of the channel.</value>
    public string ChannelName
    {
      get { return m_ChannelName; }
      set { m_ChannelName = value; }
    }


    /// <summary>
    /// Gets or sets the start time.
    /// </summary>
    /// <value>The time.</value>
    public double StartTime
    {
      get { return m_StartTime; }
      set { m_StartTime = value; }
    }

    /// <summary>
    /// Gets or sets the end time.
    /// </summary>
    /// <value>The time.</value>
    public double EndTime
    {
      get { return m_EndTime; }
      set { m_EndTime = value; }
    }


    /// <summary>
    /// Gets or sets the first Background's start time.
    /// </summary>
    /// <value>The background1's start time.</value>
    public double? Background1StartTime
    {
      get { return m_Background1StartTime; }
      set { m_Background1StartTime = value; }
    }

    /// <summary>
    /// Gets or sets the first Background's end time.
    /// </summary>
    /// <value>The background1's end time.</value>
    public double? Background1EndTime
    {
      get { return m_Background1EndTime; }
      set { m_Background1EndTime = value; }
    }


    /// <summary>
    /// Gets or sets the second Background's start time.
    /// </summary>
    /// <value>The background2's start time.</value>
    public double? Background2StartTime
    {
      get { return m_Background2StartTime; }
      set { m_Background2StartTime = value; }
    }

    /// <summary>
    /// Gets or sets the second Background's end time.
    /// </summary>
    /// <value>The background2's end time.</value>
    public double? Background2EndTime
    {
      get { return m_Background2EndTime; }
      set { m_Background2EndTime = value; }
    }

    /// <summary>
    /// Determines whether any background spectrum specified.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if any background spectrum specified; otherwise, <c>false</c>.
    /// </returns>
    public bool HasAnyBackgroundSpectrumSpecified
    {
      get
      {
        // Only a complete pair counts: a range with a start but no end, or an end but no start, is
        // ignored, so one set bound alone never reports a background.
        return ((m_Background1StartTime != null && m_Background1EndTime != null) ||
          (m_Background2StartTime != null && m_Background2EndTime != null));
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpectrumDescription"/> class.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="channelName">Name of the channel.</param>
    /// <param name="startTime">The start time.</param>
    /// <param name="endTime">The end time.</param>
    public TimeSpectrumDescription(IInjection injection, string channelName, double startTime, double endTime)
    {
      // The background ranges are left null here, so a new description has no background until
      // ApplyBackgroundSettingsOnly or the setters fill them in.
      m_Injection = injection;
      m_ChannelName = channelName;
      m_StartTime = startTime;
      m_EndTime = endTime;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpectrumDescription"/> class.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="channelName">Name of the channel.</param>
    /// <param name="time">The time.</param>
    public TimeSpectrumDescription(IInjection injection, string channelName, double time) :
      this(injection, channelName, time, time)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpectrumDescription"/> class.
    /// </summary>
    public TimeSpectrumDescription()
    {
    }

    /// <summary>
    /// Applies the background settings only.
    /// </summary>
    /// <param name="otherTimeSpectrum">The other time spectrum.</param>
    public void ApplyBackgroundSettingsOnly(TimeSpectrumDescription otherTimeSpectrum)
    {
      // Copies all four bounds, nulls included, so a range missing in the other description clears
      // the one here; the injection, channel and main time range stay as they are.
      m_Background1StartTime = otherTimeSpectrum.Background1StartTime;
      m_Background1EndTime = otherTimeSpectrum.Background1EndTime;
      m_Background2StartTime = otherTimeSpectrum.Background2StartTime;
      m_Background2EndTime = otherTimeSpectrum.Background2EndTime;
    }

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="firstDescription">The first description.</param>
    /// <param name="secondDescription">The second description.</param>
    public static bool operator ==(TimeSpectrumDescription firstDescription,
      TimeSpectrumDescription secondDescription)
    {
      // ReferenceEquals is used because a plain null comparison would call this operator again and
      // recurse without end.
      bool leftSideNull = object.ReferenceEquals(firstDescription, null);
      bool rightSideNull = object.ReferenceEquals(secondDescription, null);

      if (leftSideNull && rightSideNull)
        return true;

      if (leftSideNull || rightSideNull)
        return false;

      // Background ranges take no part in equality, so two descriptions that differ only in their
      // backgrounds compare equal. The channel name is compared ignoring case, in the current
      // culture.
      return (firstDescription.Injection == secondDescription.Injection) &&
        (String.Compare(firstDescription.ChannelName, secondDescription.ChannelName, true,
          System.Globalization.CultureInfo.CurrentCulture) == 0) &&
        (firstDescription.StartTime == secondDescription.StartTime) &&
        (firstDescription.EndTime == secondDescription.EndTime);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="firstDescription">The first description.</param>
    /// <param name="secondDescription">The second description.</param>
    public static bool operator !=(TimeSpectrumDescription firstDescription,
      TimeSpectrumDescription secondDescription)
    {
      return !(firstDescription == secondDescription);
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object"/> is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="T:System.Object"/> to compare with this instance.</param>
    /// <returns>
    /// <c>true</c> if the specified <see cref="T:System.Object"/> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      // The is check already fails for null, so both tests give false for null; equality itself is
      // left to the operator.
      if ((obj == null) || !(obj is TimeSpectrumDescription))
        return false;
      TimeSpectrumDescription otherTimeSpectrum = (TimeSpectrumDescription)obj;
      return (this == otherTimeSpectrum);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    public override int GetHashCode()
    {
      // Injection and ChannelName must be non-null here. The channel name hash is case sensitive
      // while equality ignores case, so "UV" and "uv" compare equal but may hash differently.
      int result = (Injection.GetHashCode() << 3) ^ (ChannelName.GetHashCode() << 2) ^
        (StartTime.GetHashCode() << 1) ^ EndTime.GetHashCode();
      return result;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      // Injection must be non-null here; the background ranges are not shown in the text.
      return "TimeSpectrumDescription(" +
        "Injection=" + m_Injection.ToString() + "; " +
        "ChannelName=" + m_ChannelName + "; " +
        "StartTime=" + m_StartTime + "; " +
        "EndTime=" + m_EndTime + ")";
    }
  }
}
