using System;
using System.Globalization;

using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// <see cref="IParameterContainer"/> for concentration level.
    /// </summary>
    internal class ConcentrationLevelParameter : IParameterContainer
    {
        static public readonly int MinNumber = 1;

        /// <summary>
        /// The parameter type.
        /// </summary>
        public enum ParameterType
        {
            /// <summary>
            /// Use injection level parameter.
            /// </summary>
            Injection = 0,

            /// <summary>
            /// Use concentration number parameter.
            /// </summary>
            Number = 1,
            /// <summary>
            /// Use concentration name parameter.
            /// </summary>
            Name = 2,
        }

        /// <summary>
        /// The current type of the parameters defaults to injection.
        /// </summary>
        public ParameterType ParamType { get; set; }

        /// <summary>
        /// The default concentration number for the parameter. Defaults to 1.
        /// </summary>
        /// <remarks>The current value can be accesses via <see cref="ParamType"/>.</remarks>
        public int Number { get; set; }

        /// <summary>
        /// The default concentration name for the parameter. Defaults to an empty string.
        /// </summary>
        /// <remarks>The current value can be accesses via <see cref="ParamType"/>.</remarks>
        public string Name { get; set; }

        /// <summary>
        /// The first character of a quoted empty string is the quote character. Parse uses it to
        /// tell a name argument from a number argument.
        /// </summary>
        private static readonly char s_Quote = StringHelper.Quote(string.Empty)[0];

        /// <summary>
        /// Creates a new instance of the parameter.
        /// </summary>
        public ConcentrationLevelParameter()
        {
            SetDefaultPropertiesValues();
        }

        /// <summary>
        /// Set the default values of the properties.
        /// </summary>
        private void SetDefaultPropertiesValues()
        {
            ParamType = ParameterType.Injection;
            Number = MinNumber;
            Name = string.Empty;
        }

        /// <summary>
        /// Factory method for a concentration level parameter description.
        /// </summary>
        public static ReportVariableParameterDescription CreateDescription()
        {
            return new ReportVariableParameterDescription(0, 1)
                {
                    ParameterContainerType = typeof(ConcentrationLevelParameter),
                    EditorControlType = typeof(ConcentrationLevelParameterEditorControl)
                };
        }

        /// <inheritdoc/>
        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        /// <inheritdoc/>
        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        /// <inheritdoc/>
        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            var result = new ParameterParseResult(this, arguments);

            // With no argument the type is Injection; Number and Name keep their previous values.
            if (arguments.Length < 1)
            {
                ParamType = ParameterType.Injection;
                return result;
            }

            var argument = arguments[0];

            // A null argument becomes empty. An empty argument takes the number branch, fails to
            // parse, and reports an error.
            argument = !string.IsNullOrEmpty(argument) ? argument.Trim() : string.Empty;
            if (string.IsNullOrEmpty(argument) || argument[0] != s_Quote)
            {
                // ParamType is set to Number before validation, so it stays Number even when an
                // error is returned.
                ParamType = ParameterType.Number;
                int num;
                if (!int.TryParse(argument, NumberStyles.Integer, localization.NumberFormat, out num))
                {
                    result.Error = string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, argument);
                    return result;
                }
                // Values below 1 are rejected, for example "0" or "-3"; Number then keeps its
                // prior value.
                if (num < MinNumber)
                {
                    result.Error = string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, argument);
                    return result;
                }

                Number = num;
            }
            else
            {
                ParamType = ParameterType.Name;
                // Only the leading character is checked for a quote; the rest of the unquoting is
                // done by StringHelper.
                Name = StringHelper.Unquote(argument);
            }

            return result;
        }

        /// <inheritdoc/>
        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // Injection is the enum default (0), so it is written as no argument at all. This
            // matches Parse, which reads no argument as Injection.
            if (ParamType == default(ParameterType))
                return new string[0];

            // A number is written unquoted and a name quoted, so Parse routes each back to the
            // same ParamType.
            string argument = ParamType == ParameterType.Number ? Number.ToString(localization.NumberFormat) : StringHelper.Quote(Name);
            return new[] { argument };
        }
    }
}
