/*
 * Describes the left function's arguments for the formula editor: the text as a string formula at
 * index 0 and a plain integer length at index 1, matching ComputeLeft.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class LeftParameters : ParameterContainer
	{
		#region Constructors

		public LeftParameters()
		{
			Text = "\"Chromeleon\"";
			// With this default, ComputeLeft returns the first five characters of the default
			// text.
			Length = 5;
		}

		#endregion

		#region Properties

		[Parameter( 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_LEFT_TEXT" )]
		[Formula( ReportValue.ValueType.String )]
		public string Text { get; set; }


		[Parameter( 1 )]
		[Numeric( 1, 1000, 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_LEFT_LENGTH" )]
		public int Length { get; set; }

		#endregion
	}
}
