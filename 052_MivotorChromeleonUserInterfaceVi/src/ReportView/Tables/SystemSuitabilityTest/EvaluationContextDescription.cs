/*
 * Lists the variables offered in the SST evaluation context: the standard variables, with only the
 * custom formula source given and the other three arguments null, plus the SST definition and SST
 * results categories added by extension methods.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    class EvaluationContextDescription : ReportTableContextDescriptionBase
    {
        public EvaluationContextDescription(ICustomFormulaSource customFormulaSource)
            : base("SST Evaluation Context", HelpTopicId.None)
        {
            AddStandardVariables(null, null, null, customFormulaSource);
            this.AddSSTDefinitionCategory();
            this.AddSSTResultsCategory();
        }
    }
}
