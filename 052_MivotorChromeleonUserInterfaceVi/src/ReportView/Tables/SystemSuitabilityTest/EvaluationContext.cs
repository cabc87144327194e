/*
 * Provides the formula evaluation context for a system suitability test report table. A base
 * injection and base peak act as the reference, and ConfigureInjectionOfSSTRow sets the current
 * row's injection, chromatogram, peak and component. Formula variables "sst" and "sstresult" are
 * answered by building fresh report objects from that state. The list of associated tests is
 * fetched lazily from the table for all case types and kept until BaseInjection changes. The
 * description is built on first use and kept until UpdateDescription discards it.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    class EvaluationContext : ReportTableContextBase
    {
        private IReportObjectDescription m_Description;
        /// <summary>
        /// A separate flag, rather than a null check on m_SstTests, means a null list returned by
        /// the table is also cached and not fetched again.
        /// </summary>
        private bool m_SstTestsInitialized;
        private ISystemSuitabilityTestList m_SstTests;
        private IInjection m_BaseInjection;

        public EvaluationContext(IInjection baseInjection, ReportTable table)
            : base(table)
        {
            BaseInjection = baseInjection;
        }

        public ISystemSuitabilityTest TestCase { get; set; }

        public IInjection BaseInjection
        {
            get
            {
                return m_BaseInjection;
            }
            set
            {
                // Only a different injection reference marks the cached test list as stale, so
                // assigning the same injection again keeps it.
                if (value != m_BaseInjection)
                    m_SstTestsInitialized = false;
                m_BaseInjection = value;
            }
        }

        public IPeak BasePeak { get; set; }

        private ISystemSuitabilityTestList SstTests
        {
            get
            {
                if (!m_SstTestsInitialized)
                {
                    // AllCases is always requested here, whatever case filter the table itself
                    // uses for display.
                    m_SstTests = ReportTable.GetAssociatedTests(BaseInjection, CaseTypesToShowEnum.AllCases);
                    m_SstTestsInitialized = true;
                }
                return m_SstTests;
            }
        }


        public override IReportObjectDescription Description
        {
            get
            {
                // Built on first access with the custom formula source current at that time; after
                // UpdateDescription the next access builds it again.
                if (m_Description == null)
                {
                    var customFormulaSource = GetCustomFormulaSource();
                    m_Description = new EvaluationContextDescription(customFormulaSource);
                }
                return m_Description;
            }
        }

        public override void UpdateDescription()
        {
            m_Description = null;
        }

        public void ConfigureInjectionOfSSTRow(IInjection injection, IChromatogram chromatogram, IPeak peak)
        {
            Injection = injection;
            Chromatogram = chromatogram;
            Peak = peak;
            // Component comes from the peak's assigned identification and is cleared when there is
            // no peak, so a row without a peak does not keep the previous row's component.
            if (peak != null)
            {
                Component = peak.AssignedPeakIdentification;
            }
            else
            {
                Component = null;
            }
        }




        protected override ReportValue GetAdditionalValue(string identifier, IReportVariableArguments arguments)
        {
            // Identifiers are compared in lower case, so "SST" and "SstResult" also match;
            // identifier must not be null, and any other identifier yields null.
            switch (identifier.ToLower())
            {
                case "sst":
                    return CreateSstCm6CompatibleReportValue();
                case "sstresult":
                    return CreateSstResultsReportValue();
            }
            return null;
        }

        private ReportValue CreateSstCm6CompatibleReportValue()
        {
            // The "sst" value nests both a definition object and a results object, while
            // "sstresult" gives only the results object.
            var reportObject = CreateSstCm6CompatibleReportObject(SstTests);

            return new ReportValue(reportObject);
        }

        private SystemSuitabilityTestCm6CompatibleReportObject CreateSstCm6CompatibleReportObject(ISystemSuitabilityTestList tests)
        {
            var sstDefinitionReportObject = CreateSstDefinitionReportObject(tests);
            var sstResultObject = CreateSstResultsReportObject();

            return new SystemSuitabilityTestCm6CompatibleReportObject(sstDefinitionReportObject, sstResultObject);
        }

        private SystemSuitabilityTestDefinitionReportObject CreateSstDefinitionReportObject(ISystemSuitabilityTestList tests)
        {
            var customFormulaSource = GetCustomFormulaSource();
            var injectionQueryItem = GetInjectionQueryDataItem();

            // Without a test list, TestCase is passed as null too, so the definition object never
            // gets a test case without its list.
            if (tests != null)
            {
                return new SystemSuitabilityTestDefinitionReportObject(tests, TestCase, injectionQueryItem, customFormulaSource);
            }
            return new SystemSuitabilityTestDefinitionReportObject(null, null, injectionQueryItem, customFormulaSource);
        }

        private ReportValue CreateSstResultsReportValue()
        {
            var sstResultsReportObject = CreateSstResultsReportObject();

            return new ReportValue(sstResultsReportObject);
        }

        private SystemSuitabilityTestResultsReportObject CreateSstResultsReportObject()
        {
            var injectionQueryItem = GetInjectionQueryDataItem();
            // A new results object is built on each request; it receives the reference values
            // (BaseInjection, BasePeak) and the current row's values (Injection, Peak) from
            // ConfigureInjectionOfSSTRow.
            var reportContext = new SystemSuitabilityTestResultsReportObject(TestCase, injectionQueryItem);
            reportContext.BaseInjection = BaseInjection;
            reportContext.BasePeak = BasePeak;
            reportContext.AggregatedInjection = Injection;
            reportContext.AggregatedPeak = Peak;
            return reportContext;
        }
    }
}
