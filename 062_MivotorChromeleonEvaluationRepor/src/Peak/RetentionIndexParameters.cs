/*
 * Holds the options of a retention index variable and converts them between the positional formula
 * argument list and typed properties. Parse reads up to four arguments in a fixed order:
 * interpolation function, a flag string, reference, and a condition that only counts for the
 * reference-sample case. ToArgumentStrings writes them back in that same order, so its output
 * parses into the same settings. The header and unit formulas are passed through unchanged from
 * the call.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    class RetentionIndexParameters : IParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ReferenceEnum
        {
            [Choice("current", "CHOICE_RETENTION_INDEX_REFERENCE_CURRENT", typeof(PeakVariableResources))]
            Current,
            [Choice("refSample", "CHOICE_RETENTION_INDEX_REFERENCE_REF_SAMPLE", typeof(PeakVariableResources))]
            RefSample
        }

        [TypeConverter(typeof(ChoiceConverter))]
        public enum InterpolationFunctionEnum
        {
            [Choice("lin", "CHOICE_RETENTION_INDEX_INTERPOLATION_FUNCTION_LINEAR", typeof(PeakVariableResources))]
            Linear,
            [Choice("quad", "CHOICE_RETENTION_INDEX_INTERPOLATION_FUNCTION_QUADRATIC", typeof(PeakVariableResources))]
            Quadratic,
            [Choice("cubic", "CHOICE_RETENTION_INDEX_INTERPOLATION_FUNCTION_CUBIC", typeof(PeakVariableResources))]
            Cubic,
            [Choice("log", "CHOICE_RETENTION_INDEX_INTERPOLATION_FUNCTION_LOGARITHMIC", typeof(PeakVariableResources))]
            Logarithmic
        }

        public bool SubtractDeadTime { get; set; }
        public bool Extrapolate { get; set; }
        public bool IncludeNotDetectedPeaks { get; set; }
        public InterpolationFunctionEnum InterpolationFunction { get; set; }
        public ReferenceEnum Reference { get; set; }
        public string Condition { get; set; }

        /// <summary>
        /// These defaults apply to any argument a formula leaves out, because Parse only overwrites
        /// properties for arguments that are present and does not reset them first.
        /// </summary>
        public RetentionIndexParameters()
        {
            InterpolationFunction = InterpolationFunctionEnum.Linear;
            Extrapolate = true;
            IncludeNotDetectedPeaks = true;
            SubtractDeadTime = false;
            Reference = ReferenceEnum.Current;
            Condition = "";
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);

            // Each later block also checks IsSuccess, so once one argument is rejected the
            // following ones are not applied.
            if (arguments.Length > 0)
            {
                InterpolationFunctionEnum value;
                if (ChoiceHelper.TryParse(arguments[0].Unquote(), out value))
                {
                    InterpolationFunction = value;
                }
                else
                {
                    result.Error = "invalid function " + arguments[0];
                }
            }
            if (arguments.Length > 1 && result.IsSuccess)
            {
                // Flags are matched by substring after lowercasing, so order and separators do not
                // matter: "Extr-IncExp" sets Extrapolate and IncludeNotDetectedPeaks to true and
                // SubtractDeadTime to false. When a second argument is present, any flag missing
                // from it turns that option off, even where its default is true.
                string text = arguments[1].ToLower();
                Extrapolate = text.Contains("extr");
                IncludeNotDetectedPeaks = text.Contains("incexp");
                SubtractDeadTime = text.Contains("ki");
            }
            if (arguments.Length > 2 && result.IsSuccess)
            {
                ReferenceEnum value;
                if (ChoiceHelper.TryParse(arguments[2].Unquote(), out value))
                {
                    Reference = value;
                    // A condition is read only for the reference-sample choice; with the current
                    // reference a fourth argument is ignored and Condition keeps its value.
                    if (Reference == ReferenceEnum.RefSample && arguments.Length > 3)
                    {
                        Condition = arguments[3].Unquote();
                    }
                }
                else
                {
                    result.Error = "invalid reference " + arguments[2];
                }
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            string[] ret;

            // The condition slot exists only for the reference-sample reference, mirroring Parse;
            // every other output has exactly three entries.
            if (Reference == ReferenceEnum.RefSample)
            {
                ret = new string[4];
                ret[3] = Condition.Quote();
            }
            else
            {
                ret = new string[3];
            }

            ret[0] = ChoiceHelper.ToFormulaString(InterpolationFunction).Quote();
            // Builds the flag text from the enabled options in a fixed order joined by hyphens, so
            // all three give "Extr-IncExp-KI". With none enabled the text is empty, which Parse
            // reads as all three off.
            string extrapolateNotDetected = "";
            if (Extrapolate)
            {
                extrapolateNotDetected = "Extr";
            }
            if (IncludeNotDetectedPeaks)
            {
                if (extrapolateNotDetected.Length > 0)
                    extrapolateNotDetected += "-";
                extrapolateNotDetected += "IncExp";
            }
            if (SubtractDeadTime)
            {
                if (extrapolateNotDetected.Length > 0)
                    extrapolateNotDetected += "-";
                extrapolateNotDetected += "KI";
            }
            ret[1] = extrapolateNotDetected.Quote();
            ret[2] = ChoiceHelper.ToFormulaString(Reference).Quote();

            return ret;
        }

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }
    }
}
