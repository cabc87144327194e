/*
 * Parses and writes back the argument list of a mass spectrum report formula. Parse reads the
 * arguments into a selection, an optional exact scan filter, a baseline correction mode and noise
 * reduction settings. ToArgumentStrings writes those values out again in the same order, so the
 * two calls round-trip. Most helpers scan the whole argument array for their own tokens, so their
 * position in the list does not matter. The chromatogram variant still reads the other settings
 * when no selection is found, but it reports an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrometryVariableResources")]
    internal class MassSpectrumParameters : IParameterContainer
    {
        MassSpectrumSelectionSettings m_SelectionSettings = new MassSpectrumSelectionSettings();
        /// <summary>
        /// Correction starts switched on, which is also what GetBaselineCorrection returns when no
        /// argument names a mode.
        /// </summary>
        UVSpectrumParameters.BaselineCorrectionMode m_BaselineCorrection = UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection;
        NoiseReductionSettings m_NoiseReductionSettings = new NoiseReductionSettings();

        [Parameter(0)]
        [ParameterEditor(typeof(MassSpectrumSelectionSettingsControl), Indent = -6)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MASS_SPECTRUM_SELECTION")]
        public MassSpectrumSelectionSettings SelectionSettings
        {
            get
            {
                return m_SelectionSettings;
            }
            set
            {
                // The setter only skips storing the same reference again; it raises nothing and
                // validates nothing, so a null value is stored as given.
                if (value != m_SelectionSettings)
                {
                    m_SelectionSettings = value;
                }
            }
        }

        [Parameter(1)]
        [ParameterEditor(typeof(MassSpectrumFilterSettingsControl), Indent = -6)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MASS_SPECTRUM_FILTER")]
        public string SpectrumFilter
        {
            get;
            set;
        }

        [Parameter(2, Default = UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection, HiddenIfDefault = true)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MASS_SPECTRUM_BASELINE_CORRECTION")]
        public UVSpectrumParameters.BaselineCorrectionMode BaselineCorrection
        {
            get
            {
                return m_BaselineCorrection;
            }
            set
            {
                if (value != m_BaselineCorrection)
                {
                    m_BaselineCorrection = value;
                }
            }
        }

        [Parameter(3)]
        [ParameterEditor(typeof(NoiseReductionControl), Indent = -6)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MASS_SPECTRUM_NOISE_REDUCTION")]
        public NoiseReductionSettings NoiseReductionSettings
        {
            get
            {
                return m_NoiseReductionSettings;
            }
            set
            {
                if (value != m_NoiseReductionSettings)
                {
                    m_NoiseReductionSettings = value;
                }
            }
        }

        /// <summary>
        /// Token that marks the next argument as the exact filter text, compared without regard to
        /// case after unquoting.
        /// </summary>
        public static readonly string SpectrumFilterIdentifier = "Filter Exact";

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        /// <summary>
        /// Fills all four settings from one argument array. The selection acts as the gate: when
        /// FromFormula finds no selection, the filter, baseline and noise settings are not read,
        /// and the result carries the invalid-arguments error.
        /// </summary>
        public virtual ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            var result = new ParameterParseResult(this, arguments);
            bool parsed = false;
            if (arguments.Length > 0)
            {
                // The selection settings parser gets true here and false in the chromatogram
                // variant. The null check below depends on FromFormula returning null when it
                // finds no usable selection.
                this.SelectionSettings = MassSpectrumSelectionSettings.FromFormula(arguments, localization.NumberFormat, true);
                if (this.SelectionSettings != null)
                {
                    this.SpectrumFilter = GetSpectrumFilter(arguments);
                    this.BaselineCorrection = GetBaselineCorrection(arguments);
                    this.NoiseReductionSettings = NoiseReductionSettings.FromFormula(arguments, localization.NumberFormat);

                    parsed = true;
                }
            }

            // Reached for an empty array as well as for a missing selection; in both cases the
            // result is returned with Error set and is not thrown.
            if (!parsed)
            {
                result.Error = MassSpectrumResources.InvalidArguments_Error;
            }
            return result;
        }

        /// <summary>
        /// Returns the argument that follows the first "Filter Exact" token, unquoted, or an empty
        /// string when there is none. For example, with arguments ..., "Filter Exact", "abc" the
        /// result is abc.
        /// </summary>
        internal static string GetSpectrumFilter(string[] arguments)
        {
            string result = string.Empty;
            for (int i = 0; i < arguments.Length; i++)
            {
                String argument = arguments[i].Unquote();
                if (String.Equals(argument, SpectrumFilterIdentifier, StringComparison.OrdinalIgnoreCase))
                {
                    // If the token is the last argument there is nothing to pair it with, so the
                    // loop goes on without breaking and the result stays empty.
                    if (i < (arguments.Length - 1))
                    {
                        result = arguments[i + 1].Unquote();
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the selection first, then the filter pair, then the baseline choice, then the
        /// noise reduction arguments. Because each parser searches the whole array, this order is
        /// for readability and is not needed to parse the list back.
        /// </summary>
        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            var arguments = new List<string>();

            arguments.AddRange(MassSpectrumSelectionSettings.ToFormula(this.SelectionSettings, localization));

            // An empty filter writes nothing, which parses back to the empty string that
            // GetSpectrumFilter returns by default.
            if (!string.IsNullOrEmpty(SpectrumFilter))
            {
                arguments.Add(SpectrumFilterIdentifier.Quote());
                arguments.Add(SpectrumFilter.Quote());
            }

            // Only the switched-off mode is written. Parsing treats a missing token as
            // BaselineCorrection, so leaving out the enabled mode still round-trips.
            if (this.BaselineCorrection == UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection)
            {
                arguments.Add(ChoiceHelper.ToFormulaString(this.BaselineCorrection).Quote());
            }

            arguments.AddRange(NoiseReductionSettings.ToFormula(this.NoiseReductionSettings, localization.NumberFormat));

            return arguments.ToArray();
        }

        /// <summary>
        /// Walks the arguments until one is recognized as a baseline correction token. The first
        /// recognized token decides the mode, and later ones are ignored.
        /// </summary>
        internal static UVSpectrumParameters.BaselineCorrectionMode GetBaselineCorrection(string[] arguments)
        {
            UVSpectrumParameters.BaselineCorrectionMode result = UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection;
            for (int i = 0; i < arguments.Length; i++)
            {
                bool correct;

                if (Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.UVSpectrumParameters.TryGetBaselineCorrection(arguments[i].Unquote(), out correct))
                {
                    // A recognized token that means "correct" keeps the enabled default, so only
                    // an explicit "off" changes the result.
                    if (!correct)
                    {
                        result = UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection;
                    }
                    break;
                }
            }
            return result;
        }


    }

    /// <summary>
    /// Variant for chromatogram formulas. It reads the filter, baseline and noise settings even
    /// when the arguments name no selection.
    /// </summary>
    internal class ChromatogramMassSpectrumParameters : MassSpectrumParameters
    {
        public override ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            var result = new ParameterParseResult(this, arguments);
            bool parsed = false;
            if (arguments.Length > 0)
            {
                this.SelectionSettings = MassSpectrumSelectionSettings.FromFormula(arguments, localization.NumberFormat, false);
                if (this.SelectionSettings != null)
                {
                    parsed = true;
                }
                else
                {
                    // The retention time selection is stored only so the object stays usable.
                    // parsed remains false, so the error is still reported.
                    this.SelectionSettings = new MassSpectrumSelectionSettings() { SelectionType = MassSpectrumSelectionType.RetentionTime };
                }
                // Runs whether or not a selection was found, unlike the base Parse, which stops
                // after a failed selection.
                this.SpectrumFilter = GetSpectrumFilter(arguments);
                this.BaselineCorrection = GetBaselineCorrection(arguments);
                this.NoiseReductionSettings = NoiseReductionSettings.FromFormula(arguments, localization.NumberFormat);
            }

            if (!parsed)
            {
                result.Error = MassSpectrumResources.InvalidArguments_Error;
            }
            return result;
        }
    }
}
