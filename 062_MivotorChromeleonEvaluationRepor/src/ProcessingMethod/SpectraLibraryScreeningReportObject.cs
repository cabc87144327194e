/*
 * Answers report-formula variables about the spectra library screening settings of a processing
 * method. GetValue maps an identifier through the category to one Compute helper. Each helper
 * checks its argument count first and returns an error value rather than throwing on bad input.
 * Library lookups go through SelectByIndex or SelectByName, which wrap either the chosen reference
 * or a FormulaEvaluationException in an Errorable that is then turned into a report value.
 * Wavelength limits come from the match conditions when a range is restricted, and otherwise from
 * the injection's PDA scan axis.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    public class SpectraLibraryScreeningReportObject : ReportObjectBase
    {
        /// <summary>
        /// A null method throws at once because the variables read their settings from it; a null
        /// injection is accepted and only makes the wavelength limits fall back to the range-off
        /// text.
        /// </summary>
        public SpectraLibraryScreeningReportObject(IProcessingMethod method, IInjection injection)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            ProcessingMethod = method;
            Injection = injection;
        }

        /// <summary>
        /// Not cached: each access reads ProcessingMethod.SpectraLibraryScreening again.
        /// </summary>
        public ISpectraLibraryScreening SpectraLibraryScreening
        {
            get { return ProcessingMethod.SpectraLibraryScreening; }
        }
        public IProcessingMethod ProcessingMethod { get; private set; }
        public IInjection Injection { get; private set; }

        public override IReportObjectDescription Description
        {
            get { return SpectraLibraryScreeningReportCategory.NeutralInstance; }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            SpectraLibraryScreeningReportCategory cat = SpectraLibraryScreeningReportCategory.NeutralInstance;
            // Unknown ids fall through to an error value naming this category instead of throwing.
            switch (cat.GetIdCaseInsensitively(identifier))
            {
                case "library":
                    return ComputeLibrary(arguments);
                case "is_library_used":
                    return ComputeIsLibraryUsed(arguments);
                case "library_count":
                    return ComputeCount(arguments);
                case "match":
                    return ComputeMatch(arguments);
                case "threshold":
                    return ComputeThreshold(arguments);
                case "derivative":
                    return ComputeDerivative(arguments);
                case "wavelength_max":
                    return ComputeWavelengthMax(arguments);
                case "wavelength_min":
                    return ComputeWavelengthMin(arguments);
                case "is_filter_active":
                    return new ReportValue(SpectraLibraryScreening.CustomFilter.IsActive);
                case "filter":
                    // A null formula is reported as an empty string rather than a null value.
                    return new ReportValue(SpectraLibraryScreening.CustomFilter.ChromeleonFormula ?? String.Empty);
                default:
                    return UnknownVariableError(SpectraLibraryScreeningVariableResources.NAME_SPECTRA_LIBRARY_SCREENING_CATEGORY, identifier);
            }
        }

        private ReportValue ComputeLibrary(IReportVariableArguments arguments)
        {
            // Takes no argument or one numeric index; with none, index 0, the first library
            // reference, is used.
            if (arguments.Count != 0 && arguments.Count != 1)
            {
                return InvalidParameterCountError(0, 1);
            }

            int index = 0;
            if (arguments.Count == 1)
            {
                var arg = arguments[0];
                if (!arg.IsNumeric)
                {
                    return InvalidParameterValueError(arg.ToString());
                }
                index = ToIndex(arg);
            }

            var result = SelectByIndex(index);
            // The reported value is the library's file name without extension, taken from
            // GetLibraryName.
            return result.ToReportValue(i => GetLibraryName(i));
        }

        private Errorable<IScreeningLibraryReference> SelectByIndex(int index)
        {
            var libraryReferences = this.ProcessingMethod.SpectraLibraryScreening.LibraryReferences;
            // Indices below zero, or at or past Count, give an error result, so an empty reference
            // list fails even for the default index 0.
            if (index < 0 || index >= libraryReferences.Count)
            {
                // The exception is returned, not thrown, and becomes the error side of the
                // Errorable.
                return new FormulaEvaluationException(SpectraLibraryScreeningVariableResources.ERR_INVALID_LIBRARY_INDEX);
            }
            return new Errorable<IScreeningLibraryReference>(libraryReferences[index]);
        }

        private ReportValue ComputeIsLibraryUsed(IReportVariableArguments arguments)
        {
            // Takes nothing, meaning the first library, or a mode string plus a key; one or three
            // arguments are a count error.
            if (arguments.Count != 0 && arguments.Count != 2)
            {
                return InvalidParameterCountError(0, 2);
            }

            Errorable<IScreeningLibraryReference> result;
            if (arguments.Count == 2)
            {
                var arg = arguments[0];
                if (!arg.IsString)
                {
                    return StringExpectedError(0);
                }
                var secondArg = arguments[1];
                // Lowercased with the invariant culture, so "By Name" and "BY NUMBER" also match;
                // the second argument's type must then fit the chosen mode.
                switch (arg.StringValue.ToLowerInvariant())
                {
                    case "by name":
                        if (!secondArg.IsString)
                        {
                            return StringExpectedError(1);
                        }
                        result = SelectByName(secondArg.StringValue);
                        break;
                    case "by number":
                        if (!secondArg.IsNumeric)
                        {
                            return NumberExpectedError(1);
                        }
                        result = SelectByIndex(ToIndex(secondArg));
                        break;
                    default:
                        return InvalidParameterValueError(arg.StringValue);
                }
            }
            else
            {
                result = SelectByIndex(0);
            }
            // True only when the reference is active and its library resolves from the method; an
            // inactive or unresolvable library gives false, while a bad index or name gives an
            // error.
            return result.ToReportValue(i => i.IsActive && LibrarySearch.TryResolveSpectraLibrary(this.ProcessingMethod, i) != null);
        }

        private Errorable<IScreeningLibraryReference> SelectByName(string name)
        {
            var libraryReferences = this.ProcessingMethod.SpectraLibraryScreening.LibraryReferences;
            // String.Equals here is ordinal and case-sensitive; with duplicate names the first
            // reference in the list wins.
            var match = libraryReferences.FirstOrDefault(item => GetLibraryName(item).Equals(name));
            if (match != null)
            {
                return new Errorable<IScreeningLibraryReference>(match);
            }
            return new FormulaEvaluationException(SpectraLibraryScreeningVariableResources.ERR_LIBRARY_NOT_FOUND);
        }

        private static string GetLibraryName(IScreeningLibraryReference library)
        {
            return Path.GetFileNameWithoutExtension(library.Url.ToString());
        }

        private ReportValue ComputeCount(IReportVariableArguments arguments)
        {
            // These settings take no arguments; any argument is a count error.
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            return new ReportValue(SpectraLibraryScreening.LibraryReferences.Count);
        }

        private ReportValue ComputeMatch(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            // The enum criterion is reported as localized text, not as a number.
            string result = ReportObjectBase.ToLocalizedString(SpectraLibraryScreening.SpectraMatchConditions.MatchCriterion);
            return new ReportValue(result);
        }

        private ReportValue ComputeThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            return SpectraLibraryScreening.SpectraMatchConditions.Threshold.ToReportValue();
        }

        private ReportValue ComputeDerivative(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            string result = ReportObjectBase.ToLocalizedString(SpectraLibraryScreening.SpectraMatchConditions.SpectrumDerivative);
            return new ReportValue(result);
        }

        private ReportValue ComputeWavelengthMin(IReportVariableArguments arguments)
        {
            return ComputeWavelengthLimit(this.Injection, SpectraLibraryScreening.SpectraMatchConditions, arguments, range => range.MinimumValue, axis => axis.Min);
        }

        private ReportValue ComputeWavelengthMax(IReportVariableArguments arguments)
        {
            return ComputeWavelengthLimit(this.Injection, SpectraLibraryScreening.SpectraMatchConditions, arguments, range => range.MaximumValue, axis => axis.Max);
        }
        
        /// <summary>
        /// Shared by the min and max variables; the two selectors choose which end of the
        /// configured range or of the scan axis is read.
        /// </summary>
        internal static ReportValue ComputeWavelengthLimit(IInjection injection, ISpectraCompareConditions conditions, IReportVariableArguments arguments, Func<NumericRange, double?> rangeSelector, Func<IAxis, double> axisSelector)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            // A restricted range takes priority over the data; its bound is nullable and is passed
            // to ReportUtilities as is.
            if (conditions.RestrictWavelengthRange)
            {
                return ReportUtilities.ToReportValue(rangeSelector(conditions.WavelengthRange));  
            }
            else
            {
                // Without a restriction, the scan axis of the PDA field gives the actual limit of
                // the recorded spectra.
                ISpectralField field = TryGetSpectralField(injection);
                if (field != null)
                {
                    return new ReportValue(axisSelector(field.Metadata.ScanAxis));
                }
                else
                {
                    // With no injection or no PDA field, the text for an unrestricted range is
                    // returned instead of a number.
                    return new ReportValue(SpectraLibraryScreeningVariableResources.WAVELENGTH_RANGE_OFF);
                }
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the injection is null; otherwise it returns
        /// whatever the injection reports for the PDA detector.
        /// </summary>
        internal static ISpectralField TryGetSpectralField(IInjection injection)
        {
            ISpectralField result = null;
            if (injection != null)
            {
                result = injection.TryGetSpectralField(DetectorType.Pda);
            }
            return result;
        }
    }
}
