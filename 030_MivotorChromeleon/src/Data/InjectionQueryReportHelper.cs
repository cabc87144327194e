/*
 * Turns one injection query rule, or a formula text with a comparison and its values, into a
 * report-formula expression in parentheses, built once in the constructor and read through
 * ReportExpression. The rule constructors pick the variable text by rule type, GetFormattedRule
 * writes the comparison around it, and GetFormattedValue renders each value as formula text,
 * number, discrete text, a time(...) call or a quoted string. The culture flag picks invariant or
 * current culture for formatting and for the separator inside time(...) calls. The optional report
 * context lets pre-evaluation formulas be turned into literal values.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Data;

    internal class InjectionQueryReportHelper
    {
        /// <summary>
        /// When null, formula values are written as their formula text and are never interpreted.
        /// </summary>
        private readonly IReportObject m_Context;
        private readonly bool m_CultureInvariant;
        private string m_ReportExpression = string.Empty;
        private readonly IInjectionQueryRule m_QueryRule;

        public InjectionQueryReportHelper(IInjectionQueryRule rule)
            : this(rule, false, null)
        {
        }

        public InjectionQueryReportHelper(IInjectionQueryRule rule, IReportObject context)
            : this(rule, false, context)
        {
        }

        /// <summary>
        /// Set only by the constructors, so it never changes after construction.
        /// </summary>
        public string ReportExpression { get; private set; }

        /// <summary>
        /// The other rule constructors chain here, passing false for the culture flag unless given
        /// and null for the context unless given.
        /// </summary>
        public InjectionQueryReportHelper(IInjectionQueryRule rule, bool cultureInvariant, IReportObject context)
        {
            m_Context = context;
            m_QueryRule = rule;
            m_CultureInvariant = cultureInvariant;

            FormatRule(rule);
        }

        public InjectionQueryReportHelper(IInjectionQueryRule rule, bool cultureInvariant)
            : this(rule, cultureInvariant, null)
        {
        }

        /// <summary>
        /// Always uses invariant culture. The Variable gets no rule, so IsInjectionVariable is
        /// false and discrete values are written as plain numbers, never as locked-status text.
        /// </summary>
        public InjectionQueryReportHelper(string cm6Formula, ComparisonOperator comparison, InjectionQueryValueCollection values, IReportObject context)
        {
            m_Context = context;
            m_CultureInvariant = true;

            ReportExpression = GetFormattedRule(new Variable(cm6Formula, null), comparison, values);
        }

        public InjectionQueryReportHelper(string cm6Formula, ComparisonOperator comparison, InjectionQueryValueCollection values)
            : this(cm6Formula, comparison, values, null)
        {
        }

        private void FormatRule(IInjectionQueryRule rule)
        {
            Variable variable;

            // Injection and Sequence rules are mapped to report-formula text; any other rule type
            // uses its Variable string unchanged.
            if (rule.RuleType == RuleType.Injection)
            {
                variable = new Variable (InjectionSqlReportMapper.ToInjectionReportFormula(rule), rule);
            }
            else if (rule.RuleType == RuleType.Sequence)
            {
                variable = new Variable(InjectionSqlReportMapper.ToSequenceReportVariable(rule), rule);
            }
            else
            {
                variable = new Variable(rule.Variable, rule);
            }

            ReportExpression = GetFormattedRule(variable, rule.Comparison, rule.Values);
        }

        /// <summary>
        /// The result is always wrapped in parentheses, for example Equal with variable X and value
        /// 5 gives "(X = 5)". A comparison with no case gives "()". Cases that index values[0] or
        /// values[1] need that many values in the collection.
        /// </summary>
        private string GetFormattedRule(Variable variable, ComparisonOperator comparison, IQueryValueCollection values)
        {
            CultureInfo cultureInfo = m_CultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            int i = 1;
            StringBuilder rule = new StringBuilder();

            switch (comparison)
            {
                // Each value becomes its own equality, joined with " | ". Values 1 and 2 give "X =
                // 1 | X = 2", and an empty collection gives "()". The counter i stops the
                // separator after the last value.
                case ComparisonOperator.Any:
                    i = 1;
                    foreach (var val in values)
                    {
                        rule.AppendFormat(cultureInfo, "{0} = {1}",
                            variable,
                            GetFormattedValue(variable, val));
                        if (i < values.Count())
                        {
                            rule.Append(" | ");
                        }
                        i++;
                    }
                    break;

                case ComparisonOperator.Between:
                    rule.AppendFormat(cultureInfo, "{0} is between {1} and {2}",
                        variable,
                        GetFormattedValue(variable, values[0]),
                        GetFormattedValue(variable, values[1]));
                    break;

                case ComparisonOperator.NotBetween:
                    rule.AppendFormat(cultureInfo, "{0} is not between {1} and {2}",
                        variable,
                        GetFormattedValue(variable, values[0]),
                        GetFormattedValue(variable, values[1]));
                    break;

                case ComparisonOperator.Contains:
                    rule.AppendFormat(cultureInfo, "{0} contains {1}",
                        variable,
                        GetFormattedValue(variable, values[0]));
                    break;

                case ComparisonOperator.NotContain:
                    rule.AppendFormat(cultureInfo, "{0} does not contain {1}",
                        variable,
                        GetFormattedValue(variable, values[0]));
                    break;

                // Both values must hold DateTime in RealValue, or the cast throws. Placeholder {0}
                // is the culture's list separator and {7} the variable, so the result is "X >=
                // time(...) & X <= time(...)", with the two bounds included.
                case ComparisonOperator.DuringPrevious:
                    DateTime date1 = (DateTime)values[0].RealValue;
                    DateTime date2 = (DateTime)values[1].RealValue;
                    rule.AppendFormat(
                        cultureInfo, "{7} >= time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}) & {7} <= time({8}{0}{9}{0}{10}{0}{11}{0}{12}{0}{13})",
                        cultureInfo.TextInfo.ListSeparator, date1.Year, date1.Month, date1.Day, date1.Hour, date1.Minute, date1.Second, variable,
                        date2.Year, date2.Month, date2.Day, date2.Hour, date2.Minute, date2.Second);
                    break;

                // The inverse of DuringPrevious: strict comparisons joined with " | ", so a time
                // equal to either bound does not match.
                case ComparisonOperator.NotDuringPrevious:
                    DateTime date3 = (DateTime)values[0].RealValue;
                    DateTime date4 = (DateTime)values[1].RealValue;
                    rule.AppendFormat(
                        cultureInfo, "{7} < time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}) | {7} > time({8}{0}{9}{0}{10}{0}{11}{0}{12}{0}{13})",
                        cultureInfo.TextInfo.ListSeparator, date3.Year, date3.Month, date3.Day, date3.Hour, date3.Minute, date3.Second, variable,
                        date4.Year, date4.Month, date4.Day, date4.Hour, date4.Minute, date4.Second);
                    break;

                // Emptiness is tested against a literal empty string, so this needs no values.
                case ComparisonOperator.Empty:
                    rule.AppendFormat(cultureInfo, "{0} = \"\"", variable);
                    break;

                case ComparisonOperator.Equal:
                    rule.AppendFormat(cultureInfo, "{0} = {1}",
                            variable,
                            GetFormattedValue(variable, values[0]));
                    break;

                case ComparisonOperator.NotEqual:
                    rule.AppendFormat(cultureInfo, "{0} <> {1}",
                            variable,
                            GetFormattedValue(variable, values[0]));
                    break;

                case ComparisonOperator.Greater:
                    rule.AppendFormat(cultureInfo, "{0} > {1}",
                            variable,
                            GetFormattedValue(variable, values[0]));
                    break;

                case ComparisonOperator.GreaterEqual:
                    rule.AppendFormat(cultureInfo, "{0} >= {1}",
                            variable,
                            GetFormattedValue(variable, values[0]));
                    break;

                case ComparisonOperator.Less:
                    rule.AppendFormat(cultureInfo, "{0} < {1}",
                            variable,
                            GetFormattedValue(variable, values[0]));
                    break;

                case ComparisonOperator.LessEqual:
                    rule.AppendFormat(cultureInfo, "{0} <= {1}",
                            variable,
                            GetFormattedValue(variable, values[0]));
                    break;
                // Written with the same "<>" text as NotEqual.
                case ComparisonOperator.NotLike:
                    rule.AppendFormat(cultureInfo, "{0} <> {1}",
                                        variable,
                                  GetFormattedValue(variable, values[0]));
                    break;

                // Each value gets its own inequality, joined with " & ", so the variable must
                // differ from every value.
                case ComparisonOperator.NotAny:
                    i = 1;
                    foreach (var val in values)
                    {
                        rule.AppendFormat(cultureInfo, "{0} <> {1}",
                            variable,
                            GetFormattedValue(variable, val));
                        if (i < (values.Count()))
                        {
                            rule.Append(" & ");
                        }
                        i++;
                    }
                    break;

                case ComparisonOperator.NotEmpty:
                    rule.AppendFormat(cultureInfo, "{0} <> \"\"", variable);
                    break;

                // The text operators use the first value only and keep the word form (ends with,
                // starts with, and their negations) in the expression.
                case ComparisonOperator.EndsWith:
                    string endswithformat = GetFormattedValue(variable, values[0]);
                    rule.AppendFormat(cultureInfo, "{0} ends with {1}", variable, endswithformat);
                    break;
                case ComparisonOperator.NotEndWith:
                    string notendswithformat = GetFormattedValue(variable, values[0]);
                    rule.AppendFormat(cultureInfo, "{0} does not end with {1}", variable, notendswithformat);
                    break;
                case ComparisonOperator.StartsWith:
                    string startswith = GetFormattedValue(variable, values[0]);
                    rule.AppendFormat(cultureInfo, "{0} starts with {1}", variable, startswith);
                    break;
                case ComparisonOperator.NotStartWith:
                    string notstartswith = GetFormattedValue(variable, values[0]);
                    rule.AppendFormat(cultureInfo, "{0} does not start with {1}", variable, notstartswith);
                    break;
            }

            return string.Format("({0})", rule.ToString());
        }

        /// <summary>
        /// Checks value kinds in a fixed order: formula text, then numeric, DateTime,
        /// DateTimeOffset with a known zone, and string. The first kind present wins, and a value
        /// with none of them gives an empty string.
        /// </summary>
        private String GetFormattedValue(Variable variable, QueryValue value)
        {
            // If the value has a formula use it....
            if (!string.IsNullOrEmpty(value.InvariantFormulaValue))
            {
                // With no context, or with a formula that is not pre-evaluation, the formula text
                // is returned as is.
                if (m_Context == null || !value.InvariantFormulaValue.IsPreEvaluationFormula())
                {
                    return value.InvariantFormulaValue;
                }

                // The interpreted text is quoted for string values. For numeric values it stays
                // unquoted only if it parses as a number in the current culture (not the chosen
                // one); otherwise it is quoted so the expression still reads as a literal.
                string s = FormatFormulaInterpreter.InterpretFormula(value.InvariantFormulaValue, m_Context);
                if (value.StringValue != null)
                {
                    return s.Quote();
                }
                if (value.NumericValue != null)
                {
                    double dvalue;
                    if (double.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out dvalue))
                    {
                        return s;
                    }
                    // Cannot parse the numeric value....
                    return s.Quote();
                }
                return s;
            }

            // use the real value....
            bool IsDiscrete = false;
            var numeric = value.NumericValue;
            if (numeric != null)
            {
                // The culture setting is applied to the object returned by Clone, not to the one
                // returned by FormatInfo.From.
                var formatInfo = FormatInfo.From(numeric.DefaultFormatInfo).Clone() as FormatInfo;
                formatInfo.CultureInvariant = m_CultureInvariant;

                var numType = numeric.ChromeleonType as ITypeNumeric;
                // A value counts as discrete only when its numeric type lists that exact value
                // among its discrete values.
                if (numType != null && numeric.Value != null && (numType.DiscreteValues.Find(numeric.Value.Value) != null))
                {
                    IsDiscrete = true;
                }
                    if (IsDiscrete)
                    {
                        return FormatDiscreteValue(variable, numeric, formatInfo);
                    }
                return numeric.ToString(formatInfo);
            }

            DateTime dateTime;
            if (TryGetDateTime(value, out dateTime))
            {
                // Written as time(year, month, day, hour, minute, second), with the chosen
                // culture's list separator between the parts.
                return string.Format("time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6})", CultureInfo.TextInfo.ListSeparator,
                                     dateTime.Year, dateTime.Month, dateTime.Day,
                                     dateTime.Hour, dateTime.Minute, dateTime.Second);
            }
            DateTimeOffset dateTimeOffset;
            if (TryGetDateTimeOffset(value, out dateTimeOffset))
            {
                // Adds the offset in hours as a seventh part, formatted in the chosen culture; a
                // +05:30 offset under invariant culture gives 5.5.
                return string.Format(CultureInfo, "time({1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7})", CultureInfo.TextInfo.ListSeparator,
                                     dateTimeOffset.Year, dateTimeOffset.Month, dateTimeOffset.Day,
                                     dateTimeOffset.Hour, dateTimeOffset.Minute, dateTimeOffset.Second,
                                     dateTimeOffset.Offset.TotalHours);
            }

            var stringValue = value.StringValue;
            if (stringValue != null)
            {
                // A string value holding null becomes a quoted empty string.
                return (stringValue.Value ?? string.Empty).Quote();
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the injection variable "injlocked" gets its number turned into locked-status text,
        /// with a null value read as 0. Every other case, or a null from that conversion, falls
        /// back to the formatted number. The result is always quoted.
        /// </summary>
        private static string FormatDiscreteValue(Variable variable, INumericValue numericValue, FormatInfo formatInfo)
        {
            string discreteValue = null;

            if (variable.IsInjectionVariable("injlocked"))
            {
                discreteValue = InjectionReportObject.ConvertInjectionLockedStatusToText((InjectionLockedStatus)(int)(numericValue.Value ?? 0d));
            }

            if (discreteValue == null)
            {
                discreteValue = numericValue.ToString(formatInfo);
            }

            return discreteValue.Quote();
        }

        /// <summary>
        /// Same choice as the local in GetFormattedRule: invariant culture when the flag is set,
        /// otherwise current culture.
        /// </summary>
        private CultureInfo CultureInfo
        {
            get
            {
                return m_CultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// A DateTimeOffset whose time zone is unknown is treated here as a plain DateTime and its
        /// offset is dropped. TryGetDateTimeOffset accepts only known zones, so each offset value
        /// goes down exactly one of the two paths.
        /// </summary>
        private static bool TryGetDateTime(QueryValue value, out DateTime dateTime)
        {
            var dateTimeValue = value.DateTimeValue;
            if (dateTimeValue != null && dateTimeValue.Value != null)
            {
                dateTime = dateTimeValue.Value.Value;
                return true;
            }

            var dateTimeOffsetValue = value.DateTimeOffsetValue;
            if (dateTimeOffsetValue != null && dateTimeOffsetValue.Value != null && dateTimeOffsetValue.UnknownTimeZone)
            {
                dateTime = dateTimeOffsetValue.Value.Value.DateTime;
                return true;
            }

            dateTime = DateTime.MinValue;
            return false;
        }

        private static bool TryGetDateTimeOffset(QueryValue value, out DateTimeOffset dateTimeOffset)
        {
            var dateTimeOffsetValue = value.DateTimeOffsetValue;
            if (dateTimeOffsetValue != null && dateTimeOffsetValue.Value != null && !dateTimeOffsetValue.UnknownTimeZone)
            {
                dateTimeOffset = dateTimeOffsetValue.Value.Value;
                return true;
            }

            dateTimeOffset = DateTimeOffset.MinValue;
            return false;
        }

        /// <summary>
        /// Pairs the expression text with the rule it came from. ToString returns the name, so an
        /// instance can be passed straight to AppendFormat.
        /// </summary>
        private sealed class Variable
        {
            private readonly string m_Name;
            private readonly IInjectionQueryRule m_Rule;

            public Variable(string name, IInjectionQueryRule rule)
            {
                m_Name = name;
                m_Rule = rule;
            }

            public string Name
            {
                get { return m_Name; }
            }

            public IInjectionQueryRule Rule
            {
                get { return m_Rule; }
            }

            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Compares with the rule's own Variable, case-insensitively, not with Name, which may
            /// hold mapped formula text.
            /// </summary>
            public bool IsInjectionVariable(string sqlQuickSearchVariableName)
            {
                return Rule != null
                       && Rule.RuleType == RuleType.Injection
                       && string.Equals(Rule.Variable, sqlQuickSearchVariableName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
