/*
 * Turns the report-formula arguments for MS detection settings into typed values and back. Both
 * category parameter classes reset to the quantitation trace before parsing, then hand the
 * trailing trace arguments to MsDetectionTraceArguments.Parse, which writes the result into
 * whichever of the two classes it was given. ToStrings builds the text form that Parse reads back,
 * using the same quoted keys and the current culture for the number.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
    /// <summary>
    /// The retention time at which a time-dependent MS detection setting is read.
    /// </summary>
    internal class MsDetectionParameterParameters : ParameterContainer
    {
        /// <summary>
        /// Read as the single positional argument of the time-dependent setting.
        /// </summary>
        [Parameter(0)]
        public double RetentionTime { get; set; }
    }

    /// <summary>
    /// The arguments of a component's MS detection settings: none (the default trace), "Quan" (the quantitation
    /// trace) or "Conf" and a trace number (a confirming trace).
    /// </summary>
    public class ComponentMsDetParamsCategoryParameters : IParameterContainer
    {
        /// <summary>
        /// Only meaningful when UseQuanTrace is false; until a "Conf" argument is parsed it holds
        /// the shared initial value.
        /// </summary>
        public int TraceNumber { get; set; } = IndvMsDetParamsParameters.ConfTraceNoInitValue;

        public bool UseQuanTrace { get; set; } = true;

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
            // Reset first so that an empty argument list, or one that fails to parse, leaves the
            // quantitation trace selected instead of whatever an earlier parse set.
            TraceNumber = IndvMsDetParamsParameters.ConfTraceNoInitValue;
            UseQuanTrace = true;
            // The trace arguments start at index 0 because this category takes no component
            // argument.
            MsDetectionTraceArguments.Parse(arguments, 0, result, this);
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            return MsDetectionTraceArguments.ToStrings(UseQuanTrace, TraceNumber);
        }
    }

    /// <summary>
    /// The arguments of the MS detection settings: the component whose settings are read ("ProcessingMethod" or
    /// empty for the processing method's, "Selected" for the current component's, else a component name) and its
    /// trace ("Quan" or "Conf" and a trace number).
    /// </summary>
    public class MsDetectionParametersCategoryParameters : IParameterContainer
    {
        public string Component { get; set; } = string.Empty;

        public int TraceNumber { get; set; } = IndvMsDetParamsParameters.ConfTraceNoInitValue;

        public bool UseQuanTrace { get; set; } = true;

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
            // Quotes around the component name are removed; with no arguments at all the component
            // is empty.
            Component = arguments.Length > 0 ? StringHelper.Unquote(arguments[0]) : string.Empty;
            TraceNumber = IndvMsDetParamsParameters.ConfTraceNoInitValue;
            UseQuanTrace = true;
            // The trace starts after the component; with only a component argument the count is 0
            // and the quantitation-trace defaults stay.
            MsDetectionTraceArguments.Parse(arguments, 1, result, this);
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // The component is always written, even when empty, so the result always has at least
            // two entries: component plus "Quan", or component plus "Conf" and a number.
            var trace = MsDetectionTraceArguments.ToStrings(UseQuanTrace, TraceNumber);
            var arguments = new string[trace.Length + 1];
            arguments[0] = StringHelper.Quote(Component ?? string.Empty);
            trace.CopyTo(arguments, 1);
            return arguments;
        }
    }

    /// <summary>
    /// The trace arguments ("Quan", or "Conf" and a number) the MS detection categories share.
    /// </summary>
    internal static class MsDetectionTraceArguments
    {
        internal static void Parse(string[] arguments, int start, ParameterParseResult result, object parameters)
        {
            // Only the arguments from start on belong to the trace; none means keep the caller's
            // defaults.
            var count = arguments.Length - start;
            if (count <= 0)
            {
                return;
            }
            var key = StringHelper.Unquote(arguments[start]);
            bool useQuanTrace;
            int traceNumber = IndvMsDetParamsParameters.ConfTraceNoInitValue;
            // Keys match case-insensitively, so "quan" and "QUAN" are accepted. "Quan" must be the
            // only trace argument, and "Conf" must be followed by exactly one integer. Example:
            // "Conf", "2" gives UseQuanTrace false and TraceNumber 2.
            if (count == 1 && string.Equals(key, IndvMsDetParamsParameters.QuanPeakId, StringComparison.InvariantCultureIgnoreCase))
            {
                useQuanTrace = true;
            }
            else if (count == 2 && string.Equals(key, IndvMsDetParamsParameters.ConfPeakId, StringComparison.InvariantCultureIgnoreCase)
                     && int.TryParse(arguments[start + 1], NumberStyles.Integer, CultureInfo.CurrentCulture, out traceNumber))
            {
                useQuanTrace = false;
            }
            else
            {
                // More than two trace arguments reports a count error. Any other mismatch reports
                // an unknown value, such as "Quan" with an extra argument or "Conf" with a
                // non-numeric number. Neither error touches the parameter fields.
                result.Error = count > 2 ? ComponentVariableResources.ERR_WRONG_PARAMERTER_COUNT : ComponentVariableResources.ERR_UNKNOWN_PARAMETER_VALUE;
                return;
            }
            // Only the two known parameter classes receive the values; any other object passed
            // here is left unchanged.
            var component = parameters as ComponentMsDetParamsCategoryParameters;
            if (component != null)
            {
                component.UseQuanTrace = useQuanTrace;
                component.TraceNumber = traceNumber;
            }
            var detection = parameters as MsDetectionParametersCategoryParameters;
            if (detection != null)
            {
                detection.UseQuanTrace = useQuanTrace;
                detection.TraceNumber = traceNumber;
            }
        }

        /// <summary>
        /// Quan gives one quoted key. Conf gives the quoted key and the number in the current
        /// culture, matching the culture Parse reads it with.
        /// </summary>
        internal static string[] ToStrings(bool useQuanTrace, int traceNumber)
        {
            return useQuanTrace
                ? new[] { StringHelper.Quote(IndvMsDetParamsParameters.QuanPeakId) }
                : new[] { StringHelper.Quote(IndvMsDetParamsParameters.ConfPeakId), traceNumber.ToString(CultureInfo.CurrentCulture) };
        }
    }
}
