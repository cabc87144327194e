/*
 * Holds the separator argument of a fraction tube-list variable, choosing comma, semicolon or new
 * line. Parse maps the optional argument onto ValueSeparator, and ToArgumentStrings writes it
 * back. New line is encoded as no argument at all.
 */
using System;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    internal class TubeListParameters : IParameterContainer
    {
        public const string CommaValue = ",";
        public const string SemicolonValue = ";";

        public ValueSeparator Separator { get; set; }
        
        public TubeListParameters()
        {
            Reset();
        }

        /// <summary>
        /// Comma is what a new instance and a rejected argument list end with. Only parsing an
        /// empty list gives NewLine.
        /// </summary>
        private void Reset()
        {
            Separator = ValueSeparator.Comma;
        }

        /// <summary>
        /// NewLine and any value without a case give an empty string. ToArgumentStrings handles
        /// NewLine itself by returning an empty array.
        /// </summary>
        private string ToString(ValueSeparator separator)
        {
            switch (separator)
            {
                case ValueSeparator.Comma:
                    return StringHelper.Quote(CommaValue);
                case ValueSeparator.Semicolon:
                    return StringHelper.Quote(SemicolonValue);
                case ValueSeparator.NewLine:
                default:
                    return String.Empty;
            }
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
            if (arguments.Length > 1)
            {
                result.Error = FractionVariableResources.ERR_PARAMETER_COUNT;
            }
            else if (arguments.Length == 0)
            {
                // An empty list means NewLine, not the Comma default, so the empty array from
                // ToArgumentStrings reads back as NewLine.
                Separator = ValueSeparator.NewLine;
            }
            else
            {
                var value = StringHelper.Unquote(arguments[0]);
                // Compared after unquoting; a separator other than comma or semicolon is rejected.
                if (string.Equals(value, CommaValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    Separator = ValueSeparator.Comma;
                }
                else if (string.Equals(value, SemicolonValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    Separator = ValueSeparator.Semicolon;
                }
                else
                {
                    // The separator stays at the Comma set by Reset.
                    result.Error = FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE;
                }
            }
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // Example: Semicolon gives one quoted ";" argument, while NewLine gives none.
            return Separator == ValueSeparator.NewLine ? new string[] {} : new string[] { ToString(Separator) };
        }
        #endregion
        public enum ValueSeparator
        {
            NewLine,
            Comma,
            Semicolon
        }
    }
}
