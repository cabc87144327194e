/*
 * Holds the comparison values of one injection query rule and picks the data type each value gets
 * from the rule's comparison operator, its custom variable or the property type reported by the
 * data source. Values read from storage stay as invariant-culture strings in m_DeserializedValues
 * until EnsureValueIntegrity parses them into QueryValue objects of the current type. Update
 * rebuilds the values when the variable's type changes, and m_Updating mutes change notifications
 * while it runs. PossibleValues caches, per data source and variable, candidate values taken from
 * a choice list, custom field values, report formula results per injection or distinct property
 * values. During-previous comparisons are stored as an interval and a DuringPreviousIdentifier
 * instead of value items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public class InjectionQueryValueCollection : QueryValueCollectionBase, ICmSerializable, ICmExtensibleDataObject, ICmFormattedSerializable
    {   
        #region Fields

        /// <summary>
        /// Element names shared by ReadFrom and WriteTo; renaming any of them stops previously
        /// written data from being read back.
        /// </summary>
        private static readonly string m_DuringPreviousIntervalName = "DuringPreviousInterval";
        private static readonly string m_DuringPreviousName = "DuringPrevious";
        private static readonly string m_ValueItemName = "ValueItem";
        /// <summary>
        /// Set for the duration of Update so that RaiseValuesChanged does not notify the rule for
        /// every value removed and re-added.
        /// </summary>
        private bool m_Updating;
        /// <summary>
        /// Cache for PossibleValues; the key is "&lt;data source&gt;-&lt;variable&gt;". The default
        /// pair has a null key, so the first access always computes the list.
        /// </summary>
        private KeyValuePair<string, IEnumerable<string>> m_PossibleValues;
        /// <summary>
        /// Variables whose possible values come from the type's choice list when that type offers
        /// one; List.Contains is case-sensitive, so the rule's Variable must match these lower-case
        /// spellings exactly.
        /// </summary>
        private static readonly List<string> m_UseChoiceListVariables = new List<string>()
        {
            "seqdesignatedsignstatus",
            "seqsignstatus",
            "seqlocked",
            "injlocked",
            "injautopurificationtype"
        };
        /// <summary>
        /// Raw strings collected by ReadFrom. EnsureValueIntegrity parses and then clears them, and
        /// GetDefaultNumericDigits reads them to size numeric types before that happens.
        /// </summary>
        private readonly List<string> m_DeserializedValues = new List<string>();
        #endregion

        #region Properties

        /// <summary>
        /// Requires at least one value, because First throws InvalidOperationException on an empty
        /// collection.
        /// </summary>
        private FormatInfo DefaultFormatInfo
        {
            get { return FormatInfo.From(this.Values.First().DefaultFormatInfo); }
        }

        /// <summary>
        /// Stays null after the parameterless constructor; Comparison, AllowFormulaValues,
        /// CreateValue and GetVariableType fall back to defaults in that case.
        /// </summary>
        private InjectionQueryRule QueryRule { get; set; }

        #endregion

        #region Public Methods

        public InjectionQueryValueCollection(InjectionQueryRule queryRule)
        {
            if (queryRule == null)
            {
                throw new ArgumentNullException("queryRule");
            }

            this.QueryRule = queryRule;
        }

        protected InjectionQueryValueCollection()
            : base()
        { }
        #endregion

        #region Overrides

        public override IEnumerable<string> PossibleValues
        {
            get
            {
                // For example, a data source whose ToString gives "DS" and variable "seqname" give
                // "DS-seqname", and a null data source gives "-seqname".
                var possibleValuesCacheKey = string.Format("{0}-{1}", 
                    this.QueryRule.QueryDataSource != null ? this.QueryRule.QueryDataSource.ToString() : string.Empty, 
                    this.QueryRule.Variable);

                // The list is recomputed only when the data source string or the variable changes
                // (ignoring case); other rule changes, such as the comparison, reuse the cached
                // list.
                if (!string.Equals(this.m_PossibleValues.Key, possibleValuesCacheKey, StringComparison.OrdinalIgnoreCase))
                {
                    this.m_PossibleValues = new KeyValuePair<string, IEnumerable<string>>(possibleValuesCacheKey, GetPossibleValues());
                }

                return this.m_PossibleValues.Value ?? Enumerable.Empty<string>();
            }
        }

        protected override ComparisonOperator Comparison
        {
            get { return this.QueryRule == null ? ComparisonOperator.None : this.QueryRule.Comparison; }
        }

        protected override bool AllowFormulaValues
        {
            get { return this.QueryRule != null && this.QueryRule.AllowFormulaValues; }
        }

        /// <summary>
        /// For each stored string at index i, reuses ValueList[i] or creates a value of the current
        /// type, then parses the string into it. Afterwards the base class runs its own checks on
        /// the resulting list.
        /// </summary>
        protected override void EnsureValueIntegrity()
        {
            if (this.m_DeserializedValues.Count > 0)
            {
                // first make sure that existing values are reused if possible
                for (var i = 0; i < this.m_DeserializedValues.Count; i++)
                {
                    // ElementAtOrDefault returns null past the end, so an index beyond the current
                    // list creates a new value.
                    var value = this.ValueList.ElementAtOrDefault(i);

                    if (value == null)
                    {
                        value = CreateValue();

                        // A null found inside the list is replaced by inserting at i; a missing
                        // slot at the end is appended. With 1 existing value and 3 strings, index
                        // 0 is reused and indexes 1 and 2 are appended.
                        if (i >= this.ValueList.Count)
                        {
                            this.ValueList.Add(value);
                        }
                        else
                        {
                            this.ValueList.Insert(i, value);
                        }
                    }

                    // now just try to parse the value; simply skip values that are incompatible
                    // because they don't fit the new value type
                    try
                    {
                        // Parsed with the invariant format because WriteTo stores values that way;
                        // a parse failure leaves the value as created and the loop goes on.
                        value.Parse(this.m_DeserializedValues[i], FormatInfo.InvariantCultureFormat);
                    }
                    catch
                    { }
                }

                // Cleared so later calls do not overwrite values the user has changed, and so
                // GetDefaultNumericDigits stops using the stored strings.
                this.m_DeserializedValues.Clear();
            }

            base.EnsureValueIntegrity();
        }

        /// <summary>
        /// Dynamic rules take their type from the operator alone: DateTime for during-previous,
        /// string for text comparisons, otherwise the QueryValue default. Every other rule uses the
        /// type derived from its variable.
        /// </summary>
        protected override QueryValue CreateValue()
        {
            if (this.QueryRule != null && InjectionQueryRule.IsDynamicQueryRule(this.QueryRule))
            {
                if (this.QueryRule.Comparison == ComparisonOperator.DuringPrevious
                    || this.QueryRule.Comparison == ComparisonOperator.NotDuringPrevious)
                {
                    return new QueryValue(new TypeDateTime(), this);
                }

                if (IsStringTypeComparison(this.QueryRule.Comparison))
                {
                    return new QueryValue(new TypeString(), this);
                }

                return new QueryValue(this);
            }

            var type = this.GetVariableType();
            return new QueryValue(type, this);
        }

        /// <summary>
        /// Relies on QueryRule being set; this runs only for collections built with a rule.
        /// </summary>
        protected override void RaiseValuesChanged()
        {
            if (!this.m_Updating)
            {
                this.QueryRule.RaisePropertyChanged("Values");
            }
        }

        #endregion

        /// <summary>
        /// Runs only when a variable is set and its derived type differs from the current one. The
        /// values are saved as invariant strings before the list is cleared, then
        /// EnsureValueIntegrity refills it and AssignValues loads the saved strings into values of
        /// the new type.
        /// </summary>
        internal void Update()
        {
            // re-create values if type is changed
            if (!this.m_Updating
                && !string.IsNullOrEmpty(this.QueryRule.Variable)
                && !this.ChromeleonType.Equals(this.GetVariableType()))
            {
                this.m_Updating = true;

                var stringValues = new List<object>();

                foreach (var value in this.ValueList)
                {
                    stringValues.Add(value.ToString(FormatInfo.InvariantCultureFormat));
                }

                this.ValueList.Clear();

                EnsureValueIntegrity();
                AssignValues(true, stringValues.ToArray());

                this.m_Updating = false;
            }
        }

        /// <summary>
        /// Recognises the exact shape CreateTypeBoolean builds: no range, zero digits, no unit, and
        /// exactly two discrete values, 0 named "False" and 1 named "True", compared ignoring case.
        /// </summary>
        internal static bool IsTypeBoolean(IType type)
        {
            var typeNumeric = type as ITypeNumeric;

            if (typeNumeric != null
                && typeNumeric.Range == null
                && typeNumeric.Digits == 0
                && string.IsNullOrEmpty(typeNumeric.DefaultUnit)
                && typeNumeric.DiscreteValues != null
                && typeNumeric.DiscreteValues.Count == 2)
            {
                var first = typeNumeric.DiscreteValues.First();
                var second = typeNumeric.DiscreteValues.ElementAt(1);

                return first != null
                    && first.Value == 0
                    && string.Equals(first.Name, false.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
                    && second != null
                    && second.Value == 1
                    && string.Equals(second.Name, true.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// Custom variable types other than string, numeric and DateTime fall back to the type
        /// implied by the comparison operator.
        /// </summary>
        private IType ConvertFromCustomVariableType(ValueTypeId typeId)
        {
            switch (typeId)
            {
                case ValueTypeId.TypeString:
                    return new TypeString();
                case ValueTypeId.TypeNumeric:
                    return CreateTypeNumeric();
                case ValueTypeId.DateTime:
                    return new TypeDateTime();
                default:
                    return GetTypeFromComparison();
            }
        }

        /// <summary>
        /// Ordering and range operators give a numeric type, text operators a string type,
        /// during-previous a DateTime. Any other operator, or a missing rule, falls back to a
        /// string type.
        /// </summary>
        private IType GetTypeFromComparison()
        {
            IType type = null;

            if (this.QueryRule != null)
            {
                switch (this.Comparison)
                {
                    case ComparisonOperator.DuringPrevious:
                    case ComparisonOperator.NotDuringPrevious:
                        type = new TypeDateTime();
                        break;
                    case ComparisonOperator.LessEqual:
                    case ComparisonOperator.Less:
                    case ComparisonOperator.GreaterEqual:
                    case ComparisonOperator.Greater:
                    case ComparisonOperator.Between:
                    case ComparisonOperator.NotBetween:
                        type = CreateTypeNumeric();
                        break;
                    case ComparisonOperator.Contains:
                    case ComparisonOperator.NotContain:
                    case ComparisonOperator.StartsWith:
                    case ComparisonOperator.NotStartWith:
                    case ComparisonOperator.EndsWith:
                    case ComparisonOperator.NotEndWith:
                    case ComparisonOperator.Like:
                    case ComparisonOperator.NotLike:
                        type = new TypeString();
                        break;
                    default:
                        break;
                }
            }

            return type ?? new TypeString();
        }

        /// <summary>
        /// Maps a CLR property type. Integer types give zero digits, floating types take their
        /// digits from the stored values, and bool becomes the 0/1 boolean type. The comparisons
        /// match exact types only, so a type such as Nullable&lt;int&gt; reaches the exception.
        /// </summary>
        private IType ConvertFromDataType(Type type)
        {
            if (type == typeof(string))
            {
                return new TypeString();
            }
            if (type == typeof(int)
                || type == typeof(long)
                || type == typeof(short))
            {
                return CreateTypeNumeric(digits: 0);
            }
            if (type == typeof(double)
                || type == typeof(float)
                || type == typeof(decimal))
            {
                return CreateTypeNumeric();
            }
            if (type == typeof(DateTime))
            {
                return new TypeDateTime();
            }
            if (type == typeof(bool))
            {
                return CreateTypeBoolean();
            }

            throw new InvalidOperationException("Unknown data value type");
        }

        /// <summary>
        /// Report time values map to TypeDateTimeOffset, while data properties and during-previous
        /// comparisons use TypeDateTime.
        /// </summary>
        private IType ConvertFromReportValueType(ReportValue.ValueType reportValueType)
        {
            switch (reportValueType)
            {
                case ReportValue.ValueType.Boolean:
                    return CreateTypeBoolean();
                case ReportValue.ValueType.String:
                    return new TypeString();
                case ReportValue.ValueType.Numeric:
                    return CreateTypeNumeric();
                case ReportValue.ValueType.Time:
                    return new TypeDateTimeOffset();
                default:
                    throw new InvalidOperationException("Unknown report value type");
            }
        }

        /// <summary>
        /// Digits come from the stored strings when there are any; see GetDefaultNumericDigits.
        /// </summary>
        private TypeNumeric CreateTypeNumeric()
        {
            return CreateTypeNumeric(this.GetDefaultNumericDigits());
        }

        private TypeNumeric CreateTypeNumeric(int digits)
        {
            return new TypeNumeric
            {
                Digits = digits
            };
        }

        /// <summary>
        /// Asks the data source, or the SQL utilities when there is none, for the property type
        /// first. Only when that gives null does it search the property list for the identifier and
        /// convert the property's CLR type. It returns null when neither lookup finds the variable.
        /// </summary>
        private IType GetDataVariableType(string variable, QueryableType queryableType)
        {
            // FIRST try with SQL property on original data source
            var type = this.QueryRule.QueryDataSource != null
                ? this.QueryRule.QueryDataSource.GetPropertyType(variable)
                : SqlQueryUtilities.GetPropertyType(variable);

            // if this didn't work, look up the property and convert its data type
            if (type == null)
            {
                // Identifiers are matched with ordinal, case-sensitive equality.
                var info = this.QueryRule.QueryDataSource != null
                    ? this.QueryRule.QueryDataSource.GetProperties(queryableType).FirstOrDefault(property => property.Identifier == variable)
                    : SqlQueryUtilities.GetSqlQueryProperties(queryableType).FirstOrDefault(property => property.Identifier == variable);

                if (info != null)
                {
                    type = this.ConvertFromDataType(info.PropertyType);
                }
            }

            return type;
        }

        private IType GetInjectionVariableType(string variable)
        {
            return GetDataVariableType(variable, QueryableType.Injection);
        }

        /// <summary>
        /// Chooses one source of candidates, in order: the choice list, custom field values, report
        /// formula results, then plain property values. The result is de-duplicated. Since
        /// &amp;&amp; binds tighter than ||, a boolean type always uses its choice list whatever
        /// the variable is.
        /// </summary>
        private IEnumerable<string> GetPossibleValues()
        {
            var result = new List<string>();

            if (this.QueryRule != null)
            {
                var type = this.ChromeleonType;

                if (m_UseChoiceListVariables.Contains(this.QueryRule.Variable) && type.UserInterfaceHelper.UseChoiceList
                    || IsTypeBoolean(type))
                {
                    result.AddRange(type.UserInterfaceHelper.GetChoiceList(this.DefaultFormatInfo));
                }
                else if (this.QueryRule.QueryDataSource != null)
                {
                    var dataSource = this.QueryRule.QueryDataSource;

                    if (dataSource != null)
                    {
                        // The rule type decides which table the data source queries.
                        var queryType = InjectionQueryRuleHelper.ConvertToQueryableType(this.QueryRule.RuleType);

                        var customField = this.QueryRule.CustomVariable;
                        if (customField != null)
                        {
                            result.AddRange(GetPossibleValues(dataSource, queryType, customField));
                        }
                        else
                        {
                            IReportVariableDescription description;
                            // Formula variables such as result or component values can be
                            // evaluated only when the data source is an IInjectionList; for any
                            // other source the list stays empty.
                            if (this.QueryRule.ReportContext != null
                                && this.QueryRule.ReportContext.TryGetFormulaVariableDescription(
                                    this.QueryRule.Variable, out description))
                            {
                                // special case - result or component
                                var injectionList = dataSource as IInjectionList;
                                if (injectionList != null)
                                {
                                    var queryContext = new InjectionQueryReportContext(dataSource);

                                    var reportFormula = new ReportFormula(this.QueryRule.Variable);

                                    result.AddRange(GetPossibleValues(queryContext, injectionList, reportFormula));
                                }
                            }
                            else
                            {
                                result.AddRange(GetPossibleValues(dataSource, queryType));
                            }
                        }
                    }
                }
            }

            return result.Distinct();
        }

        /// <summary>
        /// Evaluates the formula once for each context the required report categories produce for
        /// each injection. It yields the non-empty formatted numeric, time or string results.
        /// Because the method is an iterator, evaluation happens while the caller enumerates it.
        /// </summary>
        private IEnumerable<string> GetPossibleValues(InjectionQueryReportContext queryContext,
            IInjectionList injectionList, ReportFormula reportFormula)
        {
            var type = this.ChromeleonType;

            // first find all required report categories
            var reportCategoryHelper = new ReportCategoryHelper(reportFormula.FindAllReportCategories());

            foreach (var injection in injectionList)
            {
                // The context is re-initialised for each injection before its sub-contexts are
                // enumerated, so contexts must be consumed inside this loop.
                Mivotor.Chromeleon.Data.InjectionQuery.InitializeContext(queryContext, injection);

                foreach (var context in Mivotor.Chromeleon.Data.InjectionQuery.EnumerateContexts(reportCategoryHelper, queryContext))
                {
                    string possibleValue = string.Empty;
                    try
                    {
                        var value = reportFormula.ComputeResult(context);
                        if (value.IsNumeric)
                        {
                            possibleValue = type.Format(value.NumericValue.ToString(), this.DefaultFormatInfo);
                        }
                        else if (value.IsTime)
                        {
                            possibleValue = type.Format(value.TimeValue.ToString(), this.DefaultFormatInfo);
                        }
                        else if (value.IsString)
                        {
                            possibleValue = type.Format(value.StringValue, this.DefaultFormatInfo);
                        }
                    }
                    catch
                    {
                        // this may happen if one is trying to evaluate an invalid formula (e.g. index doesn't exist)
                        continue;
                    }

                    // Results that are none of numeric, time or string stay empty here and are
                    // dropped.
                    if (string.IsNullOrEmpty(possibleValue))
                        continue;

                    yield return possibleValue;
                }
            }
        }

        /// <summary>
        /// Yields the formatted distinct values the data source reports for the variable's
        /// property, skipping empty strings and values that fail to format. It yields nothing when
        /// the property is unknown.
        /// </summary>
        private IEnumerable<string> GetPossibleValues(ISupportDataBaseQuery datasource,
            QueryableType queryType)
        {
            var property = datasource.GetProperty(this.QueryRule.Variable, queryType);
            if (property != null)
            {
                var type = this.ChromeleonType;
                foreach (var value in datasource.GetPropertyValues(property, queryType, true))
                {
                    var possibleValue = string.Empty;
                    try
                    {
                        var stringValue = value.ToString();

                        // For the "seqfolder" property, folder paths inside the recycle bin are
                        // left out.
                        if (!string.IsNullOrEmpty(stringValue)
                            && (property.Identifier != "seqfolder"
                            || !IsRecycleBinPath(stringValue)))
                        {
                            possibleValue = type.Format(stringValue, this.DefaultFormatInfo);
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(possibleValue))
                        continue;

                    yield return possibleValue;
                }
            }
        }

        /// <summary>
        /// True when the path starts with RecycleBin.Name and its second '/'-separated segment
        /// parses as a Guid; a path with no '/' has only one part and returns false.
        /// </summary>
        private static bool IsRecycleBinPath(string path)
        {
            if (path.StartsWith(RecycleBin.Name))
            {
                var parts = path.Split('/');

                Guid guid;
                if (parts.Length >= 2 && Guid.TryParse(parts[1], out guid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the type from the rule's stored definition of the custom variable, or from the
        /// collection's current type when there is none. It asks the data source for the field's
        /// values under the matching value type id and yields each non-null value that formats to a
        /// non-empty string.
        /// </summary>
        private IEnumerable<string> GetPossibleValues(
            ISupportDataBaseQuery datasource,
            QueryableType queryType,
            ICustomFieldInfo customVariable)
        {
            IType type = null;

            var customField = this.QueryRule.GetCustomVariable(customVariable.ShortName);
            if (customField != null)
            {
                type = customField.TypeDefinition;
            }

            if (type == null)
            {
                type = this.ChromeleonType;
            }

            // Types other than numeric, string or DateTime keep the enum's default value.
            var valueTypeId = default(ValueTypeId);
                if (type is TypeNumeric)
                {
                    valueTypeId = ValueTypeId.TypeNumeric;
                }
                else if (type is TypeString)
                {
                    valueTypeId = ValueTypeId.TypeString;
                }
                else if (type is TypeDateTime)
                {
                    valueTypeId = ValueTypeId.DateTime;
                }

            foreach (var customValueInfo in datasource.GetCustomFieldValueInfos(queryType, customVariable.ShortName, valueTypeId))
            {
                if (customValueInfo.Value == null)
                    continue;

                var possibleValue = string.Empty;
                try
                {
                    possibleValue = type.Format(customValueInfo.Value.ToString(), this.DefaultFormatInfo);
                }
                catch
                {
                    continue;
                }

                if (string.IsNullOrEmpty(possibleValue))
                    continue;

                yield return possibleValue;
            }
        }

        /// <summary>
        /// Uses the report formula's declared return type when the report context knows the
        /// variable; otherwise the type follows the comparison operator.
        /// </summary>
        private IType GetResultVariableType(string variable)
        {
            IReportVariableDescription description;
            if (this.QueryRule.ReportContext == null
                || !this.QueryRule.ReportContext.TryGetFormulaVariableDescription(variable, out description))
            {
                return GetTypeFromComparison();
            }

            return ConvertFromReportValueType(description.ReturnType);
        }

        private IType GetSequenceVariableType(string variable)
        {
            return GetDataVariableType(variable, QueryableType.Sequence);
        }

        /// <summary>
        /// Priority: a during-previous comparison forces DateTime. A custom variable reuses the
        /// stored definition unless the variable is temporary, and otherwise maps its TypeId.
        /// Failing both, the rule type selects a sequence, injection or result lookup. A null
        /// result, including from rule types not listed, becomes a string type.
        /// </summary>
        private IType GetVariableType()
        {
            IType type = null;

            if (this.QueryRule != null)
            {
                if (this.QueryRule.Comparison == ComparisonOperator.DuringPrevious
                    || this.QueryRule.Comparison == ComparisonOperator.NotDuringPrevious)
                {
                    type = new TypeDateTime();
                }
                else
                {
                    var customField = this.QueryRule.CustomVariable;
                    if (customField != null)
                    {
                        var existingCustomField = this.QueryRule.IsTemporaryCustomVariable
                                                      ? null
                                                      : this.QueryRule.GetCustomVariable(customField.ShortName);

                        // if the variable already exist reuse its definition
                        if (existingCustomField != null)
                        {
                            // A stored numeric definition that shows a choice list is queried as a
                            // string instead of as numbers.
                            var numericType = existingCustomField.TypeDefinition as ITypeNumeric;
                            if (numericType != null && numericType.UserInterfaceHelper.UseChoiceList)
                            {
                                type = new TypeString();
                            }
                            else
                            {
                                type = existingCustomField.TypeDefinition;
                            }
                        }
                        else
                        {
                            type = ConvertFromCustomVariableType(customField.TypeId);
                        }
                    }
                    else
                    {
                        switch (this.QueryRule.RuleType)
                        {
                            case RuleType.Sequence:
                                type = GetSequenceVariableType(this.QueryRule.Variable);
                                break;
                            case RuleType.Injection:
                                type = GetInjectionVariableType(this.QueryRule.Variable);
                                break;
                            case RuleType.Result:
                            case RuleType.Component:
                                type = GetResultVariableType(this.QueryRule.Variable);
                                break;
                        }
                    }
                }
            }

            return type ?? new TypeString();
        }

        /// <summary>
        /// Returns the largest number of fractional digits among stored strings that parse as
        /// doubles. For example, "1.25", "3.5" and "7" give 2. When no string has a fraction, or
        /// none are stored, it returns QueryValue.MaximumTypeNumericDigits.
        /// </summary>
        private int GetDefaultNumericDigits()
        {
            int? maxDigits = null;

            if (this.m_DeserializedValues.Any())
            {
                // The invariant separator is ".", turned into a char array for Split.
                var decimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator.ToArray();

                double value;
                string[] tmpValues;
                foreach (var valueString in this.m_DeserializedValues)
                {
                    if (double.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    {
                        tmpValues = valueString.Split(decimalSeparator, StringSplitOptions.RemoveEmptyEntries);
                        if (tmpValues.Length > 1)
                        {
                            // The digits are the length of the text after the last separator, so
                            // "1.5E3" counts 3.
                            maxDigits = Math.Max(tmpValues.Last().Length, maxDigits ?? 0);
                        }
                    }
                }
            }

            return maxDigits ?? QueryValue.MaximumTypeNumericDigits;
        }

        /// <summary>
        /// Unlike GetTypeFromComparison, this also treats Empty and NotEmpty as string comparisons.
        /// </summary>
        private static bool IsStringTypeComparison(ComparisonOperator comparisonOperator)
        {
            return comparisonOperator == ComparisonOperator.Like
                   || comparisonOperator == ComparisonOperator.NotLike
                   || comparisonOperator == ComparisonOperator.Contains
                   || comparisonOperator == ComparisonOperator.NotContain
                   || comparisonOperator == ComparisonOperator.StartsWith
                   || comparisonOperator == ComparisonOperator.NotStartWith
                   || comparisonOperator == ComparisonOperator.EndsWith
                   || comparisonOperator == ComparisonOperator.NotEndWith
                   || comparisonOperator == ComparisonOperator.Empty
                   || comparisonOperator == ComparisonOperator.NotEmpty;
        }

        /// <summary>
        /// Builds a numeric type with no range, zero digits and no unit, whose two discrete values
        /// 0 and 1 are named "False" and "True"; IsTypeBoolean recognises exactly this shape.
        /// </summary>
        private static TypeNumeric CreateTypeBoolean()
        {
            var discreteValues = new DiscreteValueCollection<double>
                {
                    new DiscreteValue<double>(0, false.ToString(CultureInfo.InvariantCulture)),
                    new DiscreteValue<double>(1, true.ToString(CultureInfo.InvariantCulture))
                };

            return new TypeNumeric(null, 0, 0, string.Empty, discreteValues);
        }

        #region ISerializable Members

        /// <summary>
        /// The branch depends on Comparison, so the rule's operator must already be set before
        /// reading. Missing interval or identifier entries leave the current settings unchanged.
        /// Value items are only collected as strings here; EnsureValueIntegrity turns them into
        /// typed values later.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            if (this.Comparison == ComparisonOperator.DuringPrevious
                || this.Comparison == ComparisonOperator.NotDuringPrevious)
            {
                int interval;
                if (source.ReadInteger(m_DuringPreviousIntervalName, out interval))
                {
                    this.DuringPreviousInterval = interval;
                }

                var enumAdapter = new EnumSerializationAdapter<DuringPreviousIdentifier>();
                if (source.ReadObject(m_DuringPreviousName, enumAdapter, ref enumAdapter))
                {
                    this.DuringPrevious = enumAdapter.Value;
                }
            }
            else
            {
                m_DeserializedValues.Clear();

                // Every sub-source named ValueItem is read in order, and its unnamed string entry
                // becomes one stored value.
                var subSources = source.SubSources.Where(subSource => subSource.Name == m_ValueItemName);

                string tmpValue;
                foreach (var subSource in subSources)
                {
                    if (subSource.ReadString(string.Empty, out tmpValue))
                    {
                        m_DeserializedValues.Add(tmpValue);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ReadFrom: during-previous comparisons write the interval and identifier, and all
        /// other comparisons write one ValueItem sub-target per value.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            if (this.Comparison == ComparisonOperator.DuringPrevious
                || this.Comparison == ComparisonOperator.NotDuringPrevious)
            {
                target.WriteInteger(m_DuringPreviousIntervalName, this.DuringPreviousInterval);
                target.WriteObject(m_DuringPreviousName, new EnumSerializationAdapter<DuringPreviousIdentifier>(this.DuringPrevious));
            }
            else
            {
                foreach (var item in this.ValueList)
                {
                    var subTarget = target.AddSubTarget(m_ValueItemName);
                    // Written with the invariant format so reading back parses the same way on any
                    // machine culture.
                    subTarget.WriteString(string.Empty, item.ToString(FormatInfo.InvariantCultureFormat));
                }
            }
        }

        #endregion

        #region ICmExtensibleDataObject Members

        /// <summary>
        /// Holds data kept through serialization by the ICmExtensibleDataObject contract.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        /// <summary>
        /// Writes every value under a display name built from a resource format with a 1-based
        /// index, so the first value gets index 1. Values that can format themselves are written as
        /// objects, all others as their ToString text. Unlike WriteTo, this does not branch on the
        /// comparison.
        /// </summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            for (var i = 0; i < this.ValueList.Count; i++)
            {
                var name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ValueDisplayFormat, i + 1);
                var formatted = this.ValueList[i] as ICmFormattedSerializable;
                if (formatted != null)
                {
                    target.WriteObject(name, formatted);
                }
                else
                {
                    target.WriteProperty(name, this.ValueList[i].ToString());
                }
            }
        }
    }
}
