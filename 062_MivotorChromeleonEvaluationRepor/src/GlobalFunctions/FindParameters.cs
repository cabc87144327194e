/*
 * Describes the find function's arguments for the formula editor: two string formulas and a plain
 * integer start, indexed in the order ComputeFind reads them (search string, text, start
 * position).
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class FindParameters : ParameterContainer
	{
		#region Constructors

		public FindParameters()
		{
			// Inner quotes make these defaults string literals within the formula.
			StringToFind = "\"rom\"";
			Text = "\"Chromeleon\"";
			// 1-based; ComputeFind subtracts one before searching.
			StartPosition = 1;
		}

		#endregion

		#region Properties

		[Parameter( 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_FIND_SEARCHED_TEXT" )]
		[Formula( ReportValue.ValueType.String )]
		public string StringToFind { get; set; }

		[GlobalizedProperty( DisplayNameId = "PARAMETER_FIND_TEXT" )]
		[Formula( ReportValue.ValueType.String )]
		[Parameter( 1 )]
		public string Text { get; set; }

		[Numeric( 1, 100, 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_FIND_START_POSITION" )]
		[Parameter( 2 )]
		public int StartPosition { get; set; }

		#endregion
	}
}
