/*
 * Holds one optional integer argument, TraceNumber, which falls back to a default that the
 * subclass passes to the constructor. Parse resets the value and then reads it from the arguments.
 * ToArgumentStrings writes it back only when it differs from that default, so a default value
 * produces no argument at all.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	internal abstract class OptionalTraceNumberParametersBase : IParameterContainer
	{
		public int DefaultValue { get; private set; }
		public int TraceNumber { get; set; }

		public OptionalTraceNumberParametersBase( int defaultValue )
		{
			DefaultValue = defaultValue;
			TraceNumber = DefaultValue;
		}

		private void Reset()
		{
			TraceNumber = DefaultValue;
		}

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
			var reader = new ArgumentParser( this, arguments, localization );
			Reset();

		    TraceNumber = reader.ReadOptionalInteger( "TraceNumber", DefaultValue );
			return reader.Result;
		}

		public string[] ToArgumentStrings( IParserLocalization localization )
		{
			var result = new System.Collections.Generic.List<string>();
			// Example: with a default of 0, a trace number of 0 gives an empty array and a trace
			// number of 3 gives one string holding 3.
			if ( TraceNumber != DefaultValue )
			{
				result.Add( TraceNumber.ToString( localization.NumberFormat ) );
			}
			return result.ToArray();
		}
	}
}
