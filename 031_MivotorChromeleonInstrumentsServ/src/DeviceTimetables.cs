namespace Mivotor.Chromeleon.Instruments.Server
{
  using System;
  using System.Collections.Generic;
  using Mivotor.Chromeleon.Data.Exceptions;
  using Mivotor.InstrumentServerInterfaces;

  /// <summary>
  /// Exposes a gradient timetable that can be modified on the device.
  /// </summary>
  public class DeviceTimetables : GradientTimetable
  {
    /// <summary>
    /// Initial value for the entity tag.
    /// </summary>
    internal const string InitialETag = "InitialETag";

    /// <summary>
    /// Backing field for still valid steps and new steps. 
    /// </summary>
    private List<AuditTrailMessage> m_NewSteps;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceTimetables"/> class.
    /// </summary>
    public DeviceTimetables()
    {
      // Until the first FinishUpdate, ETag holds this fixed marker, so callers can tell that the
      // device has not been read yet.
      this.ETag = DeviceTimetables.InitialETag;
    }

    /// <summary>
    /// Gets the list of new timetable steps that are added while this instance is in update mode.
    /// </summary>
    /// <value>The new steps.</value>
    internal IList<AuditTrailMessage> NewSteps
    {
      get
      {
        // Null outside update mode.
        return m_NewSteps;
      }
    }

    /// <summary>
    /// Begins the update mode. In update mode <see cref="GradientTimetable.Steps"/> that are parsed from the 
    /// device are added to a list of new steps.
    /// </summary>
    internal void BeginUpdate()
    {
      // Calling BeginUpdate again discards any steps collected so far.
      m_NewSteps = new List<AuditTrailMessage>();
    }

    /// <summary>
    /// Finishes the update mode. In update mode <see cref="GradientTimetable.Steps"/> that are parsed from the 
    /// device are added to a list of new steps.
    /// </summary>
    /// <param name="eTag">The E tag of the updated <see cref="GradientTimetable"/>.</param>
    internal void FinishUpdate(string eTag)
    {
      // eTag validation
      if (string.IsNullOrEmpty(eTag))
      {
        // The eTag is validated before anything else, so an invalid tag leaves the update mode and
        // the collected steps untouched.
        throw new StringArgumentNullOrEmptyException("eTag");
      }
      // Steps are ordered by retention time before they replace the current timetable; calling
      // this without BeginUpdate throws a NullReferenceException here.
      m_NewSteps.Sort(new AuditTrailMessageRetentionTimeComparer());
      this.ReplaceSteps(eTag, m_NewSteps);
      // Clearing the list ends update mode.
      m_NewSteps = null;
    }
  }
}
