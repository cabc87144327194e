/*
 * Holds the optional channel argument of a fraction report variable, naming a detection channel
 * either by number or by name. Parse fills one of the two properties from the argument list, and
 * ToArgumentStrings rebuilds the list from them, so ["3"] becomes DetectionChannelNo 3 and is
 * written back as ["3"].
 */
using System;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    internal class ChannelParameters : IParameterContainer
    {
        public int? DetectionChannelNo { get; set; }
        public string ChannelName { get; set; }

        public ChannelParameters()
        {
            Reset();
        }

        private void Reset()
        {
            DetectionChannelNo = null;
            ChannelName = null;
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
            // Reset runs first, so a rejected list leaves both properties null; an empty list is
            // accepted without error and selects no channel.
            var result = new ParameterParseResult(this, arguments);
            Reset();
            if (arguments.Length > 1)
            {
                result.Error = FractionVariableResources.ERR_PARAMETER_COUNT;
            }
            else if (arguments.Length == 1)
            {
                int number;
                // The integer test runs on the raw argument, and only text that fails it is
                // unquoted and kept as a name, so exactly one property gets set.
                if (Int32.TryParse(arguments[0], out number))
                {
                    DetectionChannelNo = number;
                }
                else
                {
                    ChannelName = StringHelper.Unquote(arguments[0]);
                }
            }
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // The number wins if both are set; an empty name counts as no name and yields an empty
            // list.
            if (DetectionChannelNo != null)
            {
                return new [] { DetectionChannelNo.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) };
            }
            if (!String.IsNullOrEmpty(ChannelName))
            {
                return new[] { StringHelper.Quote(ChannelName) };
            }
            return new string[] {};
        }
        #endregion
    }
}
