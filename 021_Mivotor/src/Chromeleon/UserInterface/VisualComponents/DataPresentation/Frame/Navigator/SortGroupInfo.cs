/*
 * Describes one sort or group key for a list of injections and their parent sequences, plus a
 * container that holds ordered sort and group keys. Each SortGroupFieldInfo stores a field kind,
 * an optional custom field and a direction. Given an injection, it reads either the parent
 * sequence or the injection itself, depending on whether the kind is sequence-level. It then
 * returns either a raw comparable key (ComputeValue) or text for display (ComputeDisplayValue),
 * and with forGrouping set it cuts times down to dates so entries from one day land in one group.
 * Equals and GetHashCode compare only the kind and, for custom kinds, the custom field's
 * MappingName, so keys can be matched in lists and hash sets. SortGroupInfo holds the sort and
 * group key lists, creates them lazily and copies them on assignment.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// One sort or group key: which value to read from an injection or its parent sequence, an
    /// optional custom field that only the custom kinds use, and the sort direction.
    /// </summary>
    public class SortGroupFieldInfo
    {
        #region Constructors

        /// <summary>
        /// CustomField is stored only for CustomInjectionField and CustomSequenceField. For every
        /// built-in kind the passed field is dropped, so CustomField stays null there. The
        /// direction starts as ascending.
        /// </summary>
        public SortGroupFieldInfo(SortGroupFieldInfoType type, IField customField)
        {
            FieldType = type;

            if (type == SortGroupFieldInfoType.CustomInjectionField || type == SortGroupFieldInfoType.CustomSequenceField)
            {
                CustomField = customField;
            }

            //Set Default Value Ascend.
            Ascending = true;
        }

        /// <summary>
        /// Same storage rule for CustomField as the constructor above, but the caller sets the
        /// direction.
        /// </summary>
        public SortGroupFieldInfo(SortGroupFieldInfoType type, IField customField, bool ascending)
        {
            FieldType = type;

            if (type == SortGroupFieldInfoType.CustomInjectionField || type == SortGroupFieldInfoType.CustomSequenceField)
            {
                CustomField = customField;
            }
            
            Ascending = ascending;
        }

        /// <summary>
        /// Built-in kind with no custom field, sorted ascending.
        /// </summary>
        public SortGroupFieldInfo(SortGroupFieldInfoType type) :this(type,(IField)null)
        {
            //Constructor overloading
        }

        /// <summary>
        /// Built-in kind with an explicit direction; CustomField stays null.
        /// </summary>
        public SortGroupFieldInfo(SortGroupFieldInfoType type, bool ascending) :this(type, null, ascending)
        {
            //Constructor overloading
        }

        #endregion

        #region Properties

        public SortGroupFieldInfoType FieldType
        {
            get;
            set;
        }

        /// <summary>
        /// Only used for the two custom kinds. Its MappingName decides equality and the hash, and
        /// its ShortName goes into FieldName.
        /// </summary>
        public IField CustomField
        {
            get;
            set;
        }

        //Sorting
        public bool Ascending { get; set; }

        /// <summary>
        /// Returns empty text when no custom field is set, so FieldName still formats a label for a
        /// custom kind without one.
        /// </summary>
        private string CustomFieldShortName
        {
            get
            {
                if (CustomField == null)
                {
                    return string.Empty;
                }
                return CustomField.ShortName;
            }
        }

        /// <summary>
        /// Label for menus and tooltips. Built-in kinds map to fixed English text. Custom kinds
        /// insert the custom field's short name into a localized resource template, formatted with
        /// the current culture. A kind without a case gives an empty string.
        /// </summary>
        public string FieldName
        {
            get
            {
                switch (FieldType)
                {
                    case SortGroupFieldInfoType.Sequence:
                        return "Sequence";
                    case SortGroupFieldInfoType.Sequence_Comment:
                        return "Sequence Comment";
                    case SortGroupFieldInfoType.Sequence_CreationTime:
                        return "Sequence Creation Time";
                    case SortGroupFieldInfoType.Sequence_CreationOperator:
                        return "Sequence Creation Operator";
                    case SortGroupFieldInfoType.Sequence_UpdateTime:
                        return "Sequence Update Time";
                    case SortGroupFieldInfoType.Sequence_UpdateOperator:
                        return "Sequence Update Operator";
                    case SortGroupFieldInfoType.Sequence_Server:
                        return "Sequence Server";
                    case SortGroupFieldInfoType.Sequence_Instrument:
                        return "Sequence Instrument";
                    case SortGroupFieldInfoType.Sequence_Folder:
                        return "Sequence Folder";
                    case SortGroupFieldInfoType.Sequence_DefaultChannel:
                        return "Sequence Default Channel";
                    case SortGroupFieldInfoType.Sequence_DefaultReportTemplate:
                        return "Sequence Default Report Template";
                    case SortGroupFieldInfoType.Sequence_DefaultViewSettings:
                        return "Sequence Default View Settings";
                    case SortGroupFieldInfoType.Injection_Number:
                        return "Injection Number";
                    case SortGroupFieldInfoType.Injection_Name:
                        return "Injection Name";
                    case SortGroupFieldInfoType.Injection_Comment:
                        return "Injection Comment";
                    case SortGroupFieldInfoType.Injection_Time:
                        return "Injection Inject Time";
                    case SortGroupFieldInfoType.Injection_Type:
                        return "Injection Type";
                    case SortGroupFieldInfoType.Injection_Position:
                        return "Injection Position";
                    case SortGroupFieldInfoType.Injection_Volume:
                        return "Injection Volumne";
                    case SortGroupFieldInfoType.Injection_InstrumentMethod:
                        return "Injection Instrument Method";
                    case SortGroupFieldInfoType.Injection_ProcessingMethod:
                        return "Injection Processing Method";
                    case SortGroupFieldInfoType.Injection_Status:
                        return "Injection Status";
                    case SortGroupFieldInfoType.Injection_Weight:
                        return "Injection Weight";
                    case SortGroupFieldInfoType.Injection_Dilution:
                        return "Injection Dilution";
                    case SortGroupFieldInfoType.Injection_InternalStandard:
                        return "Injection Internal Standard Amount";
                    case SortGroupFieldInfoType.Injection_ReplicateId:
                        return "Injection Replicate Id";
                    case SortGroupFieldInfoType.Injection_Level:
                        return "Injection Level";
                    case SortGroupFieldInfoType.Injection_SpikeGroup:
                        return "Injection Spike Group";
                    case SortGroupFieldInfoType.Injection_Guid:
                        return "Injection GUID";
                    case SortGroupFieldInfoType.CustomInjectionField:
                        return string.Format(CultureInfo.CurrentCulture, Resources.MENU_ITEM_SORT_GROUP_INJECTION_FIELD_1, CustomFieldShortName);
                    case SortGroupFieldInfoType.CustomSequenceField:
                        return string.Format(CultureInfo.CurrentCulture, Resources.MENU_ITEM_SORT_GROUP_SEQUENCE_FIELD_1, CustomFieldShortName);
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Picks the object the Compute methods read: true sends them to the injection's parent
        /// sequence, false to the injection itself. A sequence-level kind missing from this list
        /// would be looked up on the injection, reach the default case there and yield null.
        /// </summary>
        private bool IsSequenceField
        {
            get
            {
                return (FieldType == SortGroupFieldInfoType.CustomSequenceField
                        || FieldType == SortGroupFieldInfoType.Sequence
                        || FieldType == SortGroupFieldInfoType.Sequence_CreationOperator
                        || FieldType == SortGroupFieldInfoType.Sequence_CreationTime
                        || FieldType == SortGroupFieldInfoType.Sequence_UpdateOperator
                        || FieldType == SortGroupFieldInfoType.Sequence_UpdateTime
                        || FieldType == SortGroupFieldInfoType.Sequence_Comment
                        || FieldType == SortGroupFieldInfoType.Sequence_Server
                        || FieldType == SortGroupFieldInfoType.Sequence_Instrument
                        || FieldType == SortGroupFieldInfoType.Sequence_Folder
                        || FieldType == SortGroupFieldInfoType.Sequence_DefaultChannel
                        || FieldType == SortGroupFieldInfoType.Sequence_DefaultReportTemplate
                        || FieldType == SortGroupFieldInfoType.Sequence_DefaultViewSettings);
            }
        }

        /// <summary>
        /// Start time of a log entry, or null for a missing entry. When grouping, the time is cut
        /// to midnight of its date, so 09:10 and 17:45 on the same day compare equal and form one
        /// group.
        /// </summary>
        private static object GetTimeOf(ITransactionLogEntry entry, bool forGrouping)
        {
            if (entry == null)
            {
                return null;
            }

            var time = entry.StartTime;
            if (forGrouping)
            {
                time = time.Date;
            }
            return time;
        }

        /// <summary>
        /// Nullable date-time value: a null wrapper or an unset value gives null; otherwise the
        /// boxed DateTime is returned, date only when grouping.
        /// </summary>
        private static object GetTimeOf(DateTimeValue dateTimeValue, bool forGrouping)
        {
            if (dateTimeValue == null)
            {
                return null;
            }

            if (!dateTimeValue.Value.HasValue)
            {
                return null;
            }

            if (!dateTimeValue.Value.HasValue)
            {
                return null;
            }

            var time = dateTimeValue.Value.Value;
            if (forGrouping)
            {
                time = time.Date;
            }

            return time;
        }

        /// <summary>
        /// DateTimeOffset variant. When grouping, time.Date is a DateTime that is converted back to
        /// DateTimeOffset by implicit conversion, so the result stays a DateTimeOffset whose offset
        /// comes from that conversion rather than from the original value.
        /// </summary>
        private static object GetTimeOffsetOf(DateTimeOffsetValue dateTimeOffsetValue, bool forGrouping)
        {
            if (dateTimeOffsetValue == null)
            {
                return null;
            }

            if (!dateTimeOffsetValue.Value.HasValue)
            {
                return null;
            }

            if (!dateTimeOffsetValue.Value.HasValue)
            {
                return null;
            }

            var time = dateTimeOffsetValue.Value.Value;
            if (forGrouping)
            {
                time = time.Date;
            }

            return time;
        }

        /// <summary>
        /// Operator of a log entry, or null for a missing entry. As a sort key it is the login name
        /// upper-cased with the current culture, so names differing only in case sort together. For
        /// display it is the full name from the logon user list, falling back to the login name
        /// when no user matches.
        /// </summary>
        private static object GetOperatorOf(ITransactionLogEntry entry, bool displayValue)
        {
            if (entry == null)
            {
                return null;
            }

            var op = entry.User.Name;
            if (!displayValue)
            {
                return op.ToUpper(CultureInfo.CurrentCulture);
            }

            var user = LogonData.FindUser(op);
            return (user == null) ? op : user.FullName;
        }

        /// <summary>
        /// Display form uses the value's own default format info. The raw form is the boxed number,
        /// or null when the value is unset, so empty values compare as null rather than as zero.
        /// </summary>
        private static object GetNumericValueOf(NumericValue numericValue, bool displayValue)
        {
            if (displayValue)
            {
                return numericValue.ToString(numericValue.DefaultFormatInfo);
            }

            return (numericValue.Value.HasValue) ? numericValue.Value.Value : (object)null;
        }

        /// <summary>
        /// Reads the value that FieldType selects from a sequence, or returns null for a null
        /// sequence. displayValue chooses human text over a sortable key, and forGrouping cuts
        /// times to dates. Kinds without a case here give null.
        /// </summary>
        private object ComputeSequenceResult(ISequence sequence, bool displayValue, bool forGrouping)
        {
            if (sequence == null)
            {
                return null;
            }
            
            switch (FieldType)
            {
                // Display shows the name. The key is the upper-cased URL, which keeps sequences
                // with equal names in different folders apart and makes the order ignore case.
                case SortGroupFieldInfoType.Sequence:
                    return (displayValue) ?
                    sequence.Name : sequence.Url.ToString().ToUpper(CultureInfo.CurrentCulture);

                case SortGroupFieldInfoType.Sequence_Comment:
                    return sequence.Title;

                case SortGroupFieldInfoType.Sequence_CreationTime:
                    return GetTimeOf(sequence.CreationLogEntry, forGrouping);

                case SortGroupFieldInfoType.Sequence_CreationOperator:
                    return GetOperatorOf(sequence.CreationLogEntry, displayValue);

                case SortGroupFieldInfoType.Sequence_UpdateTime:
                    return GetTimeOf(sequence.LastUpdateLogEntry, forGrouping);

                case SortGroupFieldInfoType.Sequence_UpdateOperator:
                    return GetOperatorOf(sequence.LastUpdateLogEntry, displayValue);

                case SortGroupFieldInfoType.Sequence_Server:
                    return sequence.Server;

                case SortGroupFieldInfoType.Sequence_Instrument:
                    return sequence.Instrument;

                case SortGroupFieldInfoType.Sequence_Folder:
                    // The sort key is the full parent URL; the display text is a shortened local
                    // path built below.
                    if (sequence.Parent != null)
                    {
                        if (!displayValue)
                        {
                            return sequence.Parent.Url.ToString();
                        }

                        // Display the path of the folder containing the sequence relative to the
                        // Current data source, which should be the local database.
                        //
                        var urlParts = sequence.Parent.Url.LocalPath.Split(new[] { '/' });
                        var rv = string.Empty;
                        var cParts = urlParts.Length;
                        // Worked example: a parent local path /db/A/B splits into '', 'db', 'A',
                        // 'B' (4 parts) and yields 'A/B'. A path like /db gives only 2 parts and
                        // returns an empty string.
                        if (cParts >= 3)
                        {
                            // urlParts[0] will be the empty string, since the url starts with '/'
                            // urlParts[1] will be the database name
                            // urlParts[2..] will be the rest of the folders in the torrerix tree
                            //
                            rv = urlParts[2];
                            for (var i = 3; i < cParts; ++i)
                            {
                                rv += "/" + urlParts[i];
                            }
                        }
                        return rv;
                    }

                    // A sequence without a parent gives empty text for display and a null key for
                    // sorting.
                    return (displayValue) ? string.Empty : null;

                case SortGroupFieldInfoType.Sequence_DefaultChannel:
                    return sequence.PreferredChannel;

                case SortGroupFieldInfoType.Sequence_DefaultReportTemplate:
                    return sequence.PreferredReportDefinitionName;

                case SortGroupFieldInfoType.Sequence_DefaultViewSettings:
                    return sequence.PreferredDataPresentationLayoutName;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the value that FieldType selects from the injection itself, or returns null for a
        /// null injection. Kinds without a case here give null.
        /// </summary>
        private object ComputeInjectionResult(IInjection injection, bool displayValue, bool forGrouping)
        {
            if (injection == null)
            {
                return null;
            }

            switch (FieldType)
            {
                case SortGroupFieldInfoType.Injection_Number:
                    // One-based position in the containing list, e.g. the third entry gives 3. An
                    // injection without a containing list gives 0.
                    return (injection.ContainingList != null) ? (injection.ContainingList.IndexOf(injection) + 1) : 0;

                case SortGroupFieldInfoType.Injection_Name:
                    return injection.Name;

                case SortGroupFieldInfoType.Injection_Comment:
                    return injection.Comment;

                case SortGroupFieldInfoType.Injection_Time:
                    return GetTimeOffsetOf(injection.InjectTime, forGrouping);

                case SortGroupFieldInfoType.Injection_Type:
                    // The stored type number is cast to SampleType and turned into localized text
                    // for both display and sorting, so the order follows the words of the current
                    // language.
                    var sampleType = (SampleType)injection.Type.Value.Value;
                    return sampleType.ToLocalizedString();

                case SortGroupFieldInfoType.Injection_Position:
                    return injection.Position.Value;

                case SortGroupFieldInfoType.Injection_Volume:
                    return GetNumericValueOf(injection.InjectVolume, displayValue);

                case SortGroupFieldInfoType.Injection_InstrumentMethod:
                    return injection.InstrumentMethodName;

                case SortGroupFieldInfoType.Injection_ProcessingMethod:
                    return injection.ProcessingMethodName;

                case SortGroupFieldInfoType.Injection_Status:
                    // Status, replicate id, level and spike group become strings, so their keys
                    // compare as text, where '10' orders before '9'.
                    return injection.Status.ToString();

                case SortGroupFieldInfoType.Injection_Weight:
                    return GetNumericValueOf(injection.Weight, displayValue);

                case SortGroupFieldInfoType.Injection_Dilution:
                    return GetNumericValueOf(injection.DilutionFactor, displayValue);

                case SortGroupFieldInfoType.Injection_InternalStandard:
                    return GetNumericValueOf(injection.IstdAmount, displayValue);

                case SortGroupFieldInfoType.Injection_ReplicateId:
                    return injection.ReplicateId.ToString();

                case SortGroupFieldInfoType.Injection_Level:
                    return injection.ConcentrationLevel.ToString();

                case SortGroupFieldInfoType.Injection_SpikeGroup:
                    return injection.SpikeGroup.ToString();

                case SortGroupFieldInfoType.Injection_Guid:
                    return injection.Guid;

                case SortGroupFieldInfoType.CustomInjectionField:
                    return null;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Text for a cell or group header. It uses the same sequence-or-injection routing as
        /// ComputeValue but asks for display values. A null injection gives null, while a null
        /// result becomes an empty string. When grouping, DateTime and DateTimeOffset results are
        /// written in the current culture's short date pattern, so group headers show no time of
        /// day.
        /// </summary>
        public string ComputeDisplayValue(IInjection injection, bool forGrouping)
        {
            if (injection == null)
            {
                return null;
            }

            object result;
            if (IsSequenceField)
            {
                result = ComputeSequenceResult(injection.Parent as ISequence, true, forGrouping);
            }
            else
            {
                result = ComputeInjectionResult(injection, true, forGrouping);
            }

            if (result == null)
            {
                return string.Empty;
            }

            if (forGrouping)
            {
                // The as-cast to a nullable type works on the boxed result: a boxed DateTime comes
                // back as a value, and anything else gives null.
                var d = result as System.DateTime?;
                if (d != null)
                {
                    return d.Value.ToString(@"d");
                }

                var dto = result as System.DateTimeOffset?;
                if (dto != null)
                {
                    return dto.Value.ToString(@"d");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Raw key for sort and group comparisons. Display values are off here, so operators come
        /// upper-cased, sequence names come as URLs and numbers come boxed. Null results pass
        /// through unchanged instead of becoming empty text.
        /// </summary>
        public object ComputeValue(IInjection injection, bool forGrouping)
        {
            if (injection == null)
            {
                return null;
            }

            if (IsSequenceField)
            {
                return ComputeSequenceResult(injection.Parent as ISequence, false, forGrouping);
            }
            else
            {
                return ComputeInjectionResult(injection, false, forGrouping);
            }
        }

        /// <summary>
        /// Tag carries this key so a click handler can recover which field was chosen; the tooltip
        /// repeats the label.
        /// </summary>
        public ToolStripMenuItem CreateToolStripMenuItem()
        {
            // Because the Sort / Group menu items only need to left-click invocation, we can
            // just use normal ToolStripMenuItem instances. In addition, RadTreeListView has
            // internal knowledge about ToolStripMenuItem.
            //
            var item = new ToolStripMenuItem();
            item.Text = this.FieldName;
            item.Tag = this;
            item.ToolTipText = item.Text;
            return item;
        }

        /// <summary>
        /// Two keys are equal when their kinds match. For the two custom kinds the custom fields'
        /// MappingName must also match, and two missing custom fields count as equal. Ascending is
        /// not compared, so an ascending and a descending key on the same field are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as SortGroupFieldInfo;
            if (other == null)
            {
                return false;
            }

            if (FieldType != other.FieldType)
            {
                return false;
            }

            if (FieldType == SortGroupFieldInfoType.CustomInjectionField
                || FieldType == SortGroupFieldInfoType.CustomSequenceField)
            {
                if (CustomField == null && other.CustomField == null)
                {
                    return true;
                }

                if (CustomField == null || other.CustomField == null)
                {
                    return false;
                }

                if (CustomField.MappingName != other.CustomField.MappingName)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hashes the same parts Equals compares, so equal keys get equal hashes: the kind name,
        /// plus ':' and the MappingName for custom kinds (a custom kind without a field hashes as
        /// its name followed by ':'). Direction is left out, as in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = FieldType.ToString();
            if (FieldType == SortGroupFieldInfoType.CustomInjectionField
                || FieldType == SortGroupFieldInfoType.CustomSequenceField)
            {
                hash += @":";
                if (CustomField != null)
                {
                    hash += CustomField.MappingName;
                }
            }
            return hash.GetHashCode();
        }

        /// <summary>
        /// Builds a fresh list with one ascending key for each built-in kind that FieldName names,
        /// injection kinds first, then sequence kinds. Custom kinds are not included because they
        /// need an IField. Each call creates new instances, so callers can change them without
        /// affecting later calls.
        /// </summary>
        public static IEnumerable<SortGroupFieldInfo> GetAllFields()
        {
            var result = new List<SortGroupFieldInfo>
                             {
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Number),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Name),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Comment),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Time),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Type),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Position),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Volume),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_InstrumentMethod),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_ProcessingMethod),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Status),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Weight),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Dilution),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_InternalStandard),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_ReplicateId),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Level),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_SpikeGroup),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Injection_Guid),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_Comment),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_CreationOperator),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_CreationTime),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_UpdateOperator),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_UpdateTime),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_Server),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_Instrument),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_Folder),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_DefaultChannel),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_DefaultReportTemplate),
                                 new SortGroupFieldInfo(SortGroupFieldInfoType.Sequence_DefaultViewSettings)
                             };
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Ordered sort keys and group keys. Each list is created on first read. The setters copy the
    /// given sequence, so later changes to the caller's collection don't reach this object. Setting
    /// null clears a list back to the not-yet-created state.
    /// </summary>
    public class SortGroupInfo
    {
        #region Variants

        /// <summary>
        /// Null until first read or a non-null assignment. The Count properties read these fields
        /// directly, so counting never creates a list.
        /// </summary>
        private List<SortGroupFieldInfo> m_SortFields;
        private List<SortGroupFieldInfo> m_GroupFields;

        #endregion

        #region Properties

        // Sortings
        public IEnumerable<SortGroupFieldInfo> SortFields
        {
            // Returns the stored list itself, typed as IEnumerable, rather than a copy.
            get
            {
                if (m_SortFields == null)
                {
                    m_SortFields = new List<SortGroupFieldInfo>();
                }
                return m_SortFields;
            }
            set
            {
                if (value == null)
                {
                    m_SortFields = null;
                }
                else
                {
                    m_SortFields = new List<SortGroupFieldInfo>(value);
                }
            }
        }

        /// <summary>
        /// Gives 0 for a list that was never created, without creating one.
        /// </summary>
        public int SortFieldCount
        {
            get
            {

                if (m_SortFields == null)
                {
                    return 0;
                }

                return m_SortFields.Count;
            }
        }

        //Groupings
        public IEnumerable<SortGroupFieldInfo> GroupFields
        {
            get
            {
                if (m_GroupFields == null)
                {
                    m_GroupFields = new List<SortGroupFieldInfo>();
                }
                return m_GroupFields;
            }
            set
            {
                if (value == null)
                {
                    m_GroupFields = null;
                }
                else
                {
                    m_GroupFields = new List<SortGroupFieldInfo>(value);
                }
            }
        }

        /// <summary>
        /// Same rule as SortFieldCount: 0 without creating the list.
        /// </summary>
        public int GroupFieldCount
        {
            get
            {
                if (m_GroupFields == null)
                {
                    return 0;
                }

                return m_GroupFields.Count;
            }
        }

        #endregion

        #region Constructors

        public SortGroupInfo()
        {

        }

        #endregion
    }
}
