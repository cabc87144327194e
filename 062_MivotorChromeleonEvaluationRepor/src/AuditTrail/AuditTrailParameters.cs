/*
 * Holds the optional arguments of an audit trail report call: a time and a search direction. Parse
 * fills them from formula argument strings, and ToArgumentStrings writes them back in the same
 * order. A number in the first position sets the time, and a direction may follow it; otherwise
 * the first argument is read as the direction. Header and unit come straight from the call's
 * defaults.
 */
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    class AuditTrailParameters : IParameterContainer
    {
        AuditTrailSearchDirection? m_SearchDirection;
        double? m_Time;

        public double? Time
        {
            get
            { return m_Time; }
            set
            { m_Time = value; }
        }

        public AuditTrailSearchDirection? SearchDirection
        {
            get
            { return m_SearchDirection; }
            set
            { m_SearchDirection = value; }
        }
        /// <summary>
        /// With no arguments the result is returned untouched and both values stay null.
        /// </summary>
        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            var result = new ParameterParseResult(this, arguments);

            // Example: ["2.5"] sets Time to 2.5 and leaves SearchDirection null, while a first
            // argument that is not a number is parsed as the direction and no time is set.
            if(arguments.Length > 0)
            {
                double time;

                // search based on time
                if(double.TryParse(arguments[0], NumberStyles.Float | NumberStyles.AllowThousands,
                                   localization.NumberFormat, out time))
                {
                    Time = time;

                    if(arguments.Length > 1)
                    {
                        GetSearchDirection(result, arguments, 1);
                    }
                    // search based on property
                }
                else
                {
                    GetSearchDirection(result, arguments, 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing if the result already holds an error. Otherwise it unquotes the argument at
        /// index and parses it as a direction choice, and on failure it writes an error message
        /// into the result.
        /// </summary>
        void GetSearchDirection(ParameterParseResult result, string[] arguments, int index)
        {
            if(result.IsSuccess)
            {
                if(index >= arguments.Length)
                {
                    result.Error = "missing value";
                    return;
                }

                var subjectString = StringHelper.Unquote(arguments[index]);
                AuditTrailSearchDirection enumValue;
                if(!ChoiceHelper.TryParse(subjectString, out enumValue))
                {
                    result.Error = "invalide value " + arguments[index];
                }
                SearchDirection = enumValue;
            }
        }

        /// <summary>
        /// Writes the time before the direction, matching the order Parse expects, so that a
        /// time-plus-direction pair parses back the same way. The direction is quoted, and Parse
        /// strips the quotes again.
        /// </summary>
        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            var result = new List<string>();

            if(Time != null)
            {
                result.Add(Time.Value.ToString(localization.NumberFormat));
            }
            if(SearchDirection != null)
            {
                result.Add(ChoiceHelper.ToFormulaString(SearchDirection.Value).Quote());
            }
            return result.ToArray();
        }

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }
    }
}
