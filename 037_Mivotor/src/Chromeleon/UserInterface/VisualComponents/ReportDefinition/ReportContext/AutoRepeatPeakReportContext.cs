/*
 * Resolves report formula values for a peak in a batch report, answering the general and
 * report-definition categories from the report definition and leaving every other identifier to
 * the peak context it extends.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
    /// <summary>
    /// ReportContext to support "Multiple Instances for Auto Barcodes" print option in batch report.
    /// </summary>
    internal class AutoRepeatPeakReportContext : PeakReportContext
    {
        private readonly IReportDefinition m_ReportDefinition;

        #region ctor and methods
        /// <summary>
        /// The base gets the definition's data item as a custom formula source, or null when the
        /// definition is null or its data item is not one.
        /// </summary>
        public AutoRepeatPeakReportContext(IReportDefinition reportDefinition, IPeak peak, IInjectionQueryDataItem query)
            : base(peak, query, reportDefinition?.DataItem as ICustomFormulaSource)
        {
            m_ReportDefinition = reportDefinition;
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Matching ignores case, so "GEN" reaches the first case; a null identifier throws
            // here.
            switch (identifier.ToLowerInvariant())
            {
                case "gen":
                    return ReportDefinitionReportContext.GetGeneralCategoryValue(m_ReportDefinition);
                case "rdf":
                    // The current sheet is read at each call, so the value follows whichever sheet
                    // is active then.
                    return ReportDefinitionReportContext.GetReportDefinitionCategoryValue(m_ReportDefinition, m_ReportDefinition.CurrentSheet);
            }
            return base.GetValue(identifier, arguments);
        }
        #endregion
    }
}
