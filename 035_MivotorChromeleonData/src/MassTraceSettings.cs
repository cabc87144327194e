using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents a set of mass-trace settings.
	/// </summary>
	/// <remarks>
	/// This settings object encapsulates the following settings:
	/// <ul>
	/// <li>The settings for detecting the peaks in the signal (<see cref="Detection"/>)</li>
	/// <li>The settings for extracting the signal from the raw data file (<see cref="SignalExtraction"/>)</li>
	/// <li>The settings for smoothing the extracted signal (<see cref="Smoothing"/>)</li>
	/// <li>The settings for extracting the ratio of a weak/strong pair (<see cref="PeakRatio"/>)</li>
	/// </ul>
	/// </remarks>
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedTypeAttribute(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
	[CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
	public class MassTraceSettings : IMassTraceSettings, INotifyPropertyChanged, ICloneable, ICmSerializable, ICmFormattedSerializable
	{
		/// <summary>
		/// Create default settings
		/// </summary>
		protected MassTraceSettings()
		{
			// The protected constructor leaves Detection and Smoothing null; their getters create
			// them lazily on first read, bound to the current processing method.
			SignalExtraction = new MsSignalExtraction(MSTraceType.SIM);
			// PeakRatio is replaced here even though the field initializer already created one, so
			// the setter subscribes the change handler.
			PeakRatio = new PeakRatio();
		}

		/// <summary>
		/// Create settings from <see cref="MsSettings"/>
		/// </summary>
		/// <param name="processingMethod">The processing method used to initialize the parameters.</param>
		public MassTraceSettings(IProcessingMethod processingMethod)
			: this()
		{
			if (processingMethod == null)
				throw new ArgumentNullException("processingMethod");
			// Detection and Smoothing are assigned before Init, because Init casts the detection's
			// Cobra to SmartDetection and would fail on a null m_Detection.
			Detection = new MsDetection(processingMethod);
			Smoothing = new MsSmoothing(processingMethod);
			// Init enables property-change events last, so the assignments above raise none while
			// the object is being built.
			Init(processingMethod);
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other">Source object to copy</param>
		public MassTraceSettings(IMassTraceSettings other)
			: this(other, other.ProcessingMethod)
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other">Source object to copy</param>
		/// <param name="processingMethod">The processing method to use.</param>
		public MassTraceSettings(IMassTraceSettings other, IProcessingMethod processingMethod)
		{
			// Checked here, but the one-argument copy constructor reads other.ProcessingMethod
			// first and so throws NullReferenceException on null before reaching this check.
			if (other == null)
				throw new ArgumentNullException("other");
			// The processing method passed in may be null; the Detection getter later rebinds the
			// copy when the method is known.
			Detection = new MsDetection(other.Detection, processingMethod);
			SignalExtraction = new MsSignalExtraction(other.SignalExtraction);
			Smoothing = new MsSmoothing(other.Smoothing, processingMethod);
			// The flags are written to the fields directly, so no change event is raised and the
			// getters see the copied values from the start.
			m_UseDefaultDetection = other.UseDefaultDetection;
			m_UseDefaultSmoothing = other.UseDefaultSmoothing;
			PeakRatio = new PeakRatio(other.PeakRatio);
			Init(processingMethod);
		}

		/// <summary>
		/// Shared tail of the public constructors; requires m_Detection to be non-null and to hold
		/// a SmartDetection as its Cobra.
		/// </summary>
		private void Init(IProcessingMethod processingMethod)
		{
			m_ProcessingMethod = processingMethod;
			((SmartDetection)m_Detection.Cobra).ProcessingMethod = m_ProcessingMethod;
			// Extraction settings are linked to the method's MS settings before the default filter
			// is chosen, which reads that method.
			UpdateMassSettings();
			SelectDefaultFilter();
			m_CanRaisePropertyChangeEvents = true;
		}

		/// <summary>
		/// Provides read access to the local or global detection settings embedded in the
		/// mass-trace settings.
		/// </summary>
		/// <remarks>
		/// <para>This property provides read access to the detection settings of the mass-trace
		/// settings, regardless whether the mass-trace settings use the global detection
		/// settings defined in the processing method or local detection settings (see
		/// <see cref="UseDefaultDetection"/>). If the mass-trace settings use the global
		/// settings, this property returns the settings of the associated processing method
		/// (see <see cref="IProcessingMethod.MsDetection"/>).</para>
		/// </remarks>
		[GlobalizedProperty(DisplayNameId = "MassTraceSettings_Detection_DisplayName", DescriptionId = "MassTraceSettings_Detection_Description", ShortNameId = "MassTraceSettings_Detection_ShortName")]
		public IMsDetection Detection
		{
			get
			{
				// With default detection the shared settings of the processing method are
				// returned, and the local copy is left untouched.
				if (UseDefaultDetection && ProcessingMethod != null)
					return ProcessingMethod.MsDetection;
				// The local copy is rebuilt whenever it is bound to a different processing method
				// than this object, so it never reads settings of a stale method.
				if ((m_Detection == null) || (((MsDetection)m_Detection).ProcessingMethod != ProcessingMethod))
				{
					// if we have no detection settings, create new ones
					if (m_Detection == null)
					{
						m_Detection = new MsDetection(ProcessingMethod);
						// Detection XML kept by ReadFrom is applied only now, once a processing
						// method may be known, and is then dropped so it is applied once.
						if (m_DetectionXml != null)
						{
							DeserializeDetection(m_Detection);
							m_DetectionXml = null;
						}
					}
					else
					{
						// The old instance is unsubscribed before being replaced so it no longer
						// forwards changes.
						m_Detection.PropertyChanged -= OnDetectionPropertyChanged;
						m_Detection = new MsDetection(m_Detection, ProcessingMethod);
					}
					if (ProcessingMethod != null)
						UpgradeSmartDetectionAlgorithmVersion(ProcessingMethod.AlgorithmVersions[DetectionAlgorithmMode.Smart], false);
					m_Detection.PropertyChanged += OnDetectionPropertyChanged;
				}
				return m_Detection;
			}
			private set
			{
				if (value != m_Detection)
				{
					if (m_Detection != null)
						m_Detection.PropertyChanged -= OnDetectionPropertyChanged;
					// The incoming value is copied without a processing method; the getter binds
					// it to the current method on the next read.
					m_Detection = value != null ? new MsDetection(value, null) : null;
					// ProcessingMethod is not set here, because it is assigned through a ReadFrom method
					NotifyPropertyChanged(MassTraceSettingsPropertyNames.Detection);
					if (m_Detection != null)
						m_Detection.PropertyChanged += OnDetectionPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Provides access to the settings for the extraction of the signal.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "MassTraceSettings_SignalExtraction_DisplayName", DescriptionId = "MassTraceSettings_SignalExtraction_Description", ShortNameId = "MassTraceSettings_SignalExtraction_ShortName")]
		public IMsSignalExtraction SignalExtraction
		{
			get
			{
				return m_SignalExtraction;
			}
			set
			{
				if (value != m_SignalExtraction)
				{
					if (m_SignalExtraction != null)
						m_SignalExtraction.PropertyChanged -= OnSignalExtractionPropertyChanged;
					m_SignalExtraction = value;
					NotifyPropertyChanged(MassTraceSettingsPropertyNames.SignalExtraction);
					if (m_SignalExtraction != null)
						m_SignalExtraction.PropertyChanged += OnSignalExtractionPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Provides read access to the local or global smoothing settings embedded in the
		/// mass-trace settings.
		/// </summary>
		/// <remarks>
		/// <para>This property provides read access to the smoothing settings of the mass-trace
		/// settings, regardless whether the mass-trace settings use the global
		/// detection settings defined in the processing method or local detection settings (see
		/// <see cref="UseDefaultSmoothing"/>). If the mass-trace settings use the global
		/// settings, this property returns the settings of the associated processing method
		/// (see <see cref="IProcessingMethod.MsSettings"/>, <see cref="IMsSettings.Smoothing"/>).</para>
		/// </remarks>
		[GlobalizedProperty(DisplayNameId = "MassTraceSettings_Smoothing_DisplayName", DescriptionId = "MassTraceSettings_Smoothing_Description", ShortNameId = "MassTraceSettings_Smoothing_ShortName")]
		public IMsSmoothing Smoothing
		{
			get
			{
				// With default smoothing the method's shared smoothing settings are returned and
				// the local copy is left untouched.
				if (UseDefaultSmoothing && ProcessingMethod != null)
					return ProcessingMethod.MsSettings.Smoothing;
				if (m_Smoothing == null)
				{
					m_Smoothing = new MsSmoothing(ProcessingMethod);
					m_Smoothing.PropertyChanged += OnSmoothingPropertyChanged;
				}
				else if (((MsSmoothing)m_Smoothing).ProcessingMethod != ProcessingMethod)
				{
					m_Smoothing.PropertyChanged -= OnSmoothingPropertyChanged;
					m_Smoothing = new MsSmoothing(m_Smoothing, ProcessingMethod);
					m_Smoothing.PropertyChanged += OnSmoothingPropertyChanged;
				}
				return m_Smoothing;
			}
			private set
			{
				if (value != m_Smoothing)
				{
					if (m_Smoothing != null)
						m_Smoothing.PropertyChanged -= OnSmoothingPropertyChanged;
					m_Smoothing = value;
					NotifyPropertyChanged(MassTraceSettingsPropertyNames.Smoothing);
					if (m_Smoothing != null)
						m_Smoothing.PropertyChanged += OnSmoothingPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Gets or sets a boolean value that indicates whether to use the default smoothing settings.
		/// </summary>
		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceSettings_UseDefaultSmoothing_DisplayName", DescriptionId = "MassTraceSettings_UseDefaultSmoothing_Description", ShortNameId = "MassTraceSettings_UseDefaultSmoothing_ShortName")]
		public bool UseDefaultSmoothing
		{
			get
			{
				return m_UseDefaultSmoothing;
			}
			set
			{
				if (value != m_UseDefaultSmoothing)
				{
					m_UseDefaultSmoothing = value;
					NotifyPropertyChanged(MassTraceSettingsPropertyNames.UseDefaultSmoothing);
				}
			}
		}

		/// <summary>
		/// Gets or sets a boolean value that indicates whether to use the default, i.e. global, detection settings.
		/// </summary>
		/// <remarks>
		/// <para>If true, this object's <see cref="Detection"/> property always returns the
		/// detection settings of the associated global (or current) processing method. When writing to
		/// the associated processing method, this setting determines where to write the
		/// mass-detection settings and whether to disconnect this object from the processing
		/// method.</para>
		/// </remarks>
		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceSettings_UseDefaultDetection_DisplayName", DescriptionId = "MassTraceSettings_UseDefaultDetection_Description", ShortNameId = "MassTraceSettings_UseDefaultDetection_ShortName")]
		public bool UseDefaultDetection
		{
			get
			{
				return m_UseDefaultDetection;
			}
			set
			{
				if (value != m_UseDefaultDetection)
				{
					m_UseDefaultDetection = value;
					NotifyPropertyChanged(MassTraceSettingsPropertyNames.UseDefaultDetection);
				}
			}
		}

		/// <summary>
		/// Provides access to the peak ratio settings.
		/// </summary>
		/// <remarks>
		/// The peak-ratio settings control the extraction of peak ratios
		/// for dual-column (<see cref="IndividualFlowPath.PrimaryPath"/>,
		/// <see cref="IndividualFlowPath.SecondaryPath"/>) or dual-detector (<see cref="IndividualFlowPath.PrimaryDetector"/>,
		/// <see cref="IndividualFlowPath.SecondaryDetector"/>) setups.
		/// </remarks>
		[GlobalizedProperty(DisplayNameId = "MassTraceSettings_PeakRatio_DisplayName", DescriptionId = "MassTraceSettings_PeakRatio_Description", ShortNameId = "MassTraceSettings_PeakRatio_ShortName")]
		[CmDataMember]
		public IPeakRatio PeakRatio
		{
			get
			{
				return m_PeakRatio;
			}
			private set
			{
				if (value != m_PeakRatio)
				{
					if (m_PeakRatio != null)
						m_PeakRatio.PropertyChanged -= OnPeakRatioPropertyChanged;
					m_PeakRatio = value;
					NotifyPropertyChanged(MassTraceSettingsPropertyNames.PeakRatio);
					if (m_PeakRatio != null)
						m_PeakRatio.PropertyChanged += OnPeakRatioPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Provides access to the processing method these settings are associated with.
		/// </summary>
		/// <remarks>
		/// <para>If the value of this property is changed,
		/// <see cref="SignalExtraction"/>, if it is <see cref="MsSignalExtraction"/>,
		/// <see cref="Smoothing"/>, if there are no local smoothing settings and
		/// <see cref="Detection"/>, if there are no local detection settings,
		/// are re-initialized.</para>
		/// </remarks>
		public IProcessingMethod ProcessingMethod
		{
			get
			{
				return m_ProcessingMethod;
			}
			set
			{
				if (value != m_ProcessingMethod)
				{
					m_ProcessingMethod = value;
					// Events are suppressed while extraction settings and the default filter are
					// refreshed, so a change of method raises no SignalExtraction notifications.
					m_CanRaisePropertyChangeEvents = false;
					UpdateMassSettings();
					SelectDefaultFilter();
					m_CanRaisePropertyChangeEvents = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the unique id of the mass-trace settings.
		/// </summary>
		/// <remarks>
		/// The guid is used to correctly match mass-trace settings
		/// that do not use the default smoothing or detection settings.
		/// This guid must be stored in a serialized mass-trace setting
		/// that does not use the default settings. Without assigning a guid
		/// matching would fail.
		/// </remarks>
		[CmDataMember(IsRequired = false)]
		public Guid Id
		{
			get
			{
				return m_Id;
			}
			private set
			{
				m_Id = value;
			}
		}

		[ContextAwareHandler]
		private void OnSignalExtractionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(MassTraceSettingsPropertyNames.SignalExtraction);
		}

		[ContextAwareHandler]
		private void OnSmoothingPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(MassTraceSettingsPropertyNames.Smoothing);
		}

		[ContextAwareHandler]
		private void OnDetectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(MassTraceSettingsPropertyNames.Detection);
		}

		[ContextAwareHandler]
		private void OnPeakRatioPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(MassTraceSettingsPropertyNames.PeakRatio);
		}

		/// <summary>
		/// Gets the known types.
		/// </summary>
		/// <returns></returns>
		protected static IEnumerable<Type> GetKnownTypes()
		{
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<System.Type>();
				m_KnownTypeList.Add(typeof(MsDetection));
				m_KnownTypeList.Add(typeof(MsSignalExtraction));
				//  for backward compatibility (in older Chromeleon versions it was MSSignalExtractionParameters)
				m_KnownTypeList.Add(typeof(MSSignalExtractionParameters));
				m_KnownTypeList.Add(typeof(SmoothingParameters));
				m_KnownTypeList.Add(typeof(PeakRatio));
			}
			return m_KnownTypeList;
		}

		/// <summary>
		/// Gets the property change manager.
		/// </summary>
		/// <value>The property change manager.</value>
		protected PropertyChangeManager PropertyChangeManager
		{
			get
			{
				if (m_PropertyChangeManager == null)
				{
					m_PropertyChangeManager = new PropertyChangeManager();
				}
				return m_PropertyChangeManager;
			}
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		protected void NotifyPropertyChanged(string propertyName)
		{
			if (m_CanRaisePropertyChangeEvents)
				PropertyChangeManager.RaiseEvent(propertyName, this);
		}

		/// <summary>
		/// Occurs when a property of the mass-trace settings changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// We add the event-handler without binding it to its context.
				// By default, this would apply. We have to prevent this behavior
				// to allow calling property-changed handlers via ReactiveBindings.
				// Without this, the property-changed handler would be called within
				// the context of the origin of the change. This context is often bound
				// to a window or a control that has a read lock. When changing the mass
				// traces, the write lock would not be satisfiable and a deadlock would
				// occur.
				if (value.Target is MassTraceSettingsList)
					PropertyChangeManager.AddWithoutContext(value);
				else
					PropertyChangeManager.Add(value);
			}
			remove
			{
				PropertyChangeManager.Remove(value);
			}
		}

		/// <summary>
		/// Reads the object from the specified serialization source.
		/// </summary>
		/// <param name="source">The serialization source.</param>
		public void ReadFrom(ICmSerializationSource source)
		{
			// Smoothing is read into the field directly, bypassing the setter, so no change event
			// is raised during reading.
			m_Smoothing = source.ReadKnownObject<MsSmoothing>(s_SmoothingTag, false);
			if (m_Smoothing != null)
			{
				m_Smoothing.PropertyChanged += OnSmoothingPropertyChanged;
			}
			// Detection is kept as raw XML because no processing method is known yet; the
			// Detection getter deserializes it on first read.
			source.ReadXmlData(s_DetectionTag, out m_DetectionXml, false);
			var signalExtraction = source.ReadKnownObject<MsSignalExtraction>(s_ExtractionTag, false);
			if (signalExtraction != null)
				SignalExtraction = signalExtraction;
			else
			{
				// Data stored under the older tag is converted; if neither tag is present, SIM
				// extraction defaults are used.
				var oldSignalExtraction = source.ReadKnownObject<MSSignalExtractionParameters>(s_OldExtractionTag, false);
				SignalExtraction = oldSignalExtraction != null ? new MsSignalExtraction(oldSignalExtraction) : new MsSignalExtraction(MSTraceType.SIM);
			}
			// Objects made by the protected constructor start with events off; reading enables
			// them.
			m_CanRaisePropertyChangeEvents = true;
		}

		/// <summary>
		/// Writes the object to the specified serialization target.
		/// </summary>
		/// <param name="target">The serialization target.</param>
		public void WriteTo(ICmSerializationTarget target)
		{
			// Shared default settings are not written; only local smoothing and detection are
			// stored with the trace.
			if (!UseDefaultSmoothing)
				target.WriteObject(s_SmoothingTag, Smoothing);
			if (!UseDefaultDetection)
			{
				// The define asks the detection to write its minimal form.
				target.Conditions.AddDefine(MsDetection.MinimalSerialization, new object());
				target.WriteObject(s_DetectionTag, Detection);
			}
			target.WriteObject(s_ExtractionTag, SignalExtraction);
		}

		/// <summary>
		/// Returns a string representation of the mass-trace settings.
		/// </summary>
		public override string ToString()
		{
			return MassTraceSettingsHelper.GetShortDescription(this);
		}

		private void SelectDefaultFilter()
		{
			// Choose a filter if needed
			if (m_ProcessingMethod != null && SignalExtraction != null && string.IsNullOrEmpty(SignalExtraction.AutoFilter))
			{
				var msRawItem = ProcessingMethodExtensions.GetAssociatedMsRawItem(m_ProcessingMethod);
				if (msRawItem != null)
					SignalExtraction.AutoFilter = ProcessingMethodExtensions.GetDefaultFilter(msRawItem);
			}
		}

		private void UpdateMassSettings()
		{
			if (m_ProcessingMethod != null)
			{
				// Only the concrete MsSignalExtraction type is linked to the method's MS settings;
				// other implementations are left as they are.
				MsSignalExtraction extraction = SignalExtraction as MsSignalExtraction;
				if (extraction != null)
					extraction.MsSettings = m_ProcessingMethod.MsSettings;
			}
		}

		private IMsDetection DeserializeDetection(IMsDetection detection)
		{
			// The stored inner XML is wrapped in a CmData root with a Detection element so
			// CmDataReader can read it like a normal stream.
			var doc = new XmlDocument();
			var cmData = doc.CreateNode(XmlNodeType.Element, "CmData", string.Empty);
			var mivotorData = doc.CreateNode(XmlNodeType.Element, s_DetectionTag, string.Empty);
			mivotorData.InnerXml = m_DetectionXml;
			cmData.AppendChild(mivotorData);
			doc.AppendChild(cmData);
			var reader = new CmDataReader(doc);
			return reader.Source.ReadObject<IMsDetection>(s_DetectionTag, detection, false);
		}

		/// <summary>
		/// Creates a copy of the mass-trace settings
		/// </summary>
		public virtual object Clone()
		{
			// The copy keeps the Id, because the Id matches settings that use local smoothing or
			// detection; a fresh Guid would break that matching.
			return new MassTraceSettings(this) { Id = Id };
		}

		internal void UpgradeSmartDetectionAlgorithmVersion(Version algorithmVersion, bool raiseEvents)
		{
			// An upgrade is skipped while the detection has no processing method, which is the
			// case for copies made by the Detection setter.
			if (m_Detection != null && ((MsDetection)m_Detection).ProcessingMethod != null)
				((SmartDetection)m_Detection.Cobra).UpgradeToAlgorithmVersion(algorithmVersion, raiseEvents);
		}

		/// <summary>
		/// Writes the object to the specified serialization target.
		/// </summary>
		/// <param name="target">The serialization target.</param>
		/// <remarks>
		/// This method writes the data of the object to a <see cref="ICmSerializationTarget"/> interface.
		/// The serialization target can be a stream, an xml-element
		/// or another storage device. Use the methods of the serialization target to write the data
		/// of the object.
		/// </remarks>
		protected virtual void WriteTo(ICmFormattedSerializationTarget target)
		{
			GlobalizedPropertyAttributeInfo globalizedAttributeInfo = new GlobalizedPropertyAttributeInfo(this);
			// Entries are labelled with the localized display names taken from the
			// GlobalizedProperty attributes, so the output follows the UI language.
			target.WriteObject(globalizedAttributeInfo.GetPropertyAttributeValue("SignalExtraction", GlobalizedPropertyAttributeType.DisplayName), SignalExtraction as ICmFormattedSerializable);
			target.WriteYesNo(globalizedAttributeInfo.GetPropertyAttributeValue("UseDefaultDetection", GlobalizedPropertyAttributeType.DisplayName), UseDefaultDetection); ;
			target.WriteObject(globalizedAttributeInfo.GetPropertyAttributeValue("Detection", GlobalizedPropertyAttributeType.DisplayName), Detection as ICmFormattedSerializable);
			target.WriteYesNo(globalizedAttributeInfo.GetPropertyAttributeValue("UseDefaultSmoothing", GlobalizedPropertyAttributeType.DisplayName), UseDefaultSmoothing); ;
			target.WriteObject(globalizedAttributeInfo.GetPropertyAttributeValue("Smoothing", GlobalizedPropertyAttributeType.DisplayName), Smoothing as ICmFormattedSerializable);
			target.WriteObject(globalizedAttributeInfo.GetPropertyAttributeValue("PeakRatio", GlobalizedPropertyAttributeType.DisplayName), PeakRatio as ICmFormattedSerializable);
		}

		void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
		{
			WriteTo(target);
		}
			



		private Mivotor.Common.Utilities.PropertyChangeManager m_PropertyChangeManager;
		private IMsDetection m_Detection;
		private string m_DetectionXml;
		private IMsSignalExtraction m_SignalExtraction;
		private IMsSmoothing m_Smoothing;
		private IPeakRatio m_PeakRatio = new PeakRatio();
		private IProcessingMethod m_ProcessingMethod;
		private bool m_CanRaisePropertyChangeEvents;
		private bool m_UseDefaultDetection = true;
		private bool m_UseDefaultSmoothing = true;
		private Guid m_Id = Guid.NewGuid();

		private static readonly string s_SmoothingTag = "Smoothing";
		private static readonly string s_DetectionTag = "Detection";
		private static readonly string s_ExtractionTag = "Extraction";
		private static readonly string s_OldExtractionTag = "SignalExtraction";
		private static List<Type> m_KnownTypeList;
	}
}
