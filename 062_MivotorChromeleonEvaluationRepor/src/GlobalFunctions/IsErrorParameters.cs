/*
 * Describes the single argument of the iserror function for the formula editor, a formula of any
 * type whose error state ComputeIsError tests.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class IsErrorParameters : ParameterContainer
	{
		#region Constructors

		public IsErrorParameters()
		{
			// A plain number, so the default evaluates to false.
			Value = "1";
		}

		#endregion

		#region Properties

		[GlobalizedProperty( DisplayNameId = "PARAMETER_IS_ERROR_VALUE" )]
		[Parameter( 0 )]
		[Formula( ReportValue.ValueType.Any )]
		public string Value { get; set; }

		#endregion
	}
}
