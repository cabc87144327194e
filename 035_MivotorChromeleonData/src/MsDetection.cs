/*
 * Holds the MS detection settings of a processing method: the selected algorithm plus one settings
 * object for each of four algorithms (classic list, Cobra, Genesis, ICIS). The constructors create
 * all four objects and copy settings from a source. Subscribe then wires their change events, so
 * that any nested change is raised again from this object under the matching property name.
 * ReadFrom replaces objects, so it calls Unsubscribe before and Subscribe after. WriteTo writes
 * all four settings, or only the active algorithm's when the MinimalSerialization condition is
 * set, while the formatted writer and the hash always include everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Container for IDetectionSettings
  /// </summary>
  [CmDataContract(KnownTypes="GetKnownTypes")]
  public class MsDetection: IMsDetection
  {
    #region Serialization properties

    /// <summary>
    /// Indicates minimal serialization which ignores the settings of non active detection algorithms.
    /// </summary>
    public static readonly string MinimalSerialization = "MinimalSerialization";

    /// <summary>
    /// The value is serialized through an enum adapter and starts as ICIS. That value remains when
    /// no constructor assigns it, as with the protected deserialization constructor.
    /// </summary>
    [CmDataMember(MemberName = "Algorithm")]
    private readonly EnumSerializationAdapter<DetectionAlgorithmMode> m_Algorithm = new EnumSerializationAdapter<DetectionAlgorithmMode>(DetectionAlgorithmMode.ICIS);

    /// <summary>
    /// Names used for change notifications. All but PropertyAlgorithm are also element names in
    /// ReadFrom and WriteTo, so renaming one changes the stored format.
    /// </summary>
    public const string PropertyAlgorithm = "Algorithm";
    public const string PropertyChromeleonClassic = "ChromeleonClassic";
    public const string PropertyCobra = "Cobra";
    public const string PropertyGenesis = "Genesis";
    public const string PropertyIcis = "Icis";

    /// <summary>
    /// Maps each subscribed child object to the property name its changes are forwarded under. The
    /// classic list is not in it, because it raises ListChanged, which is handled separately.
    /// </summary>
    private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();
    private IGenesisDetection m_GenesisDetection;
    private IDetectionSettingList m_DetectionSettingList;
    private ISmartDetection m_SmartDetection;
    private IcisDetection m_IcisDetection;
    /// <summary>
    /// Built lazily on the first GetKnownTypes call and reused afterwards.
    /// </summary>
    private static List<Type> s_KnownTypeList;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor for deserializing only!
    /// </summary>
    protected MsDetection()
    {
    }

    /// <summary>
    /// new Constructor
    /// </summary>
    public MsDetection(IProcessingMethod processingMethod)
    {
      // All four settings objects are created fresh first. None stays null, even when the parent
      // has no MsDetection or holds an implementation of another type.
      Parent = processingMethod;
      m_DetectionSettingList = new DetectionSettingList(processingMethod);
      m_SmartDetection = new SmartDetection(processingMethod);
      m_GenesisDetection = new GenesisDetection();
      m_IcisDetection = new IcisDetection();

      // Only the active algorithm's settings are copied from the parent's existing MsDetection;
      // the other three keep their fresh defaults. For example, a parent set to Smart yields a
      // copied Cobra object and new classic, Genesis and ICIS objects.
      if (processingMethod != null && processingMethod.MsDetection != null)
      {
        var msDetection = processingMethod.MsDetection;

        Algorithm = msDetection.Algorithm;

        switch (Algorithm)
        {
          case DetectionAlgorithmMode.Classic:
            if (msDetection.ChromeleonClassic is DetectionSettingList detectionSettingList)
            {
              m_DetectionSettingList = new DetectionSettingList(detectionSettingList, processingMethod);
            }
            break;
          case DetectionAlgorithmMode.Smart:
            if (msDetection.Cobra is SmartDetection smartDetection)
            {
              m_SmartDetection = new SmartDetection(smartDetection, processingMethod);
            }
            break;
          case DetectionAlgorithmMode.Genesis:
            if (msDetection.Genesis is GenesisDetection genesisDetection)
            {
              m_GenesisDetection = new GenesisDetection(genesisDetection);
            }
            break;
          case DetectionAlgorithmMode.ICIS:
            if (msDetection.Icis is IcisDetection icisDetection)
            {
              m_IcisDetection = new IcisDetection(icisDetection);
            }
            break;
        }
      }

      // Runs last, so the handlers attach to the objects that may have been replaced in the switch
      // above.
      Subscribe();
    }

    /// <summary>
    /// Unlike the public constructor, this copies all four settings whatever the algorithm. Each as
    /// cast passes null when other holds a different implementation.
    /// </summary>
    internal MsDetection(IMsDetection other, IProcessingMethod processingMethod)
    {
      Parent = processingMethod;
      Algorithm = other.Algorithm;
      m_DetectionSettingList = new DetectionSettingList(other.ChromeleonClassic as DetectionSettingList, processingMethod);
      m_SmartDetection = new SmartDetection(other.Cobra as SmartDetection, processingMethod);
      m_GenesisDetection = new GenesisDetection(other.Genesis as GenesisDetection);
      m_IcisDetection = new IcisDetection(other.Icis as IcisDetection);

      Subscribe();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Passed to the classic and smart settings created in the constructors and in ReadFrom.
    /// </summary>
    protected IProcessingMethod Parent { get; set; }

    internal IProcessingMethod ProcessingMethod
    {
      get { return Parent; }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Must be paired with Unsubscribe. A second call without it adds duplicate helper entries, and
    /// SingleOrDefault in OnPropertyChanged throws on duplicates.
    /// </summary>
    private void Subscribe()
    {
      if (m_GenesisDetection != null)
      {
        m_GenesisDetection.PropertyChanged += OnPropertyChanged;
        m_PropertyList.Add(new NotifyPropertyHelper(m_GenesisDetection, PropertyGenesis));
      }
      if (m_SmartDetection != null)
      {
        m_SmartDetection.PropertyChanged += OnPropertyChanged;
        m_PropertyList.Add(new NotifyPropertyHelper(m_SmartDetection, PropertyCobra));
      }
      if (m_IcisDetection != null)
      {
        m_IcisDetection.PropertyChanged += OnPropertyChanged;
        m_PropertyList.Add(new NotifyPropertyHelper(m_IcisDetection, PropertyIcis));
      }
      if (m_DetectionSettingList != null)
      {
        m_DetectionSettingList.ListChanged += OnDetectionSettingListListChanged;
      }
    }


    /// <summary>
    /// Detaches the handlers and removes the helper entries of the current objects. It has to run
    /// before those fields are replaced, or the old objects keep forwarding their changes.
    /// </summary>
    private void Unsubscribe()
    {
      if (m_GenesisDetection != null)
      {
        m_GenesisDetection.PropertyChanged -= OnPropertyChanged;
        NotifyPropertyHelper toRemove = m_PropertyList.SingleOrDefault(helper => helper.Property == m_GenesisDetection);
        if (toRemove != null)
          m_PropertyList.Remove(toRemove);
      }
      if (m_SmartDetection != null)
      {
        m_SmartDetection.PropertyChanged -= OnPropertyChanged;
        NotifyPropertyHelper toRemove = m_PropertyList.SingleOrDefault(helper => helper.Property == m_SmartDetection);
        if (toRemove != null)
          m_PropertyList.Remove(toRemove);
      }
      if (m_IcisDetection != null)
      {
        m_IcisDetection.PropertyChanged -= OnPropertyChanged;
        NotifyPropertyHelper toRemove = m_PropertyList.SingleOrDefault(helper => helper.Property == m_IcisDetection);
        if (toRemove != null)
          m_PropertyList.Remove(toRemove);
      }
      if (m_DetectionSettingList != null)
      {
        m_DetectionSettingList.ListChanged -= OnDetectionSettingListListChanged;
      }
    }

    /// <summary>
    /// Any change to the classic list, whether adding, removing or editing an entry, is reported as
    /// a plain change of ChromeleonClassic, without nested arguments.
    /// </summary>
    private void OnDetectionSettingListListChanged(object sender, ListChangedEventArgs e)
    {
      NotifyPropertyChanged(PropertyChromeleonClassic);
    }

    /// <summary>
    /// Finds the helper whose object is the sender, by reference, and wraps the child's arguments
    /// under the parent property name. For example, a change inside Genesis arrives with the name
    /// Genesis and carries the original arguments. Senders with no helper are ignored.
    /// </summary>
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      NotifyPropertyHelper first = m_PropertyList.SingleOrDefault(helper => (helper.Property == sender));
      if (first != null)
      {
        var nestedArgs = new NestedPropertyChangedEventArgs(first.PropertyName, sender, e);
        NotifyPropertyChanged(nestedArgs);
      }
    }

    #endregion

    #region Extended MS detection settings

    /// <summary>
    /// IcisDetection settings of the ProcessingMethod
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "MsDetection_Icis_DisplayName",
       ShortNameId = "MsDetection_Icis_ShortName",
       DescriptionId = "MsDetection_Icis_Description")]
    public IIcisDetection Icis
    {
      get { return m_IcisDetection; }
    }

    #endregion

    #region IMsDetectionSettings Members

    /// <summary>
    /// Detection algorithm to use.
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "MsDetection_Algorithm_DisplayName",
       ShortNameId = "MsDetection_Algorithm_ShortName",
       DescriptionId = "MsDetection_Algorithm_Description")]
    public DetectionAlgorithmMode Algorithm
    {
      get { return m_Algorithm.Value; }
      set
      {
        // Assigning the current value raises no notification.
        if (m_Algorithm.Value != value)
        {
          m_Algorithm.Value = value;
          NotifyPropertyChanged(PropertyAlgorithm);
        }
      }
    }

    /// <summary>
    /// Chromeleon classic detection settings
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "MsDetection_ChromeleonClassic_DisplayName",
       ShortNameId = "MsDetection_ChromeleonClassic_ShortName",
       DescriptionId = "MsDetection_ChromeleonClassic_Description")]
    public IDetectionSettingList ChromeleonClassic
    {
      get { return m_DetectionSettingList; }
    }

    /// <summary>
    /// Cobra detection settings
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "MsDetection_Cobra_DisplayName",
       ShortNameId = "MsDetection_Cobra_ShortName",
       DescriptionId = "MsDetection_Cobra_Description")]
    public ISmartDetection Cobra
    {
      get { return m_SmartDetection; }
    }

    /// <summary>
    /// Genesis detection settings
    /// </summary>
    [GlobalizedProperty(DisplayNameId = "MsDetection_Genesis_DisplayName",
       ShortNameId = "MsDetection_Genesis_ShortName",
       DescriptionId = "MsDetection_Genesis_Description")]
    public IGenesisDetection Genesis
    {
      get { return m_GenesisDetection; }
    }

    #endregion

    /// <summary>
    /// Supplies the types named by the KnownTypes entry of the CmDataContract attribute.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>
          {typeof(DetectionSetting),
          typeof(SmartDetection),
          typeof(GenesisDetection),
          typeof(IcisDetection)
          };
      }
      return s_KnownTypeList;
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Used for forwarded nested changes, whose arguments are already built; the string overload
    /// below builds plain arguments from a name.
    /// </summary>
    protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, args);
    }

    protected virtual void NotifyPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region ISerializable Members

    public void ReadFrom(ICmSerializationSource source)
    {
      // Must come first: Genesis and ICIS are replaced below, and the handlers must be detached
      // from the old instances.
      Unsubscribe();

      // The classic and Cobra settings are read into the existing objects, which are created with
      // Parent here if absent. Genesis and ICIS instead take whatever object the source returns.
      if (m_DetectionSettingList == null)
      {
        m_DetectionSettingList = new DetectionSettingList(Parent);
      }
      source.ReadObject(PropertyChromeleonClassic, m_DetectionSettingList, false, out IDetectionSettingList newMassDetectionList);

      if (m_SmartDetection == null)
      {
        m_SmartDetection = new SmartDetection(Parent);
      }
      source.ReadObject(PropertyCobra, m_SmartDetection, false, out ISmartDetection newCobraDetection);

      // If there is no GenesisDetection data we create an empty one.
      // We always want to have an initialized Genesis detection class
      // to avoid to many null checks in clients.
      m_GenesisDetection = source.ReadKnownObject<GenesisDetection>(PropertyGenesis, false) ?? new GenesisDetection();

      // If there is no IcisDetection data we create an empty one.
      // We always want to have an initialized IcisDetection class
      // to avoid to many null checks in clients.
      m_IcisDetection = source.ReadKnownObject<IcisDetection>(PropertyIcis, false) ?? new IcisDetection();

      // Reattaches handlers to the current objects, including the newly read Genesis and ICIS
      // instances.
      Subscribe();
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      // Minimal mode is on as soon as the target's conditions define the MinimalSerialization key;
      // the defined value itself is not inspected.
      bool minimal = target.Conditions.GetDefinedValue(MinimalSerialization) != null;

      // In minimal mode only the active algorithm's settings are written. For example, with
      // Algorithm set to Genesis only the Genesis element is written, and on reading back a
      // missing ICIS element becomes a new default object.
      if (!minimal || Algorithm == DetectionAlgorithmMode.Classic)
        target.WriteObject(PropertyChromeleonClassic, m_DetectionSettingList);

      if (!minimal || Algorithm == DetectionAlgorithmMode.Smart)
        target.WriteObject(PropertyCobra, m_SmartDetection);

      if (!minimal || Algorithm == DetectionAlgorithmMode.Genesis)
        target.WriteObject(PropertyGenesis, m_GenesisDetection);

      if (!minimal || Algorithm == DetectionAlgorithmMode.ICIS)
        target.WriteObject(PropertyIcis, m_IcisDetection);
    }

    /// <summary>
    /// Uses localized display names and writes all four settings regardless of minimal mode. A
    /// settings object that is not ICmFormattedSerializable is passed as null.
    /// </summary>
    public void WriteTo(ICmFormattedSerializationTarget target)
    {
      target.WriteProperty(ProcessingMethodResources.MsDetection_Algorithm_DisplayName, Algorithm.ToLocalizedString());
      target.WriteObject(ProcessingMethodResources.MsDetection_ChromeleonClassic_DisplayName, ChromeleonClassic as ICmFormattedSerializable);
      target.WriteObject(ProcessingMethodResources.MsDetection_Cobra_DisplayName, Cobra as ICmFormattedSerializable);
      target.WriteObject(ProcessingMethodResources.MsDetection_Genesis_DisplayName, Genesis as ICmFormattedSerializable);
      target.WriteObject(ProcessingMethodResources.MsDetection_Icis_DisplayName, Icis as ICmFormattedSerializable);
    }

    /// <summary>
    /// The hash covers the algorithm and all four settings, so editing an inactive algorithm's
    /// settings also changes it.
    /// </summary>
    public void AddToHash(IHashWriter writer)
    {
      writer.WriteEnum(Algorithm);
      writer.WriteObject(ChromeleonClassic);
      writer.WriteObject(Cobra);
      writer.WriteObject(Genesis);
      writer.WriteObject(Icis);
    }

    #endregion

    #region ICmExtensibleDataObject Members

    /// <summary>
    /// Stores extension data for the ICmExtensibleDataObject contract; this class only holds it.
    /// </summary>
    public CmExtensionDataObject ExtensionData
    {
      get;
      set;
    }

    #endregion
  }
}
