/*
 * Describes the right function's arguments for the formula editor: a string formula for the text
 * at index 0 and a plain integer length at index 1, as ComputeRight reads them.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class RightParameters : ParameterContainer
	{
		#region Constructors

		public RightParameters()
		{
			Text = "\"Chromeleon\"";
			// With this default, ComputeRight returns the last four characters.
			Length = 4;
		}

		#endregion

		#region Properties

		[Formula( ReportValue.ValueType.String )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_RIGHT_TEXT" )]
		[Parameter( 0 )]
		public string Text { get; set; }


		[Parameter( 1 )]
		[Numeric( 1, 1000, 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_RIGHT_LENGTH" )]
		public int Length { get; set; }

		#endregion
	}
}
