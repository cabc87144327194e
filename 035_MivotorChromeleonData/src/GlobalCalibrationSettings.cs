/*
 * Holds a processing method's calibration settings: calibration mode, curve-fitting model,
 * separate-calibration flag and fixed-injection sequence URI. Each setter raises PropertyChanged
 * through NotifyPropertyChanged. The mode, fitting and separate flag sit in fields tagged for
 * attribute-driven serialization, while the URI is written and read by hand in WriteTo and
 * ReadFrom. The concentration-level tolerance flag is not stored in this object but in additional
 * data reached through AdditionalDataProvider, so that provider must be assigned before the flag
 * can hold a value. AddToHash feeds all of these into a hash writer in a fixed order.
 */
namespace Mivotor.Chromeleon.Data
{
  using Mivotor.Common.Globalization;
  using Mivotor.Common.Serialization;
  using System;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  
  /// <summary>
  /// Global serializable settings for calibration
  /// </summary>
  [CmDataContract]
  [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
  [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
  public class GlobalCalibrationSettings : IGlobalCalibrationSettings, INotifyPropertyChanged, ICmSerializable, Chromeleon.Common.IHashable
  {

    #region Ctor

    /// <summary>
    /// Constructor
    /// </summary>
    public GlobalCalibrationSettings()
    {
      // Defaults for a new instance are injection-level calibration, linear fitting and no
      // separate calibration, with a null fixed sequence URI. The adapters are set directly, so no
      // PropertyChanged is raised here.
      m_CalibrationMode.Value = CalibrationMode.InjectionLevels;
      m_CurveFitting.Value = CurveFitting.Linear;
      m_SeparateCalibration = false;
    }

    /// <summary>
    /// Copy c'tor
    /// </summary>
    /// <param name="other">Object to copy</param>
    internal GlobalCalibrationSettings(GlobalCalibrationSettings other)
    {
      // The URI is rebuilt from its string form, so the copy gets its own Uri instance.
      // AdditionalDataProvider and event subscribers are not carried over, so the copy's
      // UseConcentrationLevelTolerances reads false until a provider is assigned.
      if (null != other.FixedInjectionSequence)
      {
        m_FixedInjectionSequence = new Uri(
          other.m_FixedInjectionSequence.ToString());
      }
      m_CalibrationMode.Value = other.CalibrationMode;
      m_CurveFitting.Value = other.CurveFitting;
      m_SeparateCalibration = other.SeparateCalibration;
    }
    #endregion      

    #region Properties

    /// <summary>
    /// Supplies the additional data behind UseConcentrationLevelTolerances. While null, that
    /// property reads false and ignores writes.
    /// </summary>
    internal IAdditionalDataProvider AdditionalDataProvider { get; set; }

    /// <summary>
    /// Gives access to calibration properties.
    /// </summary>
    public IInjectionSelector GetCalibrationSelector()
    {
        // The selector is chosen by the calibration mode current at the time of the call.
        return Calibration.GetCalibrationSelector(this.m_CalibrationMode.Value);
    }   

    /// <summary>
    /// Source for this value.
    /// </summary>
    [DataMember]
    [CmDataMember(MemberName = "CalibrationMode")]
    EnumSerializationAdapter<CalibrationMode> m_CalibrationMode = new EnumSerializationAdapter<CalibrationMode>();

    /// <summary>
    /// Defines how calibration is performed.
    /// </summary>
    [GlobalizedProperty(
      DisplayNameId = "GlobalCalibrationSettings_CalibrationMode_DisplayName",
      ShortNameId = "GlobalCalibrationSettings_CalibrationMode_ShortName",
      DescriptionId = "GlobalCalibrationSettings_CalibrationMode_Description")]
    public CalibrationMode CalibrationMode
    {
      get
      {
        return m_CalibrationMode.Value;
      }
      set
      {
        // The comparison keeps assignment of an unchanged value from raising PropertyChanged. The
        // same pattern is used for CurveFitting and SeparateCalibration.
        if (m_CalibrationMode.Value != value)
        {
          m_CalibrationMode.Value = value;
          NotifyPropertyChanged(PropertyCalibrationMode);
        }
      }
    }

    /// <summary>
    /// Source for this value.
    /// </summary>
    [DataMember]
    [CmDataMember(MemberName = "CurveFitting")]
    EnumSerializationAdapter<CurveFitting> m_CurveFitting = new EnumSerializationAdapter<CurveFitting>();

    /// <summary>
    /// Defines the standard calibration curve fitting model.
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "GlobalCalibrationSettings_CurveFitting_DisplayName",
      ShortNameId = "GlobalCalibrationSettings_CurveFitting_ShortName",
      DescriptionId = "GlobalCalibrationSettings_CurveFitting_Description")]
    public CurveFitting CurveFitting
    {
      get
      {
        return m_CurveFitting.Value;
      }
      set
      {
        if (m_CurveFitting.Value != value)
        {
          m_CurveFitting.Value = value;
          NotifyPropertyChanged(PropertyCurveFitting);
        }
      }
    }
    public const string PropertyCalibrationMode = "CalibrationMode";
    public const string PropertyCurveFitting = "CurveFitting";

    /// <summary>
    /// Specifies if each injection should use its own calibration settings where specified.
    /// </summary>
    [CmDataMember(MemberName = "SeparateCalibration")]
    private bool m_SeparateCalibration;

    public const string PropertySeparateCalibration = "SeparateCalibration";

    /// <summary>
    /// Specifies if each injection should use its own calibration settings where specified.
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "GlobalCalibrationSettings_SeparateCalibration_DisplayName",
      ShortNameId = "GlobalCalibrationSettings_SeparateCalibration_ShortName",
      DescriptionId = "GlobalCalibrationSettings_SeparateCalibration_Description")]
    public bool SeparateCalibration
    {
      get
      {
        return m_SeparateCalibration;
      }
      set
      {
        if (m_SeparateCalibration != value)
        {
          m_SeparateCalibration = value;
          NotifyPropertyChanged(PropertySeparateCalibration);
        }
      }
    }    

    private Uri m_FixedInjectionSequence;

    public const string PropertyFixedInjectionSequence = "FixedInjectionSequence";
     
    /// <summary>
    /// Defines the url of the sequence used for fixed injection calibration.
    /// </summary>
    [GlobalizedProperty(
      DisplayNameId = "GlobalCalibrationSettings_FixedInjectionSequence_DisplayName",
      ShortNameId = "GlobalCalibrationSettings_FixedInjectionSequence_ShortName",
      DescriptionId = "GlobalCalibrationSettings_FixedInjectionSequence_Description")]
    public Uri FixedInjectionSequence
    {
      get
      {
        return m_FixedInjectionSequence;
      }
      set
      {
        // Unlike the other setters there is no equality check, so every assignment raises
        // PropertyChanged, even one with the same URI.
        m_FixedInjectionSequence = value;
        NotifyPropertyChanged(PropertyFixedInjectionSequence);
      }
    }

    /// <summary>
    /// Specifies whether or not concentration levels should use concentration level tolerances.
    /// </summary>
    public const string PropertyUseConcentrationLevelTolerances = "UseConcentrationLevelTolerances";
    [GlobalizedProperty(
      DisplayNameId = "GlobalCalibrationSettings_UseConcentrationLevelTolerances_DisplayName",
      ShortNameId = "GlobalCalibrationSettings_UseConcentrationLevelTolerances_ShortName",
      DescriptionId = "GlobalCalibrationSettings_UseConcentrationLevelTolerances_Description")]
    public bool UseConcentrationLevelTolerances
    {
      get
      {
        ProcessingMethodAdditionalData data = AdditionalData;
        // Both a missing data object and a stored null flag yield false.
        return data == null ? default(bool) : data.UseConcentrationLevelTolerances.GetValueOrDefault();
      }
      set
      {
        ProcessingMethodAdditionalData data = AdditionalData;
        if (data != null)
        {
          // This compares a nullable stored value with a plain bool. If the stored flag is null
          // and false is assigned, the values differ, so false is stored and the event fires.
          if (data.UseConcentrationLevelTolerances != value)
          {
            data.UseConcentrationLevelTolerances = value;
            NotifyPropertyChanged(PropertyUseConcentrationLevelTolerances);
          }
        }
      }
    }

    /// <summary>
    /// Resolved on each access rather than cached, so replacing the provider takes effect
    /// immediately.
    /// </summary>
    private ProcessingMethodAdditionalData AdditionalData => AdditionalDataProvider?.AdditionalData;

    #endregion

    #region PropertyChanged

    /// <summary>
    /// Notifies listeners of a property change.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(String info)
    {
      // Copying the delegate to a local keeps a concurrent unsubscribe between the null check and
      // the call from causing a null invocation.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(info));
      }
    }
    #endregion

    #region ICmSerializable Members

    /// <summary>
    /// Reads the object from a serialization source.
    /// </summary>
    /// <param name="source">Source to read from.</param>
    public void ReadFrom(ICmSerializationSource source)
    {
      String fixedInjectionSequenceString;
      // If the string is not present, the field keeps its current value, which is null for a
      // freshly constructed instance. A string that Uri cannot parse as an absolute URI throws
      // here.
      if (source.ReadString(PropertyFixedInjectionSequence, out fixedInjectionSequenceString, false))
      {
        m_FixedInjectionSequence = new Uri(fixedInjectionSequenceString);
      }      
    }

    /// <summary>
    /// Writes the object to a serialization target.
    /// </summary>
    /// <param name="target">Target to write to.</param>
    public void WriteTo(ICmSerializationTarget target)
    {
      // A null URI writes nothing, and ReadFrom then leaves the field null on reload, so the two
      // methods round-trip.
      if (null != this.m_FixedInjectionSequence)
      {
        target.WriteString(PropertyFixedInjectionSequence,
          this.m_FixedInjectionSequence.ToString());
      }
    }

    #endregion

    #region IHashable Members
    /// <summary>
    /// see <see cref="Chromeleon.Common.IHashable"/>
    /// </summary>
    /// <param name="writer">see <see cref="Chromeleon.Common.IHashable"/></param>
    public void AddToHash(Chromeleon.Common.IHashWriter writer)
    {
      // The write order defines the hash, so reordering these calls changes hashes of otherwise
      // equal settings.
      writer.WriteEnum(CalibrationMode);
      writer.WriteEnum(CurveFitting);
      writer.WriteBool(SeparateCalibration);
      writer.WriteUri(FixedInjectionSequence);
      // The tolerance flag contributes only when a provider, its data and a stored value all
      // exist. An unset flag and a missing provider therefore hash alike, while an explicit false
      // hashes differently from both.
      ProcessingMethodAdditionalData data = AdditionalData;
      if (data != null)
      {
        if (data.UseConcentrationLevelTolerances != null)
        {
          writer.WriteBool(UseConcentrationLevelTolerances);
        }
      }
    }
    #endregion

  }    
}
