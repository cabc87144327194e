/*
 * Holds the settings of a history report table: which object's history is read, the time window,
 * the user and operation filters, main and detail sort orders, the column list and how many extra
 * header rows show. Most setters compare against the current value and call RaiseChangedEvent only
 * on a real change, so subscribers to Changed see one notification per edit; Columns,
 * HideOperations and VisibleAdditionalHeaderRows change silently. The nested UserFilter and
 * HistorySource types are value-like and compared with Equals, which the setters and the Has...
 * query methods rely on. WriteTo renders the settings as a readable property list, section by
 * section, through an ICmFormattedSerializationTarget.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Evaluation;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Cm6History;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// Fields carrying CmDataMember attributes hold the persisted state; the lazy getters below
    /// cover the case where a field is still null, whether after the parameterless constructor or
    /// after being read back.
    /// </summary>
    [CmDataContract]
    internal class Cm6HistoryReportTableProperties : ICmFormattedSerializable
    {
        /// <summary>
        /// Defaults: the current sequence as source, an unlimited recent time range, main rows
        /// sorted by date/time ascending and detail rows by number ascending. m_Columns and m_Users
        /// stay null here; the Columns getter creates an empty list on demand, and a null m_Users
        /// is treated as "no filter" by HasUserFilter and WriteUserFilterTo.
        /// </summary>
        public Cm6HistoryReportTableProperties()
        {
            m_SourceObject = new HistorySource();
            // Both fixed bounds start at the same moment; they only matter once
            // SetTimeRestrictionsToFixRange or SetTimeRestrictions clears m_RecentTimeRange.
            m_TimeFrom = DateTime.Now;
            m_TimeTo = DateTime.Now;
            m_RecentTimeRange = new TimeRange(TimeRangeType.Unlimited);
            // Only the first level of each sort is active by default; the second levels are set to
            // SORT_ORDER_NONE, which HasSecondSortColumn and HasSecondDetailSortColumn report as
            // absent.
            m_FirstSortColumn = SORT_ORDER_DATETIME_ASC;
            m_SecondSortColumn = SORT_ORDER_NONE;
            m_FirstDetailSortColumn = DETAIL_SORT_ORDER_NUMBER_ASC;
            m_SecondDetailSortColumn = SORT_ORDER_NONE;
        }

        /// <summary>
        /// Copy constructor. Columns, the source and the hidden-operation list are duplicated, so
        /// editing them on the copy leaves the original untouched. The user filter and the recent
        /// time range are taken by reference. Handlers attached to Changed are not carried over, so
        /// a listener must subscribe to the copy separately.
        /// </summary>
        public Cm6HistoryReportTableProperties(Cm6HistoryReportTableProperties other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Reading other.Columns instead of other.m_Columns makes a source whose list was never
            // created yield an empty list here rather than failing on null.
            m_Columns = new List<Cm6HistoryReportTableColumn>();
            foreach (Cm6HistoryReportTableColumn c in other.Columns)
            {
                m_Columns.Add(new Cm6HistoryReportTableColumn(c));
            }

            // Going through other.SourceObject means a null source on the other side becomes a
            // default CurrentSequence source, never null.
            m_SourceObject = new HistorySource(other.SourceObject);

            m_TimeFrom = other.m_TimeFrom;
            m_TimeTo = other.m_TimeTo;
            // The same TimeRange instance is then shared by both objects, unlike
            // SetTimeRestrictions, which builds a new TimeRange.
            m_RecentTimeRange = other.m_RecentTimeRange;

            m_FirstSortColumn = other.m_FirstSortColumn;
            m_SecondSortColumn = other.m_SecondSortColumn;
            m_FirstDetailSortColumn = other.m_FirstDetailSortColumn;
            m_SecondDetailSortColumn = other.m_SecondDetailSortColumn;

            // UserFilter exposes no public setters, so sharing the instance between both objects
            // keeps both filters identical.
            m_Users = other.m_Users;

            // A null list stays null here, because null is how the class stores "no operations
            // hidden" (see the HideOperations setter).
            m_HideOperations = other.m_HideOperations == null ? null : new List<string>(other.m_HideOperations);
            // Goes through the property, so the value lands in this object's own adapter created
            // by the field initializer.
            VisibleAdditionalHeaderRows = other.VisibleAdditionalHeaderRows;
        }

        /// <summary>
        /// Column definitions of the table in display order; null until first read through Columns
        /// or filled by SetDefaultColumns.
        /// </summary>
        [CmDataMember(MemberName = @"Columns", KnownType = typeof(Cm6HistoryReportTableColumn))]
        private List<Cm6HistoryReportTableColumn> m_Columns;

        /// <summary>
        /// Never returns null. The setter copies the given sequence and maps null to an empty list,
        /// so later changes to the caller's collection do not reach this object; no Changed event
        /// is raised by either path.
        /// </summary>
        public IList<Cm6HistoryReportTableColumn> Columns
        {
            get
            {
                if (m_Columns == null)
                {
                    m_Columns = new List<Cm6HistoryReportTableColumn>();
                }
                return m_Columns;
            }
            set
            {
                if (value == null)
                {
                    m_Columns = new List<Cm6HistoryReportTableColumn>();
                }
                else
                {
                    m_Columns = new List<Cm6HistoryReportTableColumn>(value);
                }
            }
        }

        /// <summary>
        /// Which object's history the table shows; may be null after being set to null, in which
        /// case the getter recreates a default source.
        /// </summary>
        [CmDataMember(MemberName = @"SourceObject", KnownType = typeof(HistorySource))]
        private HistorySource m_SourceObject;

        /// <summary>
        /// Setting null clears the field and raises Changed, because Equals(null) is false; the
        /// next read then creates a fresh CurrentSequence source.
        /// </summary>
        public HistorySource SourceObject
        {
            get
            {
                if (m_SourceObject == null)
                {
                    m_SourceObject = new HistorySource();
                }
                return m_SourceObject;
            }
            set
            {
                // Reading through the property guarantees a non-null left side, so the comparison
                // never fails on a null field.
                if (this.SourceObject.Equals(value))
                {
                    return;
                }
                m_SourceObject = value;
                RaiseChangedEvent();
            }
        }

        /// <summary>
        /// A null recent range is the marker for a fixed window, whose bounds are TimeFrom and
        /// TimeTo.
        /// </summary>
        public bool IsFixedTimeRange
        {
            get
            {
                return m_RecentTimeRange == null;
            }
        }

        /// <summary>
        /// True only for a recent range whose type is Unlimited; a fixed window reports false here
        /// and true from IsFixedTimeRange.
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

        [CmDataMember(MemberName = "TimeFrom")]
        private DateTime m_TimeFrom;

        /// <summary>
        /// Stored under the member name "TimeRange"; null means the fixed window in
        /// m_TimeFrom/m_TimeTo applies instead.
        /// </summary>
        [CmDataMember(MemberName = "TimeRange")]
        private TimeRange m_RecentTimeRange;

        /// <summary>
        /// Assigning null through this setter switches to the fixed window without touching the
        /// stored bounds. Unlike the other setters it raises Changed even when the same value is
        /// assigned again.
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
        /// Lower bound of the fixed window; read-only here and only meaningful while
        /// IsFixedTimeRange is true. SetTimeRestrictionsToFixRange keeps it no later than TimeTo.
        /// </summary>
        public DateTime TimeFrom
        {
            get
            {
                return m_TimeFrom;
            }
        }

        [CmDataMember(MemberName = "TimeTo")]
        private DateTime m_TimeTo;

        /// <summary>
        /// Upper bound of the fixed window, counterpart of TimeFrom.
        /// </summary>
        public DateTime TimeTo
        {
            get
            {
                return m_TimeTo;
            }
        }
        /// <summary>
        /// Holds one of the SORT_ORDER_* identifiers; the setter accepts any string, and
        /// GetSortColumnDisplayName shows an unknown one verbatim.
        /// </summary>
        [CmDataMember(MemberName = "FirstSortColumn")]
        private string m_FirstSortColumn;

        /// <summary>
        /// Null, empty and SORT_ORDER_NONE all count as "no main sort column".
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
        /// Plain string equality, so a change in case counts as a change and raises Changed.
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

        [CmDataMember(MemberName = "SecondSortColumn")]
        private string m_SecondSortColumn;

        /// <summary>
        /// A second level is reported only if a first level exists, so a leftover second value is
        /// ignored once the first is cleared.
        /// </summary>
        public bool HasSecondSortColumn
        {
            get
            {
                if (!HasFirstSortColumn)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(m_SecondSortColumn))
                {
                    return false;
                }
                return m_SecondSortColumn != SORT_ORDER_NONE;
            }
        }

        public string SecondSortColumn
        {
            get
            {
                return m_SecondSortColumn;
            }
            set
            {
                if (m_SecondSortColumn == value)
                {
                    return;
                }
                m_SecondSortColumn = value;
                RaiseChangedEvent();
            }
        }

        /// <summary>
        /// Holds one of the DETAIL_SORT_ORDER_* identifiers for the detail rows, checked and
        /// changed the same way as the main sort fields.
        /// </summary>
        [CmDataMember(MemberName = "FirstDetailSortColumn")]
        private string m_FirstDetailSortColumn;

        public bool HasFirstDetailSortColumn
        {
            get
            {
                if (string.IsNullOrEmpty(m_FirstDetailSortColumn))
                {
                    return false;
                }
                return m_FirstDetailSortColumn != SORT_ORDER_NONE;
            }
        }

        public string FirstDetailSortColumn
        {
            get
            {
                return m_FirstDetailSortColumn;
            }
            set
            {
                if (m_FirstDetailSortColumn == value)
                {
                    return;
                }
                m_FirstDetailSortColumn = value;
                RaiseChangedEvent();
            }
        }

        [CmDataMember(MemberName = "SecondDetailSortColumn")]
        private string m_SecondDetailSortColumn;

        /// <summary>
        /// Like HasSecondSortColumn, this depends on the first detail level being present.
        /// </summary>
        public bool HasSecondDetailSortColumn
        {
            get
            {
                if (!HasFirstDetailSortColumn)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(m_SecondDetailSortColumn))
                {
                    return false;
                }
                return m_SecondDetailSortColumn != SORT_ORDER_NONE;
            }
        }

        public string SecondDetailSortColumn
        {
            get
            {
                return m_SecondDetailSortColumn;
            }
            set
            {
                if (m_SecondDetailSortColumn == value)
                {
                    return;
                }
                m_SecondDetailSortColumn = value;
                RaiseChangedEvent();
            }
        }

        /// <summary>
        /// Identifiers stored in the main sort fields; each field has an ascending and a descending
        /// variant, and GetSortColumnDisplayName maps each pair to one display entry.
        /// </summary>
        internal const string SORT_ORDER_NONE = "";
        internal const string SORT_ORDER_DATETIME_ASC = "DateTime_ASC";
        internal const string SORT_ORDER_DATETIME_DESC = "DateTime_DESC";
        internal const string SORT_ORDER_NAME_ASC = "Name_ASC";
        internal const string SORT_ORDER_NAME_DESC = "Name_DESC";
        internal const string SORT_ORDER_VERSION_ASC = "Version_ASC";
        internal const string SORT_ORDER_VERSION_DESC = "Version_DESC";
        internal const string SORT_ORDER_OPERATION_ASC = "Operation_ASC";
        internal const string SORT_ORDER_OPERATION_DESC = "Operation_DESC";
        internal const string SORT_ORDER_OPERATOR_ASC = "Operator_ASC";
        internal const string SORT_ORDER_OPERATOR_DESC = "Operator_DESC";
        internal const string SORT_ORDER_PATH_ASC = "Path_ASC";
        internal const string SORT_ORDER_PATH_DESC = "Path_DESC";
        internal const string SORT_ORDER_COMMENT_ASC = "Comment_ASC";
        internal const string SORT_ORDER_COMMENT_DESC = "Comment_DESC";

        /// <summary>
        /// Identifiers for the detail sort fields, kept separate from the main ones by their
        /// "Detail_" prefix.
        /// </summary>
        internal const string DETAIL_SORT_ORDER_OBJECT_ASC = "Detail_Object_ASC";
        internal const string DETAIL_SORT_ORDER_OBJECT_DESC = "Detail_Object_DESC";
        internal const string DETAIL_SORT_ORDER_COLUMN_ASC = "Detail_Column_ASC";
        internal const string DETAIL_SORT_ORDER_COLUMN_DESC = "Detail_Column_DESC";
        internal const string DETAIL_SORT_ORDER_NUMBER_ASC = "Detail_Number_ASC";
        internal const string DETAIL_SORT_ORDER_NUMBER_DESC = "Detail_Number_DESC";
        internal const string DETAIL_SORT_ORDER_OLD_VALUE_ASC = "Detail_Old_Value_ASC";
        internal const string DETAIL_SORT_ORDER_OLD_VALUE_DESC = "Detail_Old_Value_DESC";
        internal const string DETAIL_SORT_ORDER_NEW_VALUE_ASC = "Detail_New_Value_ASC";
        internal const string DETAIL_SORT_ORDER_NEW_VALUE_DESC = "Detail_New_Value_DESC";
        internal const string DETAIL_SORT_ORDER_COMMENT_ASC = "Detail_Comment_ASC";
        internal const string DETAIL_SORT_ORDER_COMMENT_DESC = "Detail_Comment_DESC";

        /// <summary>
        /// Filter on the user who made a history entry. ShowAll accepts everyone; otherwise the
        /// list is matched case-insensitively and either includes or excludes the listed users.
        /// There are no setters, so a new filter is built to change the selection.
        /// </summary>
        [CmDataContract(ContractName = @"Cm6HistoryReportTableProperties_UserFilter")]
        public class UserFilter : ICmSerializable
        {
            /// <summary>
            /// The parameterless filter accepts every user and carries no list.
            /// </summary>
            public UserFilter()
            {
                m_ShowAll = true;
                m_UserListIsExluding = false;
            }

            /// <summary>
            /// Builds a list-based filter. Entries must be non-null because each is upper-cased for
            /// its key. Names differing only in case collapse to one entry, and the last spelling
            /// wins: "abc" then "ABC" leaves the single key "ABC" with value "ABC".
            /// </summary>
            public UserFilter(IEnumerable<string> userList, bool userListIsExluding)
            {
                if (userList == null)
                {
                    throw new ArgumentNullException("userList");
                }

                m_ShowAll = false;
                m_UserListIsExluding = userListIsExluding;

                m_UserDictionary = new Dictionary<string, string>();
                foreach (string s in userList)
                {
                    m_UserDictionary[s.ToUpperInvariant()] = s;
                }

                // The public list is rebuilt from the dictionary values, so it holds no case
                // duplicates and its count matches the number of distinct keys.
                m_UserList = new List<string>(m_UserDictionary.Values);
            }

            /// <summary>
            /// When true, MatchUser accepts any name and the list and the exclusion flag are
            /// ignored.
            /// </summary>
            [CmDataMember(MemberName = @"ShowAll")]
            private bool m_ShowAll;

            public bool ShowAll
            {
                get
                {
                    return m_ShowAll;
                }
            }

            /// <summary>
            /// The names as first spelled; this is the list that is stored, while the lookup
            /// dictionary is rebuilt from it.
            /// </summary>
            [CmDataMember(MemberName = @"UserList")]
            private List<string> m_UserList;

            public IEnumerable<string> UserList
            {
                get
                {
                    if (m_UserList == null)
                    {
                        m_UserList = new List<string>();
                    }
                    return m_UserList;
                }
            }

            /// <summary>
            /// Turns the list into a deny list: listed users are rejected and everyone else
            /// accepted.
            /// </summary>
            [CmDataMember(MemberName = @"UserListIsExluding")]
            private bool m_UserListIsExluding;

            public bool UserListIsExluding
            {
                get
                {
                    return m_UserListIsExluding;
                }
            }

            /// <summary>
            /// Counts m_UserList without creating it, so a filter that never had a list reports 0.
            /// </summary>
            public int UserCount
            {
                get
                {
                    if (m_UserList == null)
                    {
                        return 0;
                    }
                    return m_UserList.Count;
                }
            }

            /// <summary>
            /// Upper-cased name to original spelling, used only for lookups; it has no CmDataMember
            /// attribute and is rebuilt from m_UserList when null.
            /// </summary>
            private Dictionary<string, string> m_UserDictionary;

            /// <summary>
            /// Lazily rebuilt from m_UserList with upper-cased keys. This keeps lookups working
            /// after ReadFrom has cleared the cache or when the filter was filled without the list
            /// constructor.
            /// </summary>
            private Dictionary<string, string> UserDictionary
            {
                get
                {
                    if (m_UserDictionary == null)
                    {
                        m_UserDictionary = new Dictionary<string, string>();
                        if (m_UserList != null)
                        {
                            foreach (string s in m_UserList)
                            {
                                m_UserDictionary[s.ToUpperInvariant()] = s;
                            }
                        }
                    }
                    return m_UserDictionary;
                }
            }

            /// <summary>
            /// Case-insensitive comparison of the two user sets. After checking both flags and
            /// UserCount, it verifies that every key of this filter occurs in the other's
            /// dictionary; with equal counts and unique keys this makes the two sets equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                UserFilter other = obj as UserFilter;
                if (other == null)
                {
                    return false;
                }

                if (other.m_ShowAll != m_ShowAll)
                {
                    return false;
                }

                if (other.m_UserListIsExluding != m_UserListIsExluding)
                {
                    return false;
                }

                if (other.UserCount != UserCount)
                {
                    return false;
                }

                // With a count of zero, for example two ShowAll filters, the dictionaries are
                // never built.
                if (UserCount > 0)
                {
                    foreach (string key in UserDictionary.Keys)
                    {
                        if (!other.UserDictionary.ContainsKey(key))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Uses only values that Equals also compares, so equal filters share a hash. Three
            /// excluded users give -3; three included users or a ShowAll filter with no list give 3
            /// and 0.
            /// </summary>
            public override int GetHashCode()
            {
                if (m_UserListIsExluding)
                {
                    return -UserCount;
                }
                else
                {
                    return UserCount;
                }
            }

            /// <summary>
            /// Checks membership ignoring case; null or empty names are never in the list.
            /// </summary>
            public bool ContainsUserInList(string userName)
            {
                if (string.IsNullOrEmpty(userName))
                {
                    return false;
                }
                return UserDictionary.ContainsKey(userName.ToUpperInvariant());
            }

            /// <summary>
            /// Result by case: ShowAll gives true. Otherwise XOR with the exclusion flag: a listed
            /// user with including list gives true; with excluding list gives false; an unlisted
            /// user gives false or true.
            /// </summary>
            public bool MatchUser(string userName)
            {
                if (m_ShowAll)
                {
                    return true;
                }

                return ContainsUserInList(userName) ^ m_UserListIsExluding;
            }

            /// <summary>
            /// Called when the filter is read back; dropping the cache makes the next lookup
            /// rebuild it from the freshly read m_UserList.
            /// </summary>
            public void ReadFrom(ICmSerializationSource source)
            {
                m_UserDictionary = null;
            }

            public void WriteTo(ICmSerializationTarget target)
            {
                // no additional data
            }
        }

        /// <summary>
        /// Where the history comes from: the current injection, sequence or report template, with
        /// or without quantification, or a fixed object given by URI. UnknownEnumValue is what
        /// SourceType returns when no stored value is present.
        /// </summary>
        public enum HistorySourceType
        {
            CurrentInjection,
            CurrentSequence,
            CurrentReportTemplate,
            CurrentInjectionIncludingQuantification,
            CurrentSequenceIncludingQuantification,
            FixObject,
            UnknownEnumValue,
        }

        /// <summary>
        /// Describes the history source. Only a FixObject source uses the object string and the
        /// Recursive flag; for every other type they are kept but ignored by Equals and
        /// GetHashCode.
        /// </summary>
        [CmDataContract(ContractName = "Cm6HistoryReportTableProperties_HistorySource")]
        public class HistorySource
        {
            /// <summary>
            /// The enum is wrapped in EnumSerializationAdapter and persisted under the member name
            /// "SourceType".
            /// </summary>
            [CmDataMember(MemberName = @"SourceType")]
            private EnumSerializationAdapter<HistorySourceType> m_Source;

            /// <summary>
            /// Defaults to the current sequence, matching the outer class's default.
            /// </summary>
            public HistorySource()
            {
                m_Source = new EnumSerializationAdapter<HistorySourceType>(HistorySourceType.CurrentSequence);
            }

            public HistorySource(HistorySourceType type)
            {
                m_Source = new EnumSerializationAdapter<HistorySourceType>(type);
            }

            /// <summary>
            /// Fixed-object source from a URI string, stored as given.
            /// </summary>
            public HistorySource(string uri, bool recursive)
            {
                m_Source = new EnumSerializationAdapter<HistorySourceType>(HistorySourceType.FixObject);
                m_FixObject = uri;
                m_Recursive = recursive;
            }

            /// <summary>
            /// Stores uri.ToString(), so a source built from a Uri compares equal to one built from
            /// the same string only when those texts match exactly.
            /// </summary>
            public HistorySource(Uri uri, bool recursive)
            {
                m_Source = new EnumSerializationAdapter<HistorySourceType>(HistorySourceType.FixObject);
                m_FixObject = uri.ToString();
                m_Recursive = recursive;
            }

            /// <summary>
            /// A null argument yields the default CurrentSequence source instead of throwing.
            /// </summary>
            public HistorySource(HistorySource other)
            {
                if(other == null)
                {
                    m_Source = new EnumSerializationAdapter<HistorySourceType>(HistorySourceType.CurrentSequence);
                }
                else
                {
                    // The adapter is copied rather than shared, so the two sources hold separate
                    // enum wrappers.
                    m_Source = EnumSerializationAdapter<HistorySourceType>.CreateCopy(other.m_Source);
                    m_FixObject = other.m_FixObject;
                    m_Recursive = other.m_Recursive;
                }
            }

            /// <summary>
            /// Falls back to UnknownEnumValue when the adapter is null; WriteSourceObjectTo then
            /// prints "?".
            /// </summary>
            public HistorySourceType SourceType
            {
                get
                {
                    if (m_Source == null)
                    {
                        return HistorySourceType.UnknownEnumValue;
                    }
                    return m_Source.Value;
                }
            }

            [CmDataMember(MemberName = @"FixObject")]
            private string m_FixObject;

            public string FixObject
            {
                get
                {
                    return m_FixObject;
                }
            }

            [CmDataMember(MemberName = @"Recursive")]
            private bool m_Recursive;

            public bool Recursive
            {
                get
                {
                    return m_Recursive;
                }
            }

            /// <summary>
            /// The source types must match. The object string (ordinal) and the Recursive flag are
            /// compared only for FixObject sources, so two CurrentInjection sources are equal even
            /// if they hold different leftover object strings.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as HistorySource;
                if (other == null)
                {
                    return false;
                }

                if (this.SourceType != other.SourceType)
                {
                    return false;
                }
                if (SourceType == HistorySourceType.FixObject)
                {
                    if (this.FixObject != other.FixObject)
                    {
                        return false;
                    }
                    if (this.Recursive != other.Recursive)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Mixes in the object string only for FixObject sources and leaves out Recursive,
            /// which keeps the hash consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = SourceType.GetHashCode();
                if (SourceType == HistorySourceType.FixObject && FixObject != null)
                {
                    hash ^= FixObject.GetHashCode();
                }
                return hash;
            }
        }

        /// <summary>
        /// Compares through SourceObject, so a null stored source behaves like the default
        /// CurrentSequence source.
        /// </summary>
        public bool HasHistorySource(HistorySource source)
        {
            return this.SourceObject.Equals(source);
        }

        /// <summary>
        /// User filter; null means no user restriction was set.
        /// </summary>
        [CmDataMember(MemberName = @"Users")]
        private UserFilter m_Users;

        /// <summary>
        /// Null-aware change detection: assigning null to null does nothing, and any other
        /// assignment raises Changed unless UserFilter.Equals reports the same selection.
        /// </summary>
        public UserFilter Users
        {
            get
            {
                return m_Users;
            }
            set
            {
                if (m_Users == null)
                {
                    if (value == null)
                    {
                        return;
                    }
                }
                else
                {
                    if (m_Users.Equals(value))
                    {
                        return;
                    }
                }
                m_Users = value;
                RaiseChangedEvent();
            }
        }

        /// <summary>
        /// Operation identifiers to hide; null stands for "none hidden" and an empty list is never
        /// stored.
        /// </summary>
        [CmDataMember(MemberName = "HideOperations")]
        private List<string> m_HideOperations;
        /// <summary>
        /// The getter may return null. The setter copies the sequence and turns an empty one into
        /// null; neither path raises Changed.
        /// </summary>
        public IEnumerable<string> HideOperations
        {
            get
            {
                return m_HideOperations;
            }
            set
            {
                if (value == null)
                {
                    m_HideOperations = null;
                    return;
                }

                m_HideOperations = new List<string>(value);
                if (m_HideOperations.Count < 1)
                {
                    m_HideOperations = null;
                }
            }
        }

        /// <summary>
        /// Builds one column whose formula is "history." plus the variable, e.g. "history.time".
        /// The header and body number format come from the first category variable whose Id matches
        /// case-insensitively; if none matches, the header is the variable name and the number
        /// format stays null.
        /// </summary>
        private static Cm6HistoryReportTableColumn InitColumn(IReportObjectDescription category, string variable)
        {
            string history = "history";
            string headerText = variable;
            string number_format = null;
            foreach (IReportVariableDescription ri in category.Variables)
            {
                if (string.Compare(ri.Id, variable, true, CultureInfo.InvariantCulture) == 0)
                {
                    headerText = ri.Header;
                    number_format = ri.DefaultFormat;
                    break;
                }
            }


            // The cast picks the constructor overload that takes an ICustomFormulaSource, passing
            // none.
            Cm6HistoryReportTableColumn result = new Cm6HistoryReportTableColumn((ICustomFormulaSource)null);
            result.SetHeaderFormula(headerText);
            result.SetFormula(history + "." + variable);
            result.CachedColumnInformation.BodyNumberFormat = number_format;
            return result;
        }

        /// <summary>
        /// Replaces the whole column list with 13 columns in a fixed order: the entry fields first,
        /// then the detail fields, then raises Changed once.
        /// </summary>
        public void SetDefaultColumns()
        {
            // The neutral category instance supplies the headers and formats that InitColumn looks
            // up by variable id.
            IReportObjectDescription category = Cm6HistoryReportCategory.NeutralInstance;

            m_Columns = new List<Cm6HistoryReportTableColumn>();
            m_Columns.Add(InitColumn(category, "name"));
            m_Columns.Add(InitColumn(category, "path"));
            m_Columns.Add(InitColumn(category, "version"));
            m_Columns.Add(InitColumn(category, "time"));
            m_Columns.Add(InitColumn(category, "operator"));
            m_Columns.Add(InitColumn(category, "operation"));
            m_Columns.Add(InitColumn(category, "comment"));
            m_Columns.Add(InitColumn(category, "detail_object"));
            m_Columns.Add(InitColumn(category, "detail_column"));
            m_Columns.Add(InitColumn(category, "detail_number"));
            m_Columns.Add(InitColumn(category, "detail_old_value"));
            m_Columns.Add(InitColumn(category, "detail_new_value"));
            m_Columns.Add(InitColumn(category, "detail_comment"));

            this.RaiseChangedEvent();
        }

        /// <summary>
        /// Number of extra header rows shown; defaults to None and is wrapped in an adapter for
        /// storage.
        /// </summary>
        [CmDataMember(MemberName = @"VisibleAdditionalHeaderRows")]
        private EnumSerializationAdapter<Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AdditionalHeaderRows> m_VisibleAdditionalHeaderRows
            = new EnumSerializationAdapter<Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AdditionalHeaderRows>(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AdditionalHeaderRows.None);

        /// <summary>
        /// Reads and writes go into the adapter; setting it does not raise Changed.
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

        /// <summary>
        /// Adopts another object's time restriction. For a fixed window it copies both bounds; for
        /// a recent range it stores a new TimeRange built from the other's, leaving this object's
        /// fixed bounds as they were. Passing the object itself changes nothing and raises no
        /// event.
        /// </summary>
        public void SetTimeRestrictions(Cm6HistoryReportTableProperties otherProperties)
        {
            if (otherProperties == null)
            {
                throw new ArgumentNullException("otherProperties");
            }
            if (object.ReferenceEquals(this, otherProperties))
            {
                return;
            }

            if (otherProperties.m_RecentTimeRange == null)
            {
                this.m_TimeFrom = otherProperties.m_TimeFrom;
                this.m_TimeTo = otherProperties.m_TimeTo;
                this.m_RecentTimeRange = null;
            }
            else
            {
                this.m_RecentTimeRange = new TimeRange(otherProperties.m_RecentTimeRange);
            }
            this.RaiseChangedEvent();
        }

        /// <summary>
        /// Switches to an unlimited recent range through the RecentTimeRange setter, which raises
        /// Changed.
        /// </summary>
        public void SetTimeRestrictionsUnlimited()
        {
            this.RecentTimeRange = new TimeRange(TimeRangeType.Unlimited);
        }

        /// <summary>
        /// Switches to a fixed window; clearing m_RecentTimeRange is what makes IsFixedTimeRange
        /// true. Reversed bounds are swapped, so (later, earlier) is stored as From = earlier, To =
        /// later.
        /// </summary>
        public void SetTimeRestrictionsToFixRange(DateTime timeFrom, DateTime timeTo)
        {
            this.m_RecentTimeRange = null;
            if (timeFrom > timeTo)
            {
                this.m_TimeFrom = timeTo;
                this.m_TimeTo = timeFrom;
            }
            else
            {
                this.m_TimeFrom = timeFrom;
                this.m_TimeTo = timeTo;
            }
            this.RaiseChangedEvent();
        }

        /// <summary>
        /// Compares time restrictions by kind. Two unlimited ranges match whatever their stored
        /// fixed bounds are, two fixed windows match when both bounds are equal, and other recent
        /// ranges are compared with TimeRange.Equals. Mixed kinds never match.
        /// </summary>
        public bool HasSameTimeRestrictions(Cm6HistoryReportTableProperties otherProperties)
        {
            if (otherProperties == null)
            {
                throw new ArgumentNullException("otherProperties");
            }

            if (this.IsUnlimitedTimeRange)
            {
                return otherProperties.IsUnlimitedTimeRange;
            }
            if (this.IsFixedTimeRange)
            {
                if (!otherProperties.IsFixedTimeRange)
                {
                    return false;
                }
                return (this.m_TimeFrom == otherProperties.m_TimeFrom)
                    && (this.m_TimeTo == otherProperties.m_TimeTo);
            }
            // Reached only with a non-null, non-unlimited range on this side, so the call cannot
            // fail on null.
            return this.m_RecentTimeRange.Equals(otherProperties.m_RecentTimeRange);
        }

        /// <summary>
        /// A null filter on this side matches only a null argument; otherwise UserFilter.Equals
        /// decides.
        /// </summary>
        public bool HasUserFilter(UserFilter filter)
        {
            if (m_Users == null)
            {
                return filter == null;
            }
            return m_Users.Equals(filter);
        }

        /// <summary>
        /// Set comparison of the hidden operations, ignoring order and duplicates, with null and
        /// empty treated alike. The dictionaries serve only as key sets; the value 1 has no
        /// meaning.
        /// </summary>
        public bool HasHiddenOperations(IEnumerable<string> hiddenOperations)
        {
            var a = new Dictionary<string, int>();
            var b = new Dictionary<string, int>();
            if (m_HideOperations != null)
            {
                foreach (string op in m_HideOperations)
                {
                    a[op] = 1;
                }
            }

            if (hiddenOperations != null)
            {
                foreach (string op in hiddenOperations)
                {
                    b[op] = 1;
                }
            }

            // Equal distinct counts plus every key of a being present in b means both sets are
            // equal.
            if (a.Count != b.Count)
            {
                return false;
            }

            if (a.Count == 0)
            {
                return true;
            }

            foreach (string op in a.Keys)
            {
                if (!b.ContainsKey(op))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shorthand that always appends the ascending/descending suffix.
        /// </summary>
        public static string GetSortColumnDisplayName(string sortId)
        {
            return GetSortColumnDisplayName(sortId, true);
        }

        /// <summary>
        /// Maps a sort identifier to a display name by splitting a comma-separated resource string
        /// and picking one entry: CM6_HISTORY_SORT_FIELDS for main sorts and
        /// CM6_HISTORY_DETAIL_SORT_FIELDS for detail sorts. For example, Name_DESC takes entry 4 of
        /// the main list and gets the descending word in parentheses. Unknown identifiers are
        /// returned unchanged.
        /// </summary>
        public static string GetSortColumnDisplayName(string sortId, bool includingAscendingDescending)
        {
            // Null is treated like no sort at all.
            if (string.IsNullOrEmpty(sortId))
            {
                sortId = SORT_ORDER_NONE;
            }

            bool ascending;
            string result, suffix;
            switch (sortId)
            {
                case SORT_ORDER_NONE:
                    // The "no sort" entry returns directly with no suffix; it is entry 0 of the
                    // main list.
                    return Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[0];

                case SORT_ORDER_DATETIME_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[1];
                    ascending = true;
                    break;

                case SORT_ORDER_DATETIME_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[1];
                    ascending = false;
                    break;

                case SORT_ORDER_OPERATOR_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[2];
                    ascending = true;
                    break;

                case SORT_ORDER_OPERATOR_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[2];
                    ascending = false;
                    break;

                case SORT_ORDER_OPERATION_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[3];
                    ascending = true;
                    break;

                case SORT_ORDER_OPERATION_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[3];
                    ascending = false;
                    break;

                case SORT_ORDER_NAME_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[4];
                    ascending = true;
                    break;

                case SORT_ORDER_NAME_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[4];
                    ascending = false;
                    break;

                case SORT_ORDER_PATH_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[5];
                    ascending = true;
                    break;

                case SORT_ORDER_PATH_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[5];
                    ascending = false;
                    break;

                case SORT_ORDER_VERSION_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[6];
                    ascending = true;
                    break;

                case SORT_ORDER_VERSION_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[6];
                    ascending = false;
                    break;

                case SORT_ORDER_COMMENT_ASC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[7];
                    ascending = true;
                    break;

                case SORT_ORDER_COMMENT_DESC:
                    result = Resources.CM6_HISTORY_SORT_FIELDS.Split(',')[7];
                    ascending = false;
                    break;

                // The detail entries start at entry 1; entry 0 of the detail resource is not used
                // by this method.
                case DETAIL_SORT_ORDER_NUMBER_ASC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[1];
                    ascending = true;
                    break;

                case DETAIL_SORT_ORDER_NUMBER_DESC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[1];
                    ascending = false;
                    break;

                case DETAIL_SORT_ORDER_OBJECT_ASC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[2];
                    ascending = true;
                    break;

                case DETAIL_SORT_ORDER_OBJECT_DESC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[2];
                    ascending = false;
                    break;

                case DETAIL_SORT_ORDER_COLUMN_ASC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[3];
                    ascending = true;
                    break;

                case DETAIL_SORT_ORDER_COLUMN_DESC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[3];
                    ascending = false;
                    break;

                case DETAIL_SORT_ORDER_OLD_VALUE_ASC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[4];
                    ascending = true;
                    break;

                case DETAIL_SORT_ORDER_OLD_VALUE_DESC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[4];
                    ascending = false;
                    break;

                case DETAIL_SORT_ORDER_NEW_VALUE_ASC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[5];
                    ascending = true;
                    break;

                case DETAIL_SORT_ORDER_NEW_VALUE_DESC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[5];
                    ascending = false;
                    break;

                case DETAIL_SORT_ORDER_COMMENT_ASC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[6];
                    ascending = true;
                    break;

                case DETAIL_SORT_ORDER_COMMENT_DESC:
                    result = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(',')[6];
                    ascending = false;
                    break;

                // Any unrecognised identifier, including one from another naming scheme, is shown
                // as is and without a suffix.
                default:
                    return sortId;
            }

            // Both ascending and result are set by every case that reaches this point, since all
            // other cases return early.
            if (includingAscendingDescending)
            {
                suffix = ascending ? Resources.CM6_HISTORY_SORT_ASCENDING : Resources.CM6_HISTORY_SORT_DESCENDING;
                result += " (" + suffix +  ")";
            }

            return result;
        }

        /// <summary>
        /// Writes the readable summary in a fixed order: source, time, user filter, operation
        /// filter, sort order.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteSourceObjectTo(target);
            WriteTimeRangeTo(target);
            WriteUserFilterTo(target);
            WriteOperationFilterTo(target);
            WriteSortOrderTo(target);
        }

        /// <summary>
        /// Writes nothing at all while the source field is null.
        /// </summary>
        private void WriteSourceObjectTo(ICmFormattedSerializationTarget target)
        {
            if (m_SourceObject == null)
            {
                return;
            }

            switch (m_SourceObject.SourceType)
            {
                case HistorySourceType.FixObject:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, m_SourceObject.FixObject ?? string.Empty);
                    target.WriteYesNo(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT_RECURSIVE, m_SourceObject.Recursive);
                    break;

                case HistorySourceType.CurrentInjection:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, Resources.CM6_HISTORY_SOURCE_INJECTION);
                    break;

                case HistorySourceType.CurrentInjectionIncludingQuantification:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, Resources.CM6_HISTORY_SOURCE_INJECTION_INCL_QNT);
                    break;

                case HistorySourceType.CurrentSequence:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, Resources.CM6_HISTORY_SOURCE_SEQUENCE);
                    break;

                case HistorySourceType.CurrentSequenceIncludingQuantification:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, Resources.CM6_HISTORY_SOURCE_SEQUENCE_INCL_QNT);
                    break;

                case HistorySourceType.CurrentReportTemplate:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, Resources.CM6_HISTORY_SOURCE_REPORT_TEMPLATE);
                    break;

                // UnknownEnumValue and any unlisted value are shown as "?".
                default:
                    target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_SOURCE_OBJECT, "?");
                    break;
            }

        }

        /// <summary>
        /// A fixed window is written as two short dates joined by " - ", so the time of day does
        /// not appear; a recent range uses TimeRange.ToString().
        /// </summary>
        private void WriteTimeRangeTo(ICmFormattedSerializationTarget target)
        {
            string timeName = Resources.PAGE_NAME_CM6HISTORY_TIME;
            if (m_RecentTimeRange == null)
            {
                target.WriteProperty(timeName, m_TimeFrom.ToShortDateString() + " - " + m_TimeTo.ToShortDateString());
            }
            else
            {
                target.WriteProperty(timeName, m_RecentTimeRange.ToString());
            }
        }

        /// <summary>
        /// With no filter nothing is written, and ShowAll prints the "all" text. Otherwise it
        /// prints the mode text (all but selected, or selected) and then the names as first
        /// spelled, separated by ", ".
        /// </summary>
        private void WriteUserFilterTo(ICmFormattedSerializationTarget target)
        {
            if(m_Users == null)
            {
                return;
            }
            if(m_Users.ShowAll)
            {
                target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_USER_FILTER, Resources.CM6_HISTORY_USER_FILTER_ALL);
                return;
            }

            var sb = new StringBuilder();
            sb.Append(m_Users.UserListIsExluding ? Resources.CM6_HISTORY_USER_FILTER_ALL_BUT_SELECTED : Resources.CM6_HISTORY_USER_FILTER_SELECTED);
            sb.Append(" ");
            // The flag is set after the first name, so the separator appears before every name
            // except the first.
            bool first = false;
            foreach (string userName in m_Users.UserList)
            {
                if(first)
                {
                    sb.Append(", ");
                }
                sb.Append(userName);
                first = true;
            }
            target.WriteProperty(Resources.FORMATTED_CM6_HISTORY_USER_FILTER, sb.ToString());
        }

        /// <summary>
        /// Writes a sub-object with one yes/no entry per known history operation; yes means the
        /// operation is shown. Hidden identifiers that are not in AllHistoryOperations do not
        /// appear.
        /// </summary>
        private void WriteOperationFilterTo(ICmFormattedSerializationTarget target)
        {
            string operationName = Resources.FORMATTED_CM6_HISTORY_OPERATIONS;
            var subTarget = target.AddSubObject(operationName, operationName, "operations");

            // Set of hidden operations for quick lookup; the value 1 has no meaning.
            var hideList = new Dictionary<string, int>();
            if (m_HideOperations != null)
            {
                foreach (string operation in m_HideOperations)
                {
                    hideList[operation] = 1;
                }
            }

            foreach (string operation in Cm6HistoryConstants.AllHistoryOperations)
            {
                string localizedName = Cm6HistoryConstants.GetLocalizedOperationName(operation);
                subTarget.WriteYesNo(localizedName, !hideList.ContainsKey(operation));
            }
        }

        /// <summary>
        /// A second level is written only under an existing first level, both for the main rows and
        /// for the detail rows.
        /// </summary>
        private void WriteSortOrderTo(ICmFormattedSerializationTarget target)
        {
            if (this.HasFirstSortColumn)
            {
                target.WriteProperty(Resources.CM6_HISTORY_SORT_COLUMN_1, GetSortColumnDisplayName(this.FirstSortColumn));
                if (this.HasSecondSortColumn)
                {
                    target.WriteProperty(Resources.CM6_HISTORY_SORT_COLUMN_2, GetSortColumnDisplayName(this.SecondSortColumn));
                }
            }

            if (this.HasFirstDetailSortColumn)
            {
                target.WriteProperty(Resources.CM6_HISTORY_SORT_DETAILS_COLUMN_1, GetSortColumnDisplayName(this.FirstDetailSortColumn));
                if (this.HasSecondDetailSortColumn)
                {
                    target.WriteProperty(Resources.CM6_HISTORY_SORT_DETAILS_COLUMN_2, GetSortColumnDisplayName(this.SecondDetailSortColumn));
                }
            }
        }

        /// <summary>
        /// Backing delegate for Changed; only this object's add and remove accessors touch it.
        /// </summary>
        private event EventHandler m_Changed;

        /// <summary>
        /// Invokes the handlers only when at least one is attached. Derived classes can override
        /// this to react before or instead of notification.
        /// </summary>
        protected virtual void OnChanged(object sender, EventArgs e)
        {
            if (m_Changed != null)
            {
                m_Changed(sender, e);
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

        /// <summary>
        /// Lets a caller forward the change under another sender, e.g. a containing object.
        /// </summary>
        public void RaiseChangedEvent(object sender)
        {
            this.OnChanged(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Used by the setters and mutators above, with this object as the sender.
        /// </summary>
        public void RaiseChangedEvent()
        {
            this.RaiseChangedEvent(this);
        }
    }
}
