/*
 * Stores a single restriction argument for a report formula parameter, as either an integer or a
 * string, and converts it to and from argument strings. Parse clears both values and then fills
 * one of them from the first argument. ToArgumentStrings returns whichever value is set.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    internal class SpectraLibRestrictionParameters : IParameterContainer
    {
        #region Properties
        public string RestrictionStringValue { get; set; }
        public int RestrictionIntValue { get; set; }
        #endregion
        #region Construction and Destruction
        public SpectraLibRestrictionParameters()
        {
            Reset();
        }

        /// <summary>
        /// Returns both values to their defaults, an int of zero and an empty string.
        /// </summary>
        private void Reset()
        {
            RestrictionIntValue = 0;
            RestrictionStringValue = string.Empty;
        }

        #endregion
        #region IParameterContainer Implementation
        public string GetHeaderFormula( VariableCall call )
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula( VariableCall call )
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse( string[] arguments, IParserLocalization localization )
        {
            var result = new ParameterParseResult( this, arguments );

            // Clears any value from an earlier Parse call, so it does not remain when the
            // arguments are empty or of the other kind.
            Reset();
            if ( arguments.Length > 0 )
            {
                int intvalue;
                // For example, "12" sets the int to 12 and leaves the string empty, while "abc"
                // fails TryParse and is stored as the string.
                if ( int.TryParse( arguments[0], out intvalue ) )
                    RestrictionIntValue = intvalue;
                else
                {
                    RestrictionStringValue = arguments[0];
                }
            }
            return result;
        }

        public string[] ToArgumentStrings( IParserLocalization localization )
        {
            // A zero int selects the string form, so a reset container returns one empty string.
            if ( RestrictionIntValue == 0 )
                return new[] { RestrictionStringValue };
            if ( string.IsNullOrEmpty( RestrictionStringValue ) )
                return new[] { RestrictionIntValue.ToString() };
            // Reached only when both values are set, which Parse does not produce.
            return new string[0];
        }

        #endregion
    }
}
