/*
 * Models one rule in a tree of query rules over injections, sequences, results and components,
 * holding a rule type, a variable name, a comparison operator, a value collection and nested child
 * rules. What a variable counts as decides which operators are offered and whether it is valid: a
 * report formula variable (Result/Component), a quick-search property from the data source or the
 * SQL property tables, a custom field known to the data source, or an unknown "temporary" custom
 * variable name. Custom field names and definitions are cached in a dictionary owned by the parent
 * (CacheData), under keys suffixed with the rule type, so rules sharing a parent share lookups; a
 * rule without such a parent caches nothing. Serialization persists the variable by hand, writing
 * result formulas in invariant form and reading them back localized, and writes values only when
 * there are any.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.InjectionQuery.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    [CmDataContract]
    public class InjectionQueryRule : QueryRuleBase,
        IInjectionQueryRule,
        IInjectionQueryParent,
        ICmSerializable,
        ICmExtensibleDataObject,
        ICmFormattedSerializable
    {
        #region Private Static Fields

        /// <summary>
        /// Result rules get every string operator except Like and NotLike; ToArray computes the set
        /// once.
        /// </summary>
        private static readonly IEnumerable<ComparisonOperator> m_ResultStringComparisons = StringComparisons.Except(new[] { ComparisonOperator.Like, ComparisonOperator.NotLike }).ToArray();
        private static readonly IEnumerable<ComparisonOperator> m_SignatureStatesComparisons = new[] { ComparisonOperator.Equal, ComparisonOperator.NotEqual, ComparisonOperator.Any, ComparisonOperator.NotAny };
        private static readonly IEnumerable<ComparisonOperator> m_SignatureStatusComparisons = new[] { ComparisonOperator.Equal, ComparisonOperator.NotEqual };
        private static readonly IEnumerable<ComparisonOperator> m_Cm6PredefinedListComparisons = new[]
            {
                ComparisonOperator.Equal, ComparisonOperator.NotEqual, ComparisonOperator.Any, ComparisonOperator.NotAny,
                ComparisonOperator.Empty, ComparisonOperator.NotEmpty
            };
        /// <summary>
        /// Consulted by SupportedComparisons before the value type, so these variables get fixed
        /// operator lists; the dictionary has no comparer, so key lookup is case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, IEnumerable<ComparisonOperator>> m_VariableComparisons =
            new Dictionary<string, IEnumerable<ComparisonOperator>>
                {
                    { "seqdesignatedsignstatus", m_SignatureStatusComparisons },
                    { "seqsignstatus", m_SignatureStatesComparisons },
                    { "injautopurificationtype", m_Cm6PredefinedListComparisons},
                };

        /// <summary>
        /// Identifiers filtered out of the quick-search entries in VariableDisplayList.
        /// </summary>
        private static readonly IEnumerable<string> s_SystemVariables = new List<string>
            {
                "seqredirecturl"
            };

        /// <summary>
        /// Amounts to the union of the string, numeric and time operator sets, used for every
        /// dynamic Result/Component rule.
        /// </summary>
        private static readonly IEnumerable<ComparisonOperator> s_DynamicVariableComparisons =
            StringComparisons.Except(NumericComparisons).Union(NumericComparisons).Union(TimeComparisons).Distinct();
        private static readonly IEnumerable<ComparisonOperator> s_BooleanComparisons =
            new[]
            {
                ComparisonOperator.Equal,
            };
        #endregion

        #region Private Fields

        /// <summary>
        /// For Sequence/Injection rules this holds only the last dotted segment (see Variable); it
        /// is not a data member and is persisted by hand in WriteTo/ReadFrom.
        /// </summary>
        private string m_Variable = string.Empty;

        [CmDataMember(MemberName = "RuleType")]
        private EnumSerializationAdapter<RuleType> m_RuleType = new EnumSerializationAdapter<RuleType>(RuleType.None);
        [CmDataMember(MemberName = "Comparison")]
        private EnumSerializationAdapter<ComparisonOperator> m_Comparison = new EnumSerializationAdapter<ComparisonOperator>(ComparisonOperator.None);

        /// <summary>
        /// Created lazily by Values and written by WriteTo only when it holds values.
        /// </summary>
        private InjectionQueryValueCollection m_Values;

        /// <summary>
        /// Serialized as a data member; Children creates it on first read.
        /// </summary>
        [CmDataMember(MemberName = "Children")]
        private InjectionQueryRuleCollection m_Children;
        
        #endregion

        #region Private Properties

        /// <summary>
        /// The key combines a base name with the enum name of the rule type, e.g. "CustomVariables"
        /// + Injection gives "CustomVariablesInjection", so rule types sharing one parent cache
        /// keep separate entries.
        /// </summary>
        private string GetCachedCustomVariablesKey()
        {
            return s_CustomVariableCacheKey + RuleType;
        }

        private string GetCachedCustomVariableNamesKey()
        {
            return s_CustomVariableNamesCacheKey + RuleType;
        }

        private string GetCachedTemporaryCustomVariableNamesKey()
        {
            return s_TemporaryCustomVariableNamesCacheKey + RuleType;
        }

        /// <summary>
        /// Yields null both when nothing is cached and when the stored object is of another type.
        /// </summary>
        private Dictionary<string, ICustomField> GetCachedCustomVariables()
        {
            return GetCacheData(GetCachedCustomVariablesKey()) as Dictionary<string, ICustomField>;
        }

        private HashSet<string> GetCachedCustomVariableNames()
        {
            return GetCacheData(GetCachedCustomVariableNamesKey()) as HashSet<string>;
        }

        private HashSet<string> GetCachedTemporaryCustomVariableNames()
        {
            return GetCacheData(GetCachedTemporaryCustomVariableNamesKey()) as HashSet<string>;
        }

        /// <summary>
        /// Returns null when there is no parent cache or the key is absent.
        /// </summary>
        private object GetCacheData(string key)
        {
            var cacheData = CacheData;
            if (cacheData == null || !cacheData.ContainsKey(key)) return null;
            return cacheData[key];
        }

        private void SetCachedCustomVariables(Dictionary<string, ICustomField> value)
        {
            SetCacheData(GetCachedCustomVariablesKey(), value);
        }

        private void SetCachedCustomVariableNames(HashSet<string> value)
        {
            SetCacheData(GetCachedCustomVariableNamesKey(), value);
        }

        private void SetCachedTemporaryCustomVariableNames(HashSet<string> value)
        {
            SetCacheData(GetCachedTemporaryCustomVariableNamesKey(), value);
        }

        /// <summary>
        /// Drops the data when there is no parent cache, so a detached rule recomputes on every
        /// call.
        /// </summary>
        private void SetCacheData(string key, object data)
        {
            var cacheData = CacheData;
            if (cacheData == null) return;
            cacheData[key] = data;
        }

        /// <summary>
        /// Asks the data source for the custom fields of the queryable type matching RuleType and
        /// returns their keys as a case-insensitive set; with no data source, or when the query
        /// throws, it returns an empty array and the exception is kept in LastDataError.
        /// </summary>
        private IEnumerable<string> GetCustomFieldNames()
        {
            if (QueryDataSource != null)
            {
                try
                {
                    var fields = QueryDataSource.GetCustomFields(InjectionQueryRuleHelper.ConvertToQueryableType(RuleType));
                    
                    // Clears any earlier error once a query succeeds.
                    LastDataError = null;
                    var allFields = fields.Select(field => field.Key);

                    HashSet<string> fieldSet = new HashSet<string>(allFields, StringComparer.OrdinalIgnoreCase);

                    return fieldSet;
                }
                catch (Exception ex)
                {
                    LastDataError = ex;
                }
            }
            return new string[] { };
        }

        /// <summary>
        /// Union of the general and the Cm6 property tables for Sequence/Injection, empty for other
        /// types; IsQuickSearchVariable and the display-name fallback use this wider set.
        /// </summary>
        private IEnumerable<ISqlQueryProperty> GlobalSearchVariables
        {
            get
            {
                switch (RuleType)
                {
                    case RuleType.Sequence:
                        return Mivotor.Chromeleon.Data.SqlQueryUtilities.GetSqlQueryProperties(QueryableType.Sequence)
                            .Union(Cm6SqlQueryUtilities.GetCm6SqlQueryProperties(QueryableType.Sequence));    
                       
                    case RuleType.Injection:
                        return Mivotor.Chromeleon.Data.SqlQueryUtilities.GetSqlQueryProperties(QueryableType.Injection)
                           .Union(Cm6SqlQueryUtilities.GetCm6SqlQueryProperties(QueryableType.Injection));                     

                    default:
                        return Enumerable.Empty<ISqlQueryProperty>();
                }
            }
        }

        /// <summary>
        /// Last exception from a custom field query, or null after the last success.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed (Alex Sample)")]
        [SuppressMessage("Microsoft.Design", "CA1033:MethodsExposedByBaseTypeShouldBeExposedByDeclaringType", Justification = "Internal method")]
        private Exception LastDataError { get; set; }
      
        #endregion

        #region Internal Static Properties

        /// <summary>
        /// The backing field is ThreadStatic, so each thread creates its own localization on first
        /// use here.
        /// </summary>
        internal static IParserLocalization CurrentThreadParserLocalization
        {
            get
            {
                if (s_CurrentThreadParserLocalization == null)
                {
                    s_CurrentThreadParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization() as IParserLocalization;
                }
                return s_CurrentThreadParserLocalization;
            }
        }

        #endregion

        #region Private Static Fields

        private static readonly string s_CustomVariableCacheKey = "CustomVariables";
        private static readonly string s_CustomVariableNamesCacheKey = "CustomVariableNames";
        private static readonly string s_TemporaryCustomVariableNamesCacheKey = "TemporaryCustomVariableNames";

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Prepended to custom variable names for display, e.g. "Temp" is shown as "*Temp".
        /// </summary>
        public static readonly string CustomVariableDisplayPrefix = "*";

        #endregion

        #region Public Properties

        /// <summary>
        /// A rule with no parent never allows formula values.
        /// </summary>
        public override bool AllowFormulaValues
        {
            get
            {
                if (Parent == null)
                {
                    return false;
                }
                else
                {
                    return Parent.AllowFormulaValues;
                }
            }
        }

        public override IQueryRuleCollection ChildrenCollection
        {
            get
            {
                return Children;
            }
        }

        public InjectionQueryRuleCollection Children
        {
            get
            {
                if (m_Children == null)
                {
                    m_Children = new InjectionQueryRuleCollection(this);
                }

                return m_Children;
            }
        }

        public override ComparisonOperator Comparison
        {
            get
            {
                return m_Comparison.Value;
            }
            // Acts and raises the change only on an actual change.
            set
            {
                if (m_Comparison.Value != value)
                {
                    m_Comparison.Value = value;
                    RaisePropertyChanged(PropertyNameComparison);

                    // Empty/NotEmpty take no operand, and dynamic rules drop their values on any
                    // operator change, so the values are reset.
                    if (m_Comparison.Value == ComparisonOperator.Empty || m_Comparison.Value == ComparisonOperator.NotEmpty ||
                        IsDynamicQueryRule(this))
                    {
                        Values.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Returns info only when the resolved name is in CustomVariableNames; reading that set can
        /// itself register the current Variable as a temporary name, which then takes the synthetic
        /// branch below.
        /// </summary>
        public ICustomFieldInfo CustomVariable
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed (Alex Sample)")]
            get
            {
                var customVariable = Variable;

                // For Result/Component rules a formula variable is swapped for the name from its
                // report description before the lookup.
                if (RuleType == RuleType.Result || RuleType == RuleType.Component)
                {
                    IReportVariableDescription variableDescription;
                    if (ReportContext != null && ReportContext.TryGetFormulaVariableDescription(Variable, out variableDescription))
                    {
                        customVariable = variableDescription.Name;
                    }
                }

                if (!string.IsNullOrEmpty(customVariable) && CustomVariableNames.Contains(customVariable))
                {
                    if (IsTemporaryCustomVariable)
                    {
                        // Temporary names get synthetic info typed as string, with a table chosen
                        // by rule type; other rule types keep an empty table and Unknown type.
                        string tableName = string.Empty;
                        ValueTypeId valueType = ValueTypeId.Unknown;
                        switch (RuleType)
                        {
                            case RuleType.Injection:
                                tableName = "Samples.CustomFieldCollection";
                                valueType = ValueTypeId.String;
                                break;
                            case RuleType.Sequence:
                                tableName = "Sequence.CustomFieldCollection";
                                valueType = ValueTypeId.String;
                                break;
                        }
                        return new CustomFieldInfo(customVariable, customVariable, customVariable, valueType, tableName);
                    }

                    return GetCustomVariableInfo(customVariable);
                } 
                
                return null;
            }
        }

        /// <summary>
        /// Looks the name up in a case-insensitive per-parent cache and on a miss queries the data
        /// source. Without a data source a miss returns null and is not stored; without a parent
        /// cache the dictionary is made anew on each call and then lost.
        /// </summary>
        public ICustomField GetCustomVariable(string shortName)
        {
            var cachedCustomVariables = GetCachedCustomVariables();
            if (cachedCustomVariables == null)
            {
                cachedCustomVariables = new Dictionary<string, ICustomField>(StringComparer.OrdinalIgnoreCase);
                SetCachedCustomVariables(cachedCustomVariables);
            }

            ICustomField result = null;
            if (!cachedCustomVariables.TryGetValue(shortName, out result) && QueryDataSource != null)
            {
                result = QueryDataSource.GetCustomField(InjectionQueryRuleHelper.ConvertToQueryableType(RuleType), shortName, ValueTypeId.Unknown);
                // Null results are cached too, so an unknown name is not queried again.
                cachedCustomVariables.Add(shortName, result);
            }

            return result;
        }

        /// <summary>
        /// Maps the field's type definition to a value type: numeric gives Double, string String,
        /// date/time DateTime, anything else Unknown. A numeric field that uses a choice list
        /// becomes String, e.g. a numeric status field shown as a list is compared as text. Returns
        /// null when the field is not found.
        /// </summary>
        private ICustomFieldInfo GetCustomVariableInfo(string shortName)
        {
            ICustomField customField = GetCustomVariable(shortName);

            if (customField != null)
            {
                var type = customField.TypeDefinition;

                ValueTypeId valueType = ValueTypeId.Unknown;
                if (type is TypeNumeric) 
                {
                    valueType = ValueTypeId.Double;
                }
                else if (type is TypeString)
                {
                    valueType = ValueTypeId.String;
                }
                else if (type is TypeDateTime)
                {
                    valueType = ValueTypeId.DateTime;
                }

                var numericType = customField.TypeDefinition as ITypeNumeric;
                if (numericType != null && numericType.UserInterfaceHelper.UseChoiceList)
                {
                    valueType = ValueTypeId.String;
                }

                string tableName = string.Empty;
                switch (RuleType)
                {
                    case RuleType.Injection:
                        tableName = "Samples.CustomFieldCollection";
                        break;
                    case RuleType.Sequence:
                        tableName = "Sequence.CustomFieldCollection";
                        break;
                }

                // Mapping, short and long names come from the field; the table depends on rule
                // type as in CustomVariable.
                var customFieldInfo = new CustomFieldInfo(customField.MappingName, customField.ShortName, customField.LongName, valueType, tableName);

                return customFieldInfo;
            }

            return null;
        }

        /// <summary>
        /// Builds the known name set from the data source once per cache key and prunes temporary
        /// names that have since become known. Then an unrecognised current Variable (not report,
        /// quick-search, dynamic, known or already temporary) is registered as temporary, so this
        /// getter changes cache state.
        /// </summary>
        private ISet<string> CustomVariableNames
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed (Alex Sample)")]
            get
            {
                var temporaryCustomVariables = GetCachedTemporaryCustomVariableNames();
                var cachedCustomVariables = GetCachedCustomVariableNames();

                // Runs only when nothing is cached and a data source exists; with no parent cache
                // the set is rebuilt on every read.
                if (cachedCustomVariables == null && QueryDataSource != null)
                {
                    cachedCustomVariables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var name in GetCustomFieldNames())
                    {
                        cachedCustomVariables.Add(name);
                    }

                    SetCachedCustomVariableNames(cachedCustomVariables);

                    if (temporaryCustomVariables != null)
                    {
                        // ToArray takes a snapshot so removing does not change the set while it is
                        // being enumerated.
                        var removedNames = temporaryCustomVariables.Where((variable) => cachedCustomVariables.Contains(variable)).ToArray();
                        foreach (var name in removedNames)
                        {
                            temporaryCustomVariables.Remove(name);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(Variable) && !IsReportVariable && !IsQuickSearchVariable && !IsDynamicQueryRule(this) && 
                    (cachedCustomVariables == null || !cachedCustomVariables.Contains(Variable)) &&
                    (temporaryCustomVariables == null || !temporaryCustomVariables.Contains(Variable, StringComparer.OrdinalIgnoreCase)))
                {
                    // The temporary set is created and stored before the name is added, so the
                    // next read sees it.
                    if (temporaryCustomVariables == null)
                    {
                        temporaryCustomVariables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        SetCachedTemporaryCustomVariableNames(temporaryCustomVariables);
                    }

                    temporaryCustomVariables.Add(Variable);
                }

                if (cachedCustomVariables != null && temporaryCustomVariables != null)
                {
                    // Returns a new set when both exist, so callers cannot alter the cache through
                    // it; the single-set branches return the cached instance itself.
                    return new HashSet<string>(cachedCustomVariables.Union(temporaryCustomVariables).Distinct(), StringComparer.OrdinalIgnoreCase);
                }
                else if (cachedCustomVariables != null)
                {
                    return cachedCustomVariables;
                }
                else if (temporaryCustomVariables != null)
                {
                    return temporaryCustomVariables;
                }
                else
                {
                    return new HashSet<string>();
                }
            }
        }
        
        /// <summary>
        /// Prefers the data source's properties and falls back to the static SQL property table;
        /// other rule types get an empty list.
        /// </summary>
        public IEnumerable<ISqlQueryProperty> QuickSearchVariables
        {
            get 
            {
                if (QueryDataSource != null)
                {
                    switch (RuleType)
                    {
                        case RuleType.Sequence:
                            return QueryDataSource.GetProperties(QueryableType.Sequence);
                        case RuleType.Injection:
                            return QueryDataSource.GetProperties(QueryableType.Injection);
                    }
                }
                switch (RuleType)
                {
                    case RuleType.Sequence:
                        return Mivotor.Chromeleon.Data.SqlQueryUtilities.GetSqlQueryProperties(QueryableType.Sequence);
                    case RuleType.Injection:
                        return Mivotor.Chromeleon.Data.SqlQueryUtilities.GetSqlQueryProperties(QueryableType.Injection);
                }
                return Enumerable.Empty<SqlQueryProperty>(); 
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Reviewed by Samplecorp")]
        public override RuleType RuleType
        {
            get
            {
                return m_RuleType.Value;
            }
            set
            {
                if (m_RuleType.Value != value)
                {
                    m_RuleType.Value = value;

                    m_Variable = string.Empty;
                    RaisePropertyChanged(PropertyNameRuleType);
                }
            }
        }

        /// <summary>
        /// Checks in order: dynamic rule, per-name map, then the value type. E.g. a numeric type
        /// that disallows null gets the numeric operators minus Empty/NotEmpty, and a boolean
        /// (checked inside the numeric branch) gets only Equal.
        /// </summary>
        public override IEnumerable<ComparisonOperator> SupportedComparisons
        {
            get
            {
                if (IsDynamicQueryRule(this))
                {
                    return s_DynamicVariableComparisons;
                }

                if (m_VariableComparisons.ContainsKey(Variable))
                {
                    return m_VariableComparisons[Variable];
                }

                if (Values.ChromeleonType is TypeNumeric)
                {
                    if (InjectionQueryValueCollection.IsTypeBoolean(Values.ChromeleonType))
                    {
                        return s_BooleanComparisons;
                    }
                    else if (Values.ChromeleonType.AllowNullValue == false)
                    {
                        return NumericComparisons.Except(new[] { ComparisonOperator.Empty, ComparisonOperator.NotEmpty });
                    }
                    return NumericComparisons;
                }
                else if (Values.ChromeleonType is TypeString)
                {
                    // Result rules lose Like and NotLike on strings; all other rule types get the
                    // full string set.
                    if (RuleType != RuleType.Result)
                    {
                        return StringComparisons;
                    }
                    else
                    {
                        return m_ResultStringComparisons;
                    }
                }
                else if (Values.ChromeleonType is TypeDateTime || Values.ChromeleonType is TypeDateTimeOffset)
                {
                    return TimeComparisons;
                }

                return Enumerable.Empty<ComparisonOperator>();
            }
        }

        /// <summary>
        /// Every read after the first calls Update on the existing collection, so reading Values
        /// has side effects.
        /// </summary>
        public override IQueryValueCollection Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = new InjectionQueryValueCollection(this);
                }
                else
                {
                    m_Values.Update();
                }

                return m_Values;
            }
        }

        public override string Variable
        {
            get
            {
                return m_Variable;
            }
            // Sequence/Injection names keep only their last dotted segment, e.g. "sequence.name"
            // becomes "name"; RuleType must be set first for this to apply.
            set
            {
                var newValue = ((!string.IsNullOrEmpty(value)) && (RuleType == RuleType.Sequence || RuleType == RuleType.Injection))
                    ? value.Split('.').Last() : value;
                    
                // Compared case-insensitively, so a change of case alone is ignored.
                if (!string.Equals(m_Variable, newValue, StringComparison.OrdinalIgnoreCase))
                {
                    m_Variable = newValue;

                    // Adopts the casing of a known custom field name; reading CustomVariableNames
                    // here can also register the name as temporary.
                    if (!string.IsNullOrEmpty(m_Variable) && !IsReportVariable && !IsQuickSearchVariable && !IsDynamicVariable(m_Variable))
                    {
                        var sameCaseCustomVariableName = CustomVariableNames.FirstOrDefault((name) => string.Equals(name, m_Variable, StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrEmpty(sameCaseCustomVariableName) && sameCaseCustomVariableName != m_Variable)
                        {
                            m_Variable = sameCaseCustomVariableName;
                        }
                    }

                    RaisePropertyChanged(PropertyNameVariable);
                }
            }
        }

        /// <summary>
        /// Checks against QuickSearchVariables (data source first), while IsQuickSearchVariable
        /// checks the wider GlobalSearchVariables.
        /// </summary>
        private bool IsCurrentQuickSearchVariable
        {
            get
            {
                return !string.IsNullOrEmpty(Variable) && QuickSearchVariables.Any(item => string.Equals(item.Identifier, Variable, StringComparison.OrdinalIgnoreCase));
            }
        }

        private bool IsQuickSearchVariable
        {
            get
            {
                return !string.IsNullOrEmpty(Variable) && GlobalSearchVariables.Any(item => string.Equals(item.Identifier, Variable, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Reads only the cached set, so unlike CustomVariableNames it never registers a name.
        /// </summary>
        internal bool IsTemporaryCustomVariable
        {
            get
            {
                if (!string.IsNullOrEmpty(Variable))
                {
                    var temporaryCustomVariables = GetCachedTemporaryCustomVariableNames();
                    return temporaryCustomVariables != null && temporaryCustomVariables.Contains(Variable);
                }
                return false;
            }
        }

        /// <summary>
        /// Combines quick-search variables (minus system ones) with custom names shown with the
        /// prefix. An invalid current variable is added flagged false, named with the prefix if
        /// temporary, else by its global display name, else by itself.
        /// </summary>
        public override IEnumerable<DisplayVariable> VariableDisplayList
        {
            get
            {
                IEnumerable<DisplayVariable> globalVariables = QuickSearchVariables.Where(item => !s_SystemVariables.Contains(item.Identifier)).Select((item) => new DisplayVariable(item.Identifier, item.DisplayName, true));

                IEnumerable<DisplayVariable> cachedCustomVariables = CustomVariableNames.Select((item) => new DisplayVariable(item, CustomVariableDisplayPrefix + item, true));

                if (!string.IsNullOrEmpty(Variable) && !IsValidVariable)
                {
                    string displayName;
                    if (IsTemporaryCustomVariable)
                    {
                        displayName = CustomVariableDisplayPrefix + Variable;
                    }
                    else
                    {
                        var memberVariable = GlobalSearchVariables.FirstOrDefault(item => item.Identifier.Equals(Variable, StringComparison.OrdinalIgnoreCase));
                        displayName = memberVariable != null ? memberVariable.DisplayName : Variable;
                    }

                    return globalVariables.Union(cachedCustomVariables).Union(new[] { new DisplayVariable(Variable, displayName, false) });
                }

                return globalVariables.Union(cachedCustomVariables);
            }
        }

        /// <summary>
        /// Shared with the parent; null when the parent is missing or not an IInjectionQueryParent.
        /// </summary>
        public Dictionary<string, Object> CacheData
        {
            get
            {
                var parent = Parent as IInjectionQueryParent;
                if (parent == null)
                {
                    return null;
                }

                return parent.CacheData;
            }
        }

        public bool IsValidVariable
        {
            get
            {
                // && binds tighter than ||, so a custom variable counts only if it is not
                // temporary; temporary names are never valid.
                return IsReportVariable || IsCurrentQuickSearchVariable || CustomVariable != null && !IsTemporaryCustomVariable;
            }
        }

        /// <summary>
        /// <para>Returns true if the variable consists only of report category identifiers, otherwise false.</para>
        /// </summary>
        private bool IsReportVariable
        {
            // With a ReportContext the answer comes from it; otherwise the formula is parsed and
            // must have a child node under its root, so a lone token is rejected, and at least one
            // category, all of them known identifiers.
            get
            {
                if (!string.IsNullOrEmpty(Variable) && (RuleType == RuleType.Result || RuleType == RuleType.Component))
                {
                    IReportVariableDescription variableDescription;
                    if (ReportContext != null)
                    {
                        return ReportContext.TryGetFormulaVariableDescription(Variable, out variableDescription);
                    }
                    
                    var variableReportFormula = new ReportFormula(CurrentThreadParserLocalization, Variable);
                    if (variableReportFormula.ParseError == null && variableReportFormula.FormulaRootNode != null &&
                        (variableReportFormula.FormulaRootNode.LeftNode != null || variableReportFormula.FormulaRootNode.RightNode != null))
                    {
                        var categories = variableReportFormula.FindAllReportCategories().ToList();
                        if (categories.Any())
                        {
                            return categories.All(category => Evaluation.ReportCategories.Utilities.Constants.CategoryIdentifiers.Contains(category, StringComparer.OrdinalIgnoreCase));
                        }
                        return false;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: RuleType first because its setter clears the variable and the variable's
        /// trimming depends on it, then Comparison, whose reset check reads the variable.
        /// </summary>
        public InjectionQueryRule(RuleType ruleType, string variable, ComparisonOperator comparison)
            : this()
        {
            RuleType = ruleType;
            Variable = variable;
            Comparison = comparison;
        }

        public InjectionQueryRule()
            : base()
        {
        }

        /// <summary>
        /// Attaches the rule to a parent, which supplies CacheData and AllowFormulaValues.
        /// </summary>
        internal InjectionQueryRule(IInjectionQueryParent parent)
            : base(parent)
        {
        }

        #endregion
        
        /// <summary>
        /// ThreadStatic gives each thread its own copy; it is filled lazily by
        /// CurrentThreadParserLocalization.
        /// </summary>
        [System.ThreadStatic]
        private static IParserLocalization s_CurrentThreadParserLocalization;

        #region Methods

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1046:DoNotOverloadOperatorEqualsOnReferenceTypes", Justification = "Reviewed (Alex Sample)")]
        [SuppressMessage("Critical Code Smell", "S1206:\"Equals(Object)\" and \"GetHashCode()\" should be overridden in pairs", Justification = "<Pending>")]
        public override int GetHashCode()
        {
            // Collections not yet created add nothing, so the hash can differ before and after
            // Children or Values is first read.
            var baseHashCode = base.GetHashCode();
            if (m_Children != null)
            {
                baseHashCode = baseHashCode ^ m_Children.GetHashCode();
            }

            if (m_Values != null)
            {
                baseHashCode = baseHashCode ^ m_Values.GetHashCode();
            }

            return baseHashCode;
        }

        /// <summary>
        /// Only Result/Component rules can be dynamic; null returns false.
        /// </summary>
        public static bool IsDynamicQueryRule(IQueryRule queryRule)
        {
            if (queryRule != null && (queryRule.RuleType == RuleType.Result || queryRule.RuleType == RuleType.Component))
            {
                return IsDynamicVariable(queryRule.Variable);
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive prefix match, e.g. "AuditTrail" or "Injection.CustomVar1" count as
        /// dynamic.
        /// </summary>
        public static bool IsDynamicVariable(string variable)
        {
            return !string.IsNullOrEmpty(variable) &&
                (variable.StartsWith("audit", StringComparison.OrdinalIgnoreCase) ||
                 variable.StartsWith("precond", StringComparison.OrdinalIgnoreCase) ||
                 variable.StartsWith("injection.customvar", StringComparison.OrdinalIgnoreCase) ||
                 variable.StartsWith("component.customvar", StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region ICmSerializable Members

        public CmExtensionDataObject ExtensionData { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Reviewed by Samplecorp")]
        public void ReadFrom(ICmSerializationSource source)
        {
            if (Children.Parent != this)
            {
                Children.Parent = this;
            }

            string variable;
            source.ReadString(PropertyNameVariable, out variable, false);
            // An empty stored variable leaves the current one unchanged; Result formulas are
            // converted from invariant to localized form using RuleType as already set.
            if (!string.IsNullOrEmpty(variable))
            {
                if (RuleType == RuleType.Result)
                {
                    m_Variable = variable.GetLocalizedReportFormula();
                }
                else
                {
                    m_Variable = variable;
                }
            }

            var values = new InjectionQueryValueCollection(this);
            // Values are read into a fresh collection bound to this rule; if the result is not an
            // InjectionQueryValueCollection the field becomes null and Values recreates it.
            m_Values = source.ReadObject(PropertyNameValues, values, false) as InjectionQueryValueCollection;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Reviewed by Samplecorp")]
        public void WriteTo(ICmSerializationTarget target)
        {
            // Mirrors ReadFrom: Result formulas are written in invariant form and an empty
            // variable is omitted.
            if (!string.IsNullOrEmpty(m_Variable))
            {
                if (RuleType == RuleType.Result)
                {
                    target.WriteString(PropertyNameVariable, m_Variable.GetInvariantReportFormula());
                }
                else
                {
                    target.WriteString(PropertyNameVariable, m_Variable);
                }
            }

            // Values are written only if created and non-empty.
            if (m_Values != null && m_Values.HasValues)
            {
                target.WriteObject(PropertyNameValues, m_Values);
            }
        }

        #endregion

        #region ICmFormattedSerializable Members

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Reviewed by Samplecorp")]
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            // Uses localized display names; reading Values and Children here creates or updates
            // them.
            target.WriteProperty(Resources.RuleTypeDisplayName, RuleType.ToString());
            target.WriteProperty(Resources.VariableDisplayName, Variable);
            target.WriteProperty(Resources.ComparisonDisplayName, Comparison.ToString());
            target.WriteObject(Resources.ValuesDisplayName, Values as InjectionQueryValueCollection);
            target.WriteObject(Resources.ChildrenDisplayName, Children);
        }

        #endregion
    }
}
