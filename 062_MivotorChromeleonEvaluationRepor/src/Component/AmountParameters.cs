using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

using IParameterContainer = Mivotor.Common.ReportFormula.Categories.IParameterContainer;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>Container for "Amount" calculation parameters</summary>
    internal class AmountParameters : IParameterContainer
    {
        /// <summary>Mode of result calculation</summary>
        public ModeEnum Mode { get; set; }

        /// <summary>Name of calibration level, cf. <see cref="CalibrationLevelName"/></summary>
        public string CalibrationLevelName { get; set; }

        /// <summary>Instantiates a new instance of this class</summary>
        public AmountParameters()
        {
            this.Reset();
        }

        /// <summary>Resets this object to a default state</summary>
        private void Reset()
        {
            this.Mode = ModeEnum.Default;
            this.CalibrationLevelName = string.Empty;
        }

        /// <summary>Returns the header formula</summary>
        /// <param name="call">Variable</param>
        /// <returns>The header formula, e.g. parameter name</returns>
        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        /// <summary>Returns the unit formula</summary>
        /// <param name="call">Variable</param>
        /// <returns>The unit formula</returns>
        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        /// <summary>Parses parameters</summary>
        /// <param name="arguments">Parameter strings</param>
        /// <param name="localization">
        /// Parser localization for decomposition of single parameter string
        /// </param>
        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            // Clears a level name left from an earlier parse, so a later min, max or empty call
            // does not carry it over.
            this.Reset();
            var result = new ParameterParseResult(this, arguments);

            if (arguments.Length == 0)
            {
                this.Mode = ModeEnum.Default;
            }
            else
            {
                // Only the first argument is read; any further ones are ignored.
                var arg = arguments[0];

                int levelNumber;
                if (int.TryParse(arg, out levelNumber))
                {
                    this.Mode = ModeEnum.LevelName;
                    // A numeric argument becomes a level name, not a level index: "03" parses to 3
                    // and is stored as the quoted text of 3, so equal numbers give one name.
                    this.CalibrationLevelName = StringHelper.Quote(levelNumber.ToString());
                }
                else
                {
                    // Lowercasing comes before unquoting, so min, "MIN" and "Max" all match the
                    // keywords below.
                    var unquoted = StringHelper.Unquote(arg.ToLowerInvariant());
                    switch (unquoted)
                    {
                        case "min":
                            this.Mode = ModeEnum.Minimum;
                            break;
                        case "max":
                            this.Mode = ModeEnum.Maximum;
                            break;
                        default:
                            this.Mode = ModeEnum.LevelName;
                            // Keeps the raw argument, not the lowercased form, so the name's case
                            // and quoting survive the round trip through ToArgumentStrings.
                            this.CalibrationLevelName = arg;
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>Returns the parameter strings</summary>
        /// <param name="localization">
        /// Parser localization used to encompass the parameter strings
        /// </param>
        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            switch (this.Mode)
            {
                case ModeEnum.Minimum:
                    // Keywords are written quoted; Parse accepts them quoted or bare.
                    return new string[1] { "\"min\"" };
                case ModeEnum.Maximum:
                    return new string[1] { "\"max\"" };
                case ModeEnum.LevelName:
                    return new string[1] { this.CalibrationLevelName };
                default:
                    // Default writes no arguments, matching Parse, which maps an empty array back
                    // to Default.
                    return new string[0];
            }
        }

        /// <summary>Mode of result calculation</summary>
        public enum ModeEnum
        {
            /// <summary>Get result of calibration level with lowest concentration (same as minimum)</summary>
            Default,

            /// <summary>Get result of calibration level with lowest concentration (same as default)</summary>
            Minimum,

            /// <summary>Get result of calibration level with highest concentration</summary>
            Maximum,

            /// <summary>Get result of calibration level selected by calibration level name</summary>
            LevelName
        }
    }
}
