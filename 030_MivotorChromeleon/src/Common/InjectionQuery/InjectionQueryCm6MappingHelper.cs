/*
 * Builds injection query rules from CM6-style text triples (formula, comparison text, value) and
 * packs them into a query data model. Every rule gets the rule type passed to the constructor.
 * AddCm6Rule can be called any number of times and queues each converted rule. CreateDataModel
 * then joins everything queued so far under one logical operator. A formula that cannot be
 * converted is dropped without notice, so the model may hold fewer rules than were added.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public class InjectionQueryCm6MappingHelper
    {
        private readonly RuleType m_RuleType;
        /// <summary>
        /// Rules are kept in call order. CreateDataModel reads this list without clearing it, so
        /// each later call also returns the rules from earlier calls.
        /// </summary>
        private readonly IList<IInjectionQueryRule> m_RuleList = new List<IInjectionQueryRule>();

        public InjectionQueryCm6MappingHelper(RuleType ruleType)
        {
            this.m_RuleType = ruleType;
        }

        public void AddCm6Rule(string formula, string comparison, string value)
        {
            string formula2;
            // The formula is trimmed before conversion. If conversion fails, no rule is added and
            // the caller gets no signal.
            if (!Cm6FormulaMapper.TryConvertToCm7Formula(formula.Trim(),
                out formula2)) return;

            var op = ConvertFromCM6Comparison(comparison);
            // Only non-Result rule types get the SQL mapping step. A mapping-table hit takes
            // precedence. Otherwise the custom-variable form of "Sample ID" becomes the plain
            // column name, matched case-insensitively.
            if (this.m_RuleType != RuleType.Result)
            {
                // sql mapping needed
                string mappedValue;
                if (InjectionSqlReportMapper.InjectionReportSqlMapping.TryGetValue(formula2, out mappedValue))
                {
                    formula2 = mappedValue;
                }
                else if (string.Equals(formula2, "injection.customVar(\"Sample ID\")", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    formula2 = "Sample ID";
                }
            }


            IInjectionQueryRule rule = new InjectionQueryRule(m_RuleType, formula2, op);
            // The raw value string becomes the rule's only value and is not parsed or converted.
            rule.Values.AssignValues(new object[] { value });
            this.m_RuleList.Add(rule);
        }

        public IInjectionQueryDataModel CreateDataModel(LogicalOperator logicalOperator)
        {
            var dataModel = new InjectionQueryDataModel(logicalOperator);
            foreach (var rule in this.m_RuleList)
            {
                dataModel.QueryRules.Add(rule);
            }

            return dataModel;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. For example, "Contains" or "!=" falls to the
        /// default and yields Empty, and the rule is still added.
        /// </summary>
        private static ComparisonOperator ConvertFromCM6Comparison(string comparisonOperator)
        {
            switch (comparisonOperator)
            {
                case "=":
                    return ComparisonOperator.Equal;
                case ">":
                    return ComparisonOperator.Greater;
                case ">=":
                    return ComparisonOperator.GreaterEqual;
                case "<":
                    return ComparisonOperator.Less;
                case "<=":
                    return ComparisonOperator.LessEqual;
                case "<>":
                    return ComparisonOperator.NotEqual;
                case "contains":
                    return ComparisonOperator.Contains;
                case "does not contain":
                    return ComparisonOperator.NotContain;
                case "starts with":
                    return ComparisonOperator.StartsWith;
                case "doesn't start with":
                    return ComparisonOperator.NotStartWith;
                case "ends with":
                    return ComparisonOperator.EndsWith;
                case "doesn't end with":
                    return ComparisonOperator.NotEndWith;
                default:
                    return ComparisonOperator.Empty;
            }
        }
    }
}
