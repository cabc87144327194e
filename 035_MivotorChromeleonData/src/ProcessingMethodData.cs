using System;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using log4net;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// This class implements the data file classification for a processing method.
	/// It writes and reads the data via the common serialization layer.
	/// </summary>
	[CmDataContract]
    public class ProcessingMethodData : ItemData, IAdditionalDataProvider, ICmFormattedSerializable, ICmExtensibleDataObject
	{
		#region Private members

		/// <summary>
		/// These identifiers are the entry names in stored data. Changing one leaves existing
		/// methods unreadable for that entry.
		/// </summary>
		private const string DisplaySettingsId					= "DisplaySettings";
		private const string AmountInterpretationId				= "AmountInterpretation";
		private const string BlankRunSubtractionId				= "BlankRunSubtraction";
		private const string GlobalCalibrationSettingsId		= "GlobalCalibrationSettings";
		private const string GlobalFieldsId						= "GlobalFields";
		private const string SpectraLibraryScreeningId			= "SpectraLibraryScreening";
		private const string UvSettingsId						= "UVSettings";
		private const string DelayTimeSettingsId				= "DelayTimeSettings";
		private const string ComponentListId					= "ComponentList";
		private const string UnidentifiedPeakGroupsId			= "UnidentifiedPeakGroups";
		private const string DetectionSettingsId				= "DetectionSettings";
		private const string SmartDetectionId					= "SmartDetection";
		private const string CalibrationId						= "Calibration";
		private const string SystemSuitabilityTestsId			= "SystemSuitabilityTests";
		private const string AdditionalDataId                   = "AdditionalData";

        [CmDataMember(MemberName = "MatrixBlankSubtractionEnabled")]
		private			bool									m_MatrixBlankSubtractionEnabled;
		private			IBlankRunSubtraction					m_BlankRunSubtraction;
		private			IUVSettings								m_UVSettings;
		private			ICalibration							m_Calibration;
		private			ComponentList							m_Components;
		private			IUnidentifiedPeakGroupList				m_UnidentifiedPeakGroups;
		private			IDetectionSettingList					m_DetectionSettings;
		private			ISystemSuitabilityTestList				m_SystemSuitabilityTests;

		private					IFieldCollection				m_InjectionFields;
		private					IFieldCollection                m_GlobalFields;
	    private                 ProcessingMethodAdditionalData	m_AdditionalData; // only valid if LoadDataMode is false
	    private                 byte[]							m_AdditionalDataBlob;
	    private                 bool							m_AdditionalDataBlobIsOutOfDate;

        // Use instances of the serialization adapters to avoid volatile
        // and static readonly members (leading to SecureCode warnings):
        [CmDataMember(MemberName = "Title")]
        private readonly StringValue                                m_Title = new StringValue(
            new TypeString(DatabaseSchema.VersionCommentColumn.MaxLength, string.Empty, false, false, true));
        /// <summary>
        /// Default determination is Cm6 until the stored value is read.
        /// </summary>
        [CmDataMember(MemberName = "RetentionTimeDetermination")]
		private readonly EnumSerializationAdapter<RetentionTimeDetermination> m_RetentionTimeDetermination =
			new EnumSerializationAdapter<RetentionTimeDetermination>(RetentionTimeDetermination.Cm6);
        /// <summary>
        /// Default detection algorithm is AiAdvisor.
        /// </summary>
        [CmDataMember(MemberName = "DetectionAlgorithmMode")]
		private readonly EnumSerializationAdapter<DetectionAlgorithmMode> m_AlgorithmMode =
			new EnumSerializationAdapter<DetectionAlgorithmMode>(DetectionAlgorithmMode.AiAdvisor);

	    /// <summary>
	    /// These four settings have defaults from construction on, unlike the lists, which stay
	    /// null until Initialize or the copy passes run.
	    /// </summary>
	    private IAmountInterpretation					m_AmountInterpretation		= new AmountInterpretation();
		private IDelayTimeSettings						m_DelayTimeSettings			= new DelayTimeSettings();
		private GlobalCalibrationSettings				m_GlobalCalibrationSettings	= new GlobalCalibrationSettings();
		private ICustomFieldCollection					m_InjectionCustomFields		= new CustomFieldCollection();

		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ProcessingMethodData));

		#endregion

		#region Constructor

        /// <summary>
		/// Constructor used when creating a new processing method
		/// </summary>
		/// <param name="item">DataItem</param>
		public ProcessingMethodData(DataItem item)
			: base(item)
		{
			// A new method always starts with empty custom formula extensible data.
			ExtensibleData = new CustomFormulasExtensibleItemData();
		}

		/// <summary>
		/// Constructor used when copying a processing method
		/// </summary>
        /// <param name="data">The ProcessingMethodData object from which to copy all the values.</param>
        /// <param name="item">The DataItem that owns the ProcessingMethodData object.</param>
        internal ProcessingMethodData(ProcessingMethodData data, DataItem item)
			: base(data, item)
		{
			// Only title, appearance, flags, amount interpretation and extensible data are copied
			// here. The lists and sub-settings stay unset until InitializePass1 and
			// InitializePass2 fill them from the source with the new owner.
			m_Title = (StringValue)data.m_Title.Clone();

			if (data.Appearance != null)
			{
			    // A deep clone, so layout edits in the copy never alter the source's XML node.
			    Appearance = data.Appearance.CloneNode(true);
			}

		    m_MatrixBlankSubtractionEnabled		= data.m_MatrixBlankSubtractionEnabled;
			m_RetentionTimeDetermination.Value	= data.RetentionTimeDetermination;
            m_AlgorithmMode.Value				= data.AlgorithmMode;
            // The cast requires the source's amount interpretation to be the concrete
            // AmountInterpretation type; any other implementation throws InvalidCastException.
            m_AmountInterpretation              = new AmountInterpretation((AmountInterpretation) data.m_AmountInterpretation);

		    // The source's extensible data is created on demand by its property, so the copy never
		    // receives null.
		    ExtensibleData = new CustomFormulasExtensibleItemData(data.ExtensibleProcessingMethodData);
		}

		#endregion

		#region Internal methods

        /// <summary>
		/// Initializes the ProcessingMethodData object with default values.
		/// </summary>
		/// <param name="processingMethod">Owner of this data object.</param>
		internal void Initialize(IProcessingMethod processingMethod)
		{
			// The defaults are cloned so that edits to this method's injection fields do not
			// change the shared SampleDefaults collection.
			m_InjectionFields			= (FieldCollection) SampleDefaults.PropertyFields.Clone();

			m_UVSettings				= new UVSettings(processingMethod);
			m_Components				= new ComponentList(processingMethod);
			m_BlankRunSubtraction		= new BlankRunSubtraction(processingMethod);
			// The unidentified peak groups are built on the component list, so m_Components must
			// be assigned before this line.
			m_UnidentifiedPeakGroups	= new UnidentifiedPeakGroupList(m_Components);
			m_DetectionSettings			= new DetectionSettingList(processingMethod);
			m_SystemSuitabilityTests	= new SystemSuitabilityTestList();
            m_Calibration				= new Calibration(processingMethod);
			// No creation flags are passed for the default additional data.
			m_AdditionalData			= new ProcessingMethodAdditionalData(processingMethod,
                ProcessingMethodAdditionalDataCreationFlags.None);
		}

		/// <summary>
		/// Initialization during copying - first pass.
		/// </summary>
		/// <param name="processingMethod">The clone owning the ProcessingMethodData object.</param>
		/// <param name="data">The ProcessingMethodData object containing the cloned values.</param>
		internal void InitializePass1(IProcessingMethod processingMethod, ProcessingMethodData data)
		{
			// These clones detach the copy's fields from the source's collections.
			m_InjectionFields		= (FieldCollection) data.m_InjectionFields.Clone();
			m_InjectionCustomFields = (ICustomFieldCollection) data.m_InjectionCustomFields.Clone();
			m_GlobalFields			= data.GlobalFields.Clone() as IFieldCollection;
			m_DetectionSettings		= new DetectionSettingList(data.DetectionSettings as DetectionSettingList, processingMethod);
            // The source's BLOB is flagged stale before it is read on the next line, so its getter
            // recompresses the source's pending edits. Without this the copy would inherit the
            // bytes of the last save rather than the current state.
            if (data.AdditionalData.IsDirty)
            {
                data.UpdateAdditionalDataBlob();
            }
            // The BLOB and the loaded-from-database flag are taken over before the additional data
            // object is cloned for the new owner.
            AdditionalDataBlob          = data.AdditionalDataBlob;
            AdditionalDataLoadedFromDb  = data.AdditionalDataLoadedFromDb;
            m_AdditionalData            = new ProcessingMethodAdditionalData(data.AdditionalData, processingMethod);
			// The component list is cloned before the unidentified peak groups on the next line,
			// which are created for the same owning method.
			m_Components				= new ComponentList(data.Components as ComponentList, processingMethod);
			m_UnidentifiedPeakGroups	= new UnidentifiedPeakGroupList(data.UnidentifiedPeakGroups as UnidentifiedPeakGroupList, processingMethod);
			m_SystemSuitabilityTests	= new SystemSuitabilityTestList(data.SystemSuitabilityTests as SystemSuitabilityTestList);
		}

		/// <summary>
		/// Initialization during copying - second pass.
		/// </summary>
		/// <param name="processingMethod">The IProcessingMethod object owning the ProcessingMethodData object being initialized.</param>
		/// <param name="data">The source ProcessingMethodData object.</param>
		internal void InitializePass2(IProcessingMethod processingMethod, ProcessingMethodData data)
		{
			// These settings are created in a second pass, after InitializePass1 has filled the
			// lists and additional data of this object.
			m_BlankRunSubtraction	= new BlankRunSubtraction(data.BlankRunSubtraction as BlankRunSubtraction, processingMethod);
			m_UVSettings			= new UVSettings(data.UVSettings as UVSettings, processingMethod);
			m_DelayTimeSettings		= new DelayTimeSettings(data.DelayTimeSettings as DelayTimeSettings);
			m_GlobalCalibrationSettings = new GlobalCalibrationSettings(data.GlobalCalibrationSettings as GlobalCalibrationSettings);
			m_Calibration			= new Calibration(data.Calibration as Calibration, processingMethod);
		}

        /// <summary>
        /// Gets/sets if the additional data has been explicitly loaded from the 
        /// database or not. If not, the data is read on demand when
        /// <see cref="AdditionalData"/> is called.
        /// </summary>
        internal bool AdditionalDataLoadedFromDb { get; set; }

        /// <summary>
        /// Gets/sets the additional data BLOB.
        /// </summary>
        internal byte[] AdditionalDataBlob
        {
            get
            {
                // When no additional data object exists, the raw BLOB field is returned unchanged,
                // and it may be null.
                if (m_AdditionalData != null)
                {
                    // Compresses only when no BLOB is cached or the cached one has been marked out
                    // of date. Otherwise the stored bytes are returned as they are, even if they
                    // were assigned through the setter.
                    if (m_AdditionalDataBlob == null || m_AdditionalDataBlobIsOutOfDate)
                    {
                        m_AdditionalDataBlob = ProcessingMethodMapperHelper.CompressAdditionalData(m_AdditionalData);
                    }
                }
                return m_AdditionalDataBlob;
            }
            set
            {
                m_AdditionalDataBlob = value;
            }
        }

        /// <summary>
        /// Gets the extensible data of the processing method, creating it if necessary.
        /// </summary>
        internal CustomFormulasExtensibleItemData ExtensibleProcessingMethodData
        {
            get
            {
                // The 'as' cast returns null when ExtensibleData holds another type. Only a null
                // value is replaced here.
                if (ExtensibleData == null)
                {
                    ExtensibleData = new CustomFormulasExtensibleItemData();
                }
                return ExtensibleData as CustomFormulasExtensibleItemData;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the algorithm versions.
        /// </summary>
        public IAlgorithmVersions AlgorithmVersions
        {
            get
            {
                // Like the other additional data accessors, this returns null when no additional
                // data object is present.
                return AdditionalData == null
                    ? null
                    : AdditionalData.AlgorithmVersions;
            }
        }

        /// <summary>
        /// Gets the MS library screening parameters.
        /// </summary>
        public IMSLibraryScreening MsLibraryScreening
        {
            get
            {
                return AdditionalData == null
                    ? null
                    : AdditionalData.MsLibraryScreening;
            }
        }

        /// <summary>
        /// Gets the composite scoring parameters.
        /// </summary>
        public ICompositeScoring CompositeScoring
        {
            get
            {
                return AdditionalData == null
                    ? null
                    : AdditionalData.CompositeScoring;
            }
        }

        /// <summary>
        /// Gets the MS settings.
        /// </summary>
        public IMsSettings MsSettings
        {
            get
            {
                return AdditionalData == null
                    ? null
                    : AdditionalData.MsSettings;
            }
        }

        /// <summary>
        /// Gets the MS detection settings
        /// </summary>
        public IMsDetection MsDetection
        {
            get
            {
                return AdditionalData == null
                    ? null
                    : AdditionalData.MsDetection;
            }
        }

        /// <summary>
        /// Gets the AI Advisor detection settings.
        /// </summary>
        public ISmartDetection SmartDetection
        {
            get
            {
                return AdditionalData == null
                    ? null
                    : AdditionalData.SmartDetection;
            }
        }

        /// <summary>
        /// Gets/sets which algorithm is used together with all its supplementary information. 
        /// </summary>
        public DetectionAlgorithmMode AlgorithmMode
        {
            get
            {
                return m_AlgorithmMode.Value;
            }
            set
            {
                m_AlgorithmMode.Value = value;
            }
        }

        /// <summary>
		/// Gets the title. Max. length is 255 characters.
		/// </summary>
		public StringValue Title
		{
            get
            {
                return m_Title;
            }
		}

		/// <summary>
		/// Gets/sets if matrix blank subtraction is enabled or not.
		/// </summary>
		public bool MatrixBlankSubtractionEnabled
		{
			get
			{
				return m_MatrixBlankSubtractionEnabled;
			}
			set
			{
				m_MatrixBlankSubtractionEnabled = value;
			}
		}

		/// <summary>
		/// Gets the way of amount interpretation.
		/// </summary>
		public IAmountInterpretation AmountInterpretation 
		{
			get
			{
				return m_AmountInterpretation;
			}
		}

		/// <summary>
		/// Gets the blank run subtraction.
		/// </summary>
		public IBlankRunSubtraction BlankRunSubtraction
		{
			get
			{
				return m_BlankRunSubtraction;
			}
		}

		/// <summary>
		/// Gets the component list.
		/// </summary>
		public IComponentList Components
		{
			get
			{
				return m_Components;
			}
		}

		/// <summary>
		/// Gets the detection settings list.
		/// </summary>
		public IDetectionSettingList DetectionSettings
		{
			get
			{
				return m_DetectionSettings;
			}
		}

		/// <summary>
		/// Gets the unidentified peak group list.
		/// </summary>
		public IUnidentifiedPeakGroupList UnidentifiedPeakGroups
		{
			get
			{
				return m_UnidentifiedPeakGroups;
			}
		}

		/// <summary>
		/// Gets calibration options.
		/// </summary>
		public ICalibration Calibration
		{
			get
			{
				return m_Calibration;
			}
		}

		/// <summary>
		/// Gets/sets the underlying appearance of the report window.
		/// </summary>
		public XmlNode Appearance { get; set; }

		/// <summary>
		/// Gets/sets how the retention times are determined.
		/// </summary>
		public RetentionTimeDetermination RetentionTimeDetermination
		{
			get
			{
				return m_RetentionTimeDetermination.Value;
			}
			set
			{
				m_RetentionTimeDetermination.Value = value;
			}
		}

        /// <summary>
        /// Gets/sets how the peak widths are determined.
        /// </summary>
        public PeakWidthDetermination PeakWidthDetermination
        {
            get 
            {
                var addData = AdditionalData;
                // Without additional data, PeakFindAndIntegration is reported as the peak width
                // determination.
                return addData == null
                    ? PeakWidthDetermination.PeakFindAndIntegration
                    : addData.PeakWidthDetermination;
            }
            set 
            {
                var addData = AdditionalData;
                // Nothing happens without additional data. An equal value is not assigned, so the
                // setter never touches the additional data for a no-op.
                if (addData != null && addData.PeakWidthDetermination != value)
                {
                    addData.PeakWidthDetermination = value;
                }
            }
        }

		/// <summary>
		/// Gets the delay time settings.
		/// </summary>
		public IDelayTimeSettings DelayTimeSettings
		{
			get
			{
				return m_DelayTimeSettings;
			}
		}

		/// <summary>
		/// Gets the global calibration settings.
		/// </summary>
		public IGlobalCalibrationSettings GlobalCalibrationSettings
		{
			get
			{
                // The settings object can be replaced by ReadFrom or by InitializePass2. Rebinding
                // the provider on every access keeps it pointing at this instance rather than at a
                // previous owner.
                if (!ReferenceEquals(m_GlobalCalibrationSettings.AdditionalDataProvider, this))
                {
                    m_GlobalCalibrationSettings.AdditionalDataProvider = this;
                }
				return m_GlobalCalibrationSettings;
			}
		}

		/// <summary>
		/// Gets the spectra library screening parameters.
		/// </summary>
		public ISpectraLibraryScreening SpectraLibraryScreening
		{
			get
			{
                return AdditionalData == null
                    ? null
                    : AdditionalData.SpectraLibraryScreening;
			}
		}

		/// <summary>
		/// Gets the UV settings.
		/// </summary>
		public IUVSettings UVSettings
		{
			get
			{
				return m_UVSettings;
			}
		}

		/// <summary>
		/// Gets the injection fields.
		/// </summary>
		public IFieldCollection InjectionFields
		{
			get
			{
				return m_InjectionFields;
			}
		}

		/// <summary>
		/// Gets the global fields.
		/// </summary>
		public IFieldCollection GlobalFields
		{
			get
			{
				// Created lazily with two default fields taken from the spectra compare defaults.
				// ReadFrom may later replace the collection with the stored one.
				if (m_GlobalFields == null)
				{
					var globalFields = new FieldCollection();
					globalFields.Add(new Field("WavelengthRange", "WL Range", "Wavelength Range",
						SpectraCompareDefaults.Instance.CloneTypes("WavelengthRange")));
					globalFields.Add(new Field("Threshold",       "Threshold", "Threshold",
						SpectraCompareDefaults.Instance.CloneTypes("Threshold")));
					m_GlobalFields  = globalFields;
				}
				return m_GlobalFields;
			}
		}

		/// <summary>
		/// Gets the custom injection fields.
		/// </summary>
		public ICustomFieldCollection InjectionCustomFields
		{
			get
			{
				return m_InjectionCustomFields;
			}
		}

		/// <summary>
		/// Gets the system suitability test list.
		/// </summary>
		public ISystemSuitabilityTestList SystemSuitabilityTests
		{
			get
			{
				return m_SystemSuitabilityTests;
			}
		}

        /// <summary>
        /// Gets the SIEVE specific processing parameters.
        /// </summary>
        public SieveParameters SieveParameters
        {
            get
            {
                return AdditionalData == null
                    ? null
                    : AdditionalData.SieveParameters;
            }
        }

        #endregion

		#region ItemData methods

        /// <summary>
        /// Returns a copy of this ProcessingMethodData object.
        /// </summary>
        /// <param name="newItem">The DataItem that a copy of this ProcessingMethodData object is to be inserted into.</param>
        /// <returns>A copy of this ProcessingMethodData object.</returns>
        internal override ItemData Copy(DataItem newItem)
        {
            return new ProcessingMethodData(this, newItem);
        }

	    /// <summary>
	    /// Updates the additional data BLOB so that it is serialized anew.
	    /// </summary>
	    internal void UpdateAdditionalDataBlob()
	    {
            // This only flags the BLOB; compression is deferred to the next AdditionalDataBlob
            // read.
            m_AdditionalDataBlobIsOutOfDate = true;
	    }

	    #endregion

        #region IAdditionalDataProvider methods

        /// <summary>
        /// Gets/sets the load data mode.
        /// </summary>
        internal bool LoadDataMode { get; set; }

	    /// <summary>
	    /// Gets/sets additional data (see there for details).
	    /// <para/>
	    /// <b>
	    /// This property is intended for internal use only. It is not intended
	    /// to be called by the caller using the SDK! Therefore this property is
	    /// marked as internal although it is used by interface related code.
	    /// </b>
	    /// </summary>
	    /// <remarks>
	    /// Given that this member obviously only refers to processing method additional data as defined 
	    /// in the interface IAdditionalDataProvider, this property is not intended to be public
	    /// </remarks>
	    internal ProcessingMethodAdditionalData AdditionalData
	    {
            get { return m_AdditionalData; }
	        set { m_AdditionalData = value; }
	    }

        /// <summary>
        /// The explicit interface implementation exposes read-only access; only the internal
        /// property can replace the object.
        /// </summary>
        ProcessingMethodAdditionalData IAdditionalDataProvider.AdditionalData
        {
            get
            {
                return m_AdditionalData;
            }
        }

        #endregion

		#region Serialization

		/// <summary>
		/// Reads data values from the specified serialization source.
		/// </summary>
		/// <param name="source">The serialization source to read data from.</param>
        public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);

            // Read display settings
		    string displaySettings;
		    // The display settings and their default flag are changed only when the entry exists
		    // in the source. Otherwise the current values are kept.
		    var isNewDisplaySettings = source.ReadXmlData(DisplaySettingsId, out displaySettings, false);
		    if (isNewDisplaySettings)
		    {
                // Only override the defaults in case the specified display settings exist
                // (don't want to down-convert display settings with the entry missing)
                DisplaySettings = displaySettings;
		        DisplaySettingsAreDefault = false;
		    }

            // Read amount interpretation
			source.ReadObject(AmountInterpretationId, m_AmountInterpretation, true, out m_AmountInterpretation);

			// Read blank run subtraction settings
			source.ReadObject(BlankRunSubtractionId, m_BlankRunSubtraction, true, out m_BlankRunSubtraction);

			// Read global calibration settings
			source.ReadObject(GlobalCalibrationSettingsId, m_GlobalCalibrationSettings, true, out m_GlobalCalibrationSettings);

			// Read global fields
			source.ReadObject(GlobalFieldsId, m_GlobalFields, true, out m_GlobalFields);

			// Read UV settings
			source.ReadObject(UvSettingsId, m_UVSettings, true, out m_UVSettings);

            // Read delay time settings
            source.ReadObject(DelayTimeSettingsId, m_DelayTimeSettings, true, out m_DelayTimeSettings);

			// Read component list
			source.ReadObject(ComponentListId, m_Components, true, out m_Components);

			// Read unidentified peak groups
			source.ReadObject(UnidentifiedPeakGroupsId, m_UnidentifiedPeakGroups, true, out m_UnidentifiedPeakGroups);

			// Read the detection settings
			source.ReadObject(DetectionSettingsId, m_DetectionSettings, true, out m_DetectionSettings);

			// Read the AI Advisor data: during serialization and de-serialization, AI Advisor
			// is referenced by the media type "SmartDetection", not "AISearch". Due to backward
			// compatibility, this cannot be changed.
			var lSmartDetection = SmartDetection;
            // The object read here is kept only in a local variable; this class stores no
            // reference to it. Only changes made to the instance held by AdditionalData remain.
            source.ReadObject(SmartDetectionId, lSmartDetection, true, out lSmartDetection);

			// Read calibration information
			source.ReadObject(CalibrationId, m_Calibration, true, out m_Calibration);

            // Read system suitability tests
            source.ReadObject(SystemSuitabilityTestsId, m_SystemSuitabilityTests, false, out m_SystemSuitabilityTests);

			// Read the supplementary data which is created by the 
			// default value module and not stored by previous software versions.
            var lSpectraLibraryScreening = SpectraLibraryScreening;
            // As with SmartDetection, the out value is kept only in the local variable.
            source.ReadObject(SpectraLibraryScreeningId, lSpectraLibraryScreening, true, out lSpectraLibraryScreening);

            // Read the processing method's additional data
		    var hasAdditionalData = source.ReadObject(AdditionalDataId, m_AdditionalData, false, out m_AdditionalData);
		    if (!hasAdditionalData)
		    {
		        // Defaults need to be initialized with the algorithm version that was used up to now:
		        // Everything else is not backward compatible and SmartDetection IS backward compatible
		        s_Logger.Info("No additional data available, defaults will be used");
		        // AdditionalData must already exist when this runs, for example from Initialize,
		        // because this branch and the upgrade below dereference it without a null check.
		        AlgorithmVersions.ApplyInitialVersion();
		        // A method without stored additional data is treated as unchanged. Clearing
		        // IsSerializationToDatabaseRequired makes WriteTo leave the AdditionalData entry
		        // out until something changes it.
		        AdditionalData.IsDirty = false;
                AdditionalData.IsSerializationToDatabaseRequired = false;
		        // Both branches mark the BLOB stale, so the next AdditionalDataBlob access
		        // compresses the data that has just been read or defaulted.
		        UpdateAdditionalDataBlob();
		    }
		    else
		    {
                UpdateAdditionalDataBlob();
		    }

            // Make sure all algorithm versions have been 
            // upgraded to be newer than the current version
            AdditionalData.UpgradeAlgorithmVersionOfAllSmartDetections(
                AlgorithmVersions[DetectionAlgorithmMode.AiAdvisor],
                raiseEvents: false);

            // Only init extensible data if none was supplied (only the case for pmt files)
		    if (ExtensibleData == null || ExtensibleData is CustomFormulasExtensibleItemData == false)
		    {
		        ExtensibleData = new CustomFormulasExtensibleItemData();
		    }
        }

		/// <summary>
		/// Writes data values to the specified serialization target.
		/// </summary>
		/// <param name="target">The serialization target to write data to.</param>
        public override void WriteTo(ICmSerializationTarget target)
		{
			// The base item data is written before all processing method entries, mirroring
			// ReadFrom.
			base.WriteTo(target);

			// Write the display settings
			target.WriteXmlData(DisplaySettingsId, DisplaySettings);

            // Write amount interpretation
			target.WriteObject(AmountInterpretationId, m_AmountInterpretation);

			// Write blank run subtraction parameters
			target.WriteObject(BlankRunSubtractionId, m_BlankRunSubtraction);

			// Write global calibration settings
			target.WriteObject(GlobalCalibrationSettingsId, m_GlobalCalibrationSettings);

			// Write the global fields
            target.WriteObject(GlobalFieldsId, m_GlobalFields);

			// Write spectra library screening parameters
			target.WriteObject(SpectraLibraryScreeningId, AdditionalData.SpectraLibraryScreening);

			// Write UV settings
			target.WriteObject(UvSettingsId, m_UVSettings);

            // Write delay time settings
            target.WriteObject(DelayTimeSettingsId, m_DelayTimeSettings);

			// Write component list
            target.WriteObject(ComponentListId, m_Components);

			// Write unidentified peak groups
            target.WriteObject(UnidentifiedPeakGroupsId, m_UnidentifiedPeakGroups);

			// Write the detection settings
			target.WriteObject(DetectionSettingsId, m_DetectionSettings);

            // Write AI Advisor detection settings in the old format
            // to stay compatible with previous versions.
            SmartDetectionSerializationFlags flags = SmartDetectionSerializationFlags.OldSettings;

            // The scope applies the old-settings flag to target.Conditions only for the
            // SmartDetection write inside it.
            using (new SmartDetectionSerializationScope(target.Conditions, flags))
            {
                target.WriteObject(SmartDetectionId, AdditionalData.SmartDetection);
            }

            // Write calibration info
			target.WriteObject(CalibrationId, m_Calibration);

            // Write system suitability tests
            target.WriteObject(SystemSuitabilityTestsId, m_SystemSuitabilityTests);

            // Write the processing method's additional data
            if (m_AdditionalData.IsSerializationToDatabaseRequired)
            {
                target.WriteObject(AdditionalDataId, m_AdditionalData);
            }
		}

    	#endregion

        #region ICmFormattedSerializable Members

        public CmExtensionDataObject ExtensionData { get; set; }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Define attribute alias provider for processing method properties
            var pmPropertyAttributeValueProvider = new GlobalizedPropertyAttributeInfo(typeof(ProcessingMethod));

            // Title/name is written first with StringValue.ToString().
            target.WriteProperty(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(Title),
                GlobalizedPropertyAttributeType.TypeNameAlias), Title.ToString());

            // Write MatrixBlankSubtractionEnabled: using InvariantCulture
            target.WriteProperty(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(MatrixBlankSubtractionEnabled),
                GlobalizedPropertyAttributeType.TypeNameAlias),
                MatrixBlankSubtractionEnabled.ToString(CultureInfo.InvariantCulture));

            // Write RetentionTimeDetermination  and  PeakWidthDetermination: localized string
            target.WriteProperty(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(RetentionTimeDetermination),
                GlobalizedPropertyAttributeType.TypeNameAlias),
                RetentionTimeDetermination.ToLocalizedString());
            target.WriteProperty(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(PeakWidthDetermination),
                GlobalizedPropertyAttributeType.TypeNameAlias),
                PeakWidthDetermination.ToLocalizedString());

            // Write the sub-objects' values
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(AmountInterpretation),
                GlobalizedPropertyAttributeType.TypeNameAlias), AmountInterpretation as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(DelayTimeSettings),
                GlobalizedPropertyAttributeType.TypeNameAlias), DelayTimeSettings as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(Components),
                GlobalizedPropertyAttributeType.TypeNameAlias), Components as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(UnidentifiedPeakGroups),
                GlobalizedPropertyAttributeType.TypeNameAlias), UnidentifiedPeakGroups as ICmFormattedSerializable);

            // Write the detection settings sub-group with detection algorithm and sub-objects
            var subGroup = target.AddSubObject(
                ProcessingMethodResources.DetectionSettings,
                @"ClassicAndSmartDetectionSettings");
            subGroup.WriteProperty(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                "DetectionAlgorithm",
                GlobalizedPropertyAttributeType.TypeNameAlias),
                AlgorithmMode.ToLocalizedString());
            subGroup.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(DetectionSettings),
                GlobalizedPropertyAttributeType.TypeNameAlias), DetectionSettings as ICmFormattedSerializable);
            subGroup.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(SmartDetection),
                GlobalizedPropertyAttributeType.TypeNameAlias), SmartDetection as ICmFormattedSerializable);

            // Write the algorithm settings
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(MsDetection),
                GlobalizedPropertyAttributeType.TypeNameAlias), MsDetection as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(BlankRunSubtraction),
                GlobalizedPropertyAttributeType.TypeNameAlias), BlankRunSubtraction as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(UVSettings),
                GlobalizedPropertyAttributeType.TypeNameAlias), UVSettings as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(SpectraLibraryScreening),
                GlobalizedPropertyAttributeType.TypeNameAlias), SpectraLibraryScreening as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(Calibration),
                GlobalizedPropertyAttributeType.TypeNameAlias), Calibration as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(SystemSuitabilityTests),
                GlobalizedPropertyAttributeType.TypeNameAlias), SystemSuitabilityTests as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(MsSettings),
                GlobalizedPropertyAttributeType.TypeNameAlias), MsSettings as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(MsLibraryScreening),
                GlobalizedPropertyAttributeType.TypeNameAlias), MsLibraryScreening as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(AlgorithmVersions),
                GlobalizedPropertyAttributeType.TypeNameAlias), AlgorithmVersions as ICmFormattedSerializable);
            target.WriteObject(pmPropertyAttributeValueProvider.GetPropertyAttributeValue(
                nameof(CompositeScoring),
                GlobalizedPropertyAttributeType.TypeNameAlias), CompositeScoring as ICmFormattedSerializable);

            // Write the hashcode of the display settings after all other properties
            int displaySettingsHashCode = 0;
            // A null or empty layout is written as hash 0. String.GetHashCode is not guaranteed to
            // be the same across runtimes or 32-bit and 64-bit processes, so the value is only
            // comparable within one environment.
            if (!string.IsNullOrEmpty(DisplaySettings))
            {
                displaySettingsHashCode = DisplaySettings.GetHashCode();
            }
            target.WriteHashValue(ProcessingMethodResources.Layout_DisplayName, displaySettingsHashCode);

            // Write the Sieve parameters after all other properties
            if (!SieveParameters.IsDefault)
            {
                target.WriteObject(ProcessingMethodResources.SieveSettings_DisplayName, SieveParameters);
            }

        }
        #endregion
    }
}
