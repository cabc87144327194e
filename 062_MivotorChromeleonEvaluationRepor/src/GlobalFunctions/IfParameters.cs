/*
 * Describes the three arguments of the if function for the formula editor, in the order ComputeIf
 * reads them: a boolean condition formula and two formulas of any type.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
	[GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
	internal class IfParameters : ParameterContainer
	{

		#region  Constructors 

		public IfParameters()
		{
			// The default condition is true, so the defaults evaluate to the true value.
			Condition = "0<1";
			TrueValue = "\"True\"";
			FalseValue = "\"False\"";
		}

		#endregion

		#region Properties

		[Parameter( 0 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_IF_CONDITION" )]
		[Formula( ReportValue.ValueType.Boolean )]
		public string Condition { get; set; }


		/// <summary>
		/// Any type is allowed because ComputeIf returns the chosen branch unconverted.
		/// </summary>
		[GlobalizedProperty( DisplayNameId = "PARAMETER_IF_TRUE_VALUE" )]
		[Formula( ReportValue.ValueType.Any )]
		[Parameter( 1 )]
		public string TrueValue { get; set; }


		[Parameter( 2 )]
		[GlobalizedProperty( DisplayNameId = "PARAMETER_IF_FALSE_VALUE" )]
		[Formula( ReportValue.ValueType.Any )]
		public string FalseValue { get; set; }

		#endregion
	}
}
