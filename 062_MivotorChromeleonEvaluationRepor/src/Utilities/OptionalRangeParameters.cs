/*
 * Holds an optional numeric range that forms the last two arguments of a formula call. It also
 * serves as a base for parameter sets that put their own arguments in front of the range. The
 * protected Parse reads the pair from a given index, AddArgumentStrings writes it back only when a
 * range is set, and ExtendHeaderWithRange appends it to a header. HasRange is the flag all three
 * consult, and SetToDefault clears it together with Start and End.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;

    internal class OptionalRangeParameters : IParameterContainer
    {
        public OptionalRangeParameters()
        {
            SetToDefault();
        }

        public bool HasRange { get; set; }

        public double Start { get; set; }

        public double End { get; set; }

        protected void SetToDefault()
        {
            HasRange = false;
            Start = 0;
            End = 0;
        }

        protected void Parse(ParameterParseResult result, string[] arguments, int start, IParserLocalization localization)
        {
            SetToDefault();
            // argc counts the arguments from start onward. With none, only "Start" is listed as
            // next expected; with one, only "End". Neither case sets an error.
            var argc = arguments.Length - start;
            if (argc == 0)
            {
                result.NextExpectedParameters.Add("Start");
            }

            if (argc == 1)
            {
                result.NextExpectedParameters.Add("End");
            }

            if (argc >= 2)
            {
                // HasRange stays false from SetToDefault unless both values parse; otherwise Start
                // and End stay 0 and no range is written back.
                double val1, val2;
                // Both values use NumberStyles.Float in localization.NumberFormat, so thousands
                // separators are rejected. Any arguments after the pair are ignored.
                if (double.TryParse(arguments[start], NumberStyles.Float, localization.NumberFormat, out val1)
                    && double.TryParse(arguments[start + 1], NumberStyles.Float, localization.NumberFormat, out val2))
                {
                    // Sorted so that Start is never above End, whatever order the values came in:
                    // "5" and "2" give Start 2 and End 5.
                    Start = Math.Min(val1, val2);
                    End = Math.Max(val1, val2);
                    HasRange = true;
                }
            }
        }

        public virtual ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);
            Parse(result, arguments, 0, localization);
            return result;
        }

        protected void AddArgumentStrings(IList<string> arguments, IParserLocalization localization)
        {
            if (HasRange)
            {
                // Uses the same NumberFormat as Parse, keeping written values in the form Parse
                // reads.
                arguments.Add(Start.ToString(localization.NumberFormat));
                arguments.Add(End.ToString(localization.NumberFormat));
            }
        }

        public virtual string[] ToArgumentStrings(IParserLocalization localization)
        {
            List<string> arguments = new List<string>();
            AddArgumentStrings(arguments, localization);
            return arguments.ToArray();
        }

        public virtual string GetHeaderFormula(VariableCall call)
        {
            return ExtendHeaderWithRange(call.DefaultHeader);
        }

        protected string ExtendHeaderWithRange(string header)
        {
            if (HasRange)
            {
                // Each bound goes through ReportUtilities.ToRetentionTimeString, and the two are
                // joined by a hyphen. Start 2 and End 5 become the two formatted times around "-",
                // which is then appended to the header.
                string range = string.Format("{0}-{1}", ReportUtilities.ToRetentionTimeString(Start), ReportUtilities.ToRetentionTimeString(End));
                return ChoiceHelper.ExtendHeaderFormula(header, range);
            }
            return header;
        }

        public virtual string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }
    }
}
