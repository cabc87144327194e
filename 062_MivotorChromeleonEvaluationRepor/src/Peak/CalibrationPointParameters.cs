/*
 * Holds the calibration-point selector for a peak report variable and converts it to and from
 * formula argument strings. Parse reads the argument list: an empty list means the current point,
 * one integer selects a point by number, and any other single text is unquoted and matched against
 * the choice keywords. ToArgumentStrings writes the same three forms back, so a parsed value can
 * be written out and read again. With two or more arguments neither branch of Parse runs, so Mode
 * and Number keep their previous values and no error is set. Header and unit come straight from
 * the call's defaults.
 */
using System.ComponentModel;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class CalibrationPointParameters : IParameterContainer
	{
		/// <summary>
		/// The first Choice argument is the keyword that Parse accepts and ToArgumentStrings
		/// writes, and the second is a resource id.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{
			[Choice("current", "CHOICE_CALIBRATION_POINT_CURRENT", typeof(PeakVariableResources))]
			Current,
			[Choice("minx", "CHOICE_CALIBRATION_POINT_MIN_X", typeof(PeakVariableResources))]
			MinX,
			[Choice("maxx", "CHOICE_CALIBRATION_POINT_MAX_X", typeof(PeakVariableResources))]
			MaxX,
			[Choice("miny", "CHOICE_CALIBRATION_POINT_MIN_Y", typeof(PeakVariableResources))]
			MinY,
			[Choice("maxy", "CHOICE_CALIBRATION_POINT_MAX_Y", typeof(PeakVariableResources))]
			MaxY,
			[Choice("number", "CHOICE_CALIBRATION_POINT_NUMBER", typeof(PeakVariableResources))]
			Number
		}

		#region Public Parameters
		[Parameter(0, RecordTo = "Parameter", HiddenIfDefault = true)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
		public ModeEnum Mode { get; set; }

		/// <summary>
		/// Number is tied to Mode by the Condition attribute and bounded to 1–1000 by the Numeric
		/// attribute.
		/// </summary>
		[Parameter(1, RecordTo = "Parameter")]
		[Numeric(1, 1000)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_CALIBRATION_POINT_NUMBER")]
		[Condition("Mode", ModeEnum.Number)]
		public int Number { get; set; }

		#endregion

		public CalibrationPointParameters()
		{
			Mode = ModeEnum.Current;
			Number = 1;
		}

		#region IParameterContainer Members

		public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
		{
			ParameterParseResult results = new ParameterParseResult(this, arguments);

			// An empty list resets to Current and 1. This is the same state that ToArgumentStrings
			// turns into an empty array, so Current survives a round trip.
			if (arguments.Length == 0)
			{
				Mode = ModeEnum.Current;
				Number = 1;
			}

			if (arguments.Length == 1)
			{
				int seed = 0;
				// A numeric argument switches to Number mode. For example "3" gives Mode = Number
				// and Number = 3.
				if (int.TryParse(arguments[0], out seed))
				{
					Mode = ModeEnum.Number;
					Number = seed;
				}
				else
				{
					// Number is reset so that a named mode such as MaxX does not keep a number
					// from an earlier parse.
					Number = 1;
					ModeEnum mode;
					// Quotes are stripped before matching, so the quoted form produced by
					// ToArgumentStrings, for example maxy, parses back to MaxY. When there is no
					// match, the error text is stored on the result, but Mode is still assigned
					// from the out value.
					if (!ChoiceHelper.TryParse(StringHelper.Unquote(arguments[0]), out mode))
						results.Error = "invalide value " + arguments[0];
					Mode = mode;
				}
			}

			return results;
		}

		public string[] ToArgumentStrings(IParserLocalization localization)
		{
			switch (Mode)
			{
				case ModeEnum.Current:
					return new string[0];
				case ModeEnum.Number:
					// The number is written with the localization's number format, not the current
					// culture's.
					return new string[] { Number.ToString(localization.NumberFormat) };
				default:
					// MinX, MaxX, MinY and MaxY are written as their choice keyword wrapped by
					// StringHelper.Quote, which Parse undoes with StringHelper.Unquote.
					return new string[] { StringHelper.Quote(ChoiceHelper.ToFormulaString(Mode)) };
			}
		}

		public string GetHeaderFormula(VariableCall call)
		{
			return call.DefaultHeader;
		}

		public string GetUnitFormula(VariableCall call)
		{
			return call.DefaultUnit;
		}

		#endregion
	}
}
