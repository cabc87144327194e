/*
 * Holds the single baseline-correction setting for a UV spectrum peak variable, and converts it
 * between formula argument strings and the enum. Parse resets the setting, then reads at most the
 * first argument, using the chromatogram-level converter to turn it into a bool. ToArgumentStrings
 * is the reverse and writes an argument only when the mode differs from the value Reset sets.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    internal class UVSpectrumParameters : IParameterContainer
    {
        #region constructor

        public UVSpectrumParameters ()
        {
            Reset ();
        }

        #endregion

        /// <summary>
        /// Sets the mode to BaselineCorrection. Both the constructor and Parse start from this
        /// value, so an empty argument list leaves correction switched on.
        /// </summary>
        private void Reset ()
        {
            BaselineCorrection = BaselineCorrectionMode.BaselineCorrection;
        }

        #region BaselineCorrection

        [Parameter (0, Default = BaselineCorrectionMode.NoBaselineCorrection, HiddenIfDefault = true)]
        [GlobalizedProperty (DisplayNameId = "PARAMETER_UV_SPECTRUM_BASELINE_CORRECTION")]
        public BaselineCorrectionMode BaselineCorrection { get; set; }

        [TypeConverter (typeof (ChoiceConverter))]
        public enum BaselineCorrectionMode
        {
            [Choice ("NoBaselineCorrection", "CHOICE_UV_SPECTRUM_NO_BASELINE_CORRECTION", typeof (PeakVariableResources))]
            NoBaselineCorrection,

            [Choice ("BaselineCorrection", "CHOICE_UV_SPECTRUM_BASELINE_CORRECTION", typeof (PeakVariableResources))]
            BaselineCorrection
        }

        #endregion

        #region IParameterContainer Member

        public string GetHeaderFormula (VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula (VariableCall call)
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse (string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult (this, arguments);
            int parameterCount = 0;
            // Clears any mode left over from an earlier parse, so an empty or failed parse does
            // not carry an old value forward.
            Reset ();

            if (arguments.Length > parameterCount) {
                bool result2;
                // Later arguments are never looked at. A rejected first argument is not consumed
                // and sets Error.
                if (Chromatogram.UVSpectrumParameters.TryGetBaselineCorrection (arguments[parameterCount].Unquote (), out result2)) {
                    ++parameterCount;
                    // The converter's true maps to BaselineCorrection and its false maps to
                    // NoBaselineCorrection.
                    BaselineCorrection = ( result2 ) ? BaselineCorrectionMode.BaselineCorrection : BaselineCorrectionMode.NoBaselineCorrection;
                }
                else {
                    result.Error = "baseline correction mode expected";
                }
            }

            // This is reached with an empty argument list or after a rejected argument. Either way
            // the caller is told that BaselineCorrection is the next parameter.
            if (parameterCount == 0) {
                result.NextExpectedParameters.Add ("BaselineCorrection");
            }

            return result;
        }

        public string[] ToArgumentStrings (IParserLocalization localization)
        {
            // When the mode equals the reset value, no argument is written, and parsing an empty
            // list gives back the same mode.
            if (BaselineCorrection == BaselineCorrectionMode.BaselineCorrection)
                return new string[0];

            return new string[] { ( BaselineCorrection.ToFormulaString ().Quote () ) };
        }

        #endregion
    }
}
