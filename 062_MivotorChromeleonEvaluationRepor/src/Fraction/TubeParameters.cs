/*
 * Holds the tube argument of a fraction variable, selecting the first tube, the last tube or a
 * tube by number. Parse requires exactly one argument, and ToArgumentStrings always writes back
 * one. For example, ["7"] becomes Selection Number with TubeNumber 7 and is written back as ["7"].
 */
using System;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    internal class TubeParameters : IParameterContainer
    {
        public const string FirstValue = "First";
        public const string LastValue = "Last";
        /// <summary>
        /// TubeNumber keeps this value whenever Selection is not Number.
        /// </summary>
        private const int DefaultTubeNumber = 1;

        public TubeSelection Selection { get; set; }
        public int TubeNumber { get; set; }

        public TubeParameters()
        {
            Reset();
        }

        private void Reset()
        {
            Selection = TubeSelection.First;
            TubeNumber = DefaultTubeNumber;
        }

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
            var result = new ParameterParseResult(this, arguments);
            Reset();
            // Unlike the other fraction parameters here, an empty list is an error. Reset has
            // already set First and tube 1, so the instance stays usable.
            if (arguments.Length != 1)
            {
                result.Error = FractionVariableResources.ERR_PARAMETER_COUNT;
            }
            else
            {
                int number;
                // The integer test runs on the raw argument and keeps any value TryParse accepts,
                // zero and negative numbers included. Only text that fails it is unquoted and
                // compared with First and Last, ignoring case.
                if (Int32.TryParse(arguments[0], out number))
                {
                    Selection = TubeSelection.Number;
                    TubeNumber = number;
                }
                else
                {
                    var unquotedValue = StringHelper.Unquote(arguments[0]);
                    if (string.Equals(unquotedValue, FirstValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Selection = TubeSelection.First;
                    }
                    else if (string.Equals(unquotedValue, LastValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Selection = TubeSelection.Last;
                    }
                    else
                    {
                        // Selection stays First from Reset.
                        result.Error = FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE;
                    }
                }
            }
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            string[] arguments;
            if (Selection == TubeSelection.Number)
            {
                // CurrentCulture matches the culture Int32.TryParse uses by default when the text
                // is read back.
                arguments = new[]{ TubeNumber.ToString(System.Globalization.CultureInfo.CurrentCulture) };
            }
            else if (Selection == TubeSelection.Last)
            {
                arguments = new[] { StringHelper.Quote(LastValue) };
            }
            else
            {
                // Any selection other than Number and Last is written as First.
                arguments = new[] { StringHelper.Quote(FirstValue) };
            }
            return arguments;
        }
        #endregion
        public enum TubeSelection
        {
            First,
            Last,
            Number
        }
    }
}
