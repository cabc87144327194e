/*
 * Holds the extension settings stored with a processing method: MS detection, MS settings, MS and
 * spectra library screening, composite scoring, algorithm versions, normality unit, tolerance
 * mode, sieve parameters, smart detection, peak width mode and a fixed injection synchronization
 * timestamp. The settings are saved and restored under string keys through WriteTo and ReadFrom.
 * Both constructors build or copy every child and then attach handlers to each child's
 * PropertyChanged. Child changes reach OnPropertyChanged, which sets IsDirty, and IsDirty in turn
 * sets IsSerializationToDatabaseRequired. Algorithm version and normality unit changes have their
 * own handlers that push the change out to smart detections and components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common;
using Mivotor.Common.EventBroker;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.EventsHelper;
using Brimerel.Chromeleon.SieveData;
using Unit = Mivotor.Common.PhysicalUnits.Unit;
using BrimerelStringValue = Mivotor.Chromeleon.Common.DataTypes.StringValue;
using DataTypesStringValue = Mivotor.Chromeleon.Common.DataTypes.StringValue;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Serializable type class for Peak processing
    /// extensions. This is stored in additionalData
    /// field of Peak method data
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class ProcessingMethodAdditionalData : ICmSerializable,ICmExtensibleDataObject
    {
        #region Constants

        // Extensions             
        private const string MsDetectionEnabledId = "MsDetectionEnabled";
        /// <summary>
        /// Keys under which WriteTo stores each setting and ReadFrom looks it up. Changing a value
        /// means data written under the old key is no longer found.
        /// </summary>
        private const string MsDetectionId = "MsDetection";
        private const string MsSettingsId = "MsSettings";
        private const string MsLibraryScreeningId = "MsLibraryScreening";
        private const string CompositeScoringId = "CompositeScoring";
        private const string AlgorithmVersionsId = "AlgorithmVersions";
        private const string SieveParametersId = "SieveParameters";
        private const string FixedInjectionsSynchronizationTimeStampId =
            "FixedInjectionsSynchronizationTimeStamp";

        /// <summary>
        /// These public keys are also used for serialization. NormalityUnitId names the normality
        /// unit entry in WriteTo and ReadFrom.
        /// </summary>
        public const string SpectraLibraryScreeningId = "SpectraLibraryScreening";
        public const string NormalityUnitId = "NormalityUnit";

        /// <summary>
        /// Besides being the serialization key, this string is the property name raised by the
        /// PeakWidthDetermination setter.
        /// </summary>
        private const string PeakWidthDeterminationId = "PeakWidthDetermination";

        #endregion


        #region Private Members

        /// <summary>
        /// Every child is bound to this method. Handlers also use it to reach its Components and
        /// AlgorithmVersions.
        /// </summary>
        private readonly IProcessingMethod m_ProcessingMethod;                  // the method that contains this object
        private MsDetection m_MsDetection;                                      // Msdetection for component level msdetection
        private MsSettings m_MsSettings;                                        // msSettings for method level msdetection
        private MSLibraryScreening m_MsLibraryScreening;
        private CompositeScoring m_CompositeScoring;
        private ISpectraLibraryScreening m_SpectraLibraryScreening;
        private AlgorithmVersions m_AlgorithmVersions;
        /// <summary>
        /// A string value whose type description carries three unit names built in the constructor.
        /// WriteTo skips it when its value is null or empty.
        /// </summary>
        private BrimerelStringValue m_NormalityUnit;
        /// <summary>
        /// Null means the choice was never made. In that case WriteTo writes nothing and ReadFrom
        /// leaves the field unchanged when the key is absent.
        /// </summary>
        private bool? m_UseConcentrationLevelTolerances;
        private SieveParameters m_SieveParameters;
        private SmartDetection m_SmartDetection;
        /// <summary>
        /// Null means no timestamp. WriteTo writes it only when it is set, and ReadFrom resets it
        /// to null when the key is missing.
        /// </summary>
        private FixedInjectionsSynchronizationTimeStamp m_FixedInjectionsSynchronizationTimeStamp;


        // Added all properties that need to be serialized.
        // Dirty flag is set if any one of the property values changes.
        private bool m_IsDirty;
               

        /// <summary>
        /// Built on the first call to GetKnownTypes and then shared by all instances.
        /// </summary>
        private static List<Type> s_KnownTypeList = null;
        #endregion

        #region Events

        /// <summary>
        /// This event is raised when ComponentList is about to BulkChange.
        /// Even though multiple components can be added or removed, this event
        /// is raised only once.
        /// </summary>
        [EventPublication("ComponentListBulkChanging")]
        public event EventHandler<EventArgs> ComponentListBulkChanging;

        /// <summary>
        /// This event is raised when ComponentList is raised.
        /// </summary>
        [EventPublication("ComponentListBulkChanged")]
        public event EventHandler<EventArgs> ComponentListBulkChanged;
        #endregion

        /// <summary>
        /// Wraps the enum so it can be handed to ReadObject and WriteObject. PeakByPeak is the
        /// starting value, the value ReadFrom falls back to, and the value WriteTo leaves out.
        /// </summary>
        private EnumSerializationAdapter<PeakWidthDetermination> m_PeakWidthDetermination =
            new EnumSerializationAdapter<PeakWidthDetermination>(PeakWidthDetermination.PeakByPeak);

        /// <summary>
        /// public constructor.
        /// </summary>
        public ProcessingMethodAdditionalData(IProcessingMethod processingMethod, ProcessingMethodAdditionalDataCreationFlags creationFlags = ProcessingMethodAdditionalDataCreationFlags.None)
        {
            // Only this constructor checks for null. Every child created below is bound to this
            // method.
            if (processingMethod == null)
                throw new ArgumentNullException("processingMethod");

            m_ProcessingMethod = processingMethod;

            //any default values could be set here
            m_MsDetection = new MsDetection(processingMethod);
            // Each child starts from its own defaults. The children that need the method receive
            // it here.
            m_MsSettings = new MsSettings(processingMethod);
            m_MsLibraryScreening = new MSLibraryScreening(processingMethod);
            m_CompositeScoring = new CompositeScoring();
            m_SpectraLibraryScreening = new SpectraLibraryScreening(processingMethod);
            m_AlgorithmVersions = new AlgorithmVersions();
            m_SieveParameters = new SieveParameters();
            m_SmartDetection = new SmartDetection(processingMethod);

            // The allowed normality units are the non-localized names of three units: equivalents
            // per litre, mval and norm litre.
            DiscreteValueCollection<string> unitCollection = new DiscreteValueCollection<string>();
            unitCollection.Add(new DiscreteValue<string>(Mivotor.Common.PhysicalUnits.GetNonLocalizedName(Unit.eqPerL)));
            unitCollection.Add(new DiscreteValue<string>(Mivotor.Common.PhysicalUnits.GetNonLocalizedName(Unit.mval)));
            unitCollection.Add(new DiscreteValue<string>(Mivotor.Common.PhysicalUnits.GetNonLocalizedName(Unit.normL)));

            // The unit collection goes into the type description that the normality unit value is
            // created from.
            ITypeString typeString = new TypeString(50, string.Empty, unitCollection, true, false, true);
            m_NormalityUnit = new DataTypesStringValue(typeString);

            // The flags are tested in order, so ApplyInitialAlgorithmVersions wins when both flags
            // are set. With neither flag set, the latest versions are applied.
            if (creationFlags.HasFlag(ProcessingMethodAdditionalDataCreationFlags.ApplyInitialAlgorithmVersions))
            {
                m_AlgorithmVersions.ApplyInitialVersion();
            }
            else if(creationFlags.HasFlag(ProcessingMethodAdditionalDataCreationFlags.Apply72AlgorithmVersions))
            {
                //72 classic and 72 smartdetection
                m_AlgorithmVersions.ApplyInitialVersion();
                // Starts from the initial versions and then overrides only the Classic and Smart
                // entries with their 72 values.
                m_AlgorithmVersions[DetectionAlgorithmMode.Classic] = KnownAlgorithmVersions.Classic72;
                m_AlgorithmVersions[DetectionAlgorithmMode.Smart] = KnownAlgorithmVersions.Smart72;
            }
            else
            {
                m_AlgorithmVersions.ApplyLatestVersion();
            }
            // The chosen Smart version is pushed into both the method-level smart detection and
            // the MS detection's Cobra object. It is passed with raiseEvents false.
            var smartDetectionAlgorithmVersion = m_AlgorithmVersions[DetectionAlgorithmMode.Smart];
            m_SmartDetection.UpgradeToAlgorithmVersion(smartDetectionAlgorithmVersion, false);
            ((SmartDetection)m_MsDetection.Cobra).UpgradeToAlgorithmVersion(smartDetectionAlgorithmVersion, false);

            // A new method has no timestamp. Marking it as needing serialization makes sure its
            // defaults get saved.
            m_FixedInjectionsSynchronizationTimeStamp = null;
            IsSerializationToDatabaseRequired = true;

            // Handlers are attached only after all fields are set, so nothing done during
            // construction reaches OnPropertyChanged or sets IsDirty.
            SubscribeEvents();
        }

        /// <summary>
        /// public constructor.
        /// </summary>
        public ProcessingMethodAdditionalData(
            ProcessingMethodAdditionalData other, IProcessingMethod processingMethod)
        {
            // Each child is copied through its own copy constructor or Clone and bound to the new
            // method. IsDirty and ExtensionData are not copied, so the copy starts out not dirty.
            m_ProcessingMethod = processingMethod;

            // Copies the save-required flag as it stands, instead of forcing it to true as the
            // other constructor does.
            IsSerializationToDatabaseRequired = other.IsSerializationToDatabaseRequired;
            // clone MsDetection and MSSettings
            m_MsDetection = new MsDetection(other.MsDetection, processingMethod);
            m_MsSettings = new MsSettings(other.MsSettings, processingMethod);

            m_MsLibraryScreening = new MSLibraryScreening(other.MsLibraryScreening, processingMethod);
            m_CompositeScoring = new CompositeScoring(other.CompositeScoring);
            m_SpectraLibraryScreening = new SpectraLibraryScreening(other.SpectraLibraryScreening, processingMethod);
            m_AlgorithmVersions = new AlgorithmVersions(other.AlgorithmVersions);
            // The normality unit is taken from Clone through an as cast to the StringValue type.
            m_NormalityUnit = other.NormalityUnit.Clone() as DataTypesStringValue;
            m_UseConcentrationLevelTolerances = other.UseConcentrationLevelTolerances;
            m_SieveParameters = new SieveParameters(other.m_SieveParameters);
            m_SmartDetection= new SmartDetection(other.m_SmartDetection, processingMethod);
            // The timestamp copy goes through the type's static Clone, which receives the other
            // instance's value as it is.
            m_FixedInjectionsSynchronizationTimeStamp = FixedInjectionsSynchronizationTimeStamp.Clone(other.FixedInjectionsSynchronizationTimeStamp);
            // This sets the adapter directly, so no change event is raised. Handlers are not
            // attached yet in any case.
            m_PeakWidthDetermination.Value = other.PeakWidthDetermination;


            SubscribeEvents();
        }
        #region ICmSerializable Members   
        
        /// <summary>
        /// getting Known types for type resolveling
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is created once and reused on every later call.
            if (s_KnownTypeList == null)
            {
                // Lists the concrete types WriteTo may store under its keys, plus
                // CustomSpectraFilter, so the serializer can resolve them when reading.
                s_KnownTypeList = new List<Type> { typeof(MsDetection),typeof(CustomSpectraFilter),typeof(MsSettings),
                    typeof(MSLibraryScreening),typeof(SpectraLibraryScreening),typeof(AlgorithmVersions),typeof(CompositeScoring),
                    typeof(StringValue),typeof(SieveParameters), typeof(SmartDetection), typeof(FixedInjectionsSynchronizationTimeStamp) };
            }
            return s_KnownTypeList;
        }


        #region ICmSerializable Members

        /// <summary>
        /// Read all fields from serialization source.
        /// </summary>
        /// <param name="source">The serialization source</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            //unregister all events
            UnsubscribeEvents();

            // Reading ovject type data like MS Detection, MsSettings
            source.ReadObject(MsDetectionId, m_MsDetection, false, out m_MsDetection);
            // Each ReadObject gets the current instance and may hand back a different one through
            // out. Handlers were detached beforehand so old instances stop reporting, and they are
            // reattached at the end to whatever instances are now held.
            source.ReadObject(MsSettingsId, m_MsSettings, false, out m_MsSettings);            
            
            // Reading ovject type data like MS Screening, MsSettings
            source.ReadObject(MsLibraryScreeningId, m_MsLibraryScreening, false, out m_MsLibraryScreening);
            source.ReadObject(SpectraLibraryScreeningId, m_SpectraLibraryScreening, false, out m_SpectraLibraryScreening);
            // Data without an algorithm versions entry is treated as using the initial versions.
            // This differs from the constructor's default of the latest versions.
            if (!source.ReadObject(AlgorithmVersionsId, m_AlgorithmVersions, false, out m_AlgorithmVersions))
            {
                m_AlgorithmVersions.ApplyInitialVersion();
            }
            source.ReadObject(CompositeScoringId, m_CompositeScoring, false, out m_CompositeScoring);
            source.ReadObject(NormalityUnitId, m_NormalityUnit, false, out m_NormalityUnit);
            bool useConcentrationLevelTolerances;
            // The nullable field changes only when the key is present.
            if (source.ReadBoolean("UseConcentrationLevelTolerances", out useConcentrationLevelTolerances, false))
                m_UseConcentrationLevelTolerances = useConcentrationLevelTolerances;
            source.ReadObject(SieveParametersId, m_SieveParameters, false, out m_SieveParameters);
            // Smart detection reads its own optional entry. This pairs with the
            // SmartDetectionSettings72Sr3 entry that WriteTo writes only when that mode is on.
            m_SmartDetection.ReadOptionalNewSmartDetectionSettingsFrom(source);

            // A missing entry restores PeakByPeak, which mirrors WriteTo leaving that value out.
            if (!source.ReadObject(PeakWidthDeterminationId, m_PeakWidthDetermination, false, out m_PeakWidthDetermination))
            {
                m_PeakWidthDetermination.Value = PeakWidthDetermination.PeakByPeak;
            }

            //fix inj-sync stuff
            var fixedTimestamp = new FixedInjectionsSynchronizationTimeStamp(); //parameter for type resolver
            // A fresh instance is passed so the reader has a type to resolve against. Only a
            // successful read keeps it; otherwise the field becomes null.
            if (source.ReadObject(FixedInjectionsSynchronizationTimeStampId, fixedTimestamp, false, out fixedTimestamp))
            {
                m_FixedInjectionsSynchronizationTimeStamp = fixedTimestamp;
            }
            else
                m_FixedInjectionsSynchronizationTimeStamp = null;


            // Any read marks the data for writing back to the database, whether or not values
            // changed.
            IsSerializationToDatabaseRequired = true;

            //re-register all events
            SubscribeEvents();

        }

        /// <summary>
        /// Write all fields to serialization target
        /// </summary>
        /// <param name="target">serialization target</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // These six entries are always written. The entries after them are written only when
            // they differ from the default or from null, and ReadFrom restores those defaults when
            // the entries are missing.
            target.WriteObject(MsDetectionId, this.MsDetection);
            target.WriteObject(MsSettingsId, this.MsSettings);
            target.WriteObject(MsLibraryScreeningId, this.MsLibraryScreening);
            target.WriteObject(SpectraLibraryScreeningId, this.SpectraLibraryScreening);
            target.WriteObject(AlgorithmVersionsId, this.AlgorithmVersions);
            target.WriteObject(CompositeScoringId, this.CompositeScoring);
            // An empty normality unit is left out. On reading, the value built by the constructor
            // then stays in place.
            if (!string.IsNullOrEmpty(NormalityUnit.Value))
                target.WriteObject(NormalityUnitId, NormalityUnit);
            // A null flag is left out, which keeps the not-set state when the data is read back.
            if (UseConcentrationLevelTolerances != null)
                target.WriteObject("UseConcentrationLevelTolerances",
                    UseConcentrationLevelTolerances.Value);
            // Sieve parameters equal to their defaults are not stored.
            if (!m_SieveParameters.IsDefault)
                target.WriteObject(SieveParametersId, m_SieveParameters);
            // This key is written only when the 72 SR3 settings are in use, and smart detection's
            // own reader picks it up again.
            if (m_SmartDetection.UseSmart72Sr3Settings)
                target.WriteObject("SmartDetectionSettings72Sr3", m_SmartDetection.NewSmartDetectionSettings);
         
            // The default PeakByPeak is left out. ReadFrom supplies it back when the entry is
            // absent.
            if (PeakWidthDetermination != PeakWidthDetermination.PeakByPeak)
            {
                target.WriteObject(PeakWidthDeterminationId, m_PeakWidthDetermination);
            }

            // A null timestamp is left out. ReadFrom turns a missing entry back into null.
            if (m_FixedInjectionsSynchronizationTimeStamp != null)
            {
                target.WriteObject(FixedInjectionsSynchronizationTimeStampId, m_FixedInjectionsSynchronizationTimeStamp);
            }
        }
        #endregion


        /// <summary>
        /// Extended Data
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }
        
        #endregion

        /// <summary>
        /// Gets or sets indicator that signifies whether
        /// serialization of this object to database
        /// is required
        /// </summary>
        internal bool IsSerializationToDatabaseRequired { get; set; }
        
        /// <summary>
        /// Laststatus of data. This value if set when data is saved
        /// by chromatographer.
        /// Chromatographer sets this value to true and no further
        /// additional data saving is required. LoadData will reset this
        /// value to false to ensure proper checking of whether saving is required or not.
        /// </summary>
        public bool IsDirty
        {
            // Set to true by OnPropertyChanged whenever a child or a watched property changes,
            // except in the cases that method skips.
            get
            {
                return m_IsDirty;
            }
            // Only this assembly can change the flag.
            internal set
            {
                // Setting true also requires a database write. Setting false does not clear that
                // requirement.
                m_IsDirty = value;
                //reset is required to save the data onto the database even if no change is made 
                //to reserialize and save non modified data.
                // reserialization is required to update the version number to the latest ones.
                if (m_IsDirty)
                    IsSerializationToDatabaseRequired = true;
            }
        }

        /// <summary>
        /// Gets the MsSettings object reference
        /// </summary>
        public MsSettings MsSettings
        {
            get { return m_MsSettings; }
        }

        /// <summary>
        /// Gets the MsLibrarySearch object reference
        /// </summary>
        public MSLibraryScreening MsLibraryScreening
        {
            get { return m_MsLibraryScreening; }
        }
        /// <summary>
        /// Gets the CompositeScoring object reference
        /// </summary>
        public CompositeScoring CompositeScoring
        {
            get { return m_CompositeScoring; }
        }

        /// <summary>
        /// MsDetection object
        /// </summary>
        public MsDetection MsDetection
        {
            get { return m_MsDetection; }
        }

        /// <summary>
        /// The spectra library screening is exposed through its interface. Its setter can replace
        /// the instance.
        /// </summary>
        public ISpectraLibraryScreening SpectraLibraryScreening
        {
            get
            {
                return m_SpectraLibraryScreening;
            }
            internal set
            {
                // The handler moves from the old instance to the new one, so only the current
                // instance reports changes. Null is allowed on both sides.
                if (m_SpectraLibraryScreening != null)
                    m_SpectraLibraryScreening.PropertyChanged -= OnPropertyChanged;
                m_SpectraLibraryScreening = value;
                if (m_SpectraLibraryScreening != null)
                    m_SpectraLibraryScreening.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Gets the algorithm versions of the method.
        /// </summary>
        public AlgorithmVersions AlgorithmVersions
        {
            get { return m_AlgorithmVersions; }
        }

        /// <summary>
        /// Exposes the instance itself. Changes to its value arrive through OnNormalityUnitChanged
        /// rather than through a setter here.
        /// </summary>
        public BrimerelStringValue NormalityUnit
        {
            get { return m_NormalityUnit; }
        }

        /// <summary>
        /// Controls whether alarm limits and wavelength calibration checks are done by concentration level or just using one tolerance for all levels.
        /// </summary>
        public bool? UseConcentrationLevelTolerances
        {
            get { return m_UseConcentrationLevelTolerances; }
            set
            {
                // Raises a change only when the value really differs. With nullables, moving
                // between null and false counts as a change.
                var localValue = m_UseConcentrationLevelTolerances;
                if (localValue != value)
                {
                    m_UseConcentrationLevelTolerances = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("UseConcentrationLevelTolerances"));
                }
            }
        }


        /// <summary>Sieve column (virtual column) setup parameters for the integration method.</summary>
        public SieveParameters SieveParameters
        {
            get { return m_SieveParameters; }
        }


        /// <summary>Component:Injection level smart detection settings.</summary>
        public SmartDetection SmartDetection
        {
            get { return m_SmartDetection; }
        }

        public FixedInjectionsSynchronizationTimeStamp FixedInjectionsSynchronizationTimeStamp
        {
            get
            {
                return m_FixedInjectionsSynchronizationTimeStamp;
            }
            set
            {
                // Uses static object.Equals, so null against null counts as no change, and other
                // values compare through the type's Equals.
                if (Equals(value, m_FixedInjectionsSynchronizationTimeStamp))
                    return;

                m_FixedInjectionsSynchronizationTimeStamp = value;
                // The key constant doubles as the property name in the event.
                OnPropertyChanged(this, new PropertyChangedEventArgs(FixedInjectionsSynchronizationTimeStampId));
            }
        }

        /// <summary>
        /// Controls how the peak width is determined.
        /// </summary>
        public PeakWidthDetermination PeakWidthDetermination
        {
            get { return m_PeakWidthDetermination.Value; }
            set
            {
                // An unchanged value raises nothing and leaves IsDirty as it is.
                if (m_PeakWidthDetermination.Value != value)
                {
                    m_PeakWidthDetermination.Value = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs(PeakWidthDeterminationId));
                }
            }
        }

        /// <summary>
        /// Unequeal all event handlers
        /// </summary>
        private void UnsubscribeEvents()
        {
            // Mirrors SubscribeEvents handler for handler. Algorithm versions and the normality
            // unit use their own handlers, so those must be removed by name here.
            if (m_MsDetection != null)
            {
                m_MsDetection.PropertyChanged -= OnPropertyChanged;
            }
            if (m_MsSettings != null)
            {
                m_MsSettings.PropertyChanged -= OnPropertyChanged;
            }
            if (m_MsLibraryScreening != null)
            {
                m_MsLibraryScreening.PropertyChanged -= OnPropertyChanged;
            }
            if (m_SpectraLibraryScreening != null)
                m_SpectraLibraryScreening.PropertyChanged -= OnPropertyChanged;
            if (m_AlgorithmVersions != null)
            {
                m_AlgorithmVersions.PropertyChanged -= OnAlgorithmVersionPropertyChanged;
            }
            if (m_CompositeScoring != null)
            {
                m_CompositeScoring.PropertyChanged -= OnPropertyChanged;
            }
            if (m_NormalityUnit != null)
            {
                m_NormalityUnit.PropertyChanged -= OnNormalityUnitChanged;
            }
            if (m_SieveParameters != null)
            {
                m_SieveParameters.PropertyChanged -= OnPropertyChanged;
            }
            if (m_SmartDetection != null)
            {
                m_SmartDetection.PropertyChanged -= OnPropertyChanged;
            }
        }

        /// <summary>
        /// Pushes one Smart algorithm version to every smart detection the method owns: the
        /// method-level one, the MS detection's Cobra, and the smart detection of each mass trace
        /// setting in every component.
        /// </summary>
        internal void UpgradeAlgorithmVersionOfAllSmartDetections(Version algorithmVersion, bool raiseEvents)
        {
            m_SmartDetection.UpgradeToAlgorithmVersion(algorithmVersion, raiseEvents);
            ((SmartDetection)m_MsDetection.Cobra).UpgradeToAlgorithmVersion(algorithmVersion, raiseEvents);
            // Walks every component's mass trace settings and casts each one to the concrete
            // MassTraceSettings type to reach its upgrade method.
            foreach (IComponent component in m_ProcessingMethod.Components)
            {
                foreach(IMassTraceSettings massTraceSetting in component.MassTraceExtractionSettings.MassTraceSettingsList)
                    ((MassTraceSettings)massTraceSetting).UpgradeSmartDetectionAlgorithmVersion(algorithmVersion, raiseEvents);
            }
        }

        /// <summary>
        /// Runs when any algorithm version entry changes, including a Classic one. Each run
        /// re-applies the current Smart version everywhere.
        /// </summary>
        private void OnAlgorithmVersionPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The version is read from the processing method's AlgorithmVersions rather than from
            // the sender.
            var smartDetectionAlgorithmVersion = m_ProcessingMethod.AlgorithmVersions[DetectionAlgorithmMode.Smart];
            UpgradeAlgorithmVersionOfAllSmartDetections(smartDetectionAlgorithmVersion, raiseEvents: true);
            // Forwarding to OnPropertyChanged marks the data dirty, unless the method is loading.
            OnPropertyChanged(sender, propertyChangedEventArgs);
        }

        /// <summary>
        /// Subscribe all event handlers
        /// </summary>
        private void SubscribeEvents()
        {
            // Called once from each constructor and once after ReadFrom has detached the handlers,
            // so each child carries a single handler from this object.
            if (m_MsDetection != null)
            {
                m_MsDetection.PropertyChanged += OnPropertyChanged;
            }
            if (m_MsSettings != null)
            {
                m_MsSettings.PropertyChanged += OnPropertyChanged;
            }
            if (m_MsLibraryScreening != null)
            {
                m_MsLibraryScreening.PropertyChanged += OnPropertyChanged;
            }
            if (m_SpectraLibraryScreening != null)
                m_SpectraLibraryScreening.PropertyChanged += OnPropertyChanged;
            if (m_AlgorithmVersions != null)
            {
                m_AlgorithmVersions.PropertyChanged += OnAlgorithmVersionPropertyChanged;
            }
            if (m_CompositeScoring != null)
            {
                m_CompositeScoring.PropertyChanged += OnPropertyChanged;
            }
            if (m_NormalityUnit != null)
            {
                m_NormalityUnit.PropertyChanged += OnNormalityUnitChanged;
            }
            if (m_SieveParameters != null)
            {
                m_SieveParameters.PropertyChanged += OnPropertyChanged;
            }
            if (m_SmartDetection != null)
            {
                m_SmartDetection.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Every normality unit change is first treated as an ordinary change. Only a BindingValue
        /// change goes on to notify the components.
        /// </summary>
        private void OnNormalityUnitChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(sender, e);

            if (e.PropertyName == "BindingValue" && m_ProcessingMethod != null)
            {
                if (m_ProcessingMethod.Components != null)
                {
                    try
                    {
                        // This object is registered with EventInspector while the bulk
                        // notification runs. The finally block unregisters it and fires the
                        // closing event even if a component throws.
                        EventInspector.Register(this);
                        // Listeners receive one Changing event before the per-component
                        // notifications and one Changed event after them, however many components
                        // there are.
                        ComponentListBulkChanging.Fire(this, new DataEventArgs<IProcessingMethod>(m_ProcessingMethod));
                        foreach (Component component in m_ProcessingMethod.Components)
                        {
                            // Components are told that their concentration unit changed, because
                            // the normality unit affects it.
                            component.RaisePropertyChange("ConcentrationUnit");
                        }
                    }
                    finally
                    {
                        ComponentListBulkChanged.Fire(this, new DataEventArgs<IProcessingMethod>(m_ProcessingMethod));
                        EventInspector.Unregister(this);
                    }
                }
                (m_ProcessingMethod as ProcessingMethod).SetChanged();
            }
        }

        /// <summary>
        /// This is the single point where child changes turn into IsDirty. It does nothing while
        /// the processing method is in load mode, so values restored during a load do not count as
        /// edits.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProcessingMethod processingMethod = m_ProcessingMethod as ProcessingMethod;
            if (processingMethod != null && processingMethod.LoadDataMode)
                return;

            // The sender is compared by reference with the current screening instance, and the
            // property name is compared case-insensitively.
            if (sender==SpectraLibraryScreening &&
                string.Equals(e.PropertyName, "SpectraMatchConditions", StringComparison.OrdinalIgnoreCase))
            {
                // We don't want to set this dirty here because when the user saves the object
                // spectra library, we write to the processing method and it creates a dirty state.
                return;
            }
            // Once set here, the flag also requires a database write, through the IsDirty setter.
            IsDirty = true;
        }
    }
}
