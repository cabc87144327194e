/*
 * Builds a system suitability test report table that runs either for the current sample or, in
 * summary mode, over all effective injections. Rendering writes one header row from column header
 * formulas, then collects body rows into a virtual area and copies that area below the header. A
 * RowTrackerContext is shared by all the body rendering helpers and carries the current group,
 * base injection, test and peak. Column and property edits arrive as change commands and are
 * recorded for undo afterwards. Serialization wraps reads and writes in a summary condition when
 * the table is a summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

using Resources = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    using ColumnSelection = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses.ColumnSelection;


    /// <summary>
    /// The serializer gets its known types from the static GetKnownTypes method below, which
    /// returns Column and ReportTableProperties.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class ReportTable : EditableColumnsReportTable, IColumnInitializable
    {
        #region Constants
        /// <summary>
        /// The constructor puts a table into summary mode only when it receives this exact type
        /// string; TableType reports it back.
        /// </summary>
        public const string SummaryTableID = "system_suitability_test_summary";
        /// <summary>
        /// Table type reported for a table built with any type string other than SummaryTableID.
        /// </summary>
        public const string TableID = "system_suitability_test";
        /// <summary>
        /// Define name that DoReadOrWrite sets on the serialization conditions while a summary
        /// table is read or written.
        /// </summary>
        public const string SummaryCondition = "Summary";
        /// <summary>
        /// Key under which the column list is serialized.
        /// </summary>
        private const string ColumnXmlId = "Columns";
        /// <summary>
        /// Key for serializing the properties; QueryStatus also accepts it as a status id and
        /// returns the properties object.
        /// </summary>
        private const string PropertiesXmlId = "Properties";
        #endregion

        /// <summary>
        /// Ordered column definitions; position i in this list is rendered column i and matches the
        /// renderer column index used in edits and deletions.
        /// </summary>
        private List<Column> Columns
        {
            get;
            set;
        }



        /// <summary>
        /// No range check: an index outside 0..Count-1 throws from the list indexer.
        /// </summary>
        public Column GetColumn(int index)
        {
            return Columns[index];
        }




        /// <summary>
        /// Set only in the constructor, so the mode stays fixed for the life of the instance.
        /// </summary>
        public bool IsSummary
        {
            get;
            private set;
        }

        /// <summary>
        /// The constructor sets this to true; when true, AppendRow leaves a cell blank unless the
        /// tracker says its result changed within the current group.
        /// </summary>
        public bool HideGroupConstantResults { get; set; }

        /// <summary>
        /// Gets the type of the table.
        /// </summary>
        /// <value>The type of the table.</value>
        protected override string TableType
        {
            get { return IsSummary ? SummaryTableID : TableID; }
        }

        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        /// <value>The number of columns.</value>
        protected override int NumberOfColumns
        {
            get { return Columns.Count; }
        }

        /// <summary>
        /// Gets the number of header rows.
        /// </summary>
        /// <value>The number of header rows.</value>
        protected override int NumberOfHeaderRows
        {
            // Body rows are therefore copied to the renderer starting at row 1, and column edits
            // read the body format from row 1.
            get { return 1; }
        }

        /// <summary>
        /// Gets the number of footer rows.
        /// </summary>
        /// <value>The number of footer rows.</value>
        protected override int NumberOfFooterRows
        {
            get { return 0; }
        }

        /// <summary>
        /// Creates the report context.
        /// </summary>
        /// <returns>the report context</returns>
        protected override IReportObject CreateReportContext()
        {
            // This overload yields no context; contexts for cells come from the overload that
            // takes injection, chromatogram, peak and component.
            return null;
        }

        /// <summary>
        /// Wraps the given injection in an EvaluationContext tied to this table and attaches the
        /// chromatogram, peak and component.
        /// </summary>
        protected override IReportObject CreateReportContext(IInjection inj, IChromatogram chm, IPeak peak, IPeakIdentification peakIdentification)
        {
            return new EvaluationContext(inj, this)
            { Chromatogram = chm, Peak = peak, Component = peakIdentification };
        }

        protected override string ShortTableName
        {
            get { return IsSummary ? Resources.SHORT_TABLE_NAME_SST_SUMMARY : Resources.SHORT_TABLE_NAME_SST; }
        }




        /// <summary>
        /// Gets the commands.
        /// </summary>
        /// <value>The commands.</value>
        protected ReportTableCommands Commands
        {
            // The command object is created on first access and then reused for the ribbon and the
            // column property page.
            get { return m_Commands ?? (m_Commands = new ReportTableCommands(this)); }
        }

        /// <summary>
        /// Starts without data sources; OnEnvironmentChanged replaces it with an evaluator bound to
        /// the injection query item and the custom formula source.
        /// </summary>
        FormulaEvaluator m_FormulaEvaluator = new FormulaEvaluator(null, null);
        ReportTableCommands m_Commands;

        /// <summary>
        /// Starts with no columns and no body rows; the first render sizes the body.
        /// </summary>
        public ReportTable(string type)
        {
            // Any type other than the summary id gives a per-sample table.
            IsSummary = type == SummaryTableID;
            HideGroupConstantResults = true;
            Columns = new List<Column>();

            // Body row count is adjusted later by ChangeNumberOfBodyRows in RenderBody.
            NumberOfBodyRows = 0;
            this.Properties = new ReportTableProperties();
            // Subscribing here means every change raised by the properties object re-renders the
            // table through Properties_Changed.
            this.Properties.Changed += Properties_Changed;
        }



        /// <summary>
        /// Renders this instance.
        /// </summary>
        protected override void DoRender()
        {
            // The finally block rebuilds the dependency list even when header or body rendering
            // throws, so the table still reacts to later sample changes.
            try
            {
                RenderHeaders();
                RenderBody();
            }
            finally
            {
                BuildDependencyList();
            }
        }

        private void RenderHeaders()
        {
            // Headers are evaluated once against the default context, which points at the first
            // matching test and peak of the current sample.
            EvaluationContext context = CreateDefaultEvaluationContext();

            for (int i = 0; i < NumberOfColumns; i++)
            {
                SetHeaderCellValue(0, i, Columns[i].HeaderFormula, context);
            }
        }

        private void RenderBody()
        {
            // The tracker is shared by every row of this render pass and decides, per group, which
            // cell results changed.
            RowTrackerContext context = new RowTrackerContext(IsSummary, Properties.IncludeDetailedResults, this);
            // The area starts with zero rows and one column per column definition; AppendRow grows
            // it row by row.
            VirtualRenderArea area = new VirtualRenderArea(0, NumberOfColumns);

            if (IsSummary)
            {
                RenderBodyOfSummary(context, area);
            }
            else
            {
                // Null when there is no context, no current sample or no processing method, in
                // which case the body stays empty.
                ISystemSuitabilityTestList list = GetTestsOfCurrentInjection();

                if (list != null)
                {
                    // The whole per-sample table forms one group.
                    context.BeginNewGroup();
                    RenderAllTestsForInjection(context, ContextHelper.CurrentSample, list, area);
                }
            }

            // The body row count must match the area before the area is copied below the header
            // rows.
            ChangeNumberOfBodyRows(area.Rows);
            area.RenderTo(Renderer, NumberOfHeaderRows, 0);
        }


        private void RenderBodyOfSummary(RowTrackerContext context, VirtualRenderArea area)
        {
            IEnumerable<IInjection> injections = GetInjectionsForSummary();

            // Any grouping value other than the two handled ones throws NotSupportedException.
            switch (Properties.Grouping)
            {
                case Grouping.ByTestCase:
                    RenderAllInjectionsForAllTestsOfAllProcessingMethods(context, injections, area);
                    break;
                case Grouping.ByInjection:
                    RenderAllTestsForAllInjections(context, injections, area);
                    break;
                default:
                    throw new NotSupportedException("enumeration value: " + Properties.Grouping);
            }
        }

        private IEnumerable<IInjection> GetInjectionsForSummary()
        {
            return ContextHelper.GetEffectiveInjections();
        }

        private void RenderAllInjectionsForAllTestsOfAllProcessingMethods(RowTrackerContext context, IEnumerable<IInjection> injections, VirtualRenderArea area)
        {
            // Rows are ordered by method, then by test, then by injection.
            foreach (IProcessingMethod method in CurrentlyUsedProcessingMethods(injections))
            {
                RenderAllInjectionsForAllTestsOfProcessingMethod(context, injections, method, area);
            }
        }

        /// <summary>
        /// Lazy iterator: it yields each method once, in order of first appearance, and skips
        /// injections without a method; a null sequence yields nothing.
        /// </summary>
        private IEnumerable<IProcessingMethod> CurrentlyUsedProcessingMethods(IEnumerable<IInjection> injections)
        {
            HashSet<IProcessingMethod> set = new HashSet<IProcessingMethod>();

            if (injections != null)
            {
                foreach (IInjection injection in injections)
                {
                    IProcessingMethod method = injection.TryGetProcessingMethod();

                    if (method != null && set.Add(method))
                    {
                        yield return method;
                    }
                }
            }
        }

        private void RenderAllInjectionsForAllTestsOfProcessingMethod(RowTrackerContext context, IEnumerable<IInjection> injections, IProcessingMethod method, VirtualRenderArea area)
        {
            // SSTCases selects automatic cases only, UnconditionalCases selects unconditional
            // only, AllCases selects both; any other value leaves both flags false.
            bool automaticCases = Properties.CaseTypesToShow == CaseTypesToShowEnum.SSTCases || Properties.CaseTypesToShow == CaseTypesToShowEnum.AllCases;
            bool unconditionalCases = Properties.CaseTypesToShow == CaseTypesToShowEnum.UnconditionalCases || Properties.CaseTypesToShow == CaseTypesToShowEnum.AllCases;

            IEnumerable<ISystemSuitabilityTest> list = method.SystemSuitabilityTests.FilteredTestList(automaticCases, unconditionalCases);

            if (injections != null)
            {
                foreach (ISystemSuitabilityTest test in list)
                {
                    // Each test opens a new group, so group-constant hiding starts over for every
                    // test.
                    context.BeginNewGroup();
                    RenderAllInjectionsOfSingleTest(context, injections, method, test, area);                   
                }
            }
        }

        private void RenderAllInjectionsOfSingleTest(RowTrackerContext context, IEnumerable<IInjection> injections, IProcessingMethod method, ISystemSuitabilityTest test, VirtualRenderArea area)
        {
            foreach (IInjection injection in injections)
            {
                // Only injections processed by this method are rendered for its test.
                if (injection.TryGetProcessingMethod() == method)
                {
                    RenderInjection(context, injection, test, area);
                }
            }
        }

        private void RenderAllTestsForAllInjections(RowTrackerContext context, IEnumerable<IInjection> injections, VirtualRenderArea area)
        {
            if (injections != null)
            {
                foreach (IInjection injection in injections)
                {
                    // Filtering follows the table's case type setting; null means the injection
                    // has no processing method and it is skipped.
                    ISystemSuitabilityTestList associatedTests = GetAssociatedTests(injection, Properties.CaseTypesToShow);

                    if (associatedTests != null)
                    {
                        // Each injection forms its own group of test rows.
                        context.BeginNewGroup();
                        RenderAllTestsForInjection(context, injection, associatedTests, area);
                    }
                }
            }
        }

        private void RenderAllTestsForInjection(RowTrackerContext context, IInjection injection, ISystemSuitabilityTestList tests, VirtualRenderArea area)
        {
            foreach (ISystemSuitabilityTest test in tests)
            {
                RenderInjection(context, injection, test, area);
            }
        }

        private void RenderInjection(RowTrackerContext context, IInjection injection, ISystemSuitabilityTest test, VirtualRenderArea area)
        {
            // Tests that are filtered out produce no rows at all.
            if (IsIncludedInList(injection, test))
            {
                // Pairs the test with the shared evaluator; its RequiresChannel and RequiresPeak
                // flags steer chromatogram and peak lookup.
                TestCaseEvaluationData data = new TestCaseEvaluationData(m_FormulaEvaluator, test);

                // Detailed mode emits one row per aggregated injection for each base peak;
                // otherwise each injection and test pair gives at most one row.
                if (Properties.IncludeDetailedResults)
                {
                    RenderDetailedResults(context, injection, data, area);
                }
                else
                {
                    RenderResultForBaseInjection(context, injection, data, area);
                }
            }
        }

        private bool IsIncludedInList(IInjection injection, ISystemSuitabilityTest test)
        {
            // With not-executed tests included, every test is listed without evaluating it.
            if (Properties.IncludeNotExecutedTests)
            {
                return true;
            }

            // The injection must first satisfy the test's injection specification before results
            // are computed.
            if (!test.InjectionSpecification.IsSatisfiedBy(m_FormulaEvaluator, injection))
            {
                return false;
            }

            TestCaseRunner runner = new TestCaseRunner(m_FormulaEvaluator, test);
            // Included when at least one result reports itself as executed; Any stops at the first
            // such result.
            return runner.EnumerateResults(injection, false).Any(res => res.Outcome.IsExecuted);
        }

        private void RenderResultForBaseInjection(RowTrackerContext context, IInjection injection, TestCaseEvaluationData data, VirtualRenderArea area)
        {
            // The row context is switched to this injection and test before any column formula is
            // evaluated.
            context.BaseInjection = injection;
            context.TestCase = data.Test;

            IChromatogram chromatogram = GetChromatogramOrNull(data, injection);
            // Cleared first so that a peak from an earlier row cannot leak into this one when no
            // chromatogram is found.
            context.BasePeak = null;

            if (chromatogram != null)
            {
                // Only the first selected peak is used; with no match it stays null.
                context.BasePeak = data.Test.PeakSpecification.SelectPeaks(m_FormulaEvaluator, chromatogram).FirstOrDefault();
            }

            context.ConfigureInjectionOfSSTRow(injection, chromatogram, context.BasePeak);

            // May add nothing if every column is blank for this row.
            AppendRow(context, area);    
        }


        /// <summary>
        /// Renders the detailed results.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="data">The test data.</param>
        /// <param name="area">The area.</param>
        private void RenderDetailedResults(RowTrackerContext context, IInjection injection, TestCaseEvaluationData data, VirtualRenderArea area)
        {
            context.BeginDetailedResults();
            context.BaseInjection = injection;
            context.TestCase = data.Test;

            IChromatogram chromatogram = GetChromatogramOrNull(data, injection);
            // Empty by default, so the loop below is skipped when there is no chromatogram or the
            // test needs no peak.
            IEnumerable<IPeak> basePeaks = new IPeak[0];

            if (chromatogram != null && data.RequiresPeak)
            {
                basePeaks = data.Test.PeakSpecification.SelectPeaks(m_FormulaEvaluator, chromatogram);
            }

            bool hasBasePeak = false;

            foreach (IPeak basePeak in basePeaks)
            {
                RenderAllAggregatedInjections(context, basePeak, data, area);
                hasBasePeak = true;
            }
            // Without any base peak the aggregated injections are still rendered once, with a null
            // peak, so the test is not dropped.
            if (!hasBasePeak)
            {
                RenderAllAggregatedInjections(context, null, data, area);
            }
        }

        private void RenderAllAggregatedInjections(RowTrackerContext context, IPeak peak, TestCaseEvaluationData data, VirtualRenderArea area)
        {
            // Collects the injections the test's aggregation gathers around the current base
            // injection.
            List<IInjection> aggregatedInjections = data.Test.Condition.Aggregation.Collect(m_FormulaEvaluator, context.BaseInjection);

            // list is reversed so that the newest injection appears in first row
            aggregatedInjections.Reverse();

            // Marks the start of the aggregated rows for this base peak in the tracker.
            context.BeginAggregatedInjections();

            foreach (IInjection injection in aggregatedInjections)
            {
                // Restored on every row so that each aggregated row is evaluated against the same
                // base peak.
                context.BasePeak = peak;

                IChromatogram chromatogram = GetChromatogramOrNull(data, injection);
                // Looks up the peak in this injection's chromatogram that corresponds to the base
                // peak.
                IPeak aggregatedPeak = GetMatchingPeakOrNull(data, chromatogram, peak);

                context.ConfigureInjectionOfSSTRow(injection, chromatogram, aggregatedPeak);
                AppendRow(context, area);
            }
        }

        private IPeak GetMatchingPeakOrNull(TestCaseEvaluationData data, IChromatogram chromatogram, IPeak referencePeak)
        {
            IPeak matchingPeak = null;

            // Null when the test needs no peak or the injection has no chromatogram.
            if (data.RequiresPeak && chromatogram != null)
            {
                // The selector is built from the reference peak and then applied to the
                // chromatogram; it may return null.
                var selector = data.Test.PeakSpecification.GetPeakSelector(m_FormulaEvaluator, referencePeak);
                matchingPeak = selector(chromatogram);
            }

            return matchingPeak;
        }

        private static IChromatogram GetChromatogramOrNull(TestCaseEvaluationData test, IInjection injection)
        {
            IChromatogram chromatogram = null;

            // Tests that do not require a channel never get a chromatogram, even if a signal
            // exists.
            if (test.RequiresChannel)
            {
                ISignal signal = test.Test.ChannelSpecification.SelectSignal(injection);

                if (signal != null)
                {
                    chromatogram = signal.Chromatogram;
                }
            }

            return chromatogram;
        }

        private void AppendRow(RowTrackerContext context, VirtualRenderArea area)
        {
            // Rows are always appended at the end of the area, so rowIndex equals the previous row
            // count.
            int rowIndex = area.Rows;

            area.InsertRows(rowIndex, 1);

            int colIndex = 0;
            bool isRowEmpty = true;
            ReportValue computedValue;
            // Every column gets a cell: either the computed result or an empty string value.
            foreach (Column column in Columns)
            {
                if (NotHiddenAndConstantInGroup(context, column))
                {
                    computedValue = ComputeResult(column.Formula, context);

                    area.SetValue(rowIndex, colIndex, computedValue);
                    isRowEmpty = false;
                }
                else
                {
                    area.SetValue(rowIndex, colIndex, new ReportValue(""));
                }

                colIndex++;
            }

            // A row in which no column produced a value is removed again; for example, with three
            // columns all unchanged within the group, the second row of that group disappears.
            if (isRowEmpty)
            {
                area.DeleteRows(rowIndex, 1);
            }

            // Called for kept and deleted rows alike, so the tracker advances on every appended
            // row.
            context.RowFinished();
        }

        private bool NotHiddenAndConstantInGroup(RowTrackerContext context, Column column)
        {
            // True when the column has a formula and either hiding is off or the tracker reports a
            // changed result; ResultHasChanged is asked only when hiding is on.
            return column != null
                && column.Formula != null
                && (!HideGroupConstantResults || context.ResultHasChanged(column));
        }

        /// <summary>
        /// Returns null for a null injection or an injection without a processing method; otherwise
        /// a new list, possibly empty, holding the filtered tests.
        /// </summary>
        public static ISystemSuitabilityTestList GetAssociatedTests(IInjection injection, CaseTypesToShowEnum typesToShow = CaseTypesToShowEnum.AllCases)
        {
            ISystemSuitabilityTestList targetList = null;

            if (injection != null)
            {
                IProcessingMethod method = injection.TryGetProcessingMethod();

                if (method != null)
                {
                    targetList = new SystemSuitabilityTestList();

                    // This is the easiest way to add all test cases of all peaks to the list.
                    // Since the set is only a collection pool to get unique tests, it can be done this way.
                    var automaticCases = typesToShow == CaseTypesToShowEnum.SSTCases || typesToShow == CaseTypesToShowEnum.AllCases;
                    var unconditionalCases = typesToShow == CaseTypesToShowEnum.UnconditionalCases || typesToShow == CaseTypesToShowEnum.AllCases;

                    foreach (ISystemSuitabilityTest test in method.SystemSuitabilityTests.FilteredTestList(automaticCases, unconditionalCases))
                    {
                        targetList.Add(test);
                    }
                }
            }

            return targetList;
        }

        private ISystemSuitabilityTestList GetTestsOfCurrentInjection()
        {
            ISystemSuitabilityTestList list = null;

            // Without a context there is nothing to report for the current sample.
            if(Context != null)
            {
                list = GetAssociatedTests(ContextHelper.CurrentSample, Properties.CaseTypesToShow);
            }

            return list;
        }

        /// <summary>
        /// Determines whether this instance [can insert column] the specified column index.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <returns>
        ///		<c>true</c> if this instance [can insert column] the specified column index; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanInsertColumn(int columnIndex)
        {
            // Both the position and the availability of a free spreadsheet column must hold.
            return IsValidInsertOrAppendPosition(columnIndex) && IsFreeSpreadsheetColumnAvailable;
        }

        /// <summary>
        /// Appends a column with the given header and formula.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="formula"></param>
        public void AppendColumn(string header, string formula)
        {
            // Adds the column directly, without a change command, undo entry or re-render.
            var column = new Column(GetCustomFormulaSource());
            column.SetFormula(formula);
            column.SetHeaderFormula(header);
            Columns.Add(column);
        }

        /// <summary>
        /// AppendColumn to the grid control
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="header"></param>
        /// <param name="unit"></param>
        /// <param name="format"></param>
        /// <param name="injectionHeader"></param>
        /// <param name="channelHeader"></param>
        /// <param name="componentHeader"></param>
        void IColumnInitializable.AppendColumn(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
        {
            // Also sets the unit, injection, channel and component formulas and the body number
            // format, again without a command or render.
            var column = new Column(GetCustomFormulaSource());
            column.SetFormula(formula);
            column.SetHeaderFormula(header);
            column.SetUnitFormula(unit);
            column.SetInjectionFormula(injectionHeader);
            column.SetChannelFormula(channelHeader);
            column.SetComponentFormula(componentHeader);
            column.CachedColumnInformation.BodyNumberFormat = format;
            Columns.Add(column);
        }

        /// <summary>
        /// Inserts the column.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        public override void InsertColumn(int columnIndex)
        {
            // Invalid positions throw ArgumentOutOfRangeException instead of being ignored.
            if (!CanInsertColumn(columnIndex))
            {
                throw new ArgumentOutOfRangeException("columnIndex");
            }

            // Inserts an empty column directly into the list; no undo entry is created here.
            Columns.Insert(columnIndex, new Column(GetCustomFormulaSource()));
        }

        /// <summary>
        /// Inserts the column.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        public override void InsertAndEditColumn(int columnIndex)
        {
            // Column stays null when the index is not an existing column, for example the append
            // position after the last column.
            Column column = null;

            if (IsValidColumnIndex(columnIndex))
            {
                column = Columns[columnIndex];
            }

            ReportTableCommands.InsertColumn(this, columnIndex, column);
        }

        /// <summary>
        /// Deletes the column.
        /// </summary>
        /// <param name="selection">The column selection.</param>
        public override void DeleteColumn(ColumnSelection selection)
        {
            // Deletion is routed through the command helper.
            ReportTableCommands.DeleteColumn(this, selection);
        }

        /// <summary>
        /// Determines whether this instance [can edit column] the specified column index.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <returns>
        ///		<c>true</c> if this instance [can edit column] the specified column index; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanEditColumn(int columnIndex)
        {
            return IsValidColumnIndex(columnIndex);
        }

        /// <summary>
        /// Edits the column.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        public override void EditColumn(int columnIndex)
        {
            if (CanEditColumn(columnIndex))
            {
                // Copies the renderer's current format of the column's first body cell into the
                // column before the property page opens.
                Columns[columnIndex].CachedColumnInformation.BodyNumberFormat = Renderer.GetFormat(NumberOfHeaderRows, columnIndex);
                ReportTableCommands.ShowColumnProperties(this);
            }
        }

        /// <summary>
        /// Commands the state.
        /// </summary>
        /// <param name="statusId">The command.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public override object QueryStatus(string statusId, object parameter)
        {
            // Unrecognized status ids go to the base class.
            switch (statusId)
            {
                case PropertiesXmlId:
                    return Properties;

                case "SelectedColumnIndex":
                    return SelectedColumnIndex;

                case "ReportContext":
                    // A fresh default context is built on each query.
                    return CreateDefaultEvaluationContext();

                default:
                    return base.QueryStatus(statusId, parameter);
            }
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        public override void Execute(IChangeCommand command)
        {
            // Runs before every command, including those forwarded to the base class.
            PrepareCommandExecution();

            switch(command.CommandId)
            {
                case "InsertColumn":
                    InsertColumn((ChangeCommand<ColumnData[], ColumnSelection>)command);
                    break;

                case "RemoveColumn":
                    RemoveColumn((ChangeCommand<ColumnSelection, ColumnData[]>)command);
                    break;

                case "EditColumn":
                    EditColumn((ChangeCommand<ColumnData[]>)command);
                    break;            

                case "IncludeDetailedResults":
                    SetIncludeDetailedResults((ChangeCommand<bool>)command);
                    break;

                case "IncludeNotExecutedTests":
                    SetIncludeNotExecutedTests((ChangeCommand<bool>)command);
                    break;

                case "Grouping":
                    SetGrouping((ChangeCommand<Grouping>)command);
                    break;

                case "CaseTypesToShow":
                    SetCaseTypesToShow((ChangeCommand<CaseTypesToShowEnum>)command);
                    break;

                default:
                    base.Execute(command);
                    break;
            }

            // Each executed command, whether handled here or by the base class, is added to
            // undo/redo when an environment is present.
            if(Environment != null)
            {
                Environment.UndoRedo.AddCommand(command, this);
            }
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            // Commands handled in Execute are always allowed; the rest are decided by the base
            // class.
            switch(command.CommandId)
            {
                case "InsertColumn":
                case "RemoveColumn":
                case "EditColumn":
                case "IncludeDetailedResults":
                case "IncludeNotExecutedTests":
                case "Grouping":
                case "CaseTypesToShow":
                    return MayExecuteResult.Ok;

                default:
                    return base.MayExecute(command);
            }
        }

        private void RemoveColumn(ChangeCommand<ColumnSelection, ColumnData[]> command)
        {
            CurrentSelection.Restore();

            // Last row index of the rendered range; for example 10 rows plus 2 additional footer
            // rows gives 11.
            int lastRow = NumberOfRows - 1 + DetectAdditionalFooterRows();

            // Indices are processed from last to first so that removing one column does not shift
            // the indices still to be removed; removing 1 and 3 deletes 3 first.
            foreach (ColumnIndex colIndex in command.Value.Indices.Reverse())
            {
                int index = colIndex;
                if (IsValidColumnIndex(index))
                {
                    Columns.RemoveAt(index);
                    // The renderer cells of that column are deleted and the cells to the right
                    // shift left, keeping renderer and list aligned.
                    Renderer.DeleteRange(ShiftType.Left, new CellRange(index, 0, index, lastRow));
                }
            }

            // A full render is done only when group-constant hiding is on; otherwise the shifted
            // renderer cells are kept.
            if(HideGroupConstantResults)
            {
                Render();
            }

            OnStatusChanged(new StatusChangedEventArgs("SelectedColumnIndexChanged"));
            OnReportTablePropertiesChanged();
        }

        private void InsertColumn(ChangeCommand<ColumnData[], ColumnSelection> command)
        {
            // The base helper supplies each target index and column; the callback puts them into
            // the list.
            InsertColumn(command, (i, column) =>
            {
                Columns.Insert(i.Value, (Column)column);
            });

            OnReportTablePropertiesChanged();
        }

        private void EditColumn(ChangeCommand<ColumnData[]> command)
        {
            EditColumns(command, (i, c) =>
            {
                // Replaces the column object at that index with the edited one.
                Columns[i] = (Column)c;
            });

            OnReportTablePropertiesChanged();
        }

        private void SetIncludeDetailedResults(ChangeCommand<bool> command)
        {
            // No render here; re-rendering happens in Properties_Changed when the properties raise
            // Changed.
            Properties.IncludeDetailedResults = command.Value;
        }

        private void SetIncludeNotExecutedTests(ChangeCommand<bool> command)
        {
            Properties.IncludeNotExecutedTests = command.Value;
        }

        private void SetGrouping(ChangeCommand<Grouping> command)
        {
            Properties.Grouping = command.Value;
        }

        private void SetCaseTypesToShow(ChangeCommand<CaseTypesToShowEnum> command)
        {
            Properties.CaseTypesToShow = command.Value;
        }

        public override bool HasEditableProperties
        {
            get { return true; }
        }

        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            // The property window title follows the table mode.
            var content = new PropertyWindowContent()
            {
                ChangeCommandTarget = commandTarget,
                SourceName = IsSummary ? Resources.RIBBON_TAB_TITLE_SST_SUMMARY : Resources.RIBBON_TAB_TITLE_SST_REPORT
            };

            content.Add(Resources.PAGE_NAME_SST_CASE_TYPE_FILTER, typeof(FilterByCasePropertiesDialog), HelpTopicId.RepTab_SystemSuitabilityTest_CaseTypeFilter);
            content.Add(Resources.PAGE_NAME_SST_FILTER_RESULTS, typeof(FilterResultsPropertiesDialog), HelpTopicId.RepTab_SystemSuitabilityTest_FilterResults);

            // The grouping page exists only for summary tables, matching the grouping switch used
            // in rendering.
            if (IsSummary)
            {
                content.Add(Resources.PAGE_NAME_SST_SUMMARY_GROUPING_OPTIONS, typeof(GroupingOptionsPropertiesDialog), HelpTopicId.RepTab_SystemSuitabilityTest_Summary_GroupingOptions);
            }

            // The column page is created on demand and bound to the shared command object.
            content.Add(Resources.PAGE_NAME_REPORT_COLUMN, () =>
            {
                return new ColumnPropertiesPropertyPage()
                {
                    ViewModel = Commands
                };
            }, HelpTopicId.RepTab_SystemSuitabilityTest_ReportColumn);

            return content;
        }

        public ReportTableProperties Properties
        {
            get;
            private set;
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            // Marking dependencies as changed comes before the render, which rebuilds them in
            // DoRender.
            ItemDependencies.HasSomethingChanged = true;

            Render();
            OnStatusChanged(new StatusChangedEventArgs("TableProperties"));
            OnReportTablePropertiesChanged();
        }

        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            var ribbon = new GenericReportTableRibbon(Commands);

            // Keyboard accelerator for the ribbon tab.
            ribbon.InteractiveAccelerator = "TS";
            ribbon.Title = IsSummary
                ? Resources.RIBBON_TAB_TITLE_SST_SUMMARY
                : Resources.RIBBON_TAB_TITLE_SST_REPORT;

            ribbon.Add(new CaseFilterRibbonToolStrip());
            ribbon.Add(new FilterResultsRibbonToolStrip());

            // As in the property window, grouping controls appear only for summaries.
            if (IsSummary)
            {
                ribbon.Add(new GroupingOptionsRibbonToolStrip());
            }

            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());

            return ribbon;
        }

        protected override void OnSelectionChanged()
        {
            // Selection changes are ignored while the table is hidden.
            if (Visible)
            {
                ColumnSelection = GetSelectedColumnsIfOnCurrentSheet();
            }
        }

        /// <summary>
        /// Deserializes from the given CM6 XML data.
        /// </summary>
        /// <param name="node">The XML node.</param>
        /// <remarks>This method supports the deserialization of CM6 Report Views.</remarks>
        protected override void DeserializeCM6Data(XmlNode node)
        {
            base.DeserializeCM6Data(node);

            // The row count from the legacy data is forced to at least 1; 0 or a negative value
            // becomes 1.
            int rowCount = Math.Max(1, ReadXmlUtilities.GetInt(node, "RowCount"));
            NumberOfBodyRows = rowCount;

            DeserializeCm6XmlColumns(node);
            // Columns are read before the legacy properties.
            Properties.DeserializeCM6Data(node);
        }

        private void DeserializeCm6XmlColumns(XmlNode reportNode)
        {
            // Matches Col children of either list element, so both legacy column list forms load.
            XmlNodeList columnNodes = reportNode.SelectNodes("(GroupedRepAreaColumnList|SStColumnList)/Col");

            // Any existing columns are replaced by the legacy ones.
            Columns.Clear();

            Column column;

            foreach (XmlNode columnNode in columnNodes)
            {
                column = CreateColumnFromCM6Data(columnNode);
                Columns.Add(column);
            }
        }

        private static Column CreateColumnFromCM6Data(XmlNode columnXml)
        {
            string formula = ReadXmlUtilities.GetString(columnXml, "Formula");
            string header = GetHeader(columnXml);
            string format = ReadXmlUtilities.GetString(columnXml, "Format");

            // Legacy columns are created without a custom formula source.
            Column column = new Column((ICustomFormulaSource)null);

            Guid id = ReadXmlUtilities.GetGuid(columnXml, "Id");

            // An empty id keeps whatever id the new column already has.
            if (id != Guid.Empty)
                column.ColumnId = id;

            column.SetHeaderFormula(header);
            column.SetFormula(formula);

            // The legacy format is stored as the body number format.
            column.CachedColumnInformation.BodyNumberFormat = format;
            return column;
        }

        private static string GetHeader(XmlNode columnXml)
        {
            string header = string.Empty;

            // Reads the Header or the Name attribute; an empty header results when neither is
            // present.
            XmlAttribute attr = columnXml.SelectSingleNode("@Header|@Name") as XmlAttribute;

            if (attr != null)
            {
                header = attr.Value;
            }
            return header;
        }

        protected override void OnDoubleClick(int row, int column)
        {
            // The base handler always runs; column editing is added only for interactive, valid
            // header clicks.
            base.OnDoubleClick(row, column);

            if (!InteractiveMode)
                return;

            if (!IsValidColumnIndex(new ColumnIndex(column)))
                return;

            // Only a click inside the single header row opens the column editor.
            if (row < NumberOfHeaderRows)
                EditColumn(column);
        }

        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // A summary does not depend on the current sample, so only per-sample tables re-render
            // here.
            if (!IsSummary)
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
        }

        protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
            // Sample list changes affect both modes.
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        private void BuildDependencyList()
        {
            // Dependencies are rebuilt from scratch after every render.
            ItemDependencies.Clear();

            // observe sequence version
            ItemDependencies.ObserveSequenceVersion = Columns.Any(c => c.HasSequenceVersionVariable);

            // dependent on the injections in report
            if (IsSummary)
            {
                // A summary depends on all effective injections; a per-sample table only on the
                // current sample.
                ItemDependencies.AddRelatedItems(GetInjectionsForSummary());
            }
            else
            {
                ItemDependencies.AddRelatedItems(ContextHelper.CurrentSample);
            }
        }

        protected override void OnEnvironmentChanged()
        {
            // Rebuilt whenever the environment changes so formulas and filters see the new data
            // sources.
            m_FormulaEvaluator = new FormulaEvaluator(this.GetInjectionQueryDataItem(), this.GetCustomFormulaSource());
        }

        /// <summary>
        /// Shared by all instances; filled on the first GetKnownTypes call.
        /// </summary>
        static List<Type> m_KnownTypes;

        /// <summary>
        /// The list is created once and then returned on every call; there is no locking around the
        /// first creation.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypes == null)
            {
                m_KnownTypes = new List<Type>();
                m_KnownTypes.Add(typeof(Column));
                m_KnownTypes.Add(typeof(ReportTableProperties));
            }

            return m_KnownTypes;
        }

        /// <summary>
        /// Base data is read first, then properties and columns in the same order WriteTo writes
        /// them, inside the summary condition.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            DoReadOrWrite(source.Conditions, () =>
            {
                source.ReadObject<ReportTableProperties>(PropertiesXmlId, Properties, false);
                source.ReadObject<List<Column>>(ColumnXmlId, Columns, false);
            });
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            // Own data is written before the base data, the reverse of ReadFrom's order.
            DoReadOrWrite(target.Conditions, () =>
            {
                target.WriteObject(PropertiesXmlId, Properties);
                target.WriteObject(ColumnXmlId, Columns);
            });

            base.WriteTo(target);
        }

        /// <summary>
        /// The summary define wraps only the action, and the finally block removes it even if the
        /// action throws.
        /// </summary>
        private void DoReadOrWrite(ICmSerializationConditions conditions, Action action)
        {
            if (IsSummary)
            {
                conditions.AddDefine(SummaryCondition, true);
            }

            try
            {
                action();
            }
            finally
            {
                if (IsSummary)
                {
                    conditions.RemoveDefine(SummaryCondition);
                }
            }
        }

        internal override ReportTableColumnHeader GetColumnHeader(ColumnIndex columnIndex)
        {
            // No range check; an invalid index throws from the list indexer.
            return Columns[columnIndex];
        }

        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            // No additional header rows are offered, while the visible setting is still kept in
            // the properties.
            return AdditionalHeaderRows.None;
        }

        internal override AdditionalHeaderRows GetVisibleAdditionalHeaderRows()
        {
            return Properties.VisibleAdditionalHeaderRows;
        }

        internal override void SetVisibleAdditionalHeaderRows(AdditionalHeaderRows rows)
        {
            // Stores the setting, notifies listeners, then re-renders.
            Properties.VisibleAdditionalHeaderRows = rows;

            OnStatusChanged(new StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
            Render();
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Writes base data, then the properties, then the columns without their selection
            // state.
            base.WriteTo(target);
            ((ICmFormattedSerializable)Properties).WriteTo(target);
            WriteColumnsWithoutSelectionTo(target, Columns.Cast<ReportTableColumnHeader>());
        }

        #region Explicit interface implementation
        /// <summary>
        /// Exposes the protected column count to column initializers.
        /// </summary>
        int IColumnInitializable.NumberOfColumns
        {
            get { return NumberOfColumns; }
        }
        #endregion

        /// <summary>
        /// Create context of the SST report with the current injection of the context helper
        /// </summary>
        public EvaluationContext CreateDefaultEvaluationContext()
        {
            // Built from the current sample; Injection is set to the base injection so both point
            // at the same sample.
            EvaluationContext context = new EvaluationContext(ContextHelper.CurrentSample, this);
            context.Injection = context.BaseInjection;

            IChromatogram chromatogram = null;
            IPeak peak = null;

            IProcessingMethod method = context.ProcessingMethod;
            if (method != null)
            {
                var automaticCases = Properties.CaseTypesToShow == CaseTypesToShowEnum.SSTCases || Properties.CaseTypesToShow == CaseTypesToShowEnum.AllCases;
                var unconditionalCases = Properties.CaseTypesToShow == CaseTypesToShowEnum.UnconditionalCases || Properties.CaseTypesToShow == CaseTypesToShowEnum.AllCases;

                // Only the first test passing the case type filter is used; without one, the
                // context has no test, chromatogram or peak.
                ISystemSuitabilityTest test = method.SystemSuitabilityTests.FilteredTestList(automaticCases, unconditionalCases).FirstOrDefault();
                context.TestCase = test;

                if (test != null)
                {
                    ISignal signal = test.ChannelSpecification.SelectSignal(context.Injection);

                    if (signal != null)
                    {
                        chromatogram = signal.Chromatogram;
                        // The first peak selected in the test's channel becomes the base peak;
                        // with no signal, chromatogram and peak stay null.
                        peak = test.PeakSpecification.SelectPeaks(m_FormulaEvaluator, chromatogram).FirstOrDefault();
                    }
                }
            }

            context.BasePeak = peak;

            // Used for header rendering and the ReportContext status query.
            context.ConfigureInjectionOfSSTRow(context.Injection, chromatogram, peak);

            return context;
        }
    }
}
