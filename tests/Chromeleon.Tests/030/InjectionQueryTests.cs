/*
 * Builds injection queries from rules, stores them as XML in query items and checks which
 * injections each query finds in a small vault. The constructor commits a folder "Samples" with
 * two sequences, "Run 1" (Blank, Standard 1) and "Run 2" (Standard 2, Unknown), and each test
 * opens the cache again to read them. Rule, Xml and Run form a chain: one-value rules, then the
 * saved XML of a quick-search model, then the vault's query over that XML, giving names sorted so
 * that assertions do not depend on result order.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler;
using Xunit;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Tests
{
    /// <summary>
    /// An injection query built from rules, stored as its XML in a query item and run by the data
    /// vault (on PostgreSQL) through the query items' mapper, over the injections of two sequences.
    /// </summary>
    public class InjectionQueryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own vault and Dispose
        /// releases it.
        /// </summary>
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
                // Complete is called only after every item exists, so the whole fixture is
                // committed by one scope.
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
            // StartsWith "Standard" matches Standard 1 and Standard 2, and the And with sequence
            // "Run 2" drops Standard 1, leaving only Standard 2.
            var names = Run(LogicalOperator.And,
                Rule(RuleType.Injection, "injname", ComparisonOperator.StartsWith, "Standard"),
                Rule(RuleType.Sequence, "seqname", ComparisonOperator.Equal, "Run 2"));

            Assert.Equal(new[] { "Standard 2" }, names);
        }

        [Fact]
        public void RulesJoinedByOr_FindTheInjectionsOfEither()
        {
            // Or takes the union: Equal "Blank" gives Blank and EndsWith "2" gives Standard 2,
            // sorted as Blank, Standard 2.
            var names = Run(LogicalOperator.Or,
                Rule(RuleType.Injection, "injname", ComparisonOperator.Equal, "Blank"),
                Rule(RuleType.Injection, "injname", ComparisonOperator.EndsWith, "2"));

            Assert.Equal(new[] { "Blank", "Standard 2" }, names);
        }

        [Theory]
        [InlineData(ComparisonOperator.Greater)]
        [InlineData(ComparisonOperator.Less)]
        public void AStrictRuleOnATime_LeavesOutTheTimesThatEqualFindsInThatSecond(ComparisonOperator comparison)
        {
            string created;
            using (m_Vault.OpenCache())
            {
                // DateTime.ToString() with no format has no fractional seconds, so the rule value
                // names a whole second in the current culture.
                created = ItemCache.GetItem<IDataSource>(m_Vault.Url).Folders["Samples"].Sequences["Run 2"].CreationLogEntry.StartTime.DateTime.ToString();
            }

            // Contains rather than Equal, because injections of Run 1 created in the same second
            // also match.
            Assert.Contains("Unknown", Run(LogicalOperator.And, Rule(RuleType.Sequence, "seqcreatedate", ComparisonOperator.Equal, created)));
            // Under And, a strict Greater or Less on the same text leaves out every time that
            // Equal matched, so nothing is found.
            Assert.Empty(Run(LogicalOperator.And,
                Rule(RuleType.Sequence, "seqcreatedate", ComparisonOperator.Equal, created),
                Rule(RuleType.Sequence, "seqcreatedate", comparison, created)));
        }

        /// <summary>
        /// The scheduler (020) finds the injection query by the file name of its assembly and runs a
        /// query item as stored in the vault.
        /// </summary>
        [Fact]
        public void AQueryItemStoredInTheVault_IsReadBackAndRunByTheScheduler()
        {
            Uri queryUrl;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = ItemCache.GetItem<IDataSource>(m_Vault.Url).Folders["Samples"];
                var query = new InjectionQueryDataItem("Standards", Xml(LogicalOperator.And, Rule(RuleType.Injection, "injname", ComparisonOperator.StartsWith, "Standard")), folder);
                query.PreferredChannel = "UV_VIS_1";
                scope.Complete();
                // The URL is kept after the scope commits so a second, fresh cache can read the
                // item back from the vault.
                queryUrl = query.Url;
            }

            using (m_Vault.OpenCache())
            {
                var query = ItemCache.GetItem<IInjectionQueryDataItem>(queryUrl);
                Assert.Equal("UV_VIS_1", query.PreferredChannel);
                // throwOnError is true, so a missing type fails the test at once instead of giving
                // null.
                var loader = Type.GetType("Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.InjectionQuery, Mivotor.Chromeleon.Functionality.DataItemUtilities", true);
                var injectionQuery = (IInjectionQuery)loader.GetMethod("New").Invoke(null, null);
                // Both standards are found, across both sequences, because the query's only rule
                // is on the injection name.
                var found = injectionQuery.Execute(query, query.DataSource);
                Assert.Equal(new[] { "Standard 1", "Standard 2" }, found.Select(injection => injection.Name).OrderBy(name => name));
            }
        }

        [Fact]
        public void AnIsAnyRuleRepeatingItsLastValue_GivesAVersion6InListOfEveryValue()
        {
            var rule = new InjectionQueryRule(RuleType.Injection, "injcomment", ComparisonOperator.Any);
            // The repeated "a" is kept: the expected list holds all three values in their given
            // order.
            rule.Values.AssignValues("a", "b", "a");
            using (m_Vault.OpenCache())
            {
                var query = new InjectionQueryDataItem("query", Xml(LogicalOperator.And, rule));
                // The builder is used through its interface, and GetQuery returns the query text
                // that is searched for the list.
                Assert.Contains("('a','b','a')", ((IInjectionQueryBuilder)new Cm6InjectionQueryBuilder()).GetQuery(query));
            }
        }

        [Fact]
        public void AnEmptyStoredQueryState_LoadsAsNoQueries()
        {
            // An empty string sets both out models to null instead of giving empty models.
            InjectionQueryDataModel.LoadInjectionQueryFromXml(string.Empty, out IInjectionQueryDataModel quickSearch, out IInjectionQueryDataModel computed);
            Assert.Null(quickSearch);
            Assert.Null(computed);
        }

        /// <summary>
        /// Each rule made here carries exactly one value.
        /// </summary>
        private static InjectionQueryRule Rule(RuleType type, string variable, ComparisonOperator comparison, string value)
        {
            var rule = new InjectionQueryRule(type, variable, comparison);
            rule.Values.AssignValues(value);
            return rule;
        }

        private static string Xml(LogicalOperator logicalOperator, params InjectionQueryRule[] rules)
        {
            var quickSearch = new InjectionQueryDataModel(logicalOperator);
            foreach (var rule in rules)
            {
                quickSearch.QueryRules.Add(rule);
            }

            // The second model is an empty And model, so only the first model carries the rules.
            return InjectionQueryDataModel.SaveInjectionQueryToXml(quickSearch, new InjectionQueryDataModel(LogicalOperator.And));
        }

        private string[] Run(LogicalOperator logicalOperator, params InjectionQueryRule[] rules)
        {
            // The XML is built before the cache is opened, without touching the vault.
            string xml = Xml(logicalOperator, rules);
            using (m_Vault.OpenCache())
            {
                var vault = (ISupportDataBaseQuery)ItemCache.GetItem<IDataSource>(m_Vault.Url);
                // The query item is created without a parent and only carries the XML to
                // ExecuteQuery.
                return vault.ExecuteQuery(new InjectionQueryDataItem("query", xml))
                    .Select(injection => injection.Name).OrderBy(name => name).ToArray();
            }
        }
    }
}
