/*
 * Describes one query rule: its kind, the variable it tests, the comparison, and the values
 * compared against. A child collection lets rules nest. Deriving from INotifyPropertyChanged lets
 * listeners observe its property changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IQueryRule : INotifyPropertyChanged
    {
        RuleType RuleType { get; set; }
        string Variable { get; set; }
        ComparisonOperator Comparison { get; set; }
        IQueryValueCollection Values { get; }
        IQueryRuleCollection ChildrenCollection { get; }
        LogicalOperator LogicalOperator { get; }
        string Key { get; }
        /// <summary>
        /// The subset of ComparisonOperator members offered for this rule.
        /// </summary>
        IEnumerable<ComparisonOperator> SupportedComparisons { get; }
        IEnumerable<DisplayVariable> VariableDisplayList { get; }
        InjectionQueryReportContext ReportContext { get; }
        bool SuppressChangeNotification { get; set; }
    }
}
