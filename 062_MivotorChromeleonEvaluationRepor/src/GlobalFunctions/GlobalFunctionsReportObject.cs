/*
 * Evaluates the built-in spreadsheet-style functions of the report formula language: conditionals,
 * error tests, number formatting, substring search and extraction, date-time construction and
 * basic math. GetValue hands an identifier and its arguments to TryGetValue, which resolves the
 * name case-insensitively through the category and dispatches to one Compute method per function.
 * Each Compute method first checks the argument count, which throws on a mismatch, then reads
 * arguments through small wrappers over ReportUtilities. Bad argument values in the string and
 * time functions come back as error values, while round throws them.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	/// <summary>
	/// Holds no state; every function is evaluated by a static method.
	/// </summary>
	public class GlobalFunctionsReportObject : ReportObjectBase
	{

		#region implementation / parameter handling

		private static string GetString( IReportVariableArguments arguments, int index )
		{
			return ReportUtilities.GetStringArgument( arguments, index, index );
		}


		/// <summary>
		/// Makes trailing arguments optional: when fewer than index + 1 arguments were passed, the
		/// given default is returned instead of reading one.
		/// </summary>
		private static double GetNumeric( IReportVariableArguments arguments, int index, double optional )
		{
			if ( index >= arguments.Count )
				return optional;

			return ReportUtilities.GetNumericArgument( arguments, index, index );
		}


		private static double GetNumeric( IReportVariableArguments arguments, int index )
		{
			return ReportUtilities.GetNumericArgument( arguments, index, index );
		}

		private static bool GetBoolean( IReportVariableArguments arguments, int index )
		{
			return ReportUtilities.GetBooleanArgument( arguments, index, index );
		}


		/// <summary>
		/// Throws when the count lies outside minCount..maxCount, wording the message as a range
		/// only when the two bounds differ.
		/// </summary>
		[UsedImplicitly]
		private static void AssertArgumentCount( string function, IReportVariableArguments arguments, int minCount, int maxCount )
		{
			if ( ( arguments.Count < minCount ) || ( arguments.Count > maxCount ) )
			{
				if (minCount != maxCount)
					throw ReportUtilities.InvalidParameterCountException( minCount, maxCount );
				throw ReportUtilities.InvalidParameterCountException( minCount );
			}
		}


		private static void AssertArgumentCount( string function, IReportVariableArguments arguments, int expectedNumber )
		{
			AssertArgumentCount( function, arguments, expectedNumber, expectedNumber );
		}


		#endregion


		#region interface implementation

		/// <summary>
		/// GetValue's error message and TryGetValue's name lookup both go through this shared
		/// neutral category instance.
		/// </summary>
		public override IReportObjectDescription Description
		{
			get { return GlobalFunctionsReportCategory.NeutralInstance; }
		}


		/// <summary>
		/// A name TryGetValue does not handle becomes an error value naming this object and the
		/// identifier, so callers never get null here.
		/// </summary>
		public override ReportValue GetValue( string identifier, IReportVariableArguments arguments )
		{
			ReportValue result = TryGetValue( identifier, arguments );

			if ( result == null )
			{
				result = UnknownVariableError( Description.ObjectName, identifier );
			}

			return result;
		}


		/// <summary>
		/// Returns null for any name outside the switch. The cases are lower-case, so the category
		/// lookup must map an identifier written in any case to these ids; true and false ignore
		/// their arguments.
		/// </summary>
		public static ReportValue TryGetValue( string identifier, IReportVariableArguments arguments )
		{
			string id = ( (GlobalFunctionsReportCategory)GlobalFunctionsReportCategory.NeutralInstance ).GetIdCaseInsensitively( identifier );

			switch ( id )
			{
				case "if":
					return ComputeIf( arguments );
				case "iserror":
					return ComputeIsError( arguments );
				case "text":
					return ComputeText( arguments );
				case "find":
					return ComputeFind( arguments );
				case "left":
					return ComputeLeft( arguments );
				case "mid":
					return ComputeMid( arguments );
				case "right":
					return ComputeRight( arguments );
				case "time":
					return ComputeTime( arguments );
				case "abs":
					return ComputeAbs( arguments );
				case "round":
					return ComputeRound( arguments );
				case "exp":
					return ComputeExp( arguments );
				case "log":
					return ComputeLog( arguments );
				case "ln":
					return ComputeLn( arguments );
				case "true":
					return ReportValue.True;
				case "false":
					return ReportValue.False;
			}

			return null;
		}

		#endregion

		#region Helper Methods

		private static ReportValue ComputeTime( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "time", arguments, 3, 7 );

			// Numeric parts are rounded with Math.Round's default midpoint-to-even rule, so 2.5
			// becomes 2 and 3.5 becomes 4.
			var year = (int)Math.Round( GetNumeric( arguments, 0 ) );
			var month = (int)Math.Round( GetNumeric( arguments, 1 ) );
			var day = (int)Math.Round( GetNumeric( arguments, 2 ) );

			// Hour, minute and second default to 0, so three arguments give midnight of that day.
			var hour = (int)Math.Round(GetNumeric( arguments, 3, 0.0 ));
			var minute = (int)Math.Round( GetNumeric( arguments, 4, 0.0 ) );
			var second = (int)Math.Round( GetNumeric( arguments, 5, 0.0 ) );

			// NaN marks a missing UTC offset, so an explicit NaN argument behaves the same as
			// leaving it out.
			var deltaUtcInHours = GetNumeric(arguments, 6, double.NaN);

			try
			{
				// Without an offset the fields are read as local time and the offset comes from
				// the local zone; with one, e.g. 5.5, the offset is 5 h 30 min.
				var time = double.IsNaN(deltaUtcInHours)
					? new DateTimeOffset(new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local))
					: new DateTimeOffset(year, month, day, hour, minute, second,
						TimeSpan.FromHours(deltaUtcInHours));
				return new ReportValue( new TimeReportObject( time, false ) );
			}
			catch ( ArgumentException exception )
			{
				return new ReportValue( new FormulaEvaluationException( exception.Message, exception ) );
			}
		}

		private static ReportValue ComputeRight( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "right", arguments, 1, 2 );

			string text = GetString( arguments, 0 );
			// Count defaults to 1, giving the last character.
			var count = (int)Math.Round( GetNumeric( arguments, 1, 1 ) );

			if ( count < 0 )
			{
				return new ReportValue( FormulaEvaluationException.InvalidArguments( "length" ) );
			}

			// Clamping lets a count larger than the text return the whole text; count 0 yields an
			// empty string.
			if ( count > text.Length )
			{
				count = text.Length;
			}

			// E.g. a 10-character text with count 4 takes Substring(6, 4), the last four
			// characters.
			string value = text.Substring( text.Length - count, count );
			return new ReportValue( value );
		}

		private static ReportValue ComputeMid( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "mid", arguments, 3 );

			string text = GetString( arguments, 0 );
			// The 1-based position is made 0-based before rounding, so position 7 becomes index 6
			// and 0.4 becomes -1, which is rejected below.
			var start = (int)Math.Round( GetNumeric( arguments, 1 ) - 1 );
			var count = (int)Math.Round( GetNumeric( arguments, 2 ) );

			if ( start < 0 )
			{
				return new ReportValue( FormulaEvaluationException.InvalidArguments( "start" ) );
			}

			if ( count < 0 )
			{
				return new ReportValue( FormulaEvaluationException.InvalidArguments( "length" ) );
			}

			string value = string.Empty;

			// A start at or past the end, or a zero count, yields an empty string rather than an
			// error.
			if ( ( start < text.Length ) && ( count > 0 ) )
			{
				// Trims the count to what remains: in a 10-character text, position 9 with count 5
				// takes min(5, 2) = 2 characters.
				count = Math.Min( count, text.Length - start );
				value = text.Substring( start, count );
			}

			return new ReportValue( value );
		}

		private static ReportValue ComputeLeft( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "left", arguments, 1, 2 );

			string text = GetString( arguments, 0 );
			// Count defaults to 1, giving the first character; larger counts are clamped to the
			// text length below.
			var count = (int)Math.Round( GetNumeric( arguments, 1, 1 ) );

			if ( count < 0 )
			{
				return new ReportValue( FormulaEvaluationException.InvalidArguments( "length" ) );
			}

			if ( count > text.Length )
			{
				count = text.Length;
			}

			string value = text.Substring( 0, count );
			return new ReportValue( value );
		}

		private static ReportValue ComputeFind( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "find", arguments, 2, 3 );

			string searched = GetString( arguments, 0 );
			string text = GetString( arguments, 1 );
			// Start is 1-based and defaults to 1; it is made 0-based before rounding.
			var start = (int)Math.Round( GetNumeric( arguments, 2, 1 ) - 1 );

			// The search string must fit after the start: for a 10-character text and a
			// 3-character search, index 7 (position 8) is the last one accepted.
			if ( ( start < 0 ) || ( start > ( text.Length - searched.Length ) ) )
			{
				return new ReportValue( FormulaEvaluationException.InvalidArguments( "start-position" ) );
			}

			// Matching ignores case under the current culture; adding 1 turns the 0-based index
			// into a position and turns not-found (-1) into 0.
			double value = text.IndexOf( searched, start, StringComparison.CurrentCultureIgnoreCase ) + 1;

			// Not found is reported as an error value, not as position 0.
			if ( value == 0 )
			{
				return new ReportValue( FormulaEvaluationException.InvalidArguments( "text to find" ) );
			}

			return new ReportValue( value );
		}

		private static ReportValue ComputeText( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "text", arguments, 1, 3 );

			// Arguments are passed on as raw ReportValues, with null for an omitted format or
			// locale, so FormatUtilities decides how to convert them.
			ReportValue text = arguments[0];

			int count = arguments.Count;

			ReportValue format = null;
			if ( count > 1 )
			{
				format = arguments[1];
			}

			ReportValue locale = null;
			if ( count > 2 )
			{
				locale = arguments[2];
			}

			string formattedNumber = FormatUtilities.Format( text, format, locale, convertNaNIntoReportError: false );

			return new ReportValue( formattedNumber );
		}

		private static ReportValue ComputeIsError( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "iserror", arguments, 1 );

			ReportValue value = arguments[0];

			// True exactly when the argument value is itself an error.
			return new ReportValue( value.IsError );
		}

		private static ReportValue ComputeIf(
			IReportVariableArguments arguments )
		{
			AssertArgumentCount( "if", arguments, 3 );

			bool condition = GetBoolean( arguments, 0 );

			// The chosen argument is returned as it is, so its type passes through unconverted.
			return condition ? arguments[1] : arguments[2];
		}


		private static ReportValue ComputeAbs( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "abs", arguments, 1, 1 );

			double number = GetNumeric( arguments, 0 );
			return new ReportValue( Math.Abs( number ) );
		}


		private static ReportValue ComputeRound( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "round", arguments, 1, 3 );

			double number = GetNumeric( arguments, 0 );

			// With one argument, rounds to an integer using midpoint-to-even, so 0.5 gives 0 and
			// 1.5 gives 2.
			if ( arguments.Count == 1)
				return new ReportValue(Math.Round(number));

			if ( arguments.Count == 2)
			{
				// Digits are truncated by the cast, not rounded, so 2.9 means 2 digits.
				var digits = (int)GetNumeric( arguments, 1 );

				// Unlike the string functions, a negative digit count throws instead of returning
				// an error value.
				if ( digits < 0 )
					throw FormulaEvaluationException.InvalidArguments("digits");

				return new ReportValue(Math.Round(number, digits));
			}

			{
				var digits = (int)GetNumeric( arguments, 1 );

				if ( digits < 0 )
					throw FormulaEvaluationException.InvalidArguments("digits");

				string methodString = GetString( arguments, 2 );

				// The rounding-method text is parsed with the converter registered for
				// RoundParameter.MidpointRounding; null means no choice matched.
				ChoiceConverter converter = (ChoiceConverter)TypeDescriptor.GetConverter( typeof( RoundParameter.MidpointRounding ) );
				object method = converter.GetFromFormulaString( methodString );

				if ( method == null )
					throw FormulaEvaluationException.InvalidArguments( "rounding method" );

				var roundingMethod = (RoundParameter.MidpointRounding)method;
				// Only AwayFromZero maps to its System counterpart and every other choice uses
				// ToEven, so 0.5 with 0 digits gives 1 or 0 respectively.
				var midpointRounding = roundingMethod == RoundParameter.MidpointRounding.AwayFromZero ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven;
				return new ReportValue(Math.Round(number, digits, midpointRounding));
			}
		}


		private static ReportValue ComputeLn( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "ln", arguments, 1 );

			double number = GetNumeric( arguments, 0 );
			// Math.Log gives NaN for negative input and negative infinity for 0, and these are
			// returned as ordinary numbers.
			return new ReportValue( Math.Log( number ) );
		}


		private static ReportValue ComputeLog( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "log", arguments, 1, 2 );

			double number = GetNumeric( arguments, 0 );
			// Base defaults to 10; e.g. log(8, 2) gives 3.
			double basis = GetNumeric( arguments, 1, 10 );
			return new ReportValue( Math.Log( number, basis ) );
		}


		private static ReportValue ComputeExp( IReportVariableArguments arguments )
		{
			AssertArgumentCount( "exp", arguments, 1 );

			double number = GetNumeric( arguments, 0 );
			// Large arguments overflow to positive infinity and are returned as such.
			return new ReportValue( Math.Exp( number ) );
		}

		#endregion
	}
}
