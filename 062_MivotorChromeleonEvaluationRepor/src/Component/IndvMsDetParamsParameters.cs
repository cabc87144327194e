/*
 * Holds the arguments of a report variable that picks either the quantitation trace or a numbered
 * confirmation trace. Parse resets the state, then reads either one argument ("Quan") or two
 * ("Conf" and a trace number), and reports problems through the result's Error. ToArgumentStrings
 * writes the current state back in the same shape. Header and unit come unchanged from the call's
 * defaults.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    public class IndvMsDetParamsParameters : IParameterContainer
    {
        /// <summary>
        /// Default confirmation trace number, restored whenever Reset runs.
        /// </summary>
        public const int ConfTraceNoInitValue = 1;

        public const string QuanPeakId = "Quan";

        public const string ConfPeakId = "Conf";

        public int TraceNumber { get; set; }

        public bool UseQuanTrace { get; set; }

        public IndvMsDetParamsParameters()
        {
            Reset();
        }

        /// <summary>
        /// Restores the quantitation-trace default so that an earlier Parse call leaves no state
        /// behind.
        /// </summary>
        private void Reset()
        {
            TraceNumber = ConfTraceNoInitValue;
            UseQuanTrace = true;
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
            var result = new ParameterParseResult(this, arguments);

            // Because of this reset, a rejected argument list leaves the defaults in place except
            // where a value is assigned below.
            Reset();

            // A single argument must equal Quan after StringHelper.Unquote, ignoring case;
            // anything else is an error.
            if (arguments.Length == 1)
            {
                if (string.Equals(StringHelper.Unquote(arguments[0]), QuanPeakId, StringComparison.InvariantCultureIgnoreCase))
                {
                    UseQuanTrace = true;
                }
                else
                {
                    result.Error = ComponentVariableResources.ERR_UNKNOWN_PARAMETER_VALUE;
                }
            }
            else if (arguments.Length == 2)
            {
                if (string.Equals(StringHelper.Unquote(arguments[0]), ConfPeakId, StringComparison.InvariantCultureIgnoreCase))
                {
                    var traceNo = ConfTraceNoInitValue;

                    // If parsing fails, TryParse sets traceNo to 0, so TraceNumber becomes 0
                    // alongside the error. For example, "Conf" and "3" give UseQuanTrace false and
                    // TraceNumber 3.
                    if (!int.TryParse(arguments[1], out traceNo))
                    {
                        result.Error = ComponentVariableResources.ERR_UNKNOWN_PARAMETER_VALUE;
                    }

                    UseQuanTrace = false;
                    TraceNumber = traceNo;
                }
                else
                {
                    result.Error = ComponentVariableResources.ERR_UNKNOWN_PARAMETER_VALUE;
                }
            }
            else
            {
                result.Error = ComponentVariableResources.ERR_WRONG_PARAMERTER_COUNT;
            }

            return result;
        }

        /// <summary>
        /// Produces the inverse of Parse: a quoted Quan alone, or a quoted Conf followed by the
        /// trace number formatted with the current culture.
        /// </summary>
        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            string[] parameters;

            if (UseQuanTrace)
            {
                parameters = new[] { StringHelper.Quote(QuanPeakId) };
            }
            else
            {
                parameters = new[] { StringHelper.Quote(ConfPeakId), TraceNumber.ToString(CultureInfo.CurrentCulture) };
            }
            return parameters;
        }
    }
}
