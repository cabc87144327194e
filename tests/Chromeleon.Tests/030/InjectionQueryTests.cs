#if ITEM_TRANSFER_MAPPERS_IN_BUILD && INJECTION_QUERY_IN_BUILD // until 030 (it needs 062) and the transfer mappers' parts (035, 011, 033) are in the solution; the vault is 018's test vault
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Xunit;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Tests
{
    /// <summary>
    /// An injection query built from rules, stored as its XML in a query item and run by the data
    /// vault (on PostgreSQL) through the query items' mapper, over the injections of two sequences.
    /// </summary>
    public class InjectionQueryTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public InjectionQueryTests()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var first = new Sequence("Run 1", folder);
                new Injection("Blank", first);
                new Injection("Standard 1", first);
                var second = new Sequence("Run 2", folder);
                new Injection("Standard 2", second);
                new Injection("Unknown", second);
                scope.Complete();
            }
        }

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        [Fact]
        public void AQueryOnInjectionAndSequenceNames_FindsTheInjectionsItsRulesName()
        {
            var names = Run(LogicalOperator.And,
                Rule(RuleType.Injection, "injname", ComparisonOperator.StartsWith, "Standard"),
                Rule(RuleType.Sequence, "seqname", ComparisonOperator.Equal, "Run 2"));

            Assert.Equal(new[] { "Standard 2" }, names);
        }

        [Fact]
        public void RulesJoinedByOr_FindTheInjectionsOfEither()
        {
            var names = Run(LogicalOperator.Or,
                Rule(RuleType.Injection, "injname", ComparisonOperator.Equal, "Blank"),
                Rule(RuleType.Injection, "injname", ComparisonOperator.EndsWith, "2"));

            Assert.Equal(new[] { "Blank", "Standard 2" }, names);
        }

        private static InjectionQueryRule Rule(RuleType type, string variable, ComparisonOperator comparison, string value)
        {
            var rule = new InjectionQueryRule(type, variable, comparison);
            rule.Values.AssignValues(value);
            return rule;
        }

        private string[] Run(LogicalOperator logicalOperator, params InjectionQueryRule[] rules)
        {
            var quickSearch = new InjectionQueryDataModel(logicalOperator);
            foreach (var rule in rules)
            {
                quickSearch.QueryRules.Add(rule);
            }

            string xml = InjectionQueryDataModel.SaveInjectionQueryToXml(quickSearch, new InjectionQueryDataModel(LogicalOperator.And));
            using (m_Vault.OpenCache())
            {
                var vault = (ISupportDataBaseQuery)ItemCache.GetItem<IDataSource>(m_Vault.Url);
                return vault.ExecuteQuery(new InjectionQueryDataItem("query", xml))
                    .Select(injection => injection.Name).OrderBy(name => name).ToArray();
            }
        }
    }
}
#endif
