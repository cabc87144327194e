using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.RawData;

/// <summary> Base class for reading the spectra of a spectral field.
/// </summary>
///
[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Naming",
  "CA1710:IdentifiersShouldHaveCorrectSuffix",
 Justification = "This name is more appropriate than e.g. SpectraCollection." )]
public abstract class SpectralFieldReader : ISpectralFieldReader, IEnumerable<ISpectrum>
{
  #region Constructor / destructor

  /// <summary> Initializes a new instance of the <see cref="SpectralFieldReader"/> class. </summary>
  /// <param name="spectralField"> The asset that should be read. </param>
  /// <exception cref="ArgumentNullException"> <paramref name="spectralField"/> is <b>null</b>. </exception>
  protected SpectralFieldReader( ISpectralField spectralField )
  {
    if( spectralField == null )
    {
      throw new ArgumentNullException( "spectralField" );
    }

    m_Metadata = spectralField.Metadata as SpectralFieldMetadata;
    m_SpectralField = spectralField;
  }

  /// <summary> Initializes a new instance of the <see cref="SpectralFieldReader"/> class. </summary>
  /// <param name="metadata"> The global metadata (for all scans) of the scan field </param>
  protected SpectralFieldReader( SpectralFieldMetadata metadata )
  {
    m_Metadata = metadata;
  }

  /// <summary> Initializes a new instance of the <see cref="SpectralFieldReader"/> class. </summary>
  /// <param name="spectralFieldReader"> The spectral field reader that should be cloned. </param>
  /// <exception cref="ArgumentNullException"> <paramref name="spectralFieldReader"/> is <b>null</b>. </exception>
  protected SpectralFieldReader( ISpectralFieldReader spectralFieldReader )
  {
    if( spectralFieldReader == null )
    {
      throw new ArgumentNullException( "spectralFieldReader" );
    }

    // A source that is not a SpectralFieldReader leaves both metadata and field null, so the new
    // reader cannot be used until Metadata is set.
    SpectralFieldReader sourceReader = spectralFieldReader as SpectralFieldReader;
    if( sourceReader == null )
    {
      return;
    }
    // The metadata is deep-copied so the clone can change it freely, but the spectral field itself
    // is shared with the source reader.
    m_Metadata = new SpectralFieldMetadata( sourceReader.Metadata );
    m_SpectralField = sourceReader.SpectralField;
  }

  #endregion

  #region Data

  private SpectralFieldMetadata m_Metadata;
  private ISpectralField m_SpectralField;

  #endregion

  #region Properties

  /// <summary>
  /// Gets or sets the spectral field metadata object.
  /// </summary>
  protected internal SpectralFieldMetadata Metadata
  {
    get { return m_Metadata; }
    set { m_Metadata = value; }
  }

  /// <summary>
  /// Gets the spectral field.
  /// </summary>
  public ISpectralField SpectralField
  {
    get { return m_SpectralField; }
  }
  #endregion  
  // Properties

  #region IEnumerable<ISpectrum> Members

  /// <summary> Reads spectra from the field with specified indexes. Returns spectra from
  ///           an internal buffer if the <paramref name="indexes"/> are loaded
  ///           without using the underlying storage.
  ///           Returns <b>null</b> if this field hasn't been opened.
  /// </summary>
  /// <param name="indexes"> A set of indexes. </param>
  /// <returns> An array <see cref="ISpectrum"/> (mutable),
  ///           or <b>null</b> if this field hasn't been opened.
  /// </returns>
  /// <exception cref="ArgumentOutOfRangeException">
  ///   At least one of <paramref name="indexes"/> is outside of this field, including the
  ///   case when this field hasn't been opened.
  /// </exception>
  public abstract IEnumerable<ISpectrum> GetSpectra( IEnumerable<int> indexes );

  /// <summary>
  /// Returns an enumerator that iterates through the spectra.
  /// </summary>
  /// <returns>A System.Collections.Generic.IEnumerator that can be used to iterate through the trace.</returns>
  public virtual IEnumerator<ISpectrum> GetEnumerator()
  {
    // Count is read again on every step, so spectra added while enumerating are included.
    for( int i = 0; i < Count; i++ )
    {
      yield return this[i];
    }
  }

  /// <summary>
  /// Returns an enumerator that iterates through the spectra.
  /// </summary>
  /// <returns>A System.Collections.IEnumerator that can be used to iterate through the spectra.</returns>
  IEnumerator IEnumerable.GetEnumerator()
  {
    return this.GetEnumerator();
  }

  /// <summary>
  /// Returns an enumerator that iterates through the spectra.
  /// </summary>
  /// <returns>A System.Collections.Generic.IEnumerator that can be used to iterate through the spectra.</returns>
  IEnumerator<ISpectrum> IEnumerable<ISpectrum>.GetEnumerator()
  {
    return this.GetEnumerator();
  }

  #endregion

  #region ISpectralFieldReader Members

  /// <summary>
  /// Gets a value indicating whether spectra are recorded time-continuously.
  /// </summary>
  public bool IsTimeContinuous
  {
    get { return this.Metadata.IsTimeContinuous; }
  }

  /// <summary>
  /// Gets the axis for the time with its physical unit and quantity like time in minutes and data collection.
  /// </summary>
  public virtual IAxis TimeAxis
  {
    get { return this.Metadata.TimeAxis; }
  }

  /// <summary>
  /// Gets the minimum time between successive spectra.
  /// </summary>
  public double StepMin
  {
    get { return this.Metadata.StepMin; }
  }

  /// <summary>
  /// Gets the maximum time between successive spectra.
  /// </summary>
  public double StepMax
  {
    get { return this.Metadata.StepMax; }
  }

  /// <summary>
  /// Gets the axis for the x axis, like wavelength in nm and wavelength of excitation. Is <b>null</b> for a single dimension signal.
  /// </summary>
  public IAxis ScanAxis
  {
    get { return this.Metadata.ScanAxis; }
  }

  /// <summary>
  /// Gets the axis for the y axis, like milliabsorption in mAU.
  /// </summary>
  public IAxis SignalAxis
  {
    get { return this.Metadata.SignalAxis; }
  }

  /// <summary>
  /// Gets the name of the chromatogram.
  /// </summary>
  public string Name
  {
    get { return this.Metadata.Name; }
  }

  /// <summary>
  /// Gets a value indicating whether the spectral field acquisition has ended.
  /// </summary>
  public bool IsFinished
  {
    get { return this.Metadata.IsFinished; }
  }

  /// <summary>
  /// Gets the type of the detector.
  /// </summary>
  public DetectorType DetectorType
  {
    get { return this.Metadata.DetectorType; }
  }

  /// <summary>
  /// Gets the name of the detector device.
  /// </summary>
  public string DetectorDevice
  {
    get { return this.Metadata.DetectorDevice; }
  }

  /// <summary>
  /// Gets the serial number of the detector device.
  /// </summary>
  public string DetectorSerialNumber
  {
    get { return this.Metadata.DetectorSerialNumber; }
  }

  /// <summary>
  /// Gets an identification string indicating the driver that recorded the raw data.
  /// </summary>
  public string DriverId
  {
    get { return this.Metadata.DriverId; }
  }

  #endregion

  #region ISpectralField Members

  /// <summary>
  /// Gets the number of spectra in the spectral field.
  /// </summary>
  public int Count
  {
    get { return this.RetentionTimes.Count; }
  }

  /// <summary>
  /// Returns the index of the spectrum with the next lower or equal retention time.
  /// </summary>
  /// <param name="time">The time.</param>
  /// <returns>Index</returns>
  public int IndexAtOrBefore( double time )
  {
    var times = this.RetentionTimes as List<double>;
    return IndexAtOrBefore( times, time );
  }

  /// <summary>
  /// Returns the index of the spectrum with the next larger or equal retention time.
  /// </summary>
  /// <param name="time">The time.</param>
  /// <returns>Index</returns>
  public int IndexAtOrAfter( double time )
  {
    var times = this.RetentionTimes as List<double>;
    return IndexAtOrAfter( times, time );
  }

  /// <summary>
  /// Gets the time series of the spectra.
  /// </summary>
  /// <seealso cref="Count"/>
  public virtual IList<double> RetentionTimes
  {
    get { return m_SpectralField.RetentionTimes; }
  }

  /// <summary> Creates a spectrum for <paramref name="time"/> by interpolating in
  ///           two internal buffers. If spectra are being added, <paramref name="time"/>
  ///           should be less than <see cref="IRawDataSink.LastTime"/>.
  ///           Throws an exception if spectra are not time continuous,
  ///           see <see cref="ISpectralField.IsTimeContinuous"/>.
  /// </summary>
  /// <param name="time"> The time. </param>
  /// <exception cref="InvalidOperationException"> No spectra.
  ///   Either <see cref="ISpectralField.IsTimeContinuous"/> is <c>false</c>
  ///   or the field hasn't been opened.
  /// </exception>
  public virtual ISpectrum InterpolateSpectrum( double time )
  {
    // Interpolation requires at least one spectrum and a continuous time series; both checks must
    // precede the index lookups, which throw their own, less specific exceptions.
    if( this.Count == 0 )
    {
      throw new InvalidOperationException( Properties.Resources.ErrorNoSpectra );
    }
    if( !this.IsTimeContinuous )
    {
      throw new InvalidOperationException( Properties.Resources.ErrorNoTimeContinuousSpectra );
    }

    // Both lookups shift the time by 1e-12 in opposite directions, so a time within that distance
    // of a recorded spectrum gives the same index twice and returns that spectrum unchanged.
    int index1 = this.IndexAtOrBefore( time );
    int index2 = this.IndexAtOrAfter( time );
    if( index1 == index2 )
    {
      return this[index1];
    }

    ISpectrum spectrum1 = this[index1];
    ISpectrum spectrum2 = this[index2];

    // Linear weights. weight2 is the share of spectrum1 and weight1 the share of spectrum2, which
    // is why they are passed crosswise. Example: times 1.0 and 2.0 at time 1.25 give weight2 =
    // 0.75 for spectrum1 and weight1 = 0.25 for spectrum2.
    double weight2 = ( spectrum2.RetentionTime - time ) /
      ( spectrum2.RetentionTime - spectrum1.RetentionTime );
    double weight1 = 1.0 - weight2;

    IDataPointList comparer = new LinearlyCombinedDataPointList( weight2, spectrum1, weight1, spectrum2 );
    return CreateInterpolatedSpectrum( comparer, time, spectrum1, spectrum2 );
  }


  /// <summary>
  /// Gets a collection of structured metadata (i.e. values that are labelled by an id field) that is associated with every spectrum.
  /// </summary>
  public System.Collections.ObjectModel.ReadOnlyCollection<IMetadataItem> StructuredSpectrumMetadata
  {
    get { return this.m_Metadata.StructuredSpectrumMetadata; }
  }

  /// <summary>
  /// Gets all time periods for which the lamp (or another device part) was turned off.
  /// </summary>
  /// <seealso cref="SpectralFieldMetadata.HoldPeriods"/>
  public System.Collections.ObjectModel.ReadOnlyCollection<HoldPeriod> HoldPeriods
  {
    get { return this.m_Metadata.HoldPeriods; }
  }

  #endregion //ISpectralField Members 

  #region Protected methods

  /// <summary>
  /// Creates a spectrum for <see cref="ISpectralField.InterpolateSpectrum"/>.
  /// </summary>
  /// <param name="interpolatedPoints"> The result of interpolating the points of two other spectra. </param>
  /// <param name="time"> The retention time of the created spectrum. </param>
  /// <param name="leftSpectrum"> The left spectrum from which the points were interpolated. </param>
  /// <param name="rightSpectrum"> The right spectrum from which the points were interpolated. </param>
  protected virtual ISpectrum CreateInterpolatedSpectrum( IDataPointList interpolatedPoints, double time,
    ISpectrum leftSpectrum, ISpectrum rightSpectrum )
  {
    // The interpolated spectrum takes its axes from the left spectrum only, so both neighbours are
    // expected to share the same axes.
    SpectrumMetadata metadata = new SpectrumMetadata( time, leftSpectrum.ScanAxis, leftSpectrum.SignalAxis );
    if( leftSpectrum.AdditionalMetadata != null && rightSpectrum.AdditionalMetadata != null )
    {
      IMetadataItem rightItem;
      // Only items that are present and equal in both neighbours are kept. A value that differs
      // between the two scans has no interpolated meaning, so it is dropped.
      foreach( var leftItem in leftSpectrum.AdditionalMetadata.Values )
      {
        if( rightSpectrum.AdditionalMetadata.TryGetValue( leftItem.ShortName, out rightItem )
          && leftItem.Equals( rightItem ) )
        {
          metadata.AdditionalData.Add( leftItem.ShortName, leftItem );
        }
      }
    }

    var result = new Spectrum( interpolatedPoints, metadata );
    return result;
  }

  #endregion

  #region Raw data completeness checking

  /// <summary> Returns the amount of raw data in the field.</summary>
  /// <returns>The size of the raw data that describe all spectra in this field, in bytes.</returns>
  public long TotalRawDataSize()
  {
    long result = 0;
    for( int i = 0; i < Count; i++ )
    {
      // This sums the encoded byte lengths, not the decoded point counts, and fetches every
      // spectrum once.
      int length = m_SpectralField.GetSpectrum( i ).Length;
      result += length;
    }
    return result;
  }

  /// <summary> Returns the average amount of raw data per spectrum. </summary>
  /// <returns> The average size of a raw spectrum in this field, in bytes. </returns>
  public double AverageRawSpectrumSize()
  {
    // An empty field returns 0 instead of dividing by zero.
    double result = Count > 0 ? (double)TotalRawDataSize() / Count : 0;
    return result;
  }

  #endregion // Raw data completeness checking

  #region Utilities

  /// <summary>
  /// Returns the index of the first spectrum at or before the given time.
  /// </summary>
  /// <param name="retentionTimes">List of retention times</param>
  /// <param name="time">The time.</param>
  /// <returns>Index</returns>
  /// <exception cref="ArgumentOutOfRangeException">Time is before the first spectrum.</exception>
  public static int IndexAtOrBefore( List<double> retentionTimes, double time )
  {
    if( retentionTimes.Count <= 0 )
    {
      throw new InvalidOperationException( Properties.Resources.ErrorNoSpectra );
    }

    // add epsilon to take possible floating point rounding errors into account
    time += 1e-12;
    int index;
    double timeFirst = retentionTimes[0];
    double timeLast = retentionTimes[retentionTimes.Count - 1];
    // Only a time before the first spectrum is an error. Any time at or past the last spectrum
    // clamps to the last index.
    if( time < timeFirst )
    {
      string message = string.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorTimeBeforeFirstSpectrumFormat, time, timeFirst );
      throw new ArgumentOutOfRangeException( "time", message );
    }
    else if( time >= timeLast )
    {
      index = retentionTimes.Count - 1;
    }
    else
    {
      // A miss returns the complement of the first larger element's index, so ~index - 1 is the
      // last element below the time. Example: times [1, 2, 3] at time 2.5 give ~2, and the result
      // is 1.
      index = retentionTimes.BinarySearch( time );
      if( index < 0 )
      {
        index = ~index - 1;
      }
    }
    return index;
  }


  /// <summary>
  /// Returns the index of the first spectrum at or after the given time.
  /// </summary>
  /// <param name="retentionTimes">List of retention times</param>
  /// <param name="time">The time.</param>
  /// <returns>Index</returns>
  /// <exception cref="ArgumentOutOfRangeException">Time is after the last spectrum.</exception>
  public static int IndexAtOrAfter( List<double> retentionTimes, double time )
  {
    if( retentionTimes.Count <= 0 )
    {
      throw new InvalidOperationException( Properties.Resources.ErrorNoSpectra );
    }

    // subtract epsilon to take possible floating point rounding errors into account
    time -= 1e-12;
    int index;
    double timeFirst = retentionTimes[0];
    double timeLast = retentionTimes[retentionTimes.Count - 1];
    // This mirrors IndexAtOrBefore: only a time after the last spectrum throws, and any time at or
    // before the first spectrum clamps to 0.
    if( time > timeLast )
    {
      string message = string.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorTimeAfterLastSpectrumFormat, time, timeLast );
      throw new ArgumentOutOfRangeException( "time", message );
    }
    else if( time <= timeFirst )
    {
      index = 0;
    }
    else
    {
      // On a miss, ~index is the first element greater than the time. Example: times [1, 2, 3] at
      // time 2.5 give index 2.
      index = retentionTimes.BinarySearch( time );
      if( index < 0 )
      {
        index = ~index;
      }
    }
    return index;
  }

  #endregion // Utilities

  #region abstract

  /// <summary>
  /// Gets the indexed spectrum.
  /// </summary>
  /// <param name="index">The index.</param>
  /// <returns>Spectrum of <paramref name="index"/> </returns>
  public abstract ISpectrum this[int index] { get; }

  #endregion // abstract
}
