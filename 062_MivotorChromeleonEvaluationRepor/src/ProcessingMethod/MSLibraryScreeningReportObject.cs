using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    /// <summary>
    /// This class contains report variables related to the MS Library Screening of the processing method
    /// </summary>
    public class MSLibraryScreeningReportObject : ReportObjectBase
    {
        #region Construction

        /// <summary>
        /// The method is required because every variable reads its screening settings; the
        /// injection is stored without a check and may be null.
        /// </summary>
        public MSLibraryScreeningReportObject(IProcessingMethod method, IInjection injection)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));

            // Screening settings are not copied here; the MSLibraryScreening property fetches them
            // from the method on each access, so it reflects the method's current state.
            this.ProcessingMethod = method;
            this.Injection = injection;
        }

        #endregion Construction

        #region Properties

        // The MS Library Screening.
        public IMSLibraryScreening MSLibraryScreening { get { return ProcessingMethod.MsLibraryScreening; } }

        // The ProcessingMethod.
        public IProcessingMethod ProcessingMethod { get; private set; }

        // The injection.
        public IInjection Injection { get; private set; }

        // The CustomReportObject description.
        public override IReportObjectDescription Description => MSLibraryScreeningReportCategory.NeutralInstance;

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Returns the value of the specified report variable.
        /// </summary>
        /// <param name="identifier">The variable name without the category name.</param>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed variable value.</returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            MSLibraryScreeningReportCategory category = MSLibraryScreeningReportCategory.NeutralInstance;

            // Identifiers are resolved case-insensitively to canonical ids, which must match the
            // case labels below exactly.
            switch (category.GetIdCaseInsensitively(identifier))
            {
                case "library":
                    return ComputeLibrary(arguments);
                case "isLibraryUsed":
                    return ComputeIsLibraryUsed(arguments);
                case "libraryCount":
                    return ComputeLibraryCount(arguments);
                case "searchType":
                    return ComputeSearchType(arguments);
                case "searchWithMolWeight":
                    return ComputeSearchWithMolWeight(arguments);
                case "molWeight":
                    return ComputeMolWeight(arguments);
                case "reverseSearch":
                    return ComputeReverseSearch(arguments);
                case "matchThreshold":
                    return ComputeMatchThreshold(arguments);
                case "reverseMatchThreshold":
                    return ComputeReverseMatchThreshold(arguments);
                case "probThreshold":
                    return ComputeProbabilityThreshold(arguments);
                default:
                    // Unknown identifiers are reported under the spectra library screening
                    // category name, not a name from this class's own resources.
                    return UnknownVariableError(SpectraLibraryScreeningVariableResources.NAME_SPECTRA_LIBRARY_SCREENING_CATEGORY, identifier);
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Computes the name of the library.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeLibrary(IReportVariableArguments arguments)
        {
            // Accepts no argument, meaning the first library, or one numeric index; a string
            // argument is rejected as an invalid value rather than looked up by name.
            if (arguments.Count != 0 && arguments.Count != 1)
                return InvalidParameterCountError(0, 1);

            int index = 0;

            if (arguments.Count == 1)
            {
                var argument = arguments[0];

                if (argument.IsNumeric)
                {
                    // The raw number is converted by ToIndex, so the base the user types in
                    // depends on that helper; the range check happens afterwards in SelectByIndex.
                    index = ToIndex(argument);
                }
                else
                {
                    return InvalidParameterValueError(argument.ToString());
                }
            }

            var result = SelectByIndex(index);
            // An out-of-range index passes through as an error value; only a found library is
            // turned into its file name.
            return result.ToReportValue(i => GetLibraryName(i));
        }

        /// <summary>
        /// Retrieves the specified library by index
        /// </summary>
        /// <param name="index">The library index, starting with 0.</param>
        /// <returns>An Errorable containing the library or an exception is index is out of bounds.</returns>
        private Errorable<IScreeningLibraryReference> SelectByIndex(int index)
        {
            var reference = MSLibraryScreening.LibraryReferences;

            // With no libraries configured any index fails, including the default zero, so the
            // parameterless variables return an error on an empty list.
            if (index < 0 || index >= reference.Count)
                return (Errorable<IScreeningLibraryReference>)new FormulaEvaluationException(MSLibraryScreeningVariableResources.ErrInvalidLibraryIndex);

            return new Errorable<IScreeningLibraryReference>(reference[index]);
        }

        /// <summary>
        /// Selects the library by name.
        /// </summary>
        /// <param name="name">The library file name.</param>
        /// <returns>An Errorable containing the library or an exception if no library has that name.</returns>
        private Errorable<IScreeningLibraryReference> SelectByName(string name)
        {
            var reference = MSLibraryScreening.LibraryReferences;
            // Names are compared ignoring case against the file name without extension; with
            // duplicate names the first library in list order wins.
            var result = reference.FirstOrDefault(item => GetLibraryName(item).Equals(name, StringComparison.OrdinalIgnoreCase));

            if (result != null)
                return new Errorable<IScreeningLibraryReference>(result);

            return (Errorable<IScreeningLibraryReference>)new FormulaEvaluationException(SpectraLibraryScreeningVariableResources.ERR_LIBRARY_NOT_FOUND);
        }

        /// <summary>
        /// Gets the name of a library.
        /// </summary>
        /// <param name="library">The library.</param>
        /// <returns>The file name.</returns>
        private static string GetLibraryName(IScreeningLibraryReference library)
        {
            // Only the file name without its extension is kept, so two libraries in different
            // folders, or with different extensions, report the same name.
            return Path.GetFileNameWithoutExtension(library.Url.ToString());
        }

        /// <summary>
        /// Computes if the Library is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeIsLibraryUsed(IReportVariableArguments arguments)
        {
            // Either no arguments, meaning the first library, or a mode string plus a reference; a
            // single argument is a count error.
            if (arguments.Count != 0 && arguments.Count != 2)
                return InvalidParameterCountError(0, 2);

            Errorable<IScreeningLibraryReference> result;

            if (arguments.Count == 2)
            {
                var modeArg = arguments[0];

                if (!modeArg.IsString)
                    return StringExpectedError(0);

                var refArg = arguments[1];

                // The mode is compared after lower-casing, so "By Name" and "BY NUMBER" are
                // accepted too.
                switch (modeArg.StringValue.ToLowerInvariant())
                {
                    case "by name":
                        if (!refArg.IsString)
                            return StringExpectedError(1);
                        // Matches a name as GetLibraryName produces it, that is, without folder or
                        // extension.
                        result = SelectByName(refArg.StringValue);
                        break;
                    case "by number":
                        if (!refArg.IsNumeric)
                            return NumberExpectedError(1);

                        result = SelectByIndex(ToIndex(refArg));
                        break;
                    default:
                        return InvalidParameterValueError(modeArg.StringValue);
                }
            }
            else
            {
                // With no arguments the answer concerns the first library and is an error when
                // none is configured.
                result = SelectByIndex(0);
            }

            // The result is the library's IsActive flag, so a configured but inactive library
            // reports false rather than an error.
            return result.ToReportValue(i => i.IsActive);
        }

        /// <summary>
        /// Computes the library count.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeLibraryCount(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            // Cast to double so the count is delivered as a report number like the other numeric
            // variables.
            return new ReportValue(MSLibraryScreening.LibraryReferences.Count);
        }

        /// <summary>
        /// Computes the search type.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeSearchType(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);

            string searchTypeStr = EnumHelper.GetEnumDescription(MSLibraryScreening.SearchType);
            string searchModeStr = EnumHelper.GetEnumDescription(MSLibraryScreening.SearchMode);

            // Combines both enum descriptions, for example "A - B" for a type described as A and a
            // mode described as B.
            return new ReportValue(searchTypeStr + " - " + searchModeStr);
        }

        /// <summary>
        /// Computes if search with molecular weight is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeSearchWithMolWeight(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            return new ReportValue(MSLibraryScreening.SearchWithMolWeight);
        }

        /// <summary>
        /// Computes the molecular weight.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeMolWeight(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            // ToReportValue decides how an unset molecular weight is shown; no default is
            // substituted here, unlike the composite scoring thresholds.
            return MSLibraryScreening.MolWeight.ToReportValue();
        }

        /// <summary>
        /// Computes if reverse search is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeReverseSearch(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            return new ReportValue(MSLibraryScreening.ReverseSearch);
        }

        /// <summary>
        /// Computes the match threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeMatchThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            return MSLibraryScreening.MatchThreshold.ToReportValue();
        }

        /// <summary>
        /// Computes the reverse match threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeReverseMatchThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            return MSLibraryScreening.ReverseMatchThreshold.ToReportValue();
        }

        /// <summary>
        /// Computes the probability threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeProbabilityThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0) return InvalidParameterCountError(0);
            return MSLibraryScreening.ProbabilityThreshold.ToReportValue();
        }

        #endregion Private methods
    }
}
