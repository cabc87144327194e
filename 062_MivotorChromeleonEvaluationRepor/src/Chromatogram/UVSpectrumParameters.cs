/*
 * Holds the arguments of a UV spectrum formula call, a retention time and a baseline correction
 * mode, and converts them to and from argument strings. Parse resets both values, reads arguments
 * in order, stops at the first it cannot read, and reports which argument should come next.
 * ToArgumentStrings writes the reverse and leaves out the mode when it equals the value Reset
 * restores, so its output parses back to the same state.
 */
using System;
using System.ComponentModel;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    [GlobalizedType(BaseName="Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class UVSpectrumParameters:IParameterContainer
    {
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_RETENTION_TIME"), Parameter(0)]
        [ParameterEditor(typeof(RetentionTimeControl))]
        public double RetentionTime
        {
            get;
            set;
        }

        [Parameter(1, Default=BaselineCorrectionMode.NoBaselineCorrection, HiddenIfDefault=true)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_UV_SPECTRUM_BASELINE_CORRECTION")]
        public BaselineCorrectionMode BaselineCorrection
        {
            get;
            set;
        }

        public UVSpectrumParameters()
        {
            Reset();
        }

        /// <summary>
        /// Parse calls this first, so any argument it cannot read leaves the value set here: time 0
        /// and correction switched on.
        /// </summary>
        private void Reset()
        {
            RetentionTime = 0;
            BaselineCorrection = BaselineCorrectionMode.BaselineCorrection;
        }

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

            int expectedParameters = 0;
            Reset();

            if (arguments.Length > 0)
            {
                double retentionTime = 0;

                // Float plus AllowThousands in the localization's number format means, for a
                // format with a comma group separator, "1,234.5" reads as 1234.5; if this fails
                // the second argument is never examined.
                if (double.TryParse(arguments[0], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                                    localization.NumberFormat, out retentionTime))
                {
                    expectedParameters = 1;

                    RetentionTime = retentionTime;

                    if (arguments.Length > 1)
                    {
                        bool useBaselineCorrection;

                        // The mode may be quoted; after unquoting, a known name counts a second
                        // accepted argument, while an unknown name keeps the reset mode and stops
                        // the count at one.
                        if (TryGetBaselineCorrection(StringHelper.Unquote(arguments[1]), out useBaselineCorrection))
                        {
                            expectedParameters = 2;
                            BaselineCorrection = useBaselineCorrection ? BaselineCorrectionMode.BaselineCorrection : BaselineCorrectionMode.NoBaselineCorrection;
                        }
                        else
                        {
                            result.Error = "baseline correction mode expected";
                        }
                    }

                }
            }

            // expectedParameters counts accepted arguments: 0 reports a missing time, 1 asks for
            // the mode next (also after a bad mode, beside its error), 2 adds nothing, and
            // arguments past the second are ignored. Example: ["2.5"] gives time 2.5, correction
            // on, no error, next expected BaselineCorrection.
            if (expectedParameters == 0)
            {
                result.Error = "retention time expected";
                result.NextExpectedParameters.Add("RetentionTime");
            }
            if (expectedParameters == 1)
            {
                result.NextExpectedParameters.Add("BaselineCorrection");
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            string[] result;

            // Correction on is what Parse restores when the second argument is absent, so it is
            // omitted; time 2.5 with correction off gives two strings, "2.5" in the localization's
            // format and the quoted choice name.
            if (this.BaselineCorrection == BaselineCorrectionMode.BaselineCorrection)
            {
                result = new string[1];
            }
            else
            {
                result = new string[2];
                result[1] = StringHelper.Quote(ChoiceHelper.ToFormulaString(this.BaselineCorrection));
            }

            result[0] = this.RetentionTime.ToString(localization.NumberFormat);

            return result;
        }

        [TypeConverter(typeof(ChoiceConverter))]
        public enum BaselineCorrectionMode
        {
            [Choice("NoBaselineCorrection", "CHOICE_UV_SPECTRUM_NO_BASELINE_CORRECTION", typeof(ChromatogramVariableResources))]
            NoBaselineCorrection = 0,
            [Choice("BaselineCorrection", "CHOICE_UV_SPECTRUM_BASELINE_CORRECTION", typeof(ChromatogramVariableResources))]
            BaselineCorrection = 1,
        }

        public static bool TryGetBaselineCorrection(string text, out bool useBaselineCorrection)
        {
            // An out parameter must be assigned on every path; false is also the correct result
            // for the two "off" names.
            useBaselineCorrection = false;

            // Comparison is ordinal and ignores case, so "subtractbackground" is accepted; a null
            // text equals none of the names and returns false.
            if (IdEquals(text, "DontSubtractBackground") || IdEquals(text, "NoBaselineCorrection"))
            {
                return true;
            }
            else if (IdEquals(text, "SubtractBackground") || IdEquals(text, "BaselineCorrection"))
            {
                useBaselineCorrection = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        private static bool IdEquals(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
