/*
 * Describes the mid function's three arguments for the formula editor: a string formula and two
 * plain integers, indexed in the order ComputeMid reads them.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class MidParameters : ParameterContainer
	{
		#region Constructors

		public MidParameters()
		{
			Text = "\"Chromeleon\"";
			// Position is 1-based: ComputeMid turns 7 into index 6, so with length 3 the defaults
			// take the seventh to ninth characters.
			Position = 7;
			Length = 3;
		}

		#endregion

		#region Properties

		[Parameter( 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_MID_TEXT" )]
		[Formula( ReportValue.ValueType.String )]
		public string Text { get; set; }


		[Parameter( 1 )]
		[Numeric( 1, 1000, 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_MID_POSITION" )]
		public int Position { get; set; }


		[Parameter( 2 )]
		[Numeric( 1, 1000, 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_MID_LENGTH" )]
		public int Length { get; set; }

		#endregion
	}
}
