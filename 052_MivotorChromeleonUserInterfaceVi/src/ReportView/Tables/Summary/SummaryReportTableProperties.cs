/*
 * Holds the settings of a summary report table: sorting and grouping, an optional fixed channel,
 * which sample types of injections to include, custom filter conditions, chromatogram link
 * settings and visible extra header rows. Each public setter that raises Changed does so only when
 * the value really differs, and property changes on the link settings are forwarded to the same
 * Changed event. Settings come in through the CmDataMember fields plus ReadFrom for the link
 * settings, or through ReadXml when a CM6 report node is imported. They go out through
 * ICmSerializable.WriteTo, or as a readable description through the formatted WriteTo.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	using System;
	using System.ComponentModel;
	using System.Xml;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
	using Common.InjectionQuery;
	using Mivotor.Common.Serialization;
	using Mivotor.Common.Serialization.Cm6Legacy;


	[CmDataContract]
	internal class SummaryReportTableProperties : ICmSerializable, ICM6Deserializable, ICmExtensibleDataObject, IInjectionFilterProperties
	{
		#region Fields

		/// <summary>
		/// Starting value of m_SortFormula; ReadXml overwrites it with whatever the CM6 node holds,
		/// even an empty string.
		/// </summary>
		private const string SORT_FORMULA_DEFAULT = "injection.replicateId";
		/// <summary>
		/// Key for the link settings object; ReadFrom and ICmSerializable.WriteTo must use the same
		/// key or stored settings are not found again.
		/// </summary>
		private const string ChromatogramLinkSettingsID = "ChromatogramLinkSettings";

		[CmDataMember(MemberName = "SortByInjectionNumber")]
		private bool m_SortByInjectionNumber = true;

		[CmDataMember(MemberName = "SortFormula")]
		private string m_SortFormula = SORT_FORMULA_DEFAULT;

		[CmDataMember(MemberName = "ReportOnlyLastRowOfGroup")]
		private bool m_ReportOnlyLastRowOfGroup;

		[CmDataMember(MemberName = "IgnoreCaseComparingTextResults")]
		private bool m_IgnoreCaseComparingTextResults = true;

		[DefaultValue(true)]
		[CmDataMember(MemberName = "Cm6SortOrder")]
		private bool m_Cm6SortOrder;

		[CmDataMember(MemberName = "FixedChannelName")]
		private string m_FixedChannelName = string.Empty;

		/// <summary>
		/// The stored member names, such as ShowUnknown, differ from the field names, so a field
		/// can be renamed freely, but changing a MemberName changes the stored key.
		/// </summary>
		[CmDataMember(MemberName = "ShowUnknown")]
		private bool m_IncludeUnknownInjections = true;

		[CmDataMember(MemberName = "ShowStandard")]
		private bool m_IncludeStandardInjections = true;

		[CmDataMember(MemberName = "ShowValidation")]
		private bool m_IncludeValidationInjections = true;

		[CmDataMember(MemberName = "ShowMatrix")]
		private bool m_IncludeMatrixBlankInjections = true;

		[CmDataMember(MemberName = "ShowBlank")]
		private bool m_IncludeBlankRunInjections = true;

		[CmDataMember(MemberName = "ShowSpiked")]
		private bool m_IncludeSpikedInjections = true;

		[CmDataMember(MemberName = "ShowUnspiked")]
		private bool m_IncludeUnspikedInjections = true;

		/// <summary>
		/// The field is typed by interface, so KnownType names the concrete class that stored data
		/// is read into.
		/// </summary>
		[CmDataMember(MemberName = "CustomConditions", KnownType = typeof(InjectionQueryDataModel))]
		private IInjectionQueryDataModel m_CustomConditions;

		/// <summary>
		/// Not a CmDataMember; it is created lazily by the ChromatogramLinkSettings getter and
		/// persisted separately under ChromatogramLinkSettingsID.
		/// </summary>
		private ChromatogramLinkSettings m_LinkSettings;

		/// <summary>
		/// Backing delegate for the Changed event; ReadFrom nulls it for the duration of a read so
		/// that restoring state notifies nobody.
		/// </summary>
		private EventHandler m_Changed;
		#endregion

		#region Constructors

		public SummaryReportTableProperties() : this(isUsedForCalibrationHistory: false) { }

		/// <summary>
		/// The flag is fixed for the object's lifetime and only decides which link options are
		/// offered when the link settings are first created.
		/// </summary>
		public SummaryReportTableProperties(bool isUsedForCalibrationHistory)
		{
			this.m_IsUsedForCalibrationHistory = isUsedForCalibrationHistory;
		}
		#endregion

		#region Properties

		/// <summary>
		/// If SortByInjectionNumber is true, the sort formula will be ignored
		/// </summary>
		public bool SortByInjectionNumber
		{
			get
			{
				return m_SortByInjectionNumber;
			}
			set
			{
				// Every notifying setter follows this pattern: an unchanged value returns early,
				// so Changed fires only on a real change.
				if (m_SortByInjectionNumber == value)
				{
					return;
				}
				m_SortByInjectionNumber = value;
				this.OnChanged(EventArgs.Empty);
			}
		}


		/// <summary>
		/// The SortFormula is assumed to be for the Injection object
		/// </summary>
		public string SortFormula
		{
			get
			{
				return m_SortFormula;
			}
			set
			{
				// String equality compares contents, so assigning an equal string is ignored, but
				// switching between null and an empty string counts as a change.
				if (m_SortFormula == value)
				{
					return;
				}
				m_SortFormula = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool ReportOnlyLastRowOfGroup
		{
			get
			{
				return m_ReportOnlyLastRowOfGroup;
			}
			set
			{
				if (m_ReportOnlyLastRowOfGroup == value)
				{
					return;
				}
				m_ReportOnlyLastRowOfGroup = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IgnoreCaseComparingTextResults
		{
			get
			{
				return m_IgnoreCaseComparingTextResults;
			}
			set
			{
				if (m_IgnoreCaseComparingTextResults == value)
				{
					return;
				}
				m_IgnoreCaseComparingTextResults = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Property makes it possible to not sort the final result as CM6 does it.
		/// </summary>
		public bool Cm6SortOrder
		{
			get
			{
				return m_Cm6SortOrder;
			}
			set
			{
				if (m_Cm6SortOrder == value)
				{
					return;
				}
				m_Cm6SortOrder = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeUnknownInjections
		{
			get
			{
				return m_IncludeUnknownInjections;
			}
			set
			{
				if (m_IncludeUnknownInjections == value)
				{
					return;
				}
				m_IncludeUnknownInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeStandardInjections
		{
			get
			{
				return m_IncludeStandardInjections;
			}
			set
			{
				if (m_IncludeStandardInjections == value)
				{
					return;
				}
				m_IncludeStandardInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeValidationInjections
		{
			get
			{
				return m_IncludeValidationInjections;
			}
			set
			{
				if (m_IncludeValidationInjections == value)
				{
					return;
				}
				m_IncludeValidationInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeMatrixBlankInjections
		{
			get
			{
				return this.m_IncludeMatrixBlankInjections;
			}
			set
			{
				if (this.m_IncludeMatrixBlankInjections == value)
				{
					return;
				}
				this.m_IncludeMatrixBlankInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeBlankRunInjections
		{
			get
			{
				return m_IncludeBlankRunInjections;
			}
			set
			{
				if (m_IncludeBlankRunInjections == value)
				{
					return;
				}
				m_IncludeBlankRunInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeSpikedInjections
		{
			get
			{
				return this.m_IncludeSpikedInjections;
			}
			set
			{
				if (this.m_IncludeSpikedInjections == value)
				{
					return;
				}
				this.m_IncludeSpikedInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		public bool IncludeUnspikedInjections
		{
			get
			{
				return this.m_IncludeUnspikedInjections;
			}
			set
			{
				if (this.m_IncludeUnspikedInjections == value)
				{
					return;
				}
				this.m_IncludeUnspikedInjections = value;
				this.OnChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// An empty or null name means no channel is fixed; the formatted WriteTo then shows the
		/// localized selected-channel text instead of a name.
		/// </summary>
		public bool HasFixedChannel => !String.IsNullOrEmpty(this.m_FixedChannelName);

		public string FixedChannelName
		{
			get
			{
				return m_FixedChannelName;
			}
			set
			{
				if (m_FixedChannelName == value)
				{
					return;
				}
				m_FixedChannelName = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public IInjectionQueryDataModel CustomConditions
		{
			get
			{
				return m_CustomConditions;
			}
			set
			{
				// Comparing interface references tests identity, so assigning a different but
				// equal query model still raises Changed.
				if (m_CustomConditions == value)
				{
					return;
				}
				m_CustomConditions = value;
				OnChanged(EventArgs.Empty);
			}
		}

		private readonly Boolean m_IsUsedForCalibrationHistory;

		public Boolean IsUsedForCalibrationHistory
		{
			get
			{
				return this.m_IsUsedForCalibrationHistory;
			}
		}

		public ChromatogramLinkSettings ChromatogramLinkSettings
		{
			get
			{
				// Created on first access, and that access decides the options: for calibration
				// history only multiple peak selection is offered and overlays are off, otherwise
				// overlays and multiple peak selection are both offered and enabled; zoom-area
				// linking starts off in both cases.
				if (this.m_LinkSettings == null)
				{
					if (this.IsUsedForCalibrationHistory == true)
					{
						this.m_LinkSettings = new ChromatogramLinkSettings(ChromatogramLinkOptions.MultiplePeakSelection);
						this.m_LinkSettings.LinkByChromatogramZoomArea = false;
						this.m_LinkSettings.LinkByMultiplePeakSelection = true;
						this.m_LinkSettings.LinkByChromatogramOverlays = false;
					}
					else
					{
						this.m_LinkSettings = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramOverlays | ChromatogramLinkOptions.MultiplePeakSelection);
						this.m_LinkSettings.LinkByChromatogramZoomArea = false;
						this.m_LinkSettings.LinkByMultiplePeakSelection = true;
						this.m_LinkSettings.LinkByChromatogramOverlays = true;
					}
					// The forwarding handler is attached once per created instance, because the
					// null check keeps this block from running again.
					this.m_LinkSettings.PropertyChanged += new PropertyChangedEventHandler(OnLinkSettings_PropertyChanged);
				}
				return this.m_LinkSettings;
			}
		}

		/// <summary>
		/// The enum is stored through an adapter so it can be serialized; the default is None,
		/// meaning no extra header row is visible.
		/// </summary>
		[CmDataMember(MemberName = "VisibleAdditionalHeaderRows")]
		private EnumSerializationAdapter<AdditionalHeaderRows> m_VisibleAdditionalHeaderRows = new EnumSerializationAdapter<AdditionalHeaderRows>(AdditionalHeaderRows.None);

		public AdditionalHeaderRows VisibleAdditionalHeaderRows
		{
			get
			{
				return this.m_VisibleAdditionalHeaderRows.Value;
			}
			// Unlike the other setters, this one writes straight to the adapter and does not raise
			// Changed.
			set
			{
				this.m_VisibleAdditionalHeaderRows.Value = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Goes through the public properties so that each real change raises Changed; a sample
		/// type without a case is silently ignored.
		/// </summary>
		public void SetIncludeInjectionType(SampleType type, bool include)
		{
			switch (type)
			{
				case SampleType.Unknown:
					this.IncludeUnknownInjections = include;
					break;
				case SampleType.Standard:
					this.IncludeStandardInjections = include;
					break;
				case SampleType.Validation:
					this.IncludeValidationInjections = include;
					break;
				case SampleType.MatrixBlank:
					this.IncludeMatrixBlankInjections = include;
					break;
				case SampleType.Blank:
					this.IncludeBlankRunInjections = include;
					break;
				case SampleType.Spiked:
					this.IncludeSpikedInjections = include;
					break;
				case SampleType.Unspiked:
					this.IncludeUnspikedInjections = include;
					break;
				default: break;
			}
		}

		public bool GetIncludeInjectionType(SampleType type)
		{
			switch (type)
			{
				case SampleType.Unknown:
					return this.IncludeUnknownInjections;

				case SampleType.Standard:
					return this.IncludeStandardInjections;

				case SampleType.Validation:
					return this.IncludeValidationInjections;

				case SampleType.MatrixBlank:
					return this.IncludeMatrixBlankInjections;

				case SampleType.Blank:
					return this.IncludeBlankRunInjections;

				case SampleType.Spiked:
					return this.IncludeSpikedInjections;

				case SampleType.Unspiked:
					return this.IncludeUnspikedInjections;

				// Sample types that have no include flag count as included.
				default:
					return true;
			}
		}
		#endregion

		#region Events

		protected virtual void OnChanged(EventArgs e)
		{
			// The delegate is copied first so that an unsubscribe between the null check and the
			// call cannot lead to invoking null.
			EventHandler handler = m_Changed;
			if (handler != null)
				handler(this, e);
		}

		public event EventHandler Changed
		{
			add
			{
				this.m_Changed += value;
			}
			remove
			{
				this.m_Changed -= value;
			}
		}

		/// <summary>
		/// Any property change on the link settings counts as a change of this object.
		/// </summary>
		private void OnLinkSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.OnChanged(EventArgs.Empty);
		}
		#endregion

		#region ICM6Deserializable

		/// <summary>
		/// Import the type specific part of the CM6 report (xml data)
		/// NOTE: Skip GUI-only properties, since only report stuff is imported.
		/// </summary>
		public void ReadXml(XmlNode node)
		{
			// Fields are assigned directly, so importing raises no Changed. The CM6 flag has the
			// opposite sense: SortOrder true gives SortByInjectionNumber false, which means the
			// sort formula is used.
			m_SortByInjectionNumber = !ReadXmlUtilities.GetBool(node, "SortOrder");
			m_SortFormula = ReadXmlUtilities.GetString(node, "SortFormula");
			m_ReportOnlyLastRowOfGroup = ReadXmlUtilities.GetBool(node, "ShowOnlyLastRowFlag");
			m_IgnoreCaseComparingTextResults = ReadXmlUtilities.GetBool(node, "IgnoreCaseOnTextFlag");
			// Imported reports always get the CM6 sort order, whatever the node says.
			m_Cm6SortOrder = true;
			m_FixedChannelName = ReadXmlUtilities.GetString(node, "Channelname");
			m_IncludeUnknownInjections = ReadXmlUtilities.GetBool(node, "ShowUnknowns");
			m_IncludeStandardInjections = ReadXmlUtilities.GetBool(node, "ShowStandards");
			m_IncludeValidationInjections = ReadXmlUtilities.GetBool(node, "ShowValidation");
			m_IncludeMatrixBlankInjections = ReadXmlUtilities.GetBool(node, "ShowMatrix");
			m_IncludeBlankRunInjections = ReadXmlUtilities.GetBool(node, "ShowBlankRuns");
			m_IncludeSpikedInjections = ReadXmlUtilities.GetBool(node, "ShowSpiked");
			m_IncludeUnspikedInjections = ReadXmlUtilities.GetBool(node, "ShowUnspiked");

			var helper = new InjectionQueryCm6MappingHelper(RuleType.Injection);
			// Only the CheckSmpVar1 and CheckSmpVar2 child elements become filter rules; other
			// children are skipped.
			foreach (XmlNode currNode in node.ChildNodes)
			{
				if ((currNode.Name == "CheckSmpVar1" || currNode.Name == "CheckSmpVar2"))
				{
					// The flag is parsed as an integer first, so "0" means disabled and any other
					// integer means enabled; a non-numeric value or a missing attribute throws and
					// aborts the import.
					var isCheckEnabled = Convert.ToBoolean(Convert.ToInt32(currNode.Attributes["CheckEnabledFlag"].Value));
					if (!isCheckEnabled)
					{
						continue;
					}

					helper.AddCm6Rule(currNode.Attributes["Formula"].Value, currNode.Attributes["Operation"].Value, currNode.Attributes["Value"].Value);
				}
			}

			// Enabled checks are combined with And. If neither check is enabled the model has no
			// rules and CustomConditions becomes null, which is how the rest of the class
			// expresses that no custom filter is set.
			var queryModel = helper.CreateDataModel(LogicalOperator.And);
			if (queryModel.QueryRules.Count > 0)
			{
				this.m_CustomConditions = queryModel;
			}
			else
			{
				this.m_CustomConditions = null;
			}
		}
		#endregion

		#region ICm6Formatted

		private void WriteIncludeInjectionType(ICmFormattedSerializationTarget target, SampleType sampleType)
		{
			var message = String.Format(Resources.FORMATTED_INCLUDE_INJECTION_TYPE_1, sampleType.ToLocalizedString());
			target.WriteYesNo(message, this.GetIncludeInjectionType(sampleType));
		}

		/// <summary>
		/// Writes one line for each of the three header row kinds that availableRows offers,
		/// visible or hidden according to VisibleAdditionalHeaderRows. For example, availableRows
		/// Injection|Component with Component visible writes Injection as hidden and Component as
		/// visible, and writes no Channel line.
		/// </summary>
		private void WriteHeaderRows(ICmFormattedSerializationTarget target, AdditionalHeaderRows availableRows)
		{
			if ((availableRows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
			{
				if ((this.VisibleAdditionalHeaderRows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
				{
					target.WriteProperty(Resources.Injection_HeaderRow, Resources.HeaderRow_Visible);
				}
				else
				{
					target.WriteProperty(Resources.Injection_HeaderRow, Resources.HeaderRow_Hidden);
				}
			}
			if ((availableRows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
			{
				if ((this.VisibleAdditionalHeaderRows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
				{
					target.WriteProperty(Resources.Channel_HeaderRow, Resources.HeaderRow_Visible);
				}
				else
				{
					target.WriteProperty(Resources.Channel_HeaderRow, Resources.HeaderRow_Hidden);
				}
			}

			if ((availableRows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
			{
				if ((this.VisibleAdditionalHeaderRows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
				{
					target.WriteProperty(Resources.Component_HeaderRow, Resources.HeaderRow_Visible);
				}
				else
				{
					target.WriteProperty(Resources.Component_HeaderRow, Resources.HeaderRow_Hidden);
				}
			}
		}

		/// <summary>
		/// Writes the settings in a fixed order: sort and grouping, channel, the seven include
		/// flags, custom conditions, link settings and header rows.
		/// </summary>
		public void WriteTo(ICmFormattedSerializationTarget target, IDataPresentationEnvironment environment, AdditionalHeaderRows availableRows)
		{
			target.WriteSortAndGroup(this.m_SortByInjectionNumber, Resources.FORMATTED_SORT_BY_INJECTION_NUMBER, this.m_SortFormula, this.m_ReportOnlyLastRowOfGroup, this.m_IgnoreCaseComparingTextResults);

			target.WriteProperty(Resources.FORMATTED_FIXED_CHANNEL, String.IsNullOrEmpty(this.m_FixedChannelName) ? Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL : this.m_FixedChannelName);

			this.WriteIncludeInjectionType(target, SampleType.Unknown);
			this.WriteIncludeInjectionType(target, SampleType.Standard);
			this.WriteIncludeInjectionType(target, SampleType.Validation);
			// Blank is written before MatrixBlank here, unlike the order used in the switch
			// statements.
			this.WriteIncludeInjectionType(target, SampleType.Blank);
			this.WriteIncludeInjectionType(target, SampleType.MatrixBlank);
			this.WriteIncludeInjectionType(target, SampleType.Spiked);
			this.WriteIncludeInjectionType(target, SampleType.Unspiked);

			CustomConditionsHelper.WriteCustomConditions(target, this.CustomConditions != null, this.CustomConditions);

			// Reading the property creates the link settings if they do not exist yet, so a
			// default description is written even if they were never set.
			this.ChromatogramLinkSettings.WriteTo(target, environment);

			this.WriteHeaderRows(target, availableRows);
		}
		#endregion

		#region ICmSerializable
		Mivotor.Common.Serialization.CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

		/// <summary>
		/// Changed subscribers are detached while reading and restored in the finally block, so
		/// neither the LinkedSourceId assignment nor the swap of objects notifies anyone, even if
		/// reading throws.
		/// </summary>
		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			var tempHandler = m_Changed;
			m_Changed = null;
			ChromatogramLinkSettings linkSettings;
			try
			{
				// Reading the property creates the default settings if needed, so an existing
				// object is always passed in.
				if (!source.ReadObject(ChromatogramLinkSettingsID, this.ChromatogramLinkSettings, false, out linkSettings))
				{
					// When ReadObject returns false, the default settings are kept and get this
					// linked source id.
					this.ChromatogramLinkSettings.LinkedSourceId = "integration";
				}
				else
				{
					// The replacing object was not created by the property getter, so the
					// forwarding handler is moved from the old object to it here.
					this.m_LinkSettings.PropertyChanged -= new PropertyChangedEventHandler(OnLinkSettings_PropertyChanged);
					this.m_LinkSettings = linkSettings;
					this.m_LinkSettings.PropertyChanged += new PropertyChangedEventHandler(OnLinkSettings_PropertyChanged);
				}
			}
			finally
			{
				m_Changed = tempHandler;
			}

			CustomConditionsHelper.EnsureAllowFormulaValues(this.m_CustomConditions);
		}

		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			// Only the link settings are written here, under the same key that ReadFrom reads.
			target.WriteObject(ChromatogramLinkSettingsID, this.ChromatogramLinkSettings);
		}
		#endregion
	}
}
