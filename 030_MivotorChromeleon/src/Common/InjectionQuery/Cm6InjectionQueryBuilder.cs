/*
 * Turns a saved injection query, stored as XML, into SQL condition text over the Samples and
 * Sequences tables. GetQuery loads the model, and BuildQuery then joins one expression per
 * top-level rule with the collection's logical operator. GetSqlExpression writes table.column and
 * hands the operator and value text to BuildOperatorAndValues and its helpers. It then recurses
 * into child rules. GetSqlFormattedValues turns rule values into SQL literals by the rule's data
 * type, and calls the text and numeric helpers by index. Unsupported types, operators, intervals
 * and missing values are reported by throwing ArgumentException rather than by returning partial
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    /// <summary>
    /// Has no fields other than static read-only constants, so nothing carries over from one
    /// GetQuery call to the next.
    /// </summary>
    public class Cm6InjectionQueryBuilder : IInjectionQueryBuilder
    {
        /// <summary>
        /// Table prefixes written before every column name; the rule's RuleType picks which one is
        /// used.
        /// </summary>
        private static readonly string Cm6SequenceTableName = "Sequences";
        private static readonly string Cm6InjectionTableName = "Samples";

        /// <summary>
        /// SQL operator text; the six plain comparisons are followed by a space and then a single
        /// value.
        /// </summary>
        private static readonly string SqlOperatorEqual = "=";
        private static readonly string SqlOperatorNotEqual = "<>";
        private static readonly string SqlOperatorGreater = ">";
        private static readonly string SqlOperatorLess = "<";
        private static readonly string SqlOperatorGreaterOrEqual = ">=";
        private static readonly string SqlOperatorLessOrEqual = "<=";
        private static readonly string SqlOperatorLike = "LIKE";
        private static readonly string SqlOperatorNotLike = "NOT LIKE";
        private static readonly string SqlOperatorBetween = "BETWEEN";
        private static readonly string SqlOperatorNotBetween = "NOT BETWEEN";
        private static readonly string SqlOperatorIn = "IN";
        private static readonly string SqlOperatorNotIn = "NOT IN";
        private static readonly string SqlOperatorIsNull = "IS NULL";
        private static readonly string SqlOperatorIsNotNull = "IS NOT NULL";

        /// <summary>
        /// TIMESTAMP prefixes date literals, and CURRENT_INTERVAL with a unit keyword forms the
        /// relative-date condition, for example "&gt;= CURRENT_INTERVAL '7' DAY".
        /// </summary>
        private static readonly string SqlKeywordTimeStamp = "TIMESTAMP";
        private static readonly string SqlKeywordCurrentInterval = "CURRENT_INTERVAL";
        private static readonly string SqlKeywordDayInterval = "DAY";
        private static readonly string SqlKeywordWeekInterval = "WEEK";
        private static readonly string SqlKeywordMonthInterval = "MONTH";
        private static readonly string SqlKeywordYearInterval = "YEAR";

        /// <summary>
        /// Applied with the invariant culture so the separators stay '-' and ':' whatever the
        /// thread culture is; there is no fractional-second part.
        /// </summary>
        private static readonly string StandardSqlTimeStampFormat = "yyyy-MM-dd HH:mm:ss"; 

        /// <summary>
        /// Explicit interface implementation, so it can be called only through
        /// IInjectionQueryBuilder. It returns null rather than throwing when the item, its XML, the
        /// loaded model or its rule collection is missing; errors inside individual rules still
        /// throw.
        /// </summary>
        string IInjectionQueryBuilder.GetQuery(IInjectionQueryDataItem dataItem)
        {
            if (dataItem == null || dataItem.XmlData == null)
            {
                return null;
            }

            var model = GetQuickSearchQueryModel(dataItem.XmlData);
            if (model == null)
            {
                return null;
            }

            var queryRule = model.QueryRules;
            if (queryRule == null)
            {
                return null;
            }

            // An empty but non-null rule collection yields an empty string, not null.
            return BuildQuery(queryRule);
        }

        /// <summary>
        /// LoadInjectionQueryFromXml fills two models through out parameters; only the first is
        /// returned and the second is discarded.
        /// </summary>
        private static IInjectionQueryDataModel GetQuickSearchQueryModel(string xmlData)
        {
            IInjectionQueryDataModel queryModel;
            IInjectionQueryDataModel queryDataModel;
            InjectionQueryDataModel.LoadInjectionQueryFromXml(
                    xmlData, out queryModel, out queryDataModel);
            return queryModel;
        }

        /// <summary>
        /// Joins each top-level rule's expression with the collection's logical operator name in
        /// upper case; for example, rules A, B and C under an operator named And give "A AND B AND
        /// C".
        /// </summary>
        private string BuildQuery(InjectionQueryRuleCollection queryRules)
        {
            var queryBuilder = new StringBuilder();
            var logicalOperatorString = queryRules.LogicalOperator.ToString();
            foreach (InjectionQueryRule queryRule in queryRules)
            {
                queryBuilder.Append(GetSqlExpression(queryRule));
                // The separator is written after every rule except the one that Last() returns, so
                // no trailing operator appears; Last() is evaluated again on each pass.
                if (queryRule != queryRules.Last())
                {
                    queryBuilder.AppendFormat(CultureInfo.InvariantCulture, " {0} ", logicalOperatorString.ToUpper(CultureInfo.InvariantCulture));
                }
            }

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Builds one rule as "Table.column op values", optionally adds the IS NULL alternative,
        /// and then appends each child joined by the children's operator. For example, an Injection
        /// rule on column X with Equal 5 and children B and C under Or gives "(Samples.X = 5 OR B
        /// OR C)". A leaf with no extra condition comes back without parentheses.
        /// </summary>
        private static string GetSqlExpression(InjectionQueryRule rule)
        {
            var ruleExpression = new StringBuilder();

            QueryableType queryableType;
            // Only Injection and Sequence rules map to a column; this value chooses both the
            // column lookup and the table prefix.
            if (rule.RuleType == RuleType.Injection)
            {
                queryableType = QueryableType.Injection;
            }
            else if (rule.RuleType == RuleType.Sequence)
            {
                queryableType = QueryableType.Sequence;
            }
            else
            {
                throw new ArgumentException("Unsupported rule type " + rule.RuleType);
            }

            // A custom variable's short name is used directly as the column; otherwise the
            // standard variable is translated, and a null translation is rejected just below.
            var variableName = rule.CustomVariable != null ? 
                rule.CustomVariable.ShortName : 
                Cm6SqlQueryUtilities.GetCm6ColumnName(rule.Variable, queryableType);
            if (variableName == null)
            {
                throw new ArgumentException(
                    "Invalid rule variable " + rule.Variable);
            }

            // Computed once because it controls both the opening and the closing parenthesis
            // around this rule's own condition.
            var hasMultipleSqlConditions = RuleHasMultipleSqlConditions(rule);

            // Surround the rule expression with parentheses only if the rule 
            // has more than one SQL expression
            if (hasMultipleSqlConditions) ruleExpression.Append("(");

            // table name + column name
            ruleExpression.Append(rule.RuleType == RuleType.Injection ? Cm6InjectionTableName : Cm6SequenceTableName);
            ruleExpression.Append(".");
            ruleExpression.Append(variableName);

            ruleExpression.Append(" ");

            BuildOperatorAndValues(rule, ruleExpression);

            // Per Chromeleon 7 behaviour, when comparing the Sequence Signature status property to the "Not signed" 
            // value using any operator type, we need to include the case where the property does not exist in the database
            if (RuleContainsSequenceNotSignedCondition(rule))
            {
                // The column is looked up again from the fixed variable name, giving for example
                // "Sequences.X = 'N' OR Sequences.X IS NULL" inside the inner parentheses.
                ruleExpression.AppendFormat(CultureInfo.InvariantCulture, " OR {0}.{1} {2}", Cm6SequenceTableName,
                    Cm6SqlQueryUtilities.GetCm6ColumnName(
                        "seqsignstatus", QueryableType.Sequence), SqlOperatorIsNull);
            }

            if (hasMultipleSqlConditions) ruleExpression.Append(")");

            // Each child goes through this same method, so nesting in the output follows nesting
            // in the rule tree.
            foreach (InjectionQueryRule childRule in rule.Children)
            {
                var childExpression = GetSqlExpression(childRule);
                // A child whose text is only whitespace is skipped together with its join
                // operator, so no dangling AND or OR is written.
                if (!string.IsNullOrWhiteSpace(childExpression))
                {
                    // The join operator comes from the children collection, not from the top-level
                    // collection that BuildQuery uses.
                    var childJoinOperator = rule.Children.LogicalOperator.ToString();
                    ruleExpression.AppendFormat(CultureInfo.InvariantCulture, " {0} ", childJoinOperator.ToUpper(CultureInfo.InvariantCulture));
                    ruleExpression.Append(childExpression);
                }
            }

            var result = ruleExpression.ToString();
            if (!string.IsNullOrWhiteSpace(result))
            {
                // Wrapping a rule that has children keeps its chain grouped when the caller joins
                // it with siblings. A not-signed rule without children ends up with two layers,
                // for example "((Sequences.X = 'N' OR Sequences.X IS NULL))".
                if (rule.Children.Count > 0 || hasMultipleSqlConditions)
                {
                    result = "(" + result + ")";
                }
            }
            return result;
        }

        /// <summary>
        /// Appends the operator and value text after the column. The six plain comparisons share
        /// one path. Pattern operators wrap the escaped raw text in their own quotes and %
        /// wildcards, so Contains "ab" gives "LIKE '%ab%'". Like and NotLike use the first
        /// formatted value as it is, so any wildcards must already be in the value.
        /// </summary>
        private static void BuildOperatorAndValues(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            switch (rule.Comparison)
            {
                case ComparisonOperator.Equal:
                case ComparisonOperator.NotEqual:
                case ComparisonOperator.LessEqual:
                case ComparisonOperator.Less:
                case ComparisonOperator.GreaterEqual:
                case ComparisonOperator.Greater:
                    BuildSimpleComparisonExpression(rule, expressionBuilder);
                    break;
                case ComparisonOperator.Like:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", SqlOperatorLike, GetSqlFormattedValues(rule).First());
                    break;
                case ComparisonOperator.NotLike:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", SqlOperatorNotLike, GetSqlFormattedValues(rule).First());
                    break;
                case ComparisonOperator.Contains:
                    // GetSqlTextValue returns unquoted text with apostrophes doubled, so the
                    // quotes in this format are the only ones; only the first value is used.
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '%{1}%'", SqlOperatorLike, GetSqlTextValue(rule, 0));
                    break;
                case ComparisonOperator.NotContain:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '%{1}%'", SqlOperatorNotLike, GetSqlTextValue(rule, 0));
                    break;
                case ComparisonOperator.StartsWith:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '{1}%'", SqlOperatorLike, GetSqlTextValue(rule, 0));
                    break;
                case ComparisonOperator.NotStartWith:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '{1}%'", SqlOperatorNotLike, GetSqlTextValue(rule, 0));
                    break;
                case ComparisonOperator.EndsWith:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '%{1}'", SqlOperatorLike, GetSqlTextValue(rule, 0));
                    break;
                case ComparisonOperator.NotEndWith:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '%{1}'", SqlOperatorNotLike, GetSqlTextValue(rule, 0));
                    break;
                case ComparisonOperator.Any:
                case ComparisonOperator.NotAny:
                    BuildAnyComparisonExpression(rule, expressionBuilder);
                    break;
                case ComparisonOperator.Empty:
                case ComparisonOperator.NotEmpty:
                    BuildEmptyComparisonExpression(rule, expressionBuilder);
                    break;
                case ComparisonOperator.Between:
                case ComparisonOperator.NotBetween:
                    BuildBetweenComparisonExpression(rule, expressionBuilder);
                    break;
                case ComparisonOperator.DuringPrevious:
                case ComparisonOperator.NotDuringPrevious:
                    BuildDuringPreviousComparisonExpression(rule, expressionBuilder);
                    break;
                default:
                    throw new ArgumentException("Unsupported operator " + rule.Comparison);
            }
        }

        /// <summary>
        /// DuringPrevious becomes "&gt;= CURRENT_INTERVAL 'n' UNIT" and NotDuringPrevious uses
        /// "&lt;" instead; for example, 3 weeks gives "&gt;= CURRENT_INTERVAL '3' WEEK". The count
        /// and unit are read from the values collection itself, not from the indexed values.
        /// </summary>
        private static void BuildDuringPreviousComparisonExpression(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ",
                rule.Comparison == ComparisonOperator.DuringPrevious ? SqlOperatorGreaterOrEqual : SqlOperatorLess);

            expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} '{1}' {2}",
                SqlKeywordCurrentInterval, rule.Values.DuringPreviousInterval, GetPreviousIntervalUnit(rule.Values.DuringPrevious));
        }

        /// <summary>
        /// Maps the unit enum to its SQL keyword; any value other than the four listed throws.
        /// </summary>
        private static string GetPreviousIntervalUnit(DuringPreviousIdentifier previousInterval)
        {
            switch (previousInterval)
            {
                case DuringPreviousIdentifier.Days:
                    return SqlKeywordDayInterval;
                case DuringPreviousIdentifier.Weeks:
                    return SqlKeywordWeekInterval;
                case DuringPreviousIdentifier.Months:
                    return SqlKeywordMonthInterval;
                case DuringPreviousIdentifier.Years:
                    return SqlKeywordYearInterval;
                default:
                    throw new ArgumentException("Unsupported interval");
            }
        }

        /// <summary>
        /// Writes "BETWEEN a and b" from the first two formatted values. Extra values are ignored,
        /// and fewer than two makes the list index throw. All values are formatted before the type
        /// check, so a formatting error surfaces before the unsupported-type error.
        /// </summary>
        private static void BuildBetweenComparisonExpression(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ",
                rule.Comparison == ComparisonOperator.Between ? SqlOperatorBetween : SqlOperatorNotBetween);

            var chromeleonType = rule.Values.ChromeleonType;

            var formattedValues = GetSqlFormattedValues(rule);
            if (chromeleonType is DataTypes.TypeNumeric || chromeleonType is DataTypes.TypeDateTime || chromeleonType is DataTypes.TypeDateTimeOffset)
            {
                expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} and {1}", formattedValues[0], formattedValues[1]);
            }
            else
            {
                throw new ArgumentException("Type does not support 'is between' and 'is not between' operator");
            }
        }

        /// <summary>
        /// Needs no values: only IS NULL or IS NOT NULL is written.
        /// </summary>
        private static void BuildEmptyComparisonExpression(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            if (rule.Comparison == ComparisonOperator.Empty)
            {
                expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", SqlOperatorIsNull);
            }
            else if (rule.Comparison == ComparisonOperator.NotEmpty)
            {
                expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", SqlOperatorIsNotNull);
            }
        }

        /// <summary>
        /// Builds a parenthesised list, so numeric values 1, 2 and 3 give "IN (1,2,3)" and NotAny
        /// gives "NOT IN (1,2,3)"; string values arrive already quoted. Only string and numeric
        /// types are accepted, and because the check sits inside the loop it runs once for each
        /// value.
        /// </summary>
        private static void BuildAnyComparisonExpression(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            if (rule.Values.HasValues == false)
            {
                throw new ArgumentException("Invalid rule value.");
            }

            // Build sql value expression
            var sqlExpression = new StringBuilder();
            sqlExpression.Append("(");
            var formattedValues = GetSqlFormattedValues(rule);
            var chromeleonType = rule.Values.ChromeleonType;
            var position = 0;
            foreach(var formattedValue in formattedValues)
            {
                if (chromeleonType is DataTypes.TypeString || chromeleonType is DataTypes.TypeNumeric)
                {
                    sqlExpression.AppendFormat(CultureInfo.InvariantCulture, "{0}", formattedValue);
                }
                else
                {
                    throw new ArgumentException("Type does not support is any and is not any operator");
                }

                // The comma is decided by position, so every value except the last one gets a
                // comma after it.
                if (++position < formattedValues.Count)
                {
                    sqlExpression.Append(",");
                }
            }
            sqlExpression.Append(")");

            // Build comparison
            if (rule.Comparison == ComparisonOperator.Any)
            {
                expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", SqlOperatorIn, sqlExpression);
            }
            else if (rule.Comparison == ComparisonOperator.NotAny)
            {
                expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", SqlOperatorNotIn, sqlExpression);
            }
        }

        /// <summary>
        /// The operator and a space come first, then only the first formatted value; for example,
        /// Greater with 10 gives "&gt; 10".
        /// </summary>
        private static void BuildSimpleComparisonExpression(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            BuildSimpleOperatorExpression(rule, expressionBuilder);
            expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", GetSqlFormattedValues(rule).First());
        }

        private static void BuildSimpleOperatorExpression(InjectionQueryRule rule, StringBuilder expressionBuilder)
        {
            switch (rule.Comparison)
            {
                case ComparisonOperator.Equal:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", SqlOperatorEqual);
                    break;
                case ComparisonOperator.NotEqual:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", SqlOperatorNotEqual);
                    break;
                case ComparisonOperator.Greater:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", SqlOperatorGreater);
                    break;
                case ComparisonOperator.GreaterEqual:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", SqlOperatorGreaterOrEqual);
                    break;
                case ComparisonOperator.Less:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", SqlOperatorLess);
                    break;
                case ComparisonOperator.LessEqual:
                    expressionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", SqlOperatorLessOrEqual);
                    break;
                default:
                    throw new ArgumentException("Invalid operator");
            }
        }

        /// <summary>
        /// Null is rejected. A value is written as year-month-day and 24-hour time, with fractional
        /// seconds dropped.
        /// </summary>
        private static string GetDateTimeInTimeStampFormat(DateTime? dateTime)
        {
            if (dateTime != null)
            {
                return ((DateTime)dateTime).ToString(StandardSqlTimeStampFormat, CultureInfo.InvariantCulture);
            }
            throw new ArgumentException("Invalid date time");
        }

        /// <summary>
        /// Returns the value's text without surrounding quotes and with each apostrophe doubled for
        /// SQL, so it's becomes it''s. The index must be below the value count.
        /// </summary>
        private static string GetSqlTextValue(InjectionQueryRule rule, int valueIndex)
        {
            if (rule.Values.HasValues == false || valueIndex >= rule.Values.Count())
            {
                throw new ArgumentException("Invalid rule values");
            }

            var value = rule.Values[valueIndex].StringValue.ToString().Replace("'", "''");
            // Variable names are compared ignoring case. Folder values go through GetCm6FolderPath
            // with false for Contains, NotContain, StartsWith and NotStartWith, and with true for
            // every other operator, EndsWith included.
            if (rule.Variable.Equals("seqfolder", StringComparison.OrdinalIgnoreCase))
            {
                if (rule.Comparison == ComparisonOperator.Contains || rule.Comparison == ComparisonOperator.NotContain
                    || rule.Comparison == ComparisonOperator.StartsWith || rule.Comparison == ComparisonOperator.NotStartWith)
                {
                    return Cm6SqlQueryUtilities.GetCm6FolderPath(value, false);
                }
                return Cm6SqlQueryUtilities.GetCm6FolderPath(value, true);
            }

            // Report values always use false, whatever the operator.
            if (rule.Variable.Equals("seqprefreport", StringComparison.OrdinalIgnoreCase))
            {
                return Cm6SqlQueryUtilities.GetCm6FolderPath(value, false);
            }

            return value;
        }

        /// <summary>
        /// Returns the number unquoted, formatted with the invariant culture so decimals use '.'. A
        /// null value or an out-of-range index throws.
        /// </summary>
        private static string GetSqlNumericValueText(InjectionQueryRule rule, int valueIndex)
        {
            if (rule.Values.HasValues == false || valueIndex >= rule.Values.Count() || rule.Values[valueIndex].NumericValue.Value == null)
            {
                throw new ArgumentException("Invalid rule value");
            }

            // For injnumber the written value is one less than the rule value, so a rule value of
            // 5 is compared as 4; comparisons, ranges and IN lists for this variable all shift the
            // same way.
            if (rule.Variable.Equals("injnumber", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}", rule.Values[valueIndex].NumericValue.Value - 1);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}", rule.Values[valueIndex].NumericValue.Value);
            }
        }

        /// <summary>
        /// Check whether the rule has multipy sql conditions embedded
        /// </summary>
        private static bool RuleHasMultipleSqlConditions(InjectionQueryRule rule)
        {
            // The not-signed case is the only one that adds a second condition, so this simply
            // delegates to that check.
            return RuleContainsSequenceNotSignedCondition(rule);
        }

        /// <summary>
        /// Check whether the rule is a Sequence SignatureStatus rule that contains "Not signed" as one of its values 
        /// </summary>
        private static bool RuleContainsSequenceNotSignedCondition(InjectionQueryRule rule)
        {
            // True only for seqsignstatus, in any case, with Equal or Any, and only when a
            // formatted value equals 'N' ignoring case. The quotes are part of the compared string
            // because GetSqlFormattedValues quotes string and mapped values. Formatting happens
            // here as well, so value errors can throw from this check first.
            if (!string.IsNullOrWhiteSpace(rule.Variable) &&
                rule.Variable.Equals("seqsignstatus", StringComparison.OrdinalIgnoreCase))
            {
                if (rule.Comparison == ComparisonOperator.Equal || rule.Comparison == ComparisonOperator.Any)
                {
                    return GetSqlFormattedValues(rule).Any(value =>
                        string.Equals(value, "'N'", StringComparison.OrdinalIgnoreCase));
                }
            }

            return false;
        }

        /// <summary>
        /// Converts every rule value to SQL literal text, choosing the form from the type of the
        /// whole value collection. Strings are quoted. Numeric values are either mapped to
        /// predefined text and quoted, or written bare. Date and date-offset values become
        /// TIMESTAMP literals. The list keeps the order of the values.
        /// </summary>
        private static List<string> GetSqlFormattedValues(InjectionQueryRule rule)
        {
            if (rule.Values.HasValues == false)
            {
                throw new ArgumentException("Invalid rule value");
            }

            var queryValue = rule.Values.ChromeleonType;

            var formattedValueList = new List<string>();
            // Counted by hand because the text and numeric helpers read the value again by index
            // instead of taking it from the loop.
            var valueIndex = 0;
            foreach (var value in rule.Values)
            {
                if (queryValue is DataTypes.TypeString)
                {
                    formattedValueList.Add(string.Format(CultureInfo.InvariantCulture, "'{0}'", GetSqlTextValue(rule, valueIndex)));
                }
                else if (queryValue is DataTypes.TypeNumeric)
                {
                    // For properties with predefined values, the numeric rule value is cast to
                    // int, mapped to its SQL text and quoted.
                    if (Cm6SqlValueMappings.PropertyHasPredefinedValues(rule.Variable))
                    {
                        var ruleValue = value.NumericValue.Value;
                        if (ruleValue == null)
                        {
                            throw new ArgumentException("Invalid enum value");
                        }
                        var mappedValue = Cm6SqlValueMappings.GetSqlValue(rule.Variable, (int)ruleValue);
                        formattedValueList.Add(string.Format(CultureInfo.InvariantCulture, "'{0}'", mappedValue));
                    }
                    else
                    {
                        formattedValueList.Add(GetSqlNumericValueText(rule, valueIndex));
                    }
                }
                else if (queryValue is DataTypes.TypeDateTime)
                {
                    formattedValueList.Add(string.Format(CultureInfo.InvariantCulture, "{0} '{1}'", SqlKeywordTimeStamp,
                        GetDateTimeInTimeStampFormat(value.DateTimeValue.Value)
                    ));
                }
                else if (rule.Values.ChromeleonType is DataTypes.TypeDateTimeOffset)
                {
                    // Only the offset's DateTime part is used, so the clock time is written as it
                    // is and the offset is dropped.
                    var dateTimeOffsetValue = value.DateTimeOffsetValue;
                    if (dateTimeOffsetValue?.Value != null)
                    {
                        formattedValueList.Add(string.Format(CultureInfo.InvariantCulture, "{0} '{1}'", SqlKeywordTimeStamp,
                            GetDateTimeInTimeStampFormat(dateTimeOffsetValue.Value.Value.DateTime)
                        ));
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Date Time Offset value");
                    }
                }
                else
                {
                    throw new ArgumentException("Unsupported data type");
                }
                ++valueIndex;
            }
            return formattedValueList;
        }
    }
}
