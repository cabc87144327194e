/*
 * Formula evaluation context for one component or one peak of a chromatogram, built on the peak
 * context. The report definition's data item is used as the custom formula source when it is one.
 * GetValue answers the gen and rdf identifiers from the report definition and passes every other
 * identifier to the base context.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
    internal class AutoRepeatComponentReportContext : PeakReportContext
    {
        private readonly IReportDefinition m_ReportDefinition;

        /// <summary>
        /// The data item is passed to the base only if it implements ICustomFormulaSource. If it
        /// does not, or if the definition or its data item is null, null is passed instead.
        /// </summary>
        internal AutoRepeatComponentReportContext(IReportDefinition reportDefinition,
            IChromatogram chm, IComponent component, IInjectionQueryDataItem query)
            : base(component, chm, query, ((reportDefinition != null) && (reportDefinition.DataItem != null)) ? reportDefinition.DataItem as ICustomFormulaSource : null)
        {
            m_ReportDefinition = reportDefinition;
        }

                internal AutoRepeatComponentReportContext(IReportDefinition reportDefinition, IChromatogram chm, IPeak peak, IInjectionQueryDataItem query)
            : base(peak, chm, query, ((reportDefinition != null) && (reportDefinition.DataItem != null)) ? reportDefinition.DataItem as ICustomFormulaSource : null)
        {
            m_ReportDefinition = reportDefinition;
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Identifiers are lowercased in the invariant culture, so "GEN", "Gen" and "gen" all
            // reach the same case.
            switch (identifier.ToLowerInvariant())
            {
                case "gen":
                    return ReportDefinitionReportContext.GetGeneralCategoryValue(m_ReportDefinition);
                case "rdf":
                    // This needs a non-null report definition, although the constructor accepts
                    // null; without one the identifier goes to the base context.
                    if (m_ReportDefinition == null)
                        break;
                    return ReportDefinitionReportContext.GetReportDefinitionCategoryValue(m_ReportDefinition, m_ReportDefinition.CurrentSheet);
            }

            return base.GetValue(identifier, arguments);
        }
    }
}
