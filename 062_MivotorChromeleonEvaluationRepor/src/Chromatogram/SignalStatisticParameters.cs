/*
 * Handles a chromatogram signal-statistic call: a min, max or average mode followed by an optional
 * start/end range taken from OptionalRangeParameters. Parse resets to Min with no range, takes the
 * mode from the first argument and hands the arguments from index 1 to the base range parser.
 * ToArgumentStrings writes the quoted mode, then the range only when one is set. The header is a
 * localized per-mode title extended with that range.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    internal class SignalStatisticParameters : OptionalRangeParameters
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum SignalStatisticMode
        {
            [Choice("min", "CHOICE_SIGNAL_STATISTIC_MODE_MIN", typeof(ChromatogramVariableResources))]
            Min = 0,

            [Choice("max", "CHOICE_SIGNAL_STATISTIC_MODE_MAX", typeof(ChromatogramVariableResources))]
            Max = 1,

            [Choice("average", "CHOICE_SIGNAL_STATISTIC_MODE_AVERAGE", typeof(ChromatogramVariableResources))]
            Average = 2
        }

        public SignalStatisticMode Mode { get; set; }

        public SignalStatisticParameters()
        {
            Mode = SignalStatisticMode.Min;
        }

        public override ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);
            // Resetting first keeps values from an earlier call from surviving an invalid or
            // shorter one. Parsing "max" alone after a ranged call leaves HasRange false.
            Mode = SignalStatisticMode.Min;
            SetToDefault();
            SignalStatisticMode mode;
            // With no arguments the defaults are kept and the result reports no error; an unknown
            // mode is an error.
            if (arguments.Length > 0
                && ChoiceHelper.TryParse(StringHelper.Unquote(arguments[0]), out mode))
            {
                Mode = mode;
                // With fewer than two range values the base parser only lists Start or End as next
                // expected. A non-numeric pair leaves no range and sets no error.
                Parse(result, arguments, 1, localization);
            }
            else if (arguments.Length > 0)
            {
                result.Error = "invalid value " + arguments[0];
            }
            return result;
        }

        public override string[] ToArgumentStrings(IParserLocalization localization)
        {
            System.Collections.Generic.List<string> arguments = new System.Collections.Generic.List<string>();
            arguments.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(Mode)));
            AddArgumentStrings(arguments, localization);
            return arguments.ToArray();
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            string defaultHeader = null;
            switch (Mode)
            {
                case SignalStatisticMode.Min:
                    defaultHeader = ChromatogramVariableResources.SIGNAL_STATISTIC_MIN_HEADER;
                    break;
                case SignalStatisticMode.Max:
                    defaultHeader = ChromatogramVariableResources.SIGNAL_STATISTIC_MAX_HEADER;
                    break;
                case SignalStatisticMode.Average:
                    defaultHeader = ChromatogramVariableResources.SIGNAL_STATISTIC_AVERAGE_HEADER;
                    break;
            }
            // Stays null only when Mode holds a value outside the three members; the base header,
            // extended with the range, is used instead.
            if (defaultHeader != null)
            {
                return ExtendHeaderWithRange(defaultHeader);
            }
            return base.GetHeaderFormula(call);
        }
    }
}
