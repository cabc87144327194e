namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the component match.
  /// </summary>
  public enum ComponentMatch
  {
    // The peak a spectral library search identifies.
    Library = 10,
    /// <summary>
    /// Zero is the unknown value and has no documented behavior; a default-initialized field reads
    /// as unknown, not as First.
    /// </summary>
    UnknownEnumValue = 0,
    /// <summary>
    /// Specifies that the time of the first identified peak is used as Time and Corrected Time.
    /// </summary>
    First = 1,
    /// <summary>
    /// Specifies that the time of the peak with the greatest Height is used as Time and Corrected Time.
    /// </summary>
    Greatest = 2,
    /// <summary>
    /// Specifies that the time of the peak that is closest to the Expected Time is used as Time and Corrected Time.
    /// </summary>
    Nearest = 3,
    /// <summary>
    /// Specifies that the time and other evaluation results of the peak are derived from the identification using spectrum comparison.
    /// </summary>
    Spectrum = 4,
    /// <summary>
    /// Specifies that the time and other evaluation results of the peak are derived from the identification using spectrum comparison.
    /// </summary>
    SpectrumTime = 5,
    // Matches a component by the correlation of its mass traces (020's sieve components).
    MSCorrelation = 6,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Closest = Nearest,
    Larger = Greatest,
    Any = 7,
    Smaller = 8,
    Neighbour = 9,
    // By retention time alone (068's ChemStation import).
    TimeOnly = 11
  }
}
