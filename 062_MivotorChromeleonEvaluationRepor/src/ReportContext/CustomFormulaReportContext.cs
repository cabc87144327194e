// Written from the callers in 034 (the eWorkflow editor's general page tests a new custom formula in this context).
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// The report context a custom formula of a source that holds no data (an eWorkflow's sequence definition) is
    /// written and tested in: the general category and the global functions.
    /// </summary>
    public class CustomFormulaReportContext : ReportObjectBase
    {
        private readonly ICustomFormulaSource m_CustomFormulaSource;
        private ReportObjectDescription m_Description;

        public CustomFormulaReportContext(CustomFormulaReportContextInitializer initializer)
        {
            m_CustomFormulaSource = initializer.CustomFormulaSource;
        }

        /// <summary>The source whose custom formulas the formula may use.</summary>
        public ICustomFormulaSource CustomFormulaSource
        {
            get { return m_CustomFormulaSource; }
        }

        public override IReportObjectDescription Description
        {
            get
            {
                if (m_Description == null)
                {
                    m_Description = new ReportObjectDescription();
                    m_Description.AddGeneralCategory();
                    m_Description.AddGlobalFunctionsCategory();
                }
                return m_Description;
            }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (identifier.ToLower() == "gen")
            {
                return new ReportValue(new GeneralReportObject());
            }
            return GlobalFunctionsReportObject.TryGetValue(identifier, arguments)
                   ?? new ReportValue(new UnknownReportVariableException(identifier));
        }
    }
}
