/*
 * Describes the spectra library screening category of report variables. Its one instance registers
 * ten variables, one for each id constant. Each registration gives a display name, a column
 * header, a value type, a quoted unit text, a number format, a parameter description and a help
 * topic. Most variables take no parameters. The library variable takes SpectraLibraryParameters,
 * and the is-library-used variable takes ByNameOrNumberParameters, edited in
 * SelectSpectraLibraryParameterEditorControl. Callers reach the category only through
 * NeutralInstance, because the constructor is private.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories
{
    public class SpectraLibraryScreeningReportCategory : ReportCategory
    {
        // Variable ids

        public const string LibraryId = "library";
        /// <summary>
        /// Each id here is the key passed as the first argument of exactly one registration in the
        /// constructor below.
        /// </summary>
        public const string IsLibraryUsedId = "is_library_used";
        public const string LibraryCountId = "library_count";
        public const string MatchId = "match";
        public const string ThresholdId = "threshold";
        public const string DerivativeId = "derivative";
        public const string WavelengthMinId = "wavelength_min";
        public const string WavelengthMaxId = "wavelength_max";
        public const string FilterId = "filter";
        public const string IsFilterActiveId = "is_filter_active";

        /// <summary>
        /// Stays null until NeutralInstance is first read, and is then reused for every later read.
        /// </summary>
        static SpectraLibraryScreeningReportCategory m_NeutralInstance;

        /// <summary>
        /// Private by default, so NeutralInstance is the only place an instance is made.
        /// </summary>
        SpectraLibraryScreeningReportCategory()
            : base(SpectraLibraryScreeningVariableResources.NAME_SPECTRA_LIBRARY_SCREENING_CATEGORY, Help.HelpTopicId.RepVar_SpectraLibraryScreening)
        {
            // Text variable whose parameter description is built automatically from the
            // SpectraLibraryParameters container type.
            this.AddVariableDescription(
                LibraryId,
                SpectraLibraryScreeningVariableResources.LIBRARY,
                SpectraLibraryScreeningVariableResources.LIBRARY_HEADER,
                ValueType.String,
                "\"\"",
                Constants.GeneralFormat,
                ReportCategory.CreateAutoParameterDescription(0, 1, typeof(SpectraLibraryParameters)),
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_library);

            // Built by hand, unlike the library variable, so that it can also name the editor
            // control to use for picking a library.
            var libUsedParams = new ReportVariableParameterDescription(1, 2);
            libUsedParams.ParameterContainerType = typeof(ByNameOrNumberParameters);
            libUsedParams.EditorControlType = typeof(SelectSpectraLibraryParameterEditorControl);

            this.AddVariableDescription(
                IsLibraryUsedId,
                SpectraLibraryScreeningVariableResources.IS_LIBRARY_USED,
                SpectraLibraryScreeningVariableResources.IS_LIBRARY_USED_HEADER,
                ValueType.Boolean,
                "\"\"",
                Constants.GeneralFormat,
                libUsedParams,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_is_library_used);

            // The format "0" shows the count with no decimal places; the variable takes no
            // parameters.
            this.AddVariableDescription(
                LibraryCountId,
                SpectraLibraryScreeningVariableResources.LIBRARY_COUNT,
                SpectraLibraryScreeningVariableResources.LIBRARY_COUNT_HEADER,
                ValueType.Number,
                "\"\"",
                "0",
                NoParameters,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_library_count);

            // Uses the shorter string-variable overload, which takes no type, unit, format or
            // parameter arguments.
            this.AddStringVariableDescription(
                MatchId,
                SpectraLibraryScreeningVariableResources.MATCH,
                SpectraLibraryScreeningVariableResources.MATCH_HEADER,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_match);

            // Numeric variable shown with the "0" format and taking no parameters.
            this.AddVariableDescription(
                ThresholdId,
                SpectraLibraryScreeningVariableResources.THRESHOLD,
                SpectraLibraryScreeningVariableResources.THRESHOLD_HEADER,
                ValueType.Number,
                "\"\"",
                "0",
                NoParameters,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_threshold);

            this.AddStringVariableDescription(
                DerivativeId,
                SpectraLibraryScreeningVariableResources.DERIVATIVE,
                SpectraLibraryScreeningVariableResources.DERIVATIVE_HEADER,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_derivative);

            // Wavelength variables pass "nm" as their quoted unit text, where the other variables
            // pass empty quotes, and use the "0.0" format to show one decimal place.
            this.AddVariableDescription(
                WavelengthMaxId,
                SpectraLibraryScreeningVariableResources.WAVELENGTH_MAX,
                SpectraLibraryScreeningVariableResources.WAVELENGTH_MAX_HEADER,
                ValueType.Number,
                "\"nm\"",
                "0.0",
                NoParameters,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_wavelength_max);

            // Registered after the maximum even though its id constant is declared first; the code
            // otherwise treats the two the same.
            this.AddVariableDescription(
                WavelengthMinId,
                SpectraLibraryScreeningVariableResources.WAVELENGTH_MIN,
                SpectraLibraryScreeningVariableResources.WAVELENGTH_MIN_HEADER,
                ValueType.Number,
                "\"nm\"",
                "0.0",
                NoParameters,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_wavelength_min);

            // Boolean variable using the general format, like is-library-used, but it takes no
            // parameters.
            this.AddVariableDescription(
                IsFilterActiveId,
                SpectraLibraryScreeningVariableResources.IsFilterActive_DisplayName,
                SpectraLibraryScreeningVariableResources.IsFilterActive_Header,
                ValueType.Boolean,
                "\"\"",
                Constants.GeneralFormat,
                NoParameters,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_is_filter_used);

            // Registered last, with the shorter string overload; its resources follow a different
            // naming style from the other variables.
            this.AddStringVariableDescription(
                FilterId,
                SpectraLibraryScreeningVariableResources.Filter_DisplayName,
                SpectraLibraryScreeningVariableResources.Filter_Header,
                Help.HelpTopicId.RepVar_SpectraLibraryScreening_filter);
        }

        /// <summary>
        /// Builds the category on first access and returns the cached instance after that.
        /// </summary>
        public static SpectraLibraryScreeningReportCategory NeutralInstance
        {
            get
            {
                if (m_NeutralInstance == null)
                {
                    m_NeutralInstance = new SpectraLibraryScreeningReportCategory();
                }
                return m_NeutralInstance;
            }
        }
    }
}
