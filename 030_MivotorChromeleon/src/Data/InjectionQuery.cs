using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;
using log4net;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Two-stage injection search: a database query from the quick-search part, then the computed
    /// part as a report formula evaluated per injection. Results are lazy sequences, so filtering
    /// and formula evaluation happen as the caller enumerates.
    /// </summary>
    public class InjectionQuery : IInjectionQuery
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(InjectionQuery));

        /// <summary>
        /// Gets a value indicating whether the query rule is empty.
        /// </summary>
        /// <param name="model">An <see cref="IInjectionQueryDataModel"/>.</param>
        /// <returns>True if the query rule is empty; otherwise, false.</returns>
        private static bool IsRuleEmpty(IInjectionQueryDataModel model)
        {
            // A null model, no rules, or a single rule with no variable and no comparison all
            // count as empty. In that case the computed stage is skipped, so a blank rule never
            // filters anything out.
            return model == null
                   || model.QueryRules.Count == 0
                   || (model.QueryRules.Count == 1 && string.IsNullOrEmpty(model.QueryRules[0].Variable) && model.QueryRules[0].Comparison == ComparisonOperator.None);
        }

        /// <summary>
        /// Executes the injection query.
        /// </summary>
        /// <param name="queryItem">The query to execute.</param>
        /// <param name="datasource">The data source on which the query should be performed.</param>
        /// <returns>The injections.</returns>
        public IEnumerable<IInjection> Execute(IInjectionQueryDataItem queryItem, IDataSource datasource)
        {
            return this.Execute(queryItem, datasource, null);
        }

        /// <summary>
        /// Executes the injection query.
        /// </summary>
        /// <param name="queryItem">The query to execute.</param>
        /// <param name="datasource">The data source on which the query should be performed.</param>
        /// <param name="context">An <see cref="IReportObject"/>.</param>
        /// <returns>The injections.</returns>
        public IEnumerable<IInjection> Execute(IInjectionQueryDataItem queryItem, IDataSource datasource, IReportObject context)
        {
            // The stored XML holds both parts of the query. Both are split out here and passed on,
            // together with the caller's report context.
            InjectionQueryDataModel.LoadInjectionQueryFromXml(queryItem.XmlData, out IInjectionQueryDataModel quickSearch, out IInjectionQueryDataModel computed);
            return this.Execute(quickSearch, computed, datasource, null, context);
        }

        /// <summary>
        /// Executes the injection query.
        /// </summary>
        /// <param name="quickSearch">The quick search part of the query.</param>
        /// <param name="computed">The computed part of the query.</param>
        /// <param name="datasource">The data source on which the query should be performed.</param>
        /// <returns>The injections.</returns>
        public IEnumerable<IInjection> Execute(IInjectionQueryDataModel quickSearch, IInjectionQueryDataModel computed, IDataSource datasource)
        {
            return this.Execute(quickSearch, computed, datasource, null, null);
        }

        /// <summary>
        /// Executes the injection query.
        /// </summary>
        /// <param name="quickSearch">The quick search part of the query.</param>
        /// <param name="computed">The computed part of the query.</param>
        /// <param name="datasource">The data source on which the query should be performed.</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        /// <returns>The injections.</returns>
        public IEnumerable<IInjection> Execute(IInjectionQueryDataModel quickSearch, IInjectionQueryDataModel computed, IDataSource datasource, IReportObject context)
        {
            return this.Execute(quickSearch, computed, datasource, null, context);
        }

        /// <summary>
        /// Executes the injection query.
        /// </summary>
        /// <param name="quickSearch">The quick search part of the query.</param>
        /// <param name="computed">The computed part of the query.</param>
        /// <param name="datasource">The data source on which the query should be performed.</param>
        /// <param name="isCancellationPending">A function which allows the computed query loop to be cancelled</param>
        /// <returns>The injections.</returns>
        public IEnumerable<IInjection> Execute(IInjectionQueryDataModel quickSearch, IInjectionQueryDataModel computed, IDataSource datasource, Func<bool> isCancellationPending)
        {
            return this.Execute(quickSearch, computed, datasource, isCancellationPending, null);
        }

        /// <summary>
        /// Executes the injection query.
        /// </summary>
        /// <param name="quickSearch">The quick search part of the query.</param>
        /// <param name="computed">The computed part of the query.</param>
        /// <param name="datasource">The data source on which the query should be performed.</param>
        /// <param name="isCancellationPending">A function which allows the computed query loop to be cancelled</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        /// <returns>The injections.</returns>
        public IEnumerable<IInjection> Execute(IInjectionQueryDataModel quickSearch, IInjectionQueryDataModel computed, IDataSource datasource, Func<bool> isCancellationPending, IReportObject context)
        {
            // Starts empty, so a data source that is not ISupportDataBaseQuery yields no
            // injections and the computed stage is skipped.
            IEnumerable<IInjection> list = new List<IInjection>();

            try
            {
                // Both parts are saved back to XML so the provider receives the whole query as one
                // data item.
                string queryXml = InjectionQueryDataModel.SaveInjectionQueryToXml(quickSearch, computed);

                IInjectionQueryDataItem queryItem = new InjectionQueryDataItem("temp", queryXml);
                var provider = datasource as ISupportDataBaseQuery;
                if (provider != null)
                {
                    // Everything from here on is lazy. Each Count() below enumerates the provider
                    // result again and reruns the access check, and so does every enumeration by
                    // the caller.
                    list = provider.ExecuteQuery(queryItem).Cast<IInjection>();

                    // Counting here forces the quick search to run inside the try block, so its
                    // failures are logged and rethrown.
                    Logger.InfoFormat("Quick search found: {0} items", list.Count());

                    // filter out the injections that the user does not have access rights to
                    list = list.Where(inj => AccessCheck.HasAccess(inj));

                    Logger.InfoFormat("Available items after access check: {0}", list.Count());
                }

                // if the quick sql search did not find anything, do not bother executing the computed query as it would find anything anyway
                if (list.Count() > 0)
                {
                    // execute the computed query if it is used
                    if (!IsRuleEmpty(computed))
                    {
                        string formula = BuildFormula(computed, false, context);
                        // The computed query is an iterator. A parse error, per-injection
                        // evaluation and cancellation checks only happen when the caller
                        // enumerates the result. That is outside this try/catch, so a parse error
                        // there gives an empty sequence rather than an exception.
                        list = ExecuteComputedQuery(formula, list, provider, isCancellationPending);
                    }
                    else
                    {
                        Logger.Info("The computed quey seems to be empty");
                    }
                }
                else
                {
                    Logger.Info("The sql query returns no items, computed query will be skipped");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to execute the query", ex);
                // Rethrown after logging. The overload that takes an injection list logs only and
                // returns whatever the list held when the error occurred.
                throw;
            }
            return list;
        }

        /// <summary>
        /// Executes an injection query on a list of injections.
        /// </summary>
        /// <param name="injectionList">The list of injections.</param>
        /// <param name="computed">The computed query.</param>
        /// <returns>The resulting list of injections.</returns>
        public IEnumerable<IInjection> Execute(IEnumerable<IInjection> injectionList, IInjectionQueryDataModel computed)
        {
            return Execute(injectionList, computed, null);
        }

        /// <summary>
        /// Executes an injection query on a list of injections.
        /// </summary>
        /// <param name="injectionList">The list of injections.</param>
        /// <param name="computed">The computed query.</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        /// <returns>The resulting list of injections.</returns>
        public IEnumerable<IInjection> Execute(IEnumerable<IInjection> injectionList, IInjectionQueryDataModel computed, IReportObject context)
        {
            // Unlike the data-source overload, the access check here runs after the computed
            // query. An empty input list, an exception or an empty rule gives back an empty list
            // or the access-filtered input.
            IEnumerable<IInjection> list = new List<IInjection>();

            try
            {
                if (injectionList.Count() > 0)
                {
                    // execute the computed query if it is used
                    if (!IsRuleEmpty(computed))
                    {
                        string formula = BuildFormula(computed, false, context);
                        // Uses the model's own data source and passes no cancellation function, so
                        // this loop cannot be cancelled.
                        list = ExecuteComputedQuery(formula, injectionList, computed.QueryDataSource);

                        Logger.InfoFormat("Quick search found: {0} items", list.Count());

                        // filter out the injections that the user does not have access rights to
                        list = list.Where(inj => AccessCheck.HasAccess(inj));

                        Logger.InfoFormat("Available items after access check: {0}", list.Count());
                    }
                    else
                    {
                        // Even with no computed rule, only injections the user may see are
                        // returned.
                        list = injectionList.Where(inj => AccessCheck.HasAccess(inj));

                        Logger.Info("The computed query seems to be empty");
                    }
                }
                else
                {
                    Logger.Info("The injection list is empty so the computed query will be skipped");
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed. The caller gets the list as assigned before the failure,
                // typically the empty list from above.
                Logger.Error("Failed to execute the query", ex);
            }

            return list;
        }

        /// <summary>
        /// Gets the report formula part of the model.
        /// </summary>
        /// <param name="computed">The computed part of the query.</param>
        /// <returns>The report formula.</returns>
        public string GetReportFormula(IInjectionQueryDataModel computed)
        {
            return GetReportFormula(computed, false);
        }

        /// <summary>
        /// Gets the report formula part of the model.
        /// </summary>
        /// <param name="computed">The computed part of the query.</param>
        /// <param name="cultureInvariant">If true the decimal separator is set to a dot and the thousands separator to an empty string. In this case the query shows always the same result no matter if the client's culture settings are different.</param>
        /// <returns>The report formula.</returns>
        public string GetReportFormula(IInjectionQueryDataModel computed, bool cultureInvariant)
        {
            return GetReportFormula(computed, cultureInvariant, null);
        }

        /// <summary>
        /// Gets the report formula part of the model.
        /// </summary>
        /// <param name="computed">The computed part of the query.</param>
        /// <param name="cultureInvariant">If true the decimal separator is set to a dot and the thousands separator to an empty string. In this case the query shows always the same result no matter if the client's culture settings are different.</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        /// <returns>The report formula.</returns>
        public static string GetReportFormula(IInjectionQueryDataModel computed, bool cultureInvariant, IReportObject context)
        {
            // Stays empty when the rule is empty or building the formula fails. Callers cannot
            // tell these two cases apart from the result.
            string formula = string.Empty;

            try
            {
                // execute the computed query if it is used
                if (!IsRuleEmpty(computed))
                {
                    formula = BuildFormula(computed, cultureInvariant, context);
                }
                else
                {
                    Logger.Info("The computed query seems to be empty");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to build the report formula", ex);
            }

            return formula;
        }

        /// <summary>
        /// Builds the query.
        /// </summary>
        /// <param name="ruleCollection">The rule collection.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="cultureInvariant">If true the decimal separator is set to a dot and the thousands separator to an empty string. In this case the query shows always the same result no matter if the client's culture settings are different.</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        private static void BuildQuery(InjectionQueryRuleCollection ruleCollection, StringBuilder builder, bool cultureInvariant, IReportObject context)
        {
            // Joins sibling rules with the collection's operator, with no operator after the last
            // one. Example: rules A, B, C under And give "A & B & C".
            foreach (InjectionQueryRule rule in ruleCollection)
            {
                // Compared by reference against the collection's last element. Last() is evaluated
                // again on every iteration.
                if (rule != ruleCollection.Last())
                {
                    BuildQuery(rule, builder, cultureInvariant, context);
                    builder.AppendFormat(" {0} ", GetQueryOperator(ruleCollection.LogicalOperator));
                }
                else
                {
                    BuildQuery(rule, builder, cultureInvariant, context);
                }
            }
        }

        /// <summary>
        /// Builds the query.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="cultureInvariant">If true the decimal separator is set to a dot and the thousands separator to an empty string. In this case the query shows always the same result no matter if the client's culture settings are different.</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        private static void BuildQuery(IInjectionQueryRule rule, StringBuilder builder, bool cultureInvariant, IReportObject context)
        {
            // A rule with children is wrapped in parentheses together with its children. Its child
            // operator then binds only inside that group. Example: rule A with children B and C
            // under Or, followed by sibling D under And, gives "(A | B | C) & D".
            if (rule.Children.Count > 0)
            {
                builder.Append("(");
            }

            // The helper turns one rule into its expression text. The cultureInvariant flag
            // decides the decimal and thousands separators written into that text.
            var helper = new InjectionQueryReportHelper(rule, cultureInvariant, context);
            builder.Append(helper.ReportExpression);

            if (rule.Children.Count > 0)
            {
                builder.AppendFormat(" {0} ", GetQueryOperator(rule.Children.LogicalOperator));
                BuildQuery(rule.Children, builder, cultureInvariant, context);
                builder.Append(")");
            }
        }

        /// <summary>
        /// Gets the query operator.
        /// </summary>
        /// <param name="logicalOperator">The logical operator.</param>
        /// <returns>The query operator.</returns>
        private static string GetQueryOperator(LogicalOperator logicalOperator)
        {
            // Any operator other than And or Or yields an empty string, so the rules are
            // concatenated with only spaces between them.
            string queryOperator = string.Empty;
            switch (logicalOperator)
            {
                case LogicalOperator.And:
                    queryOperator = "&";
                    break;
                case LogicalOperator.Or:
                    queryOperator = "|";
                    break;
            }

            return queryOperator;
        }

        /// <summary>
        /// Builds the formula part of the query.
        /// </summary>
        /// <param name="model">The computed query.</param>
        /// <param name="context">An <see cref="IReportObject"/> context for the report formula.</param>
        /// <param name="cultureInvariant">If true the decimal separator is set to a dot and the thousands separator to an empty string. In this case the query shows always the same result no matter if the client's culture settings are different.</param>
        /// <returns>The computed query formula.</returns>
        private static string BuildFormula(IInjectionQueryDataModel model, bool cultureInvariant, IReportObject context)
        {
            var queryBuilder = new StringBuilder();
            BuildQuery(model.QueryRules, queryBuilder, cultureInvariant, context);

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Execute the second part of the query - the report formula.
        /// </summary>
        /// <param name="formula">The computed query.</param>
        /// <param name="itemList">Injection items from the quick search.</param>
        /// <param name="queryDataSource">Data source on which the query should be performed.</param>
        /// <returns>List of injection items.</returns>
        private static IEnumerable<IInjection> ExecuteComputedQuery(string formula, IEnumerable<IInjection> itemList, ISupportDataBaseQuery queryDataSource)
        {
            return ExecuteComputedQuery(formula, itemList, queryDataSource, null);
        }

        /// <summary>
        /// Execute the second part of the query - the report formula.
        /// </summary>
        /// <param name="formula">The computed query.</param>
        /// <param name="itemList">Injection items from the quick search.</param>
        /// <param name="queryDataSource">Data source on which the query should be performed.</param>
        /// <param name="isCancellationPending">A function which allows the loop to be cancelled</param>
        /// <returns>List of injection items.</returns>
        private static IEnumerable<IInjection> ExecuteComputedQuery(string formula, IEnumerable<IInjection> itemList, ISupportDataBaseQuery queryDataSource, Func<bool> isCancellationPending)
        {
            var reportFormula = new ReportFormula();
            // Parsed with the current thread's culture. This matches Execute building the formula
            // with cultureInvariant false, so numbers written by the helper parse back the same
            // way.
            reportFormula.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
            reportFormula.Formula = formula;

            if (reportFormula.ParseError != null)
            {
                Logger.Error(string.Format("Invalid formula: {0}", formula), reportFormula.ParseError);
                yield break;
            }

            // One context object is reused for every injection in the list. InitializeContext and
            // the nested loops overwrite its fields rather than creating new ones.
            var context = new InjectionQueryReportContext(queryDataSource);
            // The set of categories used in the formula decides which levels below are actually
            // enumerated. Levels the formula never refers to collapse to a single null entry.
            var helper = new ReportCategoryHelper(reportFormula.FindAllReportCategories());

            foreach (var injection in itemList)
            {
                // Checked before each injection. On cancellation, the injections already yielded
                // remain in the caller's result, so the result is partial rather than empty.
                if (isCancellationPending != null && isCancellationPending() == true)
                {
                    break;
                }

                // Errors are handled per injection: one failing injection is logged and left out,
                // and the loop continues with the next.
                bool result = SafeEvaluateForInjection(helper, context, injection, reportFormula);
                if (!result)
                {
                    continue;
                }

                yield return injection;
            }
        }

        /// <summary>
        /// Checks if any combination of injection and children on the given level evaluates to true.
        /// Exceptions are suppressed.
        /// </summary>
        /// <param name="helper">Contains flags which categories occur in the report formula</param>
        /// <param name="queryContext">Reusable query context</param>
        /// <param name="injection">Injection, will be cached in the context</param>
        /// <param name="formula">Report formula, will be used to compute the result</param>
        /// <returns>True, if the report result is true.</returns>
        private static bool SafeEvaluateForInjection(ReportCategoryHelper helper, InjectionQueryReportContext queryContext, IInjection injection, ReportFormula formula)
        {
            try
            {
                InitializeContext(queryContext, injection);
                // Any stops at the first combination that evaluates to true, so the later levels
                // for that injection are not enumerated.
                return EnumerateContexts(helper, queryContext).Any(context => Evaluate(formula, context));
            }
            catch (Exception exception)
            {
                Logger.Error("Error in computed query.", exception);
            }

            return false;
        }

        /// <summary>
        /// Initializes context with injection data
        /// </summary>
        /// <param name="queryContext">The context to be initialized</param>
        /// <param name="injection">The injection to be put into the context</param>
        internal static void InitializeContext(InjectionQueryReportContext queryContext, IInjection injection)
        {
            // Overwrites all injection-level fields, including setting Sequence and
            // ProcessingMethod to null. No values from the previous injection survive.
            queryContext.Injection = injection;
            queryContext.Sequence = injection.Parent as ISequence;
            var processingMethod = injection.TryGetProcessingMethod();
            queryContext.ProcessingMethod = processingMethod;
            // Set whenever a processing method exists, independent of whether the formula uses the
            // SST category.
            queryContext.SstTests = processingMethod?.SystemSuitabilityTests;
        }

        /// <summary>
        /// Enumerates all leave combinations as context, so peaks inside SSTs, inside chromatograms indirectly inside injections
        /// </summary>
        /// <param name="helper">Contains flags which categories occur in the report formula</param>
        /// <param name="queryContext">Reusable query context</param>
        /// <returns>Enumeration of all leaves</returns>
        internal static IEnumerable<InjectionQueryReportContext> EnumerateContexts(ReportCategoryHelper helper, InjectionQueryReportContext queryContext)
        {
            // Every level yields at least one entry, possibly null. The nesting therefore always
            // produces at least one combination, and the formula is evaluated at least once per
            // injection. Example: 2 chromatograms with no peaks give 2 contexts, each with Peak
            // null.
            foreach (var sstTest in SystemSuitabilityTestCases(helper, queryContext))
            {
                queryContext.SstTestCase = sstTest;

                foreach (var chromatogram in Chromatograms(helper, queryContext))
                {
                    queryContext.Chromatogram = chromatogram;

                    foreach (var peakIdentification in PeakIdentifications(helper, queryContext))
                    {
                        queryContext.PeakIdentification = peakIdentification;

                        foreach (var peak in Peaks(helper, queryContext))
                        {
                            queryContext.Peak = peak;
                            // The same instance is yielded each time with its fields changed.
                            // Whoever consumes these must use each one before advancing, not
                            // collect them.
                            yield return queryContext;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates SST test cases of the given context or - if no test cases are available - null
        /// </summary>
        /// <param name="helper">Contains flags which categories occur in the report formula</param>
        /// <param name="context">The current query context</param>
        /// <returns>Enumeration over all SST test cases or an enumeration with at least one null element</returns>
        private static IEnumerable<ISystemSuitabilityTest> SystemSuitabilityTestCases(ReportCategoryHelper helper, InjectionQueryReportContext context)
        {
            var processingMethod = context.ProcessingMethod;
            IEnumerable<ISystemSuitabilityTest> sstTests = null;
            if (helper.SstCategoryAvailable && processingMethod != null)
            {
                sstTests = processingMethod.SystemSuitabilityTests;
            }

            return EnumerateWithAtLeastOneElement(sstTests);
        }

        /// <summary>
        /// Enumerates chromatograms of the given context or - if no chromatograms are available - null
        /// </summary>
        /// <param name="helper">Contains flags which categories occur in the report formula</param>
        /// <param name="context">The current query context</param>
        /// <returns>Enumeration over all chromatograms or an enumeration with at least one null element</returns>
        private static IEnumerable<IChromatogram> Chromatograms(ReportCategoryHelper helper, InjectionQueryReportContext context)
        {
            IEnumerable<IChromatogram> chromatograms = null;
            // Chromatograms are also needed when only peak, audit trail or precondition categories
            // are used, because peaks and those values are reached through a chromatogram.
            if (helper.ChromatogramCategoryAvailable || helper.PeakCategoryAvailable || helper.AuditTrailCategoryAvailable || helper.PreconditionCategoryAvailable)
            {
                chromatograms = context.Injection.Signals.Select<ISignal, IChromatogram>(signal => signal.Chromatogram);
            }

            return EnumerateWithAtLeastOneElement(chromatograms);
        }

        /// <summary>
        /// Enumerates peak identifications of the given context or - if no peak identifications are available - null
        /// </summary>
        /// <param name="helper">Contains flags which categories occur in the report formula</param>
        /// <param name="queryContext">The current query context</param>
        /// <returns>Enumeration over all peak identifications or an enumeration with at least one null element</returns>
        private static IEnumerable<IPeakIdentification> PeakIdentifications(ReportCategoryHelper helper, InjectionQueryReportContext queryContext)
        {
            // Components and unidentified peak groups are yielded one after the other as a single
            // sequence. A single null is added only when neither produced anything, or neither
            // category is used, or there is no processing method.
            bool addNullIdentificationCase = true;

            var processingMethod = queryContext.ProcessingMethod;
            if (processingMethod != null)
            {
                if (helper.ComponentCategoryAvailable)
                {
                    foreach (var component in processingMethod.Components)
                    {
                        addNullIdentificationCase = false;
                        yield return component;
                    }
                }

                if (helper.UnidentifiedPeakGroupCategoryAvailable)
                {
                    foreach (IUnidentifiedPeakGroup peakGroup in processingMethod.UnidentifiedPeakGroups)
                    {
                        addNullIdentificationCase = false;
                        yield return peakGroup;
                    }
                }
            }

            if (addNullIdentificationCase)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Enumerates peaks of the given context or - if no peaks are available - null
        /// </summary>
        /// <param name="helper">Contains flags which categories occur in the report formula</param>
        /// <param name="queryContext">The current query context</param>
        /// <returns>Enumeration over all peaks or an enumeration with at least one null element</returns>
        private static IEnumerable<IPeak> Peaks(ReportCategoryHelper helper, InjectionQueryReportContext queryContext)
        {
            IChromatogram chromatogram = queryContext.Chromatogram;
            IEnumerable<IPeak> peaks = null;
            // The audit trail category also needs peaks. A null chromatogram (from the single null
            // entry above) leaves peaks null, which yields a single null peak.
            if (helper.PeakCategoryAvailable || helper.AuditTrailCategoryAvailable)
            {
                if (chromatogram != null)
                {
                    peaks = chromatogram.Peaks;
                }
            }

            return EnumerateWithAtLeastOneElement(peaks);
        }

        /// <summary>
        /// Returns an enumerable of normal objects or a successive null element if enumeration is null or has no elements
        /// </summary>
        /// <typeparam name="T">Specify this as reference type</typeparam>
        /// <param name="enumerable">Optional enumeration to be conditionally unwrapped: Only if the enumeration contains at least one element, its elements are yielded.</param>
        /// <returns>
        /// An enumerable of either normal objects or a sole null element.
        /// </returns>
        private static IEnumerable<T> EnumerateWithAtLeastOneElement<T>(IEnumerable<T> enumerable)
            where T : class
        {
            // Null input and empty input are treated the same: both yield exactly one null.
            // Example: three SST tests yield three elements with no trailing null, and zero tests
            // yield [null].
            bool hasNoElements = true;
            if (enumerable != null)
            {
                foreach (var element in enumerable)
                {
                    hasNoElements = false;
                    yield return element;
                }
            }

            if (hasNoElements)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Evaluates a report formula.
        /// </summary>
        /// <param name="formula">The report formula</param>
        /// <param name="context">Report context e.g. an instance of InjectionQueryContext</param>
        /// <returns>True if report result is boolean true</returns>
        private static bool Evaluate(ReportFormula formula, IReportObject context)
        {
            ReportValue result = formula.ComputeResult(context);
            // A result that is not boolean, such as a number or an error value, counts as not
            // matching instead of failing.
            return result.IsBoolean && result.BooleanValue;
        }
    }
}
