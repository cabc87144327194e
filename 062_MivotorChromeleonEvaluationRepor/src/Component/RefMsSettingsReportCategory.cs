/*
 * Defines the report category that lists the variables a report formula can read from a
 * component's reference mass spectrum settings. The variables are the filter, search type,
 * molecular-weight flag and value, reverse search, two match thresholds, and a nested reference
 * mass spectrum. One shared instance is built lazily through NeutralInstance and filled once by
 * CreateVariables. RefMsSettingsReportObject resolves identifiers against this instance and
 * answers each registered id in its switch, so adding or renaming a variable here needs a matching
 * case there.
 */
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// ReferenceMassSpectrumSettings report category.
    /// </summary>
    public class RefMsSettingsReportCategory : ReportCategory
    {
        #region Public Constants

        /// <summary>
        /// The identifier of ReferenceMassSpecReportValue.
        /// </summary>
        public const string ReferenceMassSpecId = "refMassSpec";

        #endregion // Public Constants

        #region Singleton

        /// <summary>
        /// Holds the single shared category; it stays null until NeutralInstance is first read.
        /// </summary>
        private static RefMsSettingsReportCategory s_NeutralInstance;

        /// <summary>
        /// The constructor is private, so NeutralInstance is the only way to get an instance; it
        /// passes only the display name and help topic to the base, and the variables are added
        /// afterwards by CreateVariables.
        /// </summary>
        private RefMsSettingsReportCategory() : base("Ref Mass Spectrum Settings",
             Chromeleon.Help.HelpTopicId.ChromeleonRefMassSpecSettings)
        {
        }

        /// <summary>
        /// Gets the neutral instance of the report category.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Rule requires no static exception handling")]
            get
            {
                // The first read constructs the category and registers its variables right after
                // assignment; every later read returns that same object without registering
                // anything again.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new RefMsSettingsReportCategory();
                    s_NeutralInstance.CreateVariables();
                }

                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// Creates the report variables.
        /// </summary>
        private void CreateVariables()
        {
            // The filter variable takes its display and short names from the extraction parameter
            // resources and its help topic from the MS library screening report; its id "filter"
            // must match the case label in the report object.
            AddStringVariableDescription("filter", ExtractionParametersResources.AutoFilter_DisplayName, ExtractionParametersResources.AutoFilter_ShortName,
                Chromeleon.Help.HelpTopicId.ChromeleonMsLibraryScreeningReport);

            AddStringVariableDescription("searchType", MSLibraryScreeningVariableResources.SearchType,
                MSLibraryScreeningVariableResources.SearchTypeHeader,
                Chromeleon.Help.HelpTopicId.RepVar_MSLibraryScreening_searchType);

            // Boolean and number variables pass a value type, the "\"\"" argument and a format
            // string; the number variables below use the custom format "0", so molecular weight
            // and thresholds are shown rounded to whole numbers.
            AddVariableDescription("searchWithMolWeight", MSLibraryScreeningVariableResources.SearchWithMolWeight,
                MSLibraryScreeningVariableResources.SearchWithMolWeightHeader, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat,
                NoParameters, Chromeleon.Help.HelpTopicId.RepVar_MSLibraryScreening_searchWithMolWeight);

            AddVariableDescription("molWeight", MSLibraryScreeningVariableResources.MolWeight,
                MSLibraryScreeningVariableResources.MolWeightHeader, ReportValue.ValueType.Number, "\"\"", "0",
                NoParameters, Chromeleon.Help.HelpTopicId.RepVar_MSLibraryScreening_molWeight);

            AddVariableDescription("reverseSearch", MSLibraryScreeningVariableResources.ReverseSearch,
                MSLibraryScreeningVariableResources.ReverseSearchHeader, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat,
                NoParameters, Chromeleon.Help.HelpTopicId.RepVar_MSLibraryScreening_reverseSearch);

            AddVariableDescription("matchThreshold", MSLibraryScreeningVariableResources.MatchThreshold,
                MSLibraryScreeningVariableResources.MatchThresholdHeader, ReportValue.ValueType.Number, "\"\"", "0",
                NoParameters, Chromeleon.Help.HelpTopicId.RepVar_MSLibraryScreening_matchThreshold);

            AddVariableDescription("reverseMatchThreshold", MSLibraryScreeningVariableResources.ReverseMatchThreshold,
                MSLibraryScreeningVariableResources.ReverseMatchThresholdHeader, ReportValue.ValueType.Number, "\"\"", "0",
                NoParameters, Chromeleon.Help.HelpTopicId.RepVar_MSLibraryScreening_reverseMatchThreshold);

            // Instead of a value type, this variable passes
            // MassSpectrumReportCategory.NeutralInstance as its description, so its value is a
            // nested object whose own variables can be reached from the formula.
            AddVariableDescription(ReferenceMassSpecId, ComponentVariableResources.REFERENCE_MASS_SPECTRUM, ComponentVariableResources.REFERENCE_MASS_SPECTRUM_HEADER,
                MassSpectrumReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat,
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonRefMassSpectrumMS);
        }

        #endregion Singleton

    }
}
