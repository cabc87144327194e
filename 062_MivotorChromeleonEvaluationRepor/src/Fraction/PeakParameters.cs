/*
 * Holds the peak-selection arguments of a fraction report variable: a criterion for which peak to
 * pick and an optional channel. Parse accepts up to two arguments, maps the first from its text
 * constant to PeakSelection and keeps the second as the channel. ToArgumentStrings writes them
 * back, with a null Selection standing for "Nearest". Both directions use the same text constants,
 * so changing one changes what is read and what is written.
 */
using System;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    internal class PeakParameters : IParameterContainer
    {
        public const string NearestValue = "Nearest";
        public const string WidthValue = "By Width";
        public const string Width5Value = "By Width 5%";
        public const string Width10Value = "By Width 10%";
        public const string Width50Value = "By Width 50%";
        public const string HeightValue = "By Height";
        public const string AreaValue = "By Area";

        /// <summary>
        /// Null when no second argument was given; ToArgumentStrings then emits only the selection.
        /// </summary>
        public string Channel { get; set; }
        /// <summary>
        /// Null means the nearest peak, which has no PeakSelection member of its own.
        /// </summary>
        public PeakSelection? Selection { get; set; }
 
        public PeakParameters()
        {
            Reset();
        }

        private void Reset()
        {
            Selection = null;
            Channel = null;
        }

        /// <summary>
        /// Private overload, not an override of object.ToString. Null, and any value without a
        /// case, is written as the quoted "Nearest" text.
        /// </summary>
        private string ToString(PeakSelection? selection)
        {
            if (selection.HasValue)
            {
                switch (selection.Value)
                {
                    case PeakSelection.Area:
                        return StringHelper.Quote(AreaValue);
                    case PeakSelection.Height:
                        return StringHelper.Quote(HeightValue);
                    case PeakSelection.Width:
                        return StringHelper.Quote(WidthValue);
                    case PeakSelection.Width10:
                        return StringHelper.Quote(Width10Value);
                    case PeakSelection.Width5:
                        return StringHelper.Quote(Width5Value);
                    case PeakSelection.Width50:
                        return StringHelper.Quote(Width50Value);
                }
            }
            return StringHelper.Quote(NearestValue);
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
            // Reset runs first, so a rejected list leaves Selection and Channel null. An empty
            // list is accepted without error and means "Nearest" with no channel.
            Reset();
            if (arguments.Length > 2)
            {
                result.Error = FractionVariableResources.ERR_PARAMETER_COUNT;
            }
            else if (arguments.Length > 0)
            {
                var value = StringHelper.Unquote(arguments[0]);
                // Matching uses the invariant culture and ignores case, so "by width 5%" selects
                // Width5. An explicit "Nearest" sets the same null as giving no argument.
                if (string.Equals(value, NearestValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = null;
                }
                else if (string.Equals(value, WidthValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = PeakSelection.Width;
                }
                else if (string.Equals(value, Width5Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = PeakSelection.Width5;
                }
                else if (string.Equals(value, Width10Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = PeakSelection.Width10;
                }
                else if (string.Equals(value, Width50Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = PeakSelection.Width50;
                }
                else if (string.Equals(value, HeightValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = PeakSelection.Height;
                }
                else if (string.Equals(value, AreaValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    Selection = PeakSelection.Area;
                }
                else
                {
                    // Selection stays null here, yet the channel below is still read, so a failed
                    // parse can still carry a channel.
                    result.Error = FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE;
                }
                if (arguments.Length == 2)
                {
                    // Example: the arguments By Height and Ch1 give Selection Height and Channel
                    // Ch1, both after unquoting.
                    Channel = StringHelper.Unquote(arguments[1]);
                }
            }
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // The selection is always written, even when null, so the result has one element, or
            // two when a channel is set. Only null is tested, so an empty channel string is still
            // written.
            return Channel == null ? new[] { ToString(Selection) } : new[] { ToString(Selection), StringHelper.Quote(Channel) };
        }
        #endregion
        public enum PeakSelection
        {
            Width,
            Width5,
            Width10,
            Width50,
            Height,
            Area
        }
    }
}
