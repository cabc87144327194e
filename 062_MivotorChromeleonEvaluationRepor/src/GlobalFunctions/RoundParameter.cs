using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>
    /// Represents the parameters for the global function Round
    /// </summary>
    [GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
    internal class RoundParameter : ParameterContainer
    {
        /// <summary>
        /// Numeric value
        /// </summary>
        [Parameter( 0, Default = "0" )]
        [Formula( ReportValue.ValueType.Numeric )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_ROUND_VALUE" )]
        public string Value { get; set; }

        /// <summary>
        /// Number of fractional digits (0..15).
        /// </summary>
        [Parameter( 1, Default = 0, HiddenIfDefault = true )]
        [Numeric( 0, 15, 0 )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_ROUND_DIGITS" )]
        public int Digits { get; set; }

        /// <summary>
        /// Default Midpoint rounding method
        /// </summary>
        [TypeConverter( typeof( ChoiceConverter ) )]
        public enum MidpointRounding
        {
            /// <summary>
            /// Round to the nearest number closest to the choice representing 0.
            /// </summary>
            [Choice( "to_even", "CHOICE_TO_EVEN", typeof( GlobalFunctionsResources ) )]
            ToEven,

            /// <summary>
            ///  Round to the nearest number away from the choice representing 0.
            /// </summary>
            [Choice( "away_from_zero", "CHOICE_AWAY_FROM_ZERO", typeof( GlobalFunctionsResources ) )]
            AwayFromZero
        }

        /// <summary>
        /// Midpoint rounding method. Default is <see cref="MidpointRounding.ToEven"/>.
        /// </summary>
        [Parameter( 2, Default = MidpointRounding.ToEven, HiddenIfDefault = true )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_ROUNDING_METHOD" )]
        public MidpointRounding RoundingMethod { get; set; }

        /// <summary>
        /// Initializes a new instance of the RoundParameter class
        /// </summary>
        public RoundParameter()
        {
            // The literal "0" matches the Default declared on the attribute, so a new instance
            // shows as default and evaluates to zero.
            Value = "0";
            // Digits 0 equals the attribute Default and HiddenIfDefault hides it; any value other
            // than 0 makes the parameter show. The allowed range is 0..15.
            Digits = 0;
            // ToEven must stay equal to the attribute Default so the method stays hidden. With
            // ToEven, 2.5 rounds to 2 and 3.5 to 4; AwayFromZero gives 3 and 4.
            RoundingMethod = MidpointRounding.ToEven;
        }
    }
}
