using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.RawData;

/// <summary> Holds the spectral field metadata. </summary>
[CmDataContract]
public class SpectralFieldMetadata :
  ISpectralFieldMetadata,
  ICloneable,
  ICmExtensibleDataObject,
  IHashable
{
  #region Constructor / destructor

  /// <summary>Initializes a new instance of the <see cref="SpectralFieldMetadata"/> class.</summary>
  public SpectralFieldMetadata()
  {
    // Defaults: an unknown kind, continuous and finished acquisition, and a detector type of 1,
    // the same value the DetectorType getter returns when no adapter exists.
    this.RawSpectraKind = RawSpectraKind.UnknownEnumValue;
    m_IsTimeContinuous = true;
    m_IsFinished = true;
    DetectorType = (DetectorType)1; // signal

    this.InitStructuredSpectrumMetadataList( null );
    this.InitHoldPeriodList();
  }

  /// <summary>Initializes a new instance of the <see cref="SpectralFieldMetadata"/> class.</summary>
  /// <param name="source">Source metadata.</param>
  public SpectralFieldMetadata( SpectralFieldMetadata source )
  {
    if( source == null )
    {
      throw new ArgumentNullException( "source" );
    }

    RawSpectraKind = source.RawSpectraKind;
    m_IsTimeContinuous = source.IsTimeContinuous;

    if( source.TimeAxis != null )
    {
      // Axes are cloned so the copy does not share them with the source; structured items are
      // cloned as well, below.
      m_TimeAxis = source.TimeAxis.Clone() as Axis;
    }
    m_StepMin = source.StepMin;
    m_StepMax = source.StepMax;

    if( source.ScanAxis != null )
    {
      m_ScanAxis = source.ScanAxis.Clone() as Axis;
    }
    if( source.SignalAxis != null )
    {
      m_SignalAxis = source.SignalAxis.Clone() as Axis;
    }

    m_Name = source.Name;
    m_IsFinished = source.IsFinished;
    
    DetectorType = source.DetectorType;
    m_DetectorDevice = source.DetectorDevice;
    m_DetectorSerialNumber = source.DetectorSerialNumber;
    m_DriverId = source.DriverId;

    this.InitStructuredSpectrumMetadataList( source.m_StructuredSpectrumMetadata );

    var holdPeriods = source.HoldPeriods;
    if( holdPeriods == null )
    {
      InitHoldPeriodList();
    }
    else
    {
      // Hold periods get a new list holding the same elements as the source.
      m_HoldPeriods = new List<HoldPeriod>( holdPeriods );
    }

    // Extension data is shared by reference, not copied, so unknown serialized members survive a
    // round trip through the copy.
    CmExtensionDataObject extData = ( (ICmExtensibleDataObject)source ).ExtensionData;
    if( extData != null )
    {
      ( (ICmExtensibleDataObject)this ).ExtensionData = extData;
    }
  }

  #endregion

  #region Serialization

  /// <summary>
  /// Members with this condition are left out when serializing for the database. The structured
  /// metadata and hold periods below have no condition and are always serialized.
  /// </summary>
  [CmDataMember (MemberName = "RawSpectraKind", Condition = "!" + SerializeForDatabaseCondition)]
  private EnumSerializationAdapter<RawSpectraKind> m_RawSpectraKind;
  [CmDataMember (MemberName = "IsTimeContinuous", Condition = "!" + SerializeForDatabaseCondition)]
  private bool m_IsTimeContinuous;
  [CmDataMember (MemberName = "TimeAxis", Condition = "!" + SerializeForDatabaseCondition)]
  private Axis m_TimeAxis;
  [CmDataMember (MemberName = "StepMin", Condition = "!" + SerializeForDatabaseCondition)]
  private double m_StepMin;
  [CmDataMember (MemberName = "StepMax", Condition = "!" + SerializeForDatabaseCondition)]
  private double m_StepMax;
  [CmDataMember (MemberName = "ScanAxis", Condition = "!" + SerializeForDatabaseCondition)]
  private Axis m_ScanAxis;
  [CmDataMember (MemberName = "SignalAxis", Condition = "!" + SerializeForDatabaseCondition)]
  private Axis m_SignalAxis;
  [CmDataMember (MemberName = "Name", Condition = "!" + SerializeForDatabaseCondition)]
  private string m_Name;
  [CmDataMember (MemberName = "IsFinished", Condition = "!" + SerializeForDatabaseCondition)]
  private bool m_IsFinished;
  [CmDataMember (MemberName = "DetectorType", Condition = "!" + SerializeForDatabaseCondition)]
  private EnumSerializationAdapter<DetectorType> m_DetectorType;
  [CmDataMember (MemberName = "DetectorDevice", Condition = "!" + SerializeForDatabaseCondition)]
  private string m_DetectorDevice;
  [CmDataMember (MemberName = "DetectorSerialNumber", Condition = "!" + SerializeForDatabaseCondition)]
  private string m_DetectorSerialNumber;
  [CmDataMember (MemberName = "DriverId", Condition = "!" + SerializeForDatabaseCondition)]
  private string m_DriverId;

  [CmDataMember( MemberName = "StructuredSpectrumMetadata", KnownType = typeof( MetadataItem ) )]
  private List<IMetadataItem> m_StructuredSpectrumMetadata;
  [CmDataMember( MemberName = "HoldPeriods", KnownType = typeof( HoldPeriod ) )]
  private List<HoldPeriod> m_HoldPeriods;

  #endregion

  #region Properties

  /// <summary>
  /// Gets or sets description of spectra that this field contains.
  /// </summary>
  public RawSpectraKind RawSpectraKind
  {
    get
    {
      // The adapter may be null after deserialization when the member was absent, so the getter
      // falls back to UnknownEnumValue.
      return m_RawSpectraKind == null ? RawSpectraKind.UnknownEnumValue : m_RawSpectraKind.Value;
    }
    set
    {
      if( m_RawSpectraKind == null )
      {
        m_RawSpectraKind = new EnumSerializationAdapter<RawSpectraKind>( value );
      }
      else
      {
        m_RawSpectraKind.Value = value;
      }
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether spectra are recorded time-continuously.
  /// </summary>
  public bool IsTimeContinuous
  {
    get { return m_IsTimeContinuous; }
    set { m_IsTimeContinuous = value; }
  }

  /// <summary>
  /// Gets or sets the axis for the time with its physical unit and quantity like time in minutes and data collection.
  /// </summary>
  public Axis TimeAxis
  {
    get
    {
      return m_TimeAxis;
    }
    set
    {
      m_TimeAxis = value;
    }
  }

  /// <summary>
  /// Gets or sets the minimum time between successive spectra.
  /// </summary>
  public double StepMin
  {
    get { return m_StepMin; }
    set { m_StepMin = value; }
  }

  /// <summary>
  /// Gets or sets the maximum time between successive spectra.
  /// </summary>
  public double StepMax
  {
    get { return m_StepMax; }
    set { m_StepMax = value; }
  }

  /// <summary>
  /// Gets or sets the axis for the x axis, like wavelength in nm and wavelength of excitation.
  /// Is <b>null</b> for a single dimension signal.
  /// </summary>
  public Axis ScanAxis
  {
    get { return m_ScanAxis; }
    set { m_ScanAxis = value; }
  }

  /// <summary>
  /// Gets or sets the axis for the y axis, like milliabsorption in mAU.
  /// </summary>
  public Axis SignalAxis
  {
    get
    {
      return m_SignalAxis;
    }
    set
    {
      m_SignalAxis = value;
    }
  }

  /// <summary>
  /// Gets or sets the name of the spectrum.
  /// </summary>
  public string Name
  {
    get { return m_Name; }
    set { m_Name = value; }
  }

  /// <summary>
  /// Gets or sets a value indicating whether the spectral field acquisition has ended.
  /// </summary>
  public bool IsFinished
  {
    get { return m_IsFinished; }
    set { m_IsFinished = value; }
  }

  /// <summary>
  /// Gets or sets the type of the detector.
  /// </summary>
  public DetectorType DetectorType
  {
    get { return m_DetectorType == null ? (DetectorType)1 : m_DetectorType.Value; }
    set
    {
      if( m_DetectorType == null )
      {
        m_DetectorType = new EnumSerializationAdapter<DetectorType>( value );
      }
      else
      {
        m_DetectorType.Value = value;
      }
    }
  }

  /// <summary>
  /// Gets or sets the name of the detector device (used for naming the injections list entries).
  /// </summary>
  public string DetectorDevice
  {
    get { return m_DetectorDevice; }
    set { m_DetectorDevice = value; }
  }

  /// <summary>
  /// Gets or sets the serial number of the detector device.
  /// </summary>
  public string DetectorSerialNumber
  {
    get { return m_DetectorSerialNumber; }
    set { m_DetectorSerialNumber = value; }
  }

  /// <summary>
  /// Gets or sets an identification string that indicates the driver that recorded the raw data.
  /// </summary>
  public string DriverId
  {
    get { return m_DriverId; }
    set { m_DriverId = value; }
  }

  /// <summary>
  /// Gets a collection of structured metadata (i.e. values that are labelled by an id field) that is associated with every spectrum.
  /// </summary>
  public System.Collections.ObjectModel.ReadOnlyCollection<IMetadataItem> StructuredSpectrumMetadata
  {
    get
    {
      // The list may be null after deserialization, so it is created on first access.
      if( m_StructuredSpectrumMetadata == null )
      {
        this.InitStructuredSpectrumMetadataList( null );
      }

      return m_StructuredSpectrumMetadata.AsReadOnly();
    }
  }

  /// <summary> Adds the given metadata item to <see cref="StructuredSpectrumMetadata"/>.
  /// </summary>
  /// <param name="item"> The specified item. </param>
  public void AddToStructuredSpectrumMetadata( IMetadataItem item )
  {
    if( m_StructuredSpectrumMetadata == null )
    {
      this.InitStructuredSpectrumMetadataList( null );
    }

    m_StructuredSpectrumMetadata.Add( item );
  }

  /// <summary>
  /// Gets all time periods for which the lamp (or another device part) was turned off.
  /// </summary>
  /// <seealso cref="AddHoldPeriod"/>
  /// <seealso cref="RemoveAllHoldPeriods"/>
  /// <remarks>
  /// This property returns <b>null</b> if no list of hold periods exists.
  /// </remarks>
  public System.Collections.ObjectModel.ReadOnlyCollection<HoldPeriod> HoldPeriods
  {
    get
    {
      // Unlike the structured metadata, this returns null instead of creating an empty list.
      return m_HoldPeriods == null ? null : m_HoldPeriods.AsReadOnly();
    }
  }

  /// <summary> Adds the given time period to <see cref="HoldPeriods"/>.
  /// </summary>
  /// <param name="holdPeriod"> The time period to be added. </param>
  /// <exception cref="ArgumentException">
  ///   The start time of <paramref name="holdPeriod"/> is after its end time.
  /// </exception>
  ///
  /// <exception cref="RawDataException">
  ///   The start time of <paramref name="holdPeriod"/> is before the
  ///   end time of a previously stored time period.
  /// </exception>
  public void AddHoldPeriod( HoldPeriod holdPeriod )
  {
    // A period with StartTime equal to EndTime is allowed; only a reversed period is rejected.
    if( holdPeriod.StartTime > holdPeriod.EndTime )
    {
      throw new ArgumentException( Properties.Resources.ErrorInvalidHoldPeriod );
    }
    // This creates the list only if it is null; existing entries are kept.
    InitHoldPeriodList();
    int count = m_HoldPeriods.Count;
    if( count > 0 )
    {
      var prevHoldPeriod = m_HoldPeriods[count - 1];
      // Periods must be added in time order and must not overlap, though they may touch. Example:
      // after 1.0 to 2.0, a period starting at 2.0 is accepted and one starting at 1.5 throws.
      if( holdPeriod.StartTime < prevHoldPeriod.EndTime )
      {
        string message = string.Format( CultureInfo.CurrentCulture,
          Properties.Resources.ErrorOverlappingHoldPeriodFormat, holdPeriod.StartTime, prevHoldPeriod.EndTime );
        throw new RawDataException( message );
      }
    }

    m_HoldPeriods.Add( holdPeriod );
  }

  /// <summary> Removes all time periods from <see cref="HoldPeriods"/>. </summary>
  /// <seealso cref="AddHoldPeriod"/>
  /// <seealso cref="RemoveAllHoldPeriods"/>
  public void RemoveAllHoldPeriods()
  {
    if( m_HoldPeriods != null )
    {
      m_HoldPeriods.Clear();
    }
  }

  #endregion //Properties

  #region ISpectralFieldMetadata Members

  IAxis ISpectralFieldMetadata.TimeAxis
  {
    get { return m_TimeAxis; }
  }

  IAxis ISpectralFieldMetadata.ScanAxis
  {
    get { return m_ScanAxis; }
  }

  IAxis ISpectralFieldMetadata.SignalAxis
  {
    get { return m_SignalAxis; }
  }
  #endregion

  /// <summary> Clones the current spectral field metadata.
  /// </summary>
  /// <returns>SpectralFieldMetadata</returns>
  public virtual object Clone()
  {
    SpectralFieldMetadata copy = new SpectralFieldMetadata( this );
    return copy;
  }

  internal EnumSerializationAdapter<DetectorType> DetectorTypeSerializationAdapter
  {
    get { return m_DetectorType; }
  }

  private void InitStructuredSpectrumMetadataList( ICollection<IMetadataItem> sourceItems )
  {
    // m_StructuredSpectrumMetadata == null --> create new list
    // otherwise --> clear existing list

    if( m_StructuredSpectrumMetadata == null )
    {
      // A list that already exists is reused and emptied, never replaced, so collections
      // previously returned by AsReadOnly still view it.
      m_StructuredSpectrumMetadata = ( sourceItems == null )
        ? new List<IMetadataItem>()
        : new List<IMetadataItem>( sourceItems.Count );
    }
    else
    {
      m_StructuredSpectrumMetadata.Clear();
    }

    if( sourceItems != null )
    {
      foreach( IMetadataItem item in sourceItems )
      {
        // Each item is copied into a MetadataItem, so the new list shares no items with the
        // source.
        MetadataItem itemClone = new MetadataItem( item );
        m_StructuredSpectrumMetadata.Add( itemClone );
      }
    }
  }

  private void InitHoldPeriodList()
  {
    if( m_HoldPeriods == null )
    {
      m_HoldPeriods = new List<HoldPeriod>();
    }
  }

  #region ICmExtensibleDataObject Members

  /// <summary>
  /// Gets or sets the structure that contains extra data about this type.
  /// </summary>
  public CmExtensionDataObject ExtensionData { get; set; }

  #endregion

  #region IHashable Members

  /// <summary> Adds members to the given hash code. </summary>
  /// <param name="writer">The writer.</param>
  public void AddToHash( IHashWriter writer )
  {
    // The write order is part of the hash, so reordering, adding or removing a line changes every
    // hash computed. Name is not part of the hash.
    writer.WriteBool( this.IsTimeContinuous );
    writer.WriteObject( this.TimeAxis );
    writer.WriteDouble( this.StepMin );
    writer.WriteDouble( this.StepMax );
    writer.WriteObject( this.ScanAxis );
    writer.WriteObject( this.SignalAxis );
    writer.WriteBool( this.IsFinished );
    writer.WriteEnum( this.DetectorType );
    writer.WriteString( this.DetectorDevice );
    writer.WriteString( this.DetectorSerialNumber );
    writer.WriteString( this.DriverId );
    writer.WriteEnum( this.RawSpectraKind );
    // Structured items are written keyed by ShortName, while hold periods are written as an
    // unsorted collection.
    writer.WriteElements<IMetadataItem>( this.StructuredSpectrumMetadata, s => s.ShortName );
    writer.WriteUnsorted<HoldPeriod>( this.HoldPeriods );
  }

  #endregion

  #region internal 

  public const string SerializeForDatabaseCondition = "SerializeForDatabase";
  /// <summary>
  /// A prefixed "!" negates the condition, so members marked with it are skipped when serializing
  /// for the database.
  /// </summary>
  internal const string DontSerializeForDatabaseCondition = "!" + SerializeForDatabaseCondition;

  #endregion
}
