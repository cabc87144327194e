/*
 * Holds the persisted settings of a data audit trail report table: its column list, the data
 * source and its parameters, a time restriction and the first sort column. The data source is one
 * string whose first newline-separated segment names a DataSourceType and whose remaining segments
 * are parameters. The time restriction is either a TimeRange or, when m_RecentTimeRange is null, a
 * fixed span held in m_TimeFrom and m_TimeTo. Most setters raise Changed so listeners can react.
 * WriteTo emits a readable summary, and Clone copies everything through the copy constructor.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using DPRes = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
	/// <summary>
	/// Instances of this class represent a DataAuditTrail-Report-Table-Properties.
	/// </summary>
	[CmDataContract]
	internal class DataAuditTrailReportTableProperties : ICmExtensibleDataObject, ICmFormattedSerializable, ICloneable
	{
		/// <summary>
		/// Stays null until Columns is read or SetDefaultColumns runs; each entry is persisted as a
		/// DataAuditTrailReportTableColumn.
		/// </summary>
		[CmDataMember(MemberName = "Columns", KnownType = typeof(DataAuditTrailReportTableColumn))]
		private List<DataAuditTrailReportTableColumn> m_Columns;

		/// <summary>
		/// The source is encoded as "TypeName\nparam1\nparam2…", as built by SetDataSource and
		/// split apart again by SourceType and SourceParameter.
		/// </summary>
		[CmDataMember(MemberName = "DataSource")]
		private string m_DataSource;

		/// <summary>
		/// This bound, together with m_TimeTo, only applies while m_RecentTimeRange is null;
		/// SetTimeRestrictionsToFixRange keeps it no later than m_TimeTo.
		/// </summary>
		[CmDataMember(MemberName = "TimeFrom")]
		private DateTime m_TimeFrom;

		[CmDataMember(MemberName = "TimeTo")]
		private DateTime m_TimeTo;

		/// <summary>
		/// A null value here is what marks the restriction as fixed, so IsFixedTimeRange and the
		/// serializer test for null rather than reading a flag.
		/// </summary>
		[CmDataMember(MemberName = "TimeRange")]
		private TimeRange m_RecentTimeRange;
		
		/// <summary>
		/// Holds one of the SORT_ORDER_* identifiers, which is persisted as a plain string.
		/// </summary>
		[CmDataMember(MemberName = "FirstSortColumn")]
		private string m_FirstSortColumn;

		/// <summary>
		/// This is not marked as a data member; it only backs the ExtensionData property of
		/// ICmExtensibleDataObject.
		/// </summary>
		private CmExtensionDataObject m_ExtensionData;

		/// <summary>
		/// New instances start with an unlimited time range and date/time ascending sorting, while
		/// the columns stay unset.
		/// </summary>
		public DataAuditTrailReportTableProperties()
		{
			m_RecentTimeRange = new TimeRange(TimeRangeType.Unlimited);
			m_FirstSortColumn = SORT_ORDER_DATETIME_ASC;
		}

		/// <summary>
		/// The enum is wrapped in EnumSerializationAdapter for persistence and starts as
		/// AdditionalHeaderRows.None.
		/// </summary>
		[CmDataMember(MemberName = "VisibleAdditionalHeaderRows")]
		private EnumSerializationAdapter<AdditionalHeaderRows> m_VisibleAdditionalHeaderRows =
			new EnumSerializationAdapter<AdditionalHeaderRows>(AdditionalHeaderRows.None);

		/// <summary>
		/// Builds a copy for Clone, creating new TimeRange and column objects from the source's
		/// ones instead of sharing them. A null range is kept null, so a fixed restriction stays
		/// fixed.
		/// </summary>
		public DataAuditTrailReportTableProperties(DataAuditTrailReportTableProperties other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			m_DataSource = other.m_DataSource;

			if (other.m_RecentTimeRange == null)
			{
				m_RecentTimeRange = null;
			}
			else
			{
				m_RecentTimeRange = new TimeRange(other.m_RecentTimeRange);
			}
			m_TimeFrom = other.m_TimeFrom;
			m_TimeTo = other.m_TimeTo;

			m_Columns = new List<DataAuditTrailReportTableColumn>();
			// The source is read through Columns, so a source whose list was never created yields
			// an empty list here instead of failing.
			foreach (DataAuditTrailReportTableColumn col in other.Columns)
			{
				m_Columns.Add(new DataAuditTrailReportTableColumn(col));
			}

			m_FirstSortColumn = other.m_FirstSortColumn;
		}

		/// <summary>
		/// The list is created on first access and returned live; adding or removing entries
		/// through it raises no Changed event.
		/// </summary>
		public IList<DataAuditTrailReportTableColumn> Columns
		{
			get
			{
				if (m_Columns == null)
				{
					m_Columns = new List<DataAuditTrailReportTableColumn>();
				}
				return m_Columns;
			}
		}
		
		/// <summary>
		/// Assigning an equal string returns early, so no Changed event fires when nothing changed.
		/// </summary>
		public string DataSource
		{
			get
			{
				return m_DataSource;
			}
			set
			{
				if (m_DataSource == value)
				{
					return;
				}
				m_DataSource = value;
				RaiseChangedEvent();
			}
		}

		/// <summary>
		/// Provides access the source type from the source string value.
		/// </summary>
		public DataSourceType SourceType
		{
			get
			{
				// A null or empty source counts as CurrentSequence, which matches the fallback
				// used for unknown type names.
				if (string.IsNullOrEmpty(m_DataSource))
				{
					return DataSourceType.CurrentSequence;
				}
				// For example, "CurrentInjection\nA\nB" yields "CurrentInjection" here, which maps
				// to DataSourceType.CurrentInjection.
				string srcType = m_DataSource.Split(new char[] { '\n' })[0];
				return DataSourceTypeFromString(srcType);
			}
		}

		/// <summary>
		/// Provides access the source parameter list from the source string value.
		/// </summary>
		public IList<string> SourceParameter
		{
			// Returns a fresh list every time, skipping the type segment. For
			// "CurrentInjection\nA\nB" the result is ["A", "B"], and a string with no newline
			// gives an empty list.
			get
			{
				List<string> parameter = new List<string>();
				if (string.IsNullOrEmpty(m_DataSource))
				{
					return parameter;
				}
				string[] srcSplit = m_DataSource.Split(new char[] { '\n' });
				if (srcSplit.Length < 2)
				{
					return parameter;
				}
				for (int i = 1; i < srcSplit.Length; ++i)
				{
					parameter.Add(srcSplit[i]);
				}
				return parameter;
			}
		}

		/// <summary>
		/// True exactly when no TimeRange is set, meaning m_TimeFrom and m_TimeTo define the
		/// restriction.
		/// </summary>
		public bool IsFixedTimeRange
		{
			get
			{
				return (m_RecentTimeRange == null);
			}
		}

		/// <summary>
		/// A fixed restriction (null range) is never reported as unlimited.
		/// </summary>
		public bool IsUnlimitedTimeRange
		{
			get
			{
				if (m_RecentTimeRange == null)
				{
					return false;
				}
				return m_RecentTimeRange.Type == TimeRangeType.Unlimited;
			}
		}

		/// <summary>
		/// The setter has no equality check and always raises Changed. Assigning null switches to
		/// the fixed mode using whatever bounds are currently stored.
		/// </summary>
		public TimeRange RecentTimeRange
		{
			get
			{
				return m_RecentTimeRange;
			}
			set
			{
				m_RecentTimeRange = value;
				RaiseChangedEvent();
			}
		}

		/// <summary>
		/// This value is read-only here; it changes only through SetTimeRestrictionsToFixRange or
		/// SetTimeRestrictions.
		/// </summary>
		public DateTime TimeFrom
		{
			get { return m_TimeFrom; }
		}

		public DateTime TimeTo
		{
			get { return m_TimeTo; }
		}

		/// <summary>
		/// Returns false for null, empty or the SORT_ORDER_NONE identifier, and WriteSortOrderTo
		/// uses it to decide whether to write any sort entry.
		/// </summary>
		public bool HasFirstSortColumn
		{
			get
			{
				if (string.IsNullOrEmpty(m_FirstSortColumn))
				{
					return false;
				}
				return m_FirstSortColumn != SORT_ORDER_NONE;
			}
		}

		/// <summary>
		/// The setter raises Changed only when the identifier actually differs.
		/// </summary>
		public string FirstSortColumn
		{
			get
			{
				return m_FirstSortColumn;
			}

			set
			{
				if (m_FirstSortColumn == value)
				{
					return;
				}
				m_FirstSortColumn = value;
				RaiseChangedEvent();
			}
		}

		public bool HasSecondSortColumn
		{
			get
			{
				// Currently not used.
				return false;
			}
		}

		public string SecondSortColumn
		{
			get
			{
				// Currently not used.
				return SORT_ORDER_NONE;
			}

			set
			{
				// Currently not used.
			}
		}

		/// <summary>
		/// Unlike the other setters, this one raises no Changed event.
		/// </summary>
		public AdditionalHeaderRows VisibleAdditionalHeaderRows
		{
			get
			{
				return m_VisibleAdditionalHeaderRows.Value;
			}
			set
			{
				m_VisibleAdditionalHeaderRows.Value = value;
			}
		}

		#region Helper Methods

		/// <summary>
		/// Relies on enum ToString producing the member name, which DataSourceTypeFromString
		/// matches literally, so the two stay inverse only while the enum names and the case labels
		/// agree.
		/// </summary>
		private static string DataSourceTypeToString(DataSourceType type)
		{
			return type.ToString();
		}

		private static DataSourceType DataSourceTypeFromString(string typeString)
		{
			// The match is exact and case-sensitive; any unknown or differently cased name falls
			// back to CurrentSequence.
			switch (typeString)
			{
				case "CurrentInjection":
					return DataSourceType.CurrentInjection;

				case "CurrentSequence":
					return DataSourceType.CurrentSequence;

				case "CurrentChromatogram":
					return DataSourceType.CurrentChromatogram;

				case "CurrentInstrumentMethod":
					return DataSourceType.CurrentInstrumentMethod;

				case "CurrentProcessingMethod":
					return DataSourceType.CurrentProcessingMethod;

				case "CurrentReportTemplate":
					return DataSourceType.CurrentReportTemplate;

				case "CurrentViewSettings":
					return DataSourceType.CurrentViewSettings;

				default:
					return DataSourceType.CurrentSequence;
			}
		}

		/// <summary>
		/// Builds one column for the variable id. It takes the header text and default number
		/// format from the first category variable whose Id matches case-insensitively. Without a
		/// match, the header is the raw id and the format stays null.
		/// </summary>
		private static DataAuditTrailReportTableColumn InitColumn(IReportObjectDescription category, string variable)
		{
			string expr = "data_audit";
			string name = variable;
			string defaultFormat = null;

			foreach (IReportVariableDescription varDesc in category.Variables)
			{
				if (string.Compare(varDesc.Id, variable, true, CultureInfo.InvariantCulture) == 0)
				{
					name = varDesc.HeaderText;
					defaultFormat = varDesc.DefaultFormat;
					break;
				}
			}

			DataAuditTrailReportTableColumn col = new DataAuditTrailReportTableColumn((ICustomFormulaSource)null);
			col.SetHeaderFormula(name);
			// The formula is prefixed with the data_audit object, for example "data_audit.time"
			// for the variable "time".
			col.SetFormula(expr + "." + variable);
			col.CachedColumnInformation.BodyNumberFormat = defaultFormat;
			return col;
		}

		#endregion

		#region Set Properties

		/// <summary>
		/// Replaces any existing list with eight columns in a fixed order, then raises Changed
		/// once. The creator calls this on the table it builds.
		/// </summary>
		public void SetDefaultColumns()
		{
			var cat = DataAuditTrailReportCategory.NeutralInstance;
			m_Columns = new List<DataAuditTrailReportTableColumn>();

			m_Columns.Add(InitColumn(cat, "name"));
			m_Columns.Add(InitColumn(cat, "type"));
			m_Columns.Add(InitColumn(cat, "version"));
			m_Columns.Add(InitColumn(cat, "time"));
			m_Columns.Add(InitColumn(cat, "operator"));
			m_Columns.Add(InitColumn(cat, "operation"));
			m_Columns.Add(InitColumn(cat, "comment"));
			m_Columns.Add(InitColumn(cat, "additionalinfo"));

			RaiseChangedEvent();
		}

		public void SetDataSource(DataSourceType sourceType, string parameter)
		{
			// With a null parameter the concatenation still ends in "\n", so SourceParameter then
			// returns a single empty string.
			DataSource = DataSourceTypeToString(sourceType) + "\n" + parameter;
		}

		public bool IsDataSource(DataSourceType type, string param)
		{
			// Taking the parameters into account has no practical sense
			// because: The user can choose among all files which could be compatible with these parameters.
			return SourceType == type;
		}

		/// <summary>
		/// Copies only the time restriction from another instance. If the source is fixed, its
		/// bounds are copied and the range is cleared; otherwise a new TimeRange is built from the
		/// source's range and the current bounds are left as they are.
		/// </summary>
		public void SetTimeRestrictions(DataAuditTrailReportTableProperties otherProperties)
		{
			if (otherProperties == null)
			{
				throw new ArgumentNullException("otherProperties");
			}

			// Copying from itself would change nothing, so it returns without raising Changed.
			if (ReferenceEquals(this, otherProperties))
			{
				return;
			}

			if (otherProperties.m_RecentTimeRange == null)
			{
				m_TimeFrom = otherProperties.m_TimeFrom;
				m_TimeTo = otherProperties.m_TimeTo;
				m_RecentTimeRange = null;
			}
			else
			{
				m_RecentTimeRange = new TimeRange(otherProperties.m_RecentTimeRange);
			}
			RaiseChangedEvent();
		}

		public void SetTimeRestrictionsUnlimited()
		{
			// Going through the property setter is what raises Changed here.
			RecentTimeRange = new TimeRange(TimeRangeType.Unlimited);
		}

		/// <summary>
		/// Switches to fixed mode and orders the bounds: passing a later time first and an earlier
		/// time second stores the earlier one as TimeFrom.
		/// </summary>
		public void SetTimeRestrictionsToFixRange(DateTime timeFrom, DateTime timeTo)
		{
			m_RecentTimeRange = null;
			if (timeFrom > timeTo)
			{
				m_TimeFrom = timeTo;
				m_TimeTo = timeFrom;
			}
			else
			{
				m_TimeFrom = timeFrom;
				m_TimeTo = timeTo;
			}
			RaiseChangedEvent();
		}

		/// <summary>
		/// Compares the two restrictions by mode. Unlimited only matches unlimited, and fixed only
		/// matches fixed with equal bounds. Any other range is compared with TimeRange.Equals,
		/// which at that point always has a non-null receiver.
		/// </summary>
		public bool HasSameTimeRestrictions(DataAuditTrailReportTableProperties otherProperties)
		{
			if (otherProperties == null)
			{
				throw new ArgumentNullException("otherProperties");
			}

			if (IsUnlimitedTimeRange)
			{
				return otherProperties.IsUnlimitedTimeRange;
			}

			if (IsFixedTimeRange)
			{
				if (!otherProperties.IsFixedTimeRange)
				{
					return false;
				}
				return m_TimeFrom == otherProperties.m_TimeFrom && m_TimeTo == otherProperties.m_TimeTo;
			}

			return m_RecentTimeRange.Equals(otherProperties.m_RecentTimeRange);
		}

		#endregion

		#region Sorting

		public static string GetSortColumnDisplayName(string sortId)
		{
			return GetSortColumnDisplayName(sortId, true);
		}

		/// <summary>
		/// Looks up the label in the comma-separated DATA_AUDIT_TRAIL_SORT_FIELDS resource. Index 0
		/// is for no sorting; then 1 date/time, 2 name, 3 type, 4 version, 5 operation, 6 operator
		/// and 7 comment. ASC and DESC share one entry and may append the localized direction in
		/// parentheses.
		/// </summary>
		public static string GetSortColumnDisplayName(string sortId, bool includingAscendingDescending)
		{
			// Null and empty ids are treated as SORT_ORDER_NONE, so they get the "no sorting"
			// label.
			if (string.IsNullOrEmpty(sortId))
			{
				sortId = SORT_ORDER_NONE;
			}

			switch (sortId)
			{
				case SORT_ORDER_NONE:
					return DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[0];

				case SORT_ORDER_DATETIME_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[1];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_DATETIME_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[1];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_NAME_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[2];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_NAME_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[2];
						// For example, "Name_DESC" with directions on yields entry 2 followed by "
						// (" plus the descending text plus ")".
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_TYPE_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[3];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_TYPE_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[3];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_VERSION_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[4];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_VERSION_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[4];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_OPERATION_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[5];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_OPERATION_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[5];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_OPERATOR_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[6];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_OPERATOR_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[6];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_COMMENT_ASC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[7];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_ASCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}

				case SORT_ORDER_COMMENT_DESC:
					{
						string txt = DPRes.DATA_AUDIT_TRAIL_SORT_FIELDS.Split(new char[] { ',' })[7];
						if (includingAscendingDescending)
						{
							string dirTxt = DPRes.CM6_HISTORY_SORT_DESCENDING;
							txt += " (" + dirTxt + ")";
						}
						return txt;
					}
			}

			// An unrecognised id is returned unchanged, so it still appears in the output.
			return sortId;
		}

		#endregion

		#region ICmExtensibleDataObject Members

		public CmExtensionDataObject ExtensionData
		{
			get
			{
				return m_ExtensionData;
			}

			set
			{
				m_ExtensionData = value;
			}
		}

		#endregion

		#region ICmFormattedSerializable Members

		private void WriteSourceObjectTo(ICmFormattedSerializationTarget target)
		{
			// Writes the localized label of the parsed source type under one fixed heading; the
			// parameters are not included.
			switch (SourceType)
			{
				case DataSourceType.CurrentSequence:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_SEQUENCE);
					break;

				case DataSourceType.CurrentInjection:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_INJECTION);
					break;

				case DataSourceType.CurrentChromatogram:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_CHROMATOGRAM);
					break;

				case DataSourceType.CurrentReportTemplate:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_REPORT);
					break;

				case DataSourceType.CurrentViewSettings:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_VIEW_SETTINGS);
					break;

				case DataSourceType.CurrentProcessingMethod:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_PROCESSING_METHOD);
					break;

				case DataSourceType.CurrentInstrumentMethod:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DPRes.DATA_AUDIT_TRAIL_SOURCE_INSTRUMENT_METHOD);
					break;

				default:
					target.WriteProperty(DPRes.FORMATTED_DATA_AUDIT_TRAIL_SOURCE_OBJECT, DataSource);
					break;
			}
		}

		/// <summary>
		/// Fixed restrictions are shown as two short dates in the current culture joined by " - ",
		/// while ranges use TimeRange.ToString.
		/// </summary>
		private void WriteTimeRangeTo(ICmFormattedSerializationTarget target)
		{
			string timeTxtHdr = DPRes.PAGE_NAME_DATAAUDIT_TIME;
			if (m_RecentTimeRange == null)
			{
				target.WriteProperty(timeTxtHdr, m_TimeFrom.ToShortDateString() + " - " + m_TimeTo.ToShortDateString());
			}
			else
			{
				target.WriteProperty(timeTxtHdr, m_RecentTimeRange.ToString());
			}
		}

		private void WriteSortOrderTo(ICmFormattedSerializationTarget target)
		{
			#region First/Second Sort Column

			// The second sort column is only written when a first one exists.
			if (HasFirstSortColumn)
			{
				target.WriteProperty(DPRes.DATA_AUDIT_TRAIL_SORT_COLUMN_1, GetSortColumnDisplayName(FirstSortColumn));
				if (HasSecondSortColumn)
				{
					target.WriteProperty(DPRes.DATA_AUDIT_TRAIL_SORT_COLUMN_2, GetSortColumnDisplayName(SecondSortColumn));
				}
			}

			#endregion
		}

		/// <summary>
		/// The summary order is source, then time restriction, then sorting.
		/// </summary>
		public void WriteTo(ICmFormattedSerializationTarget target)
		{
			WriteSourceObjectTo(target);
			WriteTimeRangeTo(target);
			WriteSortOrderTo(target);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns a new instance built by the copy constructor.
		/// </summary>
		public object Clone()
		{
			return new DataAuditTrailReportTableProperties(this);
		}

		#endregion

		#region Changed Event

		private event EventHandler m_Changed;

		/// <summary>
		/// The handler is copied to a local first so the null check and the call use the same
		/// delegate.
		/// </summary>
		protected virtual void OnChanged(object sender, EventArgs e)
		{
			EventHandler handler = m_Changed;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public event EventHandler Changed
		{
			add
			{
				m_Changed += value;
			}
			remove
			{
				m_Changed -= value;
			}
		}

		public void RaiseChangedEvent(object sender)
		{
			OnChanged(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Uses this instance as the sender.
		/// </summary>
		public void RaiseChangedEvent()
		{
			RaiseChangedEvent(this);
		}

		#endregion

		#region Constants

		/// <summary>
		/// These ids are stored in the persisted FirstSortColumn member and matched literally in
		/// GetSortColumnDisplayName, so saved values only resolve while these strings stay
		/// unchanged.
		/// </summary>
		internal const string SORT_ORDER_NONE = "";
		internal const string SORT_ORDER_DATETIME_ASC = "DateTime_ASC";
		internal const string SORT_ORDER_DATETIME_DESC = "DateTime_DESC";
		internal const string SORT_ORDER_NAME_ASC = "Name_ASC";
		internal const string SORT_ORDER_NAME_DESC = "Name_DESC";
		internal const string SORT_ORDER_TYPE_ASC = "Type_ASC";
		internal const string SORT_ORDER_TYPE_DESC = "Type_DESC";
		internal const string SORT_ORDER_VERSION_ASC = "Version_ASC";
		internal const string SORT_ORDER_VERSION_DESC = "Version_DESC";
		internal const string SORT_ORDER_OPERATION_ASC = "Operation_ASC";
		internal const string SORT_ORDER_OPERATION_DESC = "Operation_DESC";
		internal const string SORT_ORDER_OPERATOR_ASC = "Operator_ASC";
		internal const string SORT_ORDER_OPERATOR_DESC = "Operator_DESC";
		internal const string SORT_ORDER_COMMENT_ASC = "Comment_ASC";
		internal const string SORT_ORDER_COMMENT_DESC = "Comment_DESC";

		#endregion

		#region Enums

		/// <summary>
		/// The member names double as the type segment of m_DataSource, so renaming one makes
		/// stored sources fall back to CurrentSequence.
		/// </summary>
		public enum DataSourceType
		{
			CurrentSequence = 0,
			CurrentInjection,
			CurrentChromatogram,
			CurrentReportTemplate,
			CurrentViewSettings,
			CurrentProcessingMethod,
			CurrentInstrumentMethod,
		}

		#endregion
	}
}
