/*
 * Base for report table formula contexts: it passes the object name and help topic to
 * ReportObjectDescription and offers AddStandardVariables, which registers the standard set of
 * variable categories for a given injection, processing method, query and custom formula source.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Common.ReportFormula.Categories;

    internal class ReportTableContextDescriptionBase : ReportObjectDescription
    {
        /// <summary>
        /// The help topic enum is passed on as its integer value.
        /// </summary>
        protected ReportTableContextDescriptionBase(string objectName, HelpTopicId helpTopicId) : base(objectName, (int) helpTopicId)
        {
        }

        protected void AddStandardVariables(IInjection injection, IProcessingMethod processingMethod,
            IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            // A null injection gives a null sequence here, which is passed on to the custom
            // formulas category; the other categories take the injection or processing method as
            // given.
            var sequence = injection?.Sequence;
            this.AddChromatogramCategory(processingMethod);
            this.AddComponentCategory(processingMethod);
            this.AddUnidentifiedPeakGroupCategory(processingMethod);
            this.AddDetectionParameterCategory(processingMethod);
            this.AddGeneralCategory();
            this.AddInstrumentMethodCategory();
            this.AddInjectionCategory(injection);
            this.AddPeakCategories();
            this.AddProcessingMethodCategory(processingMethod);
            this.AddSequenceCategory(injection);
            this.AddAuditTrailCategory(injection);
            this.AddPreconditionCategory(injection);
            this.AddImportedPeakResultsCategories(injection);
            this.AddImportedChromatogramCategory(injection);
            this.AddMassSpectrometryCategory();
            this.AddMsDetectionParameterCategory(processingMethod);
            this.AddCustomFormulasCategory(sequence, query, null, customFormulaSource);
            this.AddPeptideCategory();
            this.AddNonTargetedMSCategory();
            this.AddFractionTubeCategory();
            this.AddFractionCategory();
            this.AddGlobalFunctionsCategory();
        }
    }
}
