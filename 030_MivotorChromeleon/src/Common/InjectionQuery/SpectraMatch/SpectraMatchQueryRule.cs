/*
 * Models one spectra-match query rule: a variable name, a comparison operator, a value collection
 * created on first use and a collection of child rules, which together render as a report formula
 * string. Setting Variable or Comparison raises a change notification and then resets the value
 * collection, because that collection builds its values from this rule's variable type and reads
 * this rule's comparison. ToFormula calls GetFormattedRule, which picks a text pattern for the
 * comparison, fills it through GetFormattedVariable and GetFormattedValue, and wraps it in
 * parentheses; child rules are then appended with the children's logical operator. Values are
 * serialized by WriteTo and ReadFrom rather than as a data member, and possible values come from
 * the parent data model's provider or the parent itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  [Mivotor.Common.Serialization.CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
  public class SpectraMatchQueryRule : QueryRuleBase, ISupportFormula, Mivotor.Common.Serialization.ICmSerializable, Mivotor.Common.Serialization.ICmExtensibleDataObject, IQueryValueProvider
  {
    public const string PropertyChildren = "Children";
    [Mivotor.Common.Serialization.CmDataMemberAttribute(MemberName = "Variable")]
    private string m_Variable;
    /// <summary>
    /// The comparison is held in an enum serialization adapter so it can be stored as the
    /// "Comparison" member; a new rule starts at ComparisonOperator.None.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMemberAttribute(MemberName = "Comparison")]
    private readonly Mivotor.Common.Serialization.EnumSerializationAdapter<ComparisonOperator> m_Comparison = new Mivotor.Common.Serialization.EnumSerializationAdapter<ComparisonOperator>(ComparisonOperator.None);
    /// <summary>
    /// Carries no data member attribute: the values are written and read only through WriteTo and
    /// ReadFrom under PropertyNameValues.
    /// </summary>
    private SpectraMatchQueryValueCollection m_Values;
    [Mivotor.Common.Serialization.CmDataMemberAttribute(MemberName = "Children")]
    private SpectraMatchQueryRuleCollection m_Children;
    /// <summary>
    /// Per-variable overrides of the supported comparisons, built once on first use by
    /// VariableComparisons under the s_Sync lock.
    /// </summary>
    private static Dictionary<string, IEnumerable<ComparisonOperator>> s_VariableComparisons;
    private static object s_Sync = new object();

    public override RuleType RuleType
    {
      get
      {
        return RuleType.SpectraMatch;
      }
      // The rule type is fixed: assigning SpectraMatch is a no-op and any other value throws
      // InvalidOperationException.
      set
      {
        if (value != RuleType.SpectraMatch)
          throw new InvalidOperationException("RuleType cannot be changed");
      }
    }

    public override string Variable
    {
      get
      {
        return this.m_Variable;
      }
      set
      {
        // Assigning the current name (including null over null) returns early, so no notification
        // is raised and existing values are kept.
        if (string.Equals(value, this.m_Variable))
          return;
        this.m_Variable = value;
        this.RaisePropertyChanged(PropertyNameVariable);
        // The reset follows the notification, so listeners see the new variable before the values
        // are cleared.
        this.Values.Reset();
      }
    }

    public override ComparisonOperator Comparison
    {
      get
      {
        return this.m_Comparison.Value;
      }
      set
      {
        if (value == this.m_Comparison.Value)
          return;
        this.m_Comparison.Value = value;
        this.RaisePropertyChanged(PropertyNameComparison);
        this.Values.Reset();
      }
    }

    public override IQueryValueCollection Values
    {
      get
      {
        // Created on first access and bound to this rule, so Values never returns null.
        if (this.m_Values == null)
          this.m_Values = new SpectraMatchQueryValueCollection(this);
        return this.m_Values;
      }
    }

    public override IQueryRuleCollection ChildrenCollection
    {
      get
      {
        return this.Children;
      }
    }

    public SpectraMatchQueryRuleCollection Children
    {
      get
      {
        // Created on first access with this rule as parent, so nested rules can reach this rule
        // through their parent chain.
        if (this.m_Children == null)
          this.m_Children = new SpectraMatchQueryRuleCollection(this);
        return this.m_Children;
      }
    }

    public override IEnumerable<ComparisonOperator> SupportedComparisons
    {
      get
      {
        IEnumerable<ComparisonOperator> comparisonOperators;
        // A per-variable entry wins over the type-based default; for example
        // "RelativeMaximumDeviation" offers only Less and LessEqual even though it is numeric.
        // Variable must be non-null here, because Dictionary.TryGetValue throws
        // ArgumentNullException on a null key.
        if (!SpectraMatchQueryRule.VariableComparisons.TryGetValue(this.Variable, out comparisonOperators))
        {
          switch (this.ValueType)
          {
            case Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch.ValueType.Numeric:
              comparisonOperators = QueryRuleBase.NumericComparisons;
              break;
            case Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch.ValueType.DateTime:
              comparisonOperators = QueryRuleBase.TimeComparisons;
              break;
            default:
              // String variables get the string comparisons with Like and NotLike filtered out.
              comparisonOperators = QueryRuleBase.StringComparisons.Where<ComparisonOperator>(item =>
              {
                if (item != ComparisonOperator.Like)
                  return item != ComparisonOperator.NotLike;
                else
                  return false;
              });
              break;
          }
        }
        return comparisonOperators;
      }
    }

    public override IEnumerable<DisplayVariable> VariableDisplayList
    {
      get
      {
        // Lists every available variable, sorted by display name, as its display form.
        return Enumerable.Select<SpectraMatchQueryVariable, DisplayVariable>(Enumerable.OrderBy<SpectraMatchQueryVariable, string>((IEnumerable<SpectraMatchQueryVariable>) SpectraMatchQueryVariable.AvailableVariables.Values, (Func<SpectraMatchQueryVariable, string>) (item => item.DisplayName)), (Func<SpectraMatchQueryVariable, DisplayVariable>) (item => item.DisplayVariable));
      }
    }

    public override bool AllowFormulaValues
    {
      get
      {
        // A rule without a parent never allows formula values; otherwise the parent decides.
        if (this.Parent == null)
          return false;
        else
          return this.Parent.AllowFormulaValues;
      }
    }

    public Mivotor.Common.Serialization.CmExtensionDataObject ExtensionData { get; set; }

    internal Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch.ValueType ValueType
    {
      get
      {
        SpectraMatchQueryVariable matchQueryVariable;
        // A variable not in AvailableVariables is treated as a string, which selects string
        // comparisons and TypeString values.
        if (SpectraMatchQueryVariable.AvailableVariables.TryGetValue(this.Variable, out matchQueryVariable))
          return matchQueryVariable.ValueType;
        else
          return Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch.ValueType.String;
      }
    }

    private static IDictionary<string, IEnumerable<ComparisonOperator>> VariableComparisons
    {
      get
      {
        // The lock guarantees that concurrent first callers build the dictionary only once and
        // that no caller sees it half filled.
        lock (SpectraMatchQueryRule.s_Sync)
        {
          if (SpectraMatchQueryRule.s_VariableComparisons == null)
          {
            SpectraMatchQueryRule.s_VariableComparisons = new Dictionary<string, IEnumerable<ComparisonOperator>>();
            SpectraMatchQueryRule.s_VariableComparisons.Add("RelativeMaximumDeviation", new ComparisonOperator[2]
            {
              ComparisonOperator.Less,
              ComparisonOperator.LessEqual
            });
          }
          return SpectraMatchQueryRule.s_VariableComparisons;
        }
      }
    }

    /// <summary>
    /// Both assignments go through the property setters, so each raises a change notification and
    /// resets Values, which also creates the value collection.
    /// </summary>
    public SpectraMatchQueryRule(string variable, ComparisonOperator comparison)
    {
      this.Variable = variable;
      this.Comparison = comparison;
    }

    public SpectraMatchQueryRule()
    {
    }

    internal SpectraMatchQueryRule(IQueryParent parent)
      : base(parent)
    {
    }

    /// <summary>
    /// Children and values are mixed in only if they already exist, so hashing never triggers their
    /// lazy creation.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = base.GetHashCode();
      if (this.m_Children != null)
        hashCode ^= this.m_Children.GetHashCode();
      if (this.m_Values != null)
        hashCode ^= this.m_Values.GetHashCode();
      return hashCode;
    }

    /// <summary>
    /// Named by the KnownTypes setting of the class attribute, so the serializer can resolve the
    /// Children member type.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      return new Type[1]
      {
        typeof (SpectraMatchQueryRuleCollection)
      };
    }

    private string GetFormattedVariable(IReportObject context)
    {
      SpectraMatchQueryVariable matchQueryVariable;
      // Unknown variables cannot be rendered and throw NotSupportedException carrying the variable
      // name.
      if (!SpectraMatchQueryVariable.AvailableVariables.TryGetValue(this.Variable, out matchQueryVariable))
        throw new NotSupportedException(this.Variable);
      // Without a report context the raw report variable text is returned; with one, it is run
      // through the format formula interpreter first.
      if (context == null)
        return matchQueryVariable.ReportVariable;
      else
        return FormatFormulaInterpreter.InterpretFormula(matchQueryVariable.ReportVariable, context, FormatFormulaOptions.None);
    }

    private static string GetFormattedValue(QueryValue value, bool cultureInvariant, IReportObject context)
    {
      // Formula values are returned verbatim unless a context is given and the formula is a
      // pre-evaluation formula; only then is it evaluated and the result placed in the formula.
      if (!string.IsNullOrEmpty(value.InvariantFormulaValue))
      {
        if (context == null || !ReportFormulaExtensions.IsPreEvaluationFormula(value.InvariantFormulaValue))
          return value.InvariantFormulaValue;
        string s = FormatFormulaInterpreter.InterpretFormula(value.InvariantFormulaValue, context, FormatFormulaOptions.None);
        // An evaluated result is quoted for string values. For numeric values it stays bare only
        // if it parses as a number in the current culture, so a result such as abc becomes a
        // quoted literal instead of breaking the formula.
        if (value.StringValue != null)
          return StringHelper.Quote(s);
        if (value.NumericValue != null)
        {
          double result;
          if (double.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out result))
            return s;
          else
            return StringHelper.Quote(s);
        }
        else
          return s;
      }
      else
      {
        bool isDiscrete = false;
        INumericValue numericValue = value.NumericValue;
        if (numericValue != null)
        {
          // The default format info is cloned so that setting CultureInvariant does not change the
          // shared instance.
          FormatInfo formatInfo = FormatInfo.From(numericValue.DefaultFormatInfo).Clone() as FormatInfo;
          formatInfo.CultureInvariant = cultureInvariant;
          ITypeNumeric chromeleonType = numericValue.ChromeleonType as ITypeNumeric;
          // A numeric value equal to one of its type's discrete values is emitted as a quoted
          // string rather than as a bare number.
          if (chromeleonType != null && numericValue.Value.HasValue && chromeleonType.DiscreteValues.Find(numericValue.Value.Value) != null)
            isDiscrete = true;
          if (isDiscrete)
            return StringHelper.Quote(numericValue.ToString(formatInfo));
          else
            return numericValue.ToString(formatInfo);
        }
        IDateTimeValue dateTimeValue = value.DateTimeValue;
        if (dateTimeValue != null && dateTimeValue.Value.HasValue)
        {
          CultureInfo cultureInfo = cultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
          DateTime dateTime = dateTimeValue.Value.Value;
          // Dates become time(year, month, day, hour, minute, second), with the parts separated by
          // the chosen culture's list separator.
          return string.Format("time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6})", (object) cultureInfo.TextInfo.ListSeparator, (object) dateTime.Year, (object) dateTime.Month, (object) dateTime.Day, (object) dateTime.Hour, (object) dateTime.Minute, (object) dateTime.Second);
        }
        else
        {
          IStringValue stringValue = value.StringValue;
          // A string value whose text is null becomes a quoted empty string; a value with no
          // numeric, date or string part yields an empty string.
          if (stringValue != null)
            return StringHelper.Quote(stringValue.Value ?? string.Empty);
          else
            return string.Empty;
        }
      }
    }

    private string GetFormattedRule(bool cultureInvariant, IReportObject context)
    {
      CultureInfo cultureInfo = cultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
      int valuePosition = 1;
      StringBuilder stringBuilder = new StringBuilder();
      // Between, NotBetween, DuringPrevious and NotDuringPrevious read Values[0] and Values[1],
      // and the single-value comparisons read Values[0]. A comparison without a case here, such as
      // None, leaves the builder empty and yields "()".
      switch (this.Comparison)
      {
        case ComparisonOperator.Any:
          valuePosition = 1;
          foreach (QueryValue queryValue in (IEnumerable<QueryValue>) this.Values)
          {
            stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} = {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(queryValue, cultureInvariant, context));
            // The separator goes after every value but the last; with values 1 and 2 for variable
            // V, Any renders "(V = 1 | V = 2)".
            if (valuePosition < Enumerable.Count<QueryValue>(this.Values))
              stringBuilder.Append(" | ");
            ++valuePosition;
          }
          break;
        case ComparisonOperator.Between:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} is between {1} and {2}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[1], cultureInvariant, context));
          break;
        case ComparisonOperator.Contains:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} contains {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.NotBetween:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} is not between {1} and {2}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[1], cultureInvariant, context));
          break;
        case ComparisonOperator.NotContain:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} does not contain {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.DuringPrevious:
          // Both values must hold DateTime real values; the first is the range start and the
          // second the range end, and the range is inclusive at both ends.
          DateTime dateTime1 = (DateTime) this.Values[0].RealValue;
          DateTime dateTime2 = (DateTime) this.Values[1].RealValue;
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{7} >= time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}) & {7} <= time({8}{0}{9}{0}{10}{0}{11}{0}{12}{0}{13})", (object) cultureInfo.TextInfo.ListSeparator, (object) dateTime1.Year, (object) dateTime1.Month, (object) dateTime1.Day, (object) dateTime1.Hour, (object) dateTime1.Minute, (object) dateTime1.Second, (object) this.GetFormattedVariable(context), (object) dateTime2.Year, (object) dateTime2.Month, (object) dateTime2.Day, (object) dateTime2.Hour, (object) dateTime2.Minute, (object) dateTime2.Second);
          break;
        case ComparisonOperator.NotDuringPrevious:
          DateTime dateTime3 = (DateTime) this.Values[0].RealValue;
          DateTime dateTime4 = (DateTime) this.Values[1].RealValue;
          // The negated range is the disjunction of before the start or after the end, so the
          // boundary instants themselves count as inside.
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{7} < time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}) | {7} > time({8}{0}{9}{0}{10}{0}{11}{0}{12}{0}{13})", (object) cultureInfo.TextInfo.ListSeparator, (object) dateTime3.Year, (object) dateTime3.Month, (object) dateTime3.Day, (object) dateTime3.Hour, (object) dateTime3.Minute, (object) dateTime3.Second, (object) this.GetFormattedVariable(context), (object) dateTime4.Year, (object) dateTime4.Month, (object) dateTime4.Day, (object) dateTime4.Hour, (object) dateTime4.Minute, (object) dateTime4.Second);
          break;
        case ComparisonOperator.Empty:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} = \"\"", (object) this.GetFormattedVariable(context));
          break;
        case ComparisonOperator.Equal:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} = {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.Greater:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} > {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.GreaterEqual:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} >= {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.Less:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} < {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.LessEqual:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} <= {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.NotEqual:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} <> {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context));
          break;
        case ComparisonOperator.NotAny:
          valuePosition = 1;
          // NotAny joins one inequality per value with " & ", so a match must differ from every
          // listed value.
          foreach (QueryValue queryValue in (IEnumerable<QueryValue>) this.Values)
          {
            stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} <> {1}", (object) this.GetFormattedVariable(context), (object) SpectraMatchQueryRule.GetFormattedValue(queryValue, cultureInvariant, context));
            if (valuePosition < Enumerable.Count<QueryValue>(this.Values))
              stringBuilder.Append(" & ");
            ++valuePosition;
          }
          break;
        case ComparisonOperator.NotEmpty:
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} <> \"\"", (object) this.GetFormattedVariable(context));
          break;
        case ComparisonOperator.EndsWith:
          string endsWithValue = SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context);
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} ends with {1}", (object) this.GetFormattedVariable(context), (object) endsWithValue);
          break;
        case ComparisonOperator.NotEndWith:
          string notEndWithValue = SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context);
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} does not end with {1}", (object) this.GetFormattedVariable(context), (object) notEndWithValue);
          break;
        case ComparisonOperator.StartsWith:
          string startsWithValue = SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context);
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} starts with {1}", (object) this.GetFormattedVariable(context), (object) startsWithValue);
          break;
        case ComparisonOperator.NotStartWith:
          string notStartWithValue = SpectraMatchQueryRule.GetFormattedValue(this.Values[0], cultureInvariant, context);
          stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} does not start with {1}", (object) this.GetFormattedVariable(context), (object) notStartWithValue);
          break;
      }
      // The whole rule is always wrapped in parentheses so it can be combined with other rules
      // without precedence issues.
      return string.Format("({0})", stringBuilder.ToString());
    }

    public string ToFormula(bool cultureInvariant, IReportObject context)
    {
      CultureInfo cultureInfo = cultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append(this.GetFormattedRule(cultureInvariant, context));
      ISupportFormula supportFormula = this.ChildrenCollection as ISupportFormula;
      // Children are only appended when there is at least one and the collection can render a
      // formula; otherwise the result is just this rule.
      if (this.ChildrenCollection.Count > 0 && supportFormula != null)
      {
        stringBuilder.Insert(0, "(");
        // With own rule "(A < 1)", child formula "(B > 2)" and operator text op, the result is
        // "((A < 1) op (B > 2))".
        stringBuilder.AppendFormat((IFormatProvider) cultureInfo, " {0} {1})", (object) ReportFormulaExtensions.GetFormulaOperator(this.ChildrenCollection.LogicalOperator), (object) supportFormula.ToFormula(cultureInvariant, context));
      }
      return stringBuilder.ToString();
    }

    public void ReadFrom(Mivotor.Common.Serialization.ICmSerializationSource source)
    {
      // Loaded children may not point back to this rule, so the parent link is restored before
      // anything relies on it.
      if (this.Children.Parent != this)
        this.Children.Parent = this;
      // Values are read into a fresh collection bound to this rule, because the collection's
      // ReadFrom consults the rule's comparison to choose its format.
      SpectraMatchQueryValueCollection initializer = new SpectraMatchQueryValueCollection(this);
      this.m_Values = source.ReadObject<SpectraMatchQueryValueCollection>(PropertyNameValues, initializer, false);
    }

    public void WriteTo(Mivotor.Common.Serialization.ICmSerializationTarget target)
    {
      // Nothing is written when there are no values, so an empty rule stores no PropertyNameValues
      // entry.
      if (!this.Values.HasValues)
        return;
      target.WriteObject(PropertyNameValues, this.Values);
    }

    public IEnumerable<string> GetPossibleValues(string variable)
    {
      // The data model's value provider takes precedence; otherwise the parent is asked if it
      // provides values, and without either the result is empty.
      SpectraMatchQueryDataModel matchQueryDataModel = this.Parent as SpectraMatchQueryDataModel;
      if (matchQueryDataModel != null && matchQueryDataModel.ValueProvider != null)
        return matchQueryDataModel.ValueProvider.GetPossibleValues(variable);
      IQueryValueProvider queryValueProvider = this.Parent as IQueryValueProvider;
      if (queryValueProvider != null)
        return queryValueProvider.GetPossibleValues(variable);
      else
        return Enumerable.Empty<string>();
    }
  }
}
