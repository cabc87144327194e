/*
 * CompositeScoring keeps one scoring method per ScoringType in a notifying dictionary, along with
 * a pass threshold and a fail threshold. It relays changes from the dictionary and from either
 * threshold to its own PropertyChanged listeners. The default constructor fills in built-in
 * defaults, and the copy constructor rebuilds the entries from another instance. ReadFrom updates
 * the existing methods in place and fills any missing parameters, and WriteTo and AddToHash walk
 * the same dictionary. The event wiring must be torn down with Unsubscribe before either threshold
 * object is replaced, and restored with Subscribe afterwards; ReadFrom and the constructors keep
 * this order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implementation for scoring composite
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class CompositeScoring : ICompositeScoring, INotifyPropertyChanged,
         ICmSerializable, ICmFormattedSerializable, IHashable, ICmExtensibleDataObject
    {
        /// <summary>
        /// These names shape the serialized form: WriteTo adds one sub-target named
        /// ScoringMethodItemId per dictionary entry, holding the type under Key and the method
        /// under Value. ReadFrom matches on the same three names, so changing one breaks reading of
        /// data written earlier.
        /// </summary>
        static readonly string ScoringMethodItemId = @"ScoringMethodItem";
        static readonly string ScoringTypeId = @"Key";
        static readonly string ScoringMethodId = @"Value";

        /// <summary>
        /// Scoring Methods
        /// </summary>
        readonly NotifyingDictionary<ScoringType, IScoringMethod> m_ScoringMethods = 
            new NotifyingDictionary<ScoringType, IScoringMethod>();
        /// <summary>
        /// This is the single name raised for any change to the dictionary, whichever key was
        /// affected.
        /// </summary>
        public static readonly string PropertyScoringMethods = @"ScoringMethods";

        /// <summary>
        /// Pass score threshold
        /// </summary>
        NumericValue m_PassThreshold;
        public static readonly string PropertyPassThreshold = @"PassThreshold";

        /// <summary>
        /// Fail score threshold
        /// </summary>
        NumericValue m_FailThreshold;
        public static readonly string PropertyFailThreshold = @"FailThreshold";

        /// <summary>
        /// Each helper pairs a threshold object with the property name it is reported under.
        /// OnPropertyChanged finds the sender here. Subscribe adds the entries and Unsubscribe
        /// removes them, so each threshold should have at most one entry.
        /// </summary>
        private readonly List<NotifyPropertyHelper> m_PropertyList = 
            new List<NotifyPropertyHelper>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CompositeScoring()
        {
            // InitializeFields must come first, because Subscribe attaches handlers to both
            // threshold objects, which are null until they are created.
            InitializeFields();
            Subscribe();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public CompositeScoring(ICompositeScoring other)
        {
            // InitializeFields is not called here. The copy therefore holds exactly the keys
            // present in the other instance's dictionary, not the built-in defaults.
            CompositeScoring otherComposite = other as CompositeScoring;

            // clone scoring methods 
            foreach (KeyValuePair<ScoringType, IScoringMethod> pair in otherComposite.m_ScoringMethods)
            {
                // Each entry gets a new ScoringMethod built from the source entry, so the copy
                // does not share method instances with the source.
                m_ScoringMethods.Add(pair.Key, new ScoringMethod(pair.Value as ScoringMethod));
            }

            // clone properties
            m_PassThreshold = other.PassThreshold.Clone() as NumericValue;
            m_FailThreshold = other.FailThreshold.Clone() as NumericValue;
            // Subscribe runs only after both thresholds are assigned, because it attaches to them.
            Subscribe();
        }

        /// <summary>
        /// Event for when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot cause a null invocation.
            var notification = PropertyChanged;
            if (notification != null)
            {
                notification(this, args);
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void Subscribe()
        {
            m_ScoringMethods.DictionaryChanged += OnScoringMethodsChanged;

            // A change inside a threshold reaches listeners as a nested notification named
            // PassThreshold or FailThreshold. The helper registered on the next line supplies that
            // name.
            m_PassThreshold.PropertyChanged += OnPropertyChanged;
            m_PropertyList.Add(new NotifyPropertyHelper(m_PassThreshold, PropertyPassThreshold));

            m_FailThreshold.PropertyChanged += OnPropertyChanged;
            m_PropertyList.Add(new NotifyPropertyHelper(m_FailThreshold, PropertyFailThreshold));
        }

        private void OnScoringMethodsChanged(object sender, DictionaryChangedEventArgs<ScoringType, IScoringMethod> e)
        {
            NotifyPropertyChanged(PropertyScoringMethods);
        }

        /// <summary>
        /// Called from ReadFrom before the thresholds may be replaced. Handlers and helpers are
        /// removed by matching the current threshold objects, so if this ran after replacement the
        /// old objects would stay subscribed and keep their helpers.
        /// </summary>
        private void Unsubscribe()
        {
            NotifyPropertyHelper helperToBeRemoved;

            if (m_ScoringMethods != null)
            {
                m_ScoringMethods.DictionaryChanged -= OnScoringMethodsChanged;
            }
            if (m_PassThreshold != null)
            {
                m_PassThreshold.PropertyChanged -= OnPropertyChanged;
                // SingleOrDefault throws if two helpers refer to the same threshold, for example
                // if Subscribe ran twice without an Unsubscribe between.
                helperToBeRemoved = m_PropertyList.SingleOrDefault(helper => helper.Property == m_PassThreshold);
                if (helperToBeRemoved != null)
                    m_PropertyList.Remove(helperToBeRemoved);
            }
            if (m_FailThreshold != null)
            {
                m_FailThreshold.PropertyChanged -= OnPropertyChanged;
                helperToBeRemoved = m_PropertyList.SingleOrDefault(helper => helper.Property == m_FailThreshold);
                if (helperToBeRemoved != null)
                    m_PropertyList.Remove(helperToBeRemoved);
            }
        }

        /// <summary>
        /// Only senders with a registered helper are forwarded; events from any other object are
        /// dropped. The forwarded arguments carry the helper's property name, the sender and the
        /// original event arguments.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault(
                helperToBeRemoved => helperToBeRemoved.Property == sender);
            if(helper != null)
            {
                NestedPropertyChangedEventArgs args = new NestedPropertyChangedEventArgs(helper.PropertyName, sender, e);
                NotifyPropertyChanged(args);
            }
        }

        /// <summary>
        /// Five scoring types get entries here, and ConfirmIonRatio is the only one with no
        /// parameter list. The parameter values below are repeated in the Ensure methods, so a
        /// change to a default must be made in both places.
        /// </summary>
        private void InitializeFields()
        {
            // default settings for confirm ion ratio, iso dot product, mass accuracy, apex alignment and amount ratio
            m_ScoringMethods[ScoringType.ConfirmIonRatio] = new ScoringMethod(ScoringType.ConfirmIonRatio, null, true);
            m_ScoringMethods[ScoringType.IsoDotProduct] = new ScoringMethod(ScoringType.IsoDotProduct, 
                new List<IValue>{new NumericValue(new TypeNumeric(new Range<double>(0.0, 1.0), 0.9, 4, string.Empty, false, false))}, false);
            m_ScoringMethods[ScoringType.MassAccuracy] = new ScoringMethod(ScoringType.MassAccuracy, 
                new List<IValue>{new NumericValue(new TypeNumeric(new Range<double>(0.0, 100.0), 5.0, 2, string.Empty, false, false)), 
                    new StringValue(new TypeString(256, @"PPM"))}, false);
            m_ScoringMethods[ScoringType.ApexAlignment] = new ScoringMethod(ScoringType.ApexAlignment, 
                new List<IValue>{new NumericValue(new TypeNumeric(new Range<double>(0.0, 1.0), 0.5, 2, string.Empty, false, false))}, false);
            // Parameter order for AmountRatio is first string, second string, then numeric.
            // EnsureAmountRatioParameters treats the first string value as the measured item and
            // the last one as the reference item.
            m_ScoringMethods[ScoringType.AmountRatio] = new ScoringMethod(ScoringType.AmountRatio, 
                new List<IValue>{new StringValue(new TypeString(256, @"CD_1")), new StringValue(new TypeString(256, @"")), 
                    new NumericValue(new TypeNumeric(new Range<double>(0.1, 50.0), 5.0, 1, string.Empty, false, false))}, false);

            // default threholds for pass and fail
            m_PassThreshold = new NumericValue(new TypeNumeric(new Range<double>(0.0, 5.0), 1.0, 0, string.Empty, false, false));
            // Both thresholds are built with the same range and the same value.
            m_FailThreshold = new NumericValue(new TypeNumeric(new Range<double>(0.0, 5.0), 1.0, 0, string.Empty, false, false));
        }

        /// <summary>
        /// Called after reading, so that methods loaded with missing parameters get the default
        /// values back. ConfirmIonRatio is not checked because it has no parameters.
        /// </summary>
        private void EnsureParameters()
        {
            // verify and ensure parameters for scoring types
            EnsureDotProductParameters();
            EnsureMassAccuracyParameters();
            EnsureApexAlignmentParameters();
            EnsureAmountRatioParameters();
        }

        private void EnsureDotProductParameters()
        {
            ScoringMethod m = m_ScoringMethods[ScoringType.IsoDotProduct] as ScoringMethod;
            // SingleOrDefault throws InvalidOperationException if the list holds two numeric
            // values. A default is added only when there are none.
            INumericValue value = m.ParameterList.OfType<INumericValue>().SingleOrDefault();
            if (value == null)
            {
                value = new NumericValue(new TypeNumeric(new Range<double>(0.0, 1.0), 0.9, 4, string.Empty, false, false));
                m.ParameterList.Add(value);
            }
        }

        private void EnsureMassAccuracyParameters()
        {
            ScoringMethod m = m_ScoringMethods[ScoringType.MassAccuracy] as ScoringMethod;
            INumericValue value = m.ParameterList.OfType<INumericValue>().SingleOrDefault();
            if (value == null)
            {
                value = new NumericValue(new TypeNumeric(new Range<double>(0.0, 100.0), 5.0, 2, string.Empty, false, false));
                m.ParameterList.Add(value);
            }
            // The unit is the first string value, and PPM is appended only when the list has no
            // string value at all.
            IStringValue unit = m.ParameterList.OfType<IStringValue>().FirstOrDefault();
            if (unit == null)
            {
                unit = new StringValue(new TypeString(256, @"PPM"));
                m.ParameterList.Add(unit);
            }
        }

        private void EnsureApexAlignmentParameters()
        {
            ScoringMethod m = m_ScoringMethods[ScoringType.ApexAlignment] as ScoringMethod;
            INumericValue value = m.ParameterList.OfType<INumericValue>().SingleOrDefault();
            if (value == null)
            {
                value = new NumericValue(new TypeNumeric(new Range<double>(0.0, 1.0), 0.5, 2, string.Empty, false, false));
                m.ParameterList.Add(value);
            }
        }

        private void EnsureAmountRatioParameters()
        {
            ScoringMethod m = m_ScoringMethods[ScoringType.AmountRatio] as ScoringMethod;
            IStringValue measuredItem = m.ParameterList.OfType<IStringValue>().FirstOrDefault();
            if (measuredItem == null)
            {
                measuredItem = new StringValue(new TypeString(256, @"CD_1"));
                m.ParameterList.Add(measuredItem);
            }
            // If only one string value exists, first and last are the same object, so an empty
            // reference item is appended. For example, an empty list gains CD_1, then an empty
            // string, then the numeric value, which matches the default order. A list of [CD_1,
            // numeric] becomes [CD_1, numeric, empty].
            IStringValue referenceItem = m.ParameterList.OfType<IStringValue>().LastOrDefault();
            if (referenceItem == null || Object.ReferenceEquals(referenceItem, measuredItem))
            {
                referenceItem = new StringValue(new TypeString(256, @""));
                m.ParameterList.Add(referenceItem);
            }
            // As with the other Ensure methods, this throws if two numeric values are present.
            INumericValue value = m.ParameterList.OfType<INumericValue>().SingleOrDefault();
            if (value == null)
            {
                m.ParameterList.Add(new NumericValue(new TypeNumeric(new Range<double>(0.1, 50.0), 5.0, 1, string.Empty, false, false)));
            }
        }

        private static List<Type> s_KnownTypeList;
        /// <summary>
        /// The serialization attribute on the class names this method through its KnownTypes
        /// string. The list is built once on first use and reused after that.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                                      {
                                          typeof (NumericValue),
                                          typeof (IEnumerable<IValue>)
                                      };
            }

            return s_KnownTypeList;
        }

        /// <summary>
        /// Get scoring method by scoring type
        /// </summary>
        /// <param name="type">scoring type</param>
        /// <returns>scoring method</returns>
        public IScoringMethod this[ScoringType type]
        {
            get
            {
                // A missing type raises KeyNotFoundException. After the default constructor, five
                // types are present.
                if (!m_ScoringMethods.ContainsKey(type))
                    throw new KeyNotFoundException();
                return m_ScoringMethods[type];
            }
        }

        /// <summary>
        /// Return all required methods in the list
        /// </summary>
        public IEnumerable<IScoringMethod> RequiredMethods
        {
            // Where is lazy, so each enumeration reflects the dictionary as it is at that moment.
            get { return m_ScoringMethods.Values.Where(item => item.Required); }
        }

        /// <summary>
        /// Pass score threshold
        /// </summary>
        public INumericValue PassThreshold
        {
            // This returns the live threshold object. Edits to it raise PassThreshold
            // notifications through the subscription set up in Subscribe.
            get { return m_PassThreshold; }
        }

        /// <summary>
        /// Fail score threshold
        /// </summary>
        public INumericValue FailThreshold
        {
            get { return m_FailThreshold; }
        }

        #region ICmSerializable implementation

        /// <summary>
        /// Implements interface function ICmSerializable.ReadFrom.
        /// </summary>
        /// <param name="source">Serialization source this object data is read from.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Handlers must be detached before the thresholds below can be replaced.
            Unsubscribe();

            // If nothing is read, the current threshold is kept unchanged.
            NumericValue nComfirmIonRatioThreshold = source.ReadKnownObject<NumericValue>(PropertyPassThreshold, false);
            if (nComfirmIonRatioThreshold != null)
                m_PassThreshold = nComfirmIonRatioThreshold;

            NumericValue nComfirmIonRatioThreshold2 = source.ReadKnownObject<NumericValue>(PropertyFailThreshold, false);
            if (nComfirmIonRatioThreshold2 != null)
                m_FailThreshold = nComfirmIonRatioThreshold2;

            // Sub-sources with any other name are ignored.
            IEnumerable<ICmSerializationSource> subSources = source.SubSources;
            foreach (ICmSerializationSource subSource in subSources)
            {
                if(subSource.Name == ScoringMethodItemId)
                {
                    int iScoringTypeValue;
                    if(subSource.ReadInteger(ScoringTypeId, out iScoringTypeValue, false))
                    {
                        ScoringType type;
                        // A numeric string parses successfully even when the integer is not a
                        // defined ScoringType member.
                        if(Enum.TryParse<ScoringType>(iScoringTypeValue.ToString(), out type))
                        {
                            // SpectrumShapeCheck entries in the source are skipped.
                            if(type != ScoringType.SpectrumShapeCheck)
                            {
                                ScoringMethod method = subSource.ReadKnownObject<ScoringMethod>(ScoringMethodId, false);
                                if(method != null)
                                {
                                    // The existing entry is updated in place rather than replaced,
                                    // so listeners and references to that method object stay
                                    // valid. This relies on an entry already existing for the
                                    // type.
                                    ScoringMethod scoringMethod = m_ScoringMethods[type] as ScoringMethod;
                                    scoringMethod.UpdateFrom(method);
                                }
                            }
                        }
                    }
                }
            }

            // Missing parameters are filled in before resubscribing, and Subscribe comes last so
            // it attaches to whichever thresholds are now in place.
            EnsureParameters();
            Subscribe();
        }

        /// <summary>
        /// Implements interface function ICmSerializable.WriteTo.
        /// </summary>
        /// <param name="target">Serialization target this component data is written to.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Both thresholds are written first, followed by one sub-target per dictionary entry
            // in enumeration order. Each sub-target stores the type as its integer value, which is
            // the form ReadFrom parses back.
            target.WriteObject(PropertyPassThreshold, m_PassThreshold);
            target.WriteObject(PropertyFailThreshold, m_FailThreshold);
            foreach (KeyValuePair<ScoringType, IScoringMethod> pair in m_ScoringMethods)
            {
                ICmSerializationTarget subTarget = target.AddSubTarget(ScoringMethodItemId);
                subTarget.WriteInteger(ScoringTypeId, (int)pair.Key);
                subTarget.WriteObject(ScoringMethodId, pair.Value);
            }
        }

        /// <summary>
        /// Implements interface function ICmFormattedSerializable.WriteTo. 
        /// </summary>
        /// <param name="target">Serialization target this component data is written to.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Confirm Ion Ratio
            target.WriteObject(ProcessingMethodResources.CompositeScoring_ConfirmIonRatio_DisplayName,
                m_ScoringMethods[ScoringType.ConfirmIonRatio] as ICmFormattedSerializable);

            // Iso Dot Product
            target.WriteObject(ProcessingMethodResources.CompositeScoring_IsoDotProduct_DisplayName,
                m_ScoringMethods[ScoringType.IsoDotProduct] as ICmFormattedSerializable);

            // Mass Accuracy
            target.WriteObject(ProcessingMethodResources.CompositeScoring_MassAccuracy_DisplayName,
                m_ScoringMethods[ScoringType.MassAccuracy] as ICmFormattedSerializable);

            // Apex Alignment
            target.WriteObject(ProcessingMethodResources.CompositeScoring_ApexAlign_DisplayName,
                m_ScoringMethods[ScoringType.ApexAlignment] as ICmFormattedSerializable);

            // Amount Ratio
            target.WriteObject(ProcessingMethodResources.CompositeScoring_AmountRatio_DisplayName,
                m_ScoringMethods[ScoringType.AmountRatio] as ICmFormattedSerializable);

            // Pass Threshold
            target.WriteProperty(ProcessingMethodResources.CompositeScoring_PassScoreThreshold_DisplayName,
                PassThreshold.ToString());

            // Fail Threshold
            target.WriteProperty(ProcessingMethodResources.CompositeScoring_FailScoreThreshold_DisplayName,
                FailThreshold.ToString());
        }

        #endregion
        
        #region IHashable

        /// <summary>
        /// Implements interface function IHashable.AddToHash. 
        /// </summary>
        /// <param name="writer">Hash writer to contribute this object's hash code to.</param>
        public void AddToHash(IHashWriter writer)
        {
            // pass and fail thresholds
            writer.WriteDouble(PassThreshold.Value);
            // The hash covers the two threshold values and then each key and method, in dictionary
            // enumeration order.
            writer.WriteDouble(FailThreshold.Value);

            // parameters for each scoring type
            foreach(KeyValuePair<ScoringType, IScoringMethod> pair in m_ScoringMethods)
            {
                // Writing the key before the method keeps entries with the same method data but
                // different types from hashing alike.
                writer.WriteEnum(pair.Key);
                writer.WriteObject(pair.Value);
            }
        }

        #endregion

        #region ICmExtensibleDataObject Members

        /// <summary>
        /// Implements interface function ICmExtensibleDataObject.ExtensionData.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
