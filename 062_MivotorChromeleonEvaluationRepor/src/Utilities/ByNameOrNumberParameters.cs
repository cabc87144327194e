/*
 * Holds a two-form parameter for a report variable call that picks an item either by name or by a
 * whole number. Parse fills Mode, Name and Number from the formula's argument strings and reports
 * problems through ParameterParseResult.Error. ToArgumentStrings writes the current state back in
 * the two-argument form that Parse accepts, so the two round-trip. The header and unit formulas
 * are taken from the call unchanged.
 */
using System;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    internal class ByNameOrNumberParameters: IParameterContainer
    {
        public enum ModeEnum
        {
            ByName,
            ByNumber,
        };

        public ModeEnum Mode { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public ByNameOrNumberParameters()
        {
            InitializeEmpty();
        }

        private void InitializeEmpty()
        {
            // These are the defaults for new instances and for an empty argument list: by number,
            // item 1.
            Mode = ModeEnum.ByNumber;
            Name = string.Empty;
            Number = 1;
        }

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

            // One argument is read as a number, and two or more are read as mode then value, with
            // any further arguments ignored. An unknown mode sets only the error and leaves the
            // earlier Mode, Name and Number in place.
            if (arguments.Length == 0)
            {
                InitializeEmpty();
                result.Error = "argument expected";
            }
            else if (arguments.Length == 1)
            {
                ParseAndSetToByNumber(result, arguments[0]);
            }
            else
            {
                // Unquoting before lowercasing lets both "By Name" and the quoted "by name"
                // written by ToArgumentStrings match.
                var mode = StringHelper.Unquote(arguments[0]).ToLower();
                if (mode.Equals("by number"))
                {
                    ParseAndSetToByNumber(result, arguments[1]);
                }
                else if (mode.Equals("by name"))
                {
                    ParseAndSetToByName(result, arguments[1]);
                }
                else
                {
                    result.Error = string.Format("unknown mode \"{0}\"", mode);
                }
            }

            return result;
        }

        private void ParseAndSetToByNumber(ParameterParseResult result, string numberArgument)
        {
            Mode = ModeEnum.ByNumber;
            double number;
            if (double.TryParse(numberArgument, out number))
            {
                // Rounds by adding one half and then truncating: "2.5" gives 3.0 and then 3, while
                // "2.4" gives 2.9 and then 2.
                Number = (int)(number + 0.5);
            }
            else
            {
                result.Error = "number expected";
                Number = 1;
            }
        }

        private void ParseAndSetToByName(ParameterParseResult result, string nameArgument)
        {
            Mode = ModeEnum.ByName;
            Name = StringHelper.Unquote(nameArgument);
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            var args = new string[2];
            if (Mode == ModeEnum.ByName)
            {
                args[0] = "\"by name\"";
                args[1] = StringHelper.Quote(Name);
            }
            else
            {
                args[0] = "\"by number\"";
                args[1] = Number.ToString();
            }
            return args;
        }
    }
}
