/*
 * Holds the arguments of peak report variables: each container parses a formula's argument strings
 * into properties and writes them back as argument strings, leaving out values that match its
 * defaults. FLSpectrumParameters and CalibrationPointNumberParameters derive from
 * ParameterContainer and declare their arguments only through attributes. The other four implement
 * IParameterContainer by hand. The three trace-number containers reset themselves at the start of
 * each Parse and read only the first argument. Every hand-written header and unit method returns
 * the defaults carried by the VariableCall.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    #region FL Spectrum Parameters

    /// <summary>
    /// Takes one optional argument, a fluorescence filter string, at position 0; it is edited
    /// through FluorescenceFilterControl.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    internal class FLSpectrumParameters : ParameterContainer
    {
        #region Parameters

        [Parameter(0, Default = "", HiddenIfDefault = true)]
        [ParameterEditor(typeof(FluorescenceFilterControl))]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_FL_SPECTRUM_FILTER")]
        public string Filter { get; set; }

        #endregion

        public FLSpectrumParameters()
        {
            // Starting empty matches the attribute's Default of "", so a fresh container leaves
            // the filter out of the formula (HiddenIfDefault).
            Filter = string.Empty;
        }
    }

    #endregion

    #region MS Spectrum

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrometryVariableResources")]
    internal class PeakMassSpectrumParameters : IParameterContainer
    {
        #region Parameters

        /// <summary>
        /// Backing fields start at the values that a Parse with no arguments also restores: default
        /// noise settings and BaselineCorrection mode.
        /// </summary>
        private NoiseReductionSettings m_NoiseReductionSettings = new NoiseReductionSettings();
        private UVSpectrumParameters.BaselineCorrectionMode m_BaselineCorrection = UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection;

        [ParameterEditor(typeof(MassSpectrumFilterSettingsControl), Indent = -6)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MASS_SPECTRUM_FILTER")]
        [Parameter(0, Default = "", HiddenIfDefault = true)]
        public string SpectrumFilter { get; set; }

        /// <summary>
        /// The setter assigns only when the value differs, so setting an equal value leaves the
        /// field as it is.
        /// </summary>
        [Parameter(1, Default = UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection, HiddenIfDefault = true)]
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

        [ParameterEditor(typeof(NoiseReductionControl), Indent = -6)]
        [Parameter(2)]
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

        #endregion

        #region IParameterContainer Members

        // Headers

        public string GetHeaderFormula(VariableCall call)
        {
            // No argument changes the header or unit; both come straight from the call.
            return call.DefaultHeader;
        }

        // Units

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        // Parse parameters

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            // The result wraps this container and the raw arguments, so it reflects the property
            // values set below.
            ParameterParseResult result = new ParameterParseResult(this, arguments);

            // When there are no arguments, the filter, baseline mode and noise settings return to
            // the values of a new container.
            if (arguments.Length > 0)
            {
                // Each helper receives the whole argument array and picks out its own item, so the
                // order of filter, baseline and noise arguments is left to those helpers.
                SpectrumFilter = MassSpectrumParameters.GetSpectrumFilter(arguments);
                BaselineCorrection = MassSpectrumParameters.GetBaselineCorrection(arguments);
                NoiseReductionSettings = NoiseReductionSettings.FromFormula(arguments, localization.NumberFormat);
            }
            else
            {
                // A null filter is written out the same as an empty one, because ToArgumentStrings
                // tests with IsNullOrEmpty.
                SpectrumFilter = null;
                BaselineCorrection = UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection;
                NoiseReductionSettings = new NoiseReductionSettings();
            }

            return result;
        }

        // Generate parameters

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            List<string> result = new List<string>();

            // The filter is written as a pair of quoted strings: the filter identifier, then the
            // filter text.
            if (!string.IsNullOrEmpty(SpectrumFilter))
            {
                result.Add(StringHelper.Quote(MassSpectrumParameters.SpectrumFilterIdentifier));
                result.Add(StringHelper.Quote(SpectrumFilter));
            }

            // Only NoBaselineCorrection is written, because BaselineCorrection is the mode a Parse
            // without that argument falls back to; for example, the default mode adds nothing
            // here.
            if (BaselineCorrection == UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection)
            {
                result.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(BaselineCorrection)));
            }

            // The noise settings format themselves, using the localized number format, so any
            // decimal separator follows the report's localization.
            result.AddRange(NoiseReductionSettings.ToFormula(NoiseReductionSettings, localization.NumberFormat));
            return result.ToArray();
        }

        #endregion
    }

    #endregion

    #region Confirmation Result

    /// <summary>
    /// Carries one trace number for confirmation results, 0 by default; Parse and ToArgumentStrings
    /// treat 0 as "not given".
    /// </summary>
    class PeakConfirmationResultParameters : IParameterContainer
    {
        #region Data Members

        public int TraceNumber
        {
            get;
            set;
        }

        #endregion

        #region Construction

        public PeakConfirmationResultParameters()
        {
            TraceNumber = 0;
        }

        /// <summary>
        /// Restores the constructor's default so that each Parse starts from a clean state.
        /// </summary>
        private void Reset()
        {
            TraceNumber = 0;
        }

        #endregion

        #region IParameterContainer Members

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);

            // Resetting first means that a call with no arguments, or with one that is not a
            // number, yields 0 rather than the number from an earlier Parse.
            Reset();

            if (arguments.Length > 0)
            {
                int value = 0;
                // Only arguments[0] is read and any later arguments are ignored; for example,
                // "abc" fails to parse and TraceNumber stays 0, while "2" sets it to 2.
                if (int.TryParse(arguments[0], out value))
                {
                    TraceNumber = value;
                }
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            List<string> result = new List<string>();

            // A positive number is written in the current culture, so 3 gives ["3"]; 0 or a
            // negative value gives an empty array.
            if (TraceNumber > 0)
            {
                result.Add(TraceNumber.ToString(CultureInfo.CurrentCulture));
            }

            return result.ToArray();
        }

        #endregion
    }

    #endregion

    #region Confirmation Ratio

    /// <summary>
    /// Same shape as the confirmation-result container, except that the default trace number is 1.
    /// </summary>
    class PeakConfirmationRatioParameters : IParameterContainer
    {
        #region Data Members

        public int TraceNumber
        {
            get;
            set;
        }

        #endregion

        #region Construction

        public PeakConfirmationRatioParameters()
        {
            TraceNumber = 1;
        }

        private void Reset()
        {
            TraceNumber = 1;
        }

        #endregion

        #region IParameterContainer Members

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);

            // A missing or non-numeric first argument leaves TraceNumber at 1 after this reset.
            Reset();

            if (arguments.Length > 0)
            {
                int value = 1;
                if (int.TryParse(arguments[0], out value))
                {
                    TraceNumber = value;
                }
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            List<string> result = new List<string>();

            // Only values above 1 are written, so 1 gives an empty array and 4 gives ["4"]. A
            // parsed 0 or negative number is held but not written, so parsing the output again
            // yields 1.
            if (TraceNumber > 1)
            {
                result.Add(TraceNumber.ToString(CultureInfo.CurrentCulture));
            }

            return result.ToArray();
        }

        #endregion
    }

    #endregion

    #region Confirmation Trace

    /// <summary>
    /// Identical to PeakConfirmationRatioParameters: one trace number, 1 by default and written
    /// only when it is above 1.
    /// </summary>
    class ConfirmationTraceParameters : IParameterContainer
    {
        #region Data Members

        public int TraceNumber
        {
            get;
            set;

        }

        #endregion

        #region Construction

        public ConfirmationTraceParameters()
        {
            TraceNumber = 1;
        }

        private void Reset()
        {
            TraceNumber = 1;
        }

        #endregion

        #region IParameterContainer Members

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);

            // Reset before reading, so a Parse with no arguments returns TraceNumber to 1.
            Reset();

            if (arguments.Length > 0)
            {
                int value = 1;
                // The TryParse result is used only on success; on failure TraceNumber keeps its
                // reset value of 1.
                if (int.TryParse(arguments[0], out value))
                {
                    TraceNumber = value;
                }
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            List<string> result = new List<string>();

            // Values of 1 or less produce no argument.
            if (TraceNumber > 1)
            {
                result.Add(TraceNumber.ToString(CultureInfo.CurrentCulture));
            }

            return result.ToArray();
        }

        #endregion
    }

    #endregion

    #region Calibration Point Number

    /// <summary>
    /// Takes one optional Mode argument at position 0, which defaults to Effective and is hidden
    /// from the formula when left at Effective.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    class CalibrationPointNumberParameters : ParameterContainer
    {
        #region Data members

        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
        [Parameter(0, Default = ModeEnum.Effective, HiddenIfDefault = true)]
        public ModeEnum Mode { get; set; }

        #endregion

        #region Construction

        public CalibrationPointNumberParameters()
        {
            // Matches the attribute's Default, so a new container writes no Mode argument.
            Mode = ModeEnum.Effective;
        }

        #endregion

        #region enums

        /// <summary>
        /// ChoiceConverter converts the members using their Choice attributes; each attribute gives
        /// a lower-case word and a resource key in PeakVariableResources.
        /// </summary>
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum
        {
            [Choice("standards", "CHOICE_CALIBRATION_POINT_NUMBER_STANDARDS", typeof(PeakVariableResources))]
            Standards,
            [Choice("effective", "CHOICE_CALIBRATION_POINT_NUMBER_EFFECTIVE", typeof(PeakVariableResources))]
            Effective
        }

        #endregion
    }

    #endregion
}
