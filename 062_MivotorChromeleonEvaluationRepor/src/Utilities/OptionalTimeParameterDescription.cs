/*
 * Holds one optional numeric time argument for a report variable. The argument is parsed with the
 * parser's number format and written back the same way, and a set time is added to the column
 * header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
	internal class OptionalTimeParameterDescription : IParameterContainer
	{
		public double? Time { get; set; }

		public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
		{
			ParameterParseResult result = new ParameterParseResult(this, arguments);
			// Resets Time on every parse, so an instance that is reused does not keep an earlier
			// value. Text that does not parse as a number also leaves Time null, without raising
			// an error.
			Time = null;
			if (arguments.Length > 0)
			{
				double resultSlope;
				if (Double.TryParse(arguments[0], System.Globalization.NumberStyles.Float, localization.NumberFormat, out resultSlope))
				{
					Time = resultSlope;
				}
			}
			else
			{
				// With no arguments at all, "Time" is added to the expected parameters, for
				// example so that completion can offer it.
				result.NextExpectedParameters.Add("Time");
			}
			return result;
		}

		public string[] ToArgumentStrings(IParserLocalization localization)
		{
			List<string> result = new List<string>();
			if (Time != null)
			{
				// Writes the value with the same number format that Parse reads, so the argument
				// round-trips.
				result.Add(Time.Value.ToString(localization.NumberFormat));
			}
			return result.ToArray();
		}

		public string GetHeaderFormula(VariableCall call)
		{
			if (Time != null)
				return ChoiceHelper.ExtendHeaderFormula(call.DefaultHeader, ReportUtilities.ToRetentionTimeString(Time.Value));
			else
				return call.DefaultHeader;
		}

		public string GetUnitFormula(VariableCall call)
		{
			return call.DefaultUnit;
		}

	}
}
