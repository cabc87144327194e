using System;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// An injection query whose second rule names a report variable (a formula over the injection
    /// category) that the vault cannot select by SQL: the injection query (030) runs the first rule
    /// as SQL on the vault, then computes the report formula against the injection query report
    /// context (062) for each injection found.
    /// </summary>
    public class ReportFormulaQueryTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public ReportFormulaQueryTests()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var first = new Sequence("Run 1", folder);
                Add(first, "A", 2, 1);
                Add(first, "B", 5, 4);
                Add(first, "C", 10, 1);
                Add(first, "D", 20, 1);
                Add(new Sequence("Run 2", folder), "E", 20, 1);
                scope.Complete();
            }
        }

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        [Fact]
        public void AResultRuleOnAReportFormula_FindsTheInjectionsTheFormulaAccepts()
        {
            Assert.Equal(new[] { "B", "D" }, Run(ComparisonOperator.GreaterEqual, "15"));
        }

        /// <summary>
        /// An equality takes its value's type from the report variable's description (a number, not
        /// a text), which the injection query report context gives for the formula.
        /// </summary>
        [Fact]
        public void AnEqualityOnAReportFormula_ComparesNumbers()
        {
            Assert.Equal(new[] { "B", "D" }, Run(ComparisonOperator.Equal, "20"));
        }

        /// <summary>
        /// The lock status is a text (empty for an injection that is not locked), so a rule compares
        /// it as one (in parentheses, the formula is not taken for a custom variable of the vault).
        /// </summary>
        [Fact]
        public void ARuleOnTheLockStatus_ComparesItsText()
        {
            Assert.Equal(new[] { "A", "B", "C", "D" }, Run(ComparisonOperator.Equal, string.Empty, "(injection.lockStatus)"));
        }

        private string[] Run(ComparisonOperator comparison, string value, string variable = "injection.inject_volume * injection.dilution_factor")
        {
            using (m_Vault.OpenCache())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var quickSearch = new InjectionQueryDataModel(LogicalOperator.And) { QueryDataSource = (ISupportDataBaseQuery)vault };
                quickSearch.QueryRules.Add(Rule(RuleType.Sequence, "seqname", ComparisonOperator.Equal, "Run 1"));
                var computed = new InjectionQueryDataModel(LogicalOperator.And) { QueryDataSource = (ISupportDataBaseQuery)vault };
                computed.QueryRules.Add(Rule(RuleType.Result, variable, comparison, value));

                var query = new InjectionQueryDataItem("query", InjectionQueryDataModel.SaveInjectionQueryToXml(quickSearch, computed));
                return new InjectionQuery().Execute(query, vault).Select(injection => injection.Name).OrderBy(name => name).ToArray();
            }
        }

        private static void Add(ISequence sequence, string name, double volume, double dilution)
        {
            var injection = new Injection(name, sequence);
            var value = (NumericValue)injection.InjectVolume.Clone();
            value.Value = volume;
            injection.InjectVolume = value;
            value = (NumericValue)injection.DilutionFactor.Clone();
            value.Value = dilution;
            injection.DilutionFactor = value;
        }

        private static InjectionQueryRule Rule(RuleType type, string variable, ComparisonOperator comparison, string value)
        {
            var rule = new InjectionQueryRule(type, variable, comparison);
            rule.Values.AssignValues(value);
            return rule;
        }
    }
}
