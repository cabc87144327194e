/*
 * Describes the text function's value and format arguments for the formula editor, at the indices
 * ComputeText reads; both are string formulas.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class TextParameters : ParameterContainer
	{
		#region  Constructors

		public TextParameters()
		{
			Value = "1";
			// The inner quotes make the format a string literal within the formula, while the
			// value default is a bare number.
			Format = "\"0.0\"";
		}

		#endregion

		#region Properties

		[Parameter( 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_TEXT_VALUE" )]
		[Formula( ReportValue.ValueType.String )]
		public string Value { get; set; }


		[Parameter( 1 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_TEXT_FORMAT" )]
		[Formula( ReportValue.ValueType.String )]
		public string Format { get; set; }

		#endregion
	}
}
