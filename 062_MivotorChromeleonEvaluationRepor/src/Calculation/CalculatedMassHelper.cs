using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using BrimerelFisher.CommonCore.Element.Simulation;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data;
using Brimerel.Chromeleon.Peptide;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
	/// <summary>
	/// Turns report formula arguments into a most-abundant-mass value; every failure comes back as
	/// an error ReportValue rather than an exception.
	/// </summary>
	public static class CalculatedMassHelper
	{
		public static readonly string ComponentChemicalFormulaString = "component.ChemicalFormula";

		public static readonly string CustomVariablePrefix = "customVar";

		/// <summary>
		/// Returns the full name of a custom variable if formula is [customVar].[customVarName]
		/// </summary>
		/// <param name="formula"></param>
		/// <param name="customVariableName"></param>
		/// <returns>True if formula is [customVar].[customVarName] else False </returns>
		public static bool ParseCustomVariableFormula(string formula, out string customVariableName)
		{
			customVariableName = null;
			if (string.IsNullOrEmpty(formula))
			{
				return false;
			}

			// Exactly one dot is required, e.g. "customVar.Formula" gives "Formula";
			// "customVar.a.b" yields three parts and is rejected. The prefix compare ignores case,
			// but the prefix itself is not trimmed.
			string[] parts = formula.Split(new char[] { '.' });
			if (parts != null && parts.Length == 2
				&& parts[0].Equals(CustomVariablePrefix, StringComparison.OrdinalIgnoreCase)
				&& !string.IsNullOrEmpty(parts[1]))
			{
				customVariableName = parts[1].Trim();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Understand how formula is specified in the report:
		/// if component or injection is passed then chemical formula of the
		/// component or injection will be shown in the PropertyName control.
		/// If equation is entered then it will be shown as the literal equation.
		/// </summary>
		/// <param name="formula">string found in PropertyName control</param>
		/// <returns>String representing what the Formula represents</returns>
		public static FormulaSource GetFormulaSource(string formula)
		{
			// If formula is null or empty then it is fixed formula
			if (string.IsNullOrEmpty(formula))
			{
				return FormulaSource.FixedFormula;
			}

			// The prefix is matched anywhere in the text, before the component string, so any
			// formula containing "customVar" is treated as a custom variable even if
			// ParseCustomVariableFormula later rejects its shape.
			if (formula.IndexOf(CustomVariablePrefix, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return FormulaSource.CustomVariable;
			}

			if (formula.IndexOf(ComponentChemicalFormulaString, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return FormulaSource.ComponentChemicalFormula;
			}

			// The equation is fixed formula
			return FormulaSource.FixedFormula;
		}

		/// <summary>
		/// Calculates the mass based on formula, polarity, charge state and other arguments
		/// </summary>
		/// <param name="data">injection or compound</param>
		/// <param name="arguments">
		/// formula, type of formula: peptide or molecular formula, polarity, charge, adducts
		/// </param>
		/// <returns>Mass value from the calculation</returns>
		public static ReportValue CalculateMass(object data, IReportVariableArguments arguments)
		{
			// Ensure that we have 5 arguments
			if (arguments.Count < 5)
			{
				return new ReportValue(ReportUtilities.InvalidParameterCountException(5));
			}

			ReportValue formulaParam = arguments[0];
			ReportValue typeParam = arguments[1];
			ReportValue polarityParam = arguments[2];
			ReportValue chargeParam = arguments[3];
			ReportValue adductsParam = arguments[4];

			// Ensure that formula parameter specified by the report user is a string
			if (!formulaParam.IsString)
			{
				return new ReportValue(ReportUtilities.StringExpectedException(0 /* Position of the parameter */));
			}

			// Convert the equation to actual formula based on the injection or the component
			string chemFormula;
			ReportValue errorReportValue;
			if (!GetChemicalFormula(data, formulaParam.StringValue, out chemFormula, out errorReportValue))
			{
				// Could not get formula for the component or injection return error
				return errorReportValue;
			}

			// If the formula type is not valid then show error
			FormulaType type;
			// Type and polarity are read as strings without an IsString check; a value that does
			// not parse becomes an invalid-parameter error.
			if (!ChoiceHelper.TryParse(typeParam.StringValue, out type))
			{
				return new ReportValue(ReportUtilities.InvalidParameterValueException(typeParam.StringValue));
			}

			Polarity polarity;
			if (!ChoiceHelper.TryParse(polarityParam.StringValue, out polarity))
			{
				return new ReportValue(ReportUtilities.InvalidParameterValueException(polarityParam.StringValue));
			}

			// Ensure that charge parameter specified by the user of the report is a number
			if (!chargeParam.IsNumeric)
			{
				return new ReportValue(ReportUtilities.NumericExpectedException(3 /* Position of the parameter */));
			}

			// Charge must lie in -99..99; the value is truncated to int when passed to
			// MassSimulator, so 2.7 becomes 2.
			if (chargeParam.NumericValue > 99 ||
			    chargeParam.NumericValue < -99)
			{
				return new ReportValue(ReportUtilities.InvalidParameterValueException(chargeParam.NumericValue));
			}

			// A sixth argument is optional; with five arguments the adduct concentration stays at
			// One.
			AdductConcentration conc = Evaluation.ReportCategories.Calculation.AdductConcentration.One;
			ReportValue concParam;
			if (arguments.Count == 6)
			{
				concParam = arguments[5];
				if (!ChoiceHelper.TryParse(concParam.StringValue, out conc))
				{
					return new ReportValue(ReportUtilities.InvalidParameterValueException(concParam.StringValue));
				}
			}

			// Checked after all parameters so that parameter errors are reported first; an empty
			// formula also covers a component or custom variable that supplied no formula.
			if (string.IsNullOrEmpty(chemFormula))
			{
				return ReportUtilities.Error(CalculationResources.CALCULATED_MASS_INVALID_FORMULA);
			}

			// Map the polarity and charge to the MassSimulator parameters
			var polarity2 = (BrimerelFisher.CommonCore.Data.Business.Polarity)Enum.Parse(typeof(BrimerelFisher.CommonCore.Data.Business.Polarity), polarity.ToString());
			var conc2 = (BrimerelFisher.CommonCore.Element.Simulation.Concentration)Enum.Parse(typeof(BrimerelFisher.CommonCore.Element.Simulation.Concentration), conc.ToString());
			// With all information calculate the theoritcal mass (Most Abundant Mass)
			var ms = new MassSimulator(chemFormula, type == FormulaType.Peptide, polarity2, (int)chargeParam.NumericValue, adductsParam.StringValue, conc2);
			if (ms.Simulate())
			{
				return new ReportValue(ms.MostAbundantMass);
			}

			// Mass simulation failed. Return error
			return ReportUtilities.Error(CalculationResources.CALCULATED_MASS_INVALID_FORMULA);
		}

		/// <summary>
		/// Returns the chemical formula based on the data and formulaStr (or the equation)
		/// </summary>
		/// <param name="data"></param>
		/// <param name="formulaStr">Formula string or equation</param>
		/// <param name="chemicalFormula">Resulting chemical formula</param>
		/// <param name="errorReportValue">Error message</param>
		/// <returns></returns>
		private static bool GetChemicalFormula(object data, string formulaStr,
			out string chemicalFormula, out ReportValue errorReportValue)
		{
			chemicalFormula = null;
			errorReportValue = null;

			FormulaSource parameterValue = GetFormulaSource(formulaStr);

			// Any text without either keyword, including null or empty, is used as the chemical
			// formula itself.
			if (parameterValue == FormulaSource.FixedFormula)
			{
				chemicalFormula = formulaStr;
				return true;
			}

			if (parameterValue == FormulaSource.ComponentChemicalFormula)
			{
				// Formula of the component = [component.ChemicalFormula]
				IComponent component = data as IComponent;
				// When data is not a component the formula stays null and true is still returned;
				// CalculateMass then reports an invalid formula.
				if (component != null)
				{
					chemicalFormula = component.ChemicalFormula;
				}

				return true;
			}

			if (parameterValue == FormulaSource.CustomVariable)
			{
				// CustomVariable.CustomVariableName
				string customVariableName;
				if (!ParseCustomVariableFormula(formulaStr, out customVariableName))
				{
					errorReportValue = new ReportValue(ReportUtilities
						.InvalidParameterValueException(formulaStr));
					return false;
				}

				ICustomFieldValue customVariableValue = null;

				// It can be either component or an injection
				IComponent component = data as IComponent;
				if (component != null)
				{
					if (!GetCustomVariableForCalculatedMass(customVariableName,
						component.CustomFieldValues, out customVariableValue))
					{
						errorReportValue = new ReportValue(new FormulaParameterException(
							CalculationResources.CALCULATED_MASS_INVALID_CUSTOMVARIABLE));
						return false;
					}
				}
				else
				{
					IInjection injection = data as IInjection;
					// Data that is neither a component nor an injection leaves customVariableValue
					// null, which again ends as an invalid-formula error in CalculateMass.
					if (injection != null
						&& !GetCustomVariableForCalculatedMass(customVariableName,
						injection.CustomFieldValues, out customVariableValue))
					{
						errorReportValue = new ReportValue(new FormulaParameterException(
							CalculationResources.CALCULATED_MASS_INVALID_CUSTOMVARIABLE));
						return false;
					}
				}

				if (customVariableValue != null)
				{
					// Invariant culture keeps the formula text independent of the report's
					// regional settings.
					chemicalFormula = customVariableValue.Value.ToString(FormatInfo.InvariantCultureFormat);
				}
			}

			return true;
		}

		private static bool GetCustomVariableForCalculatedMass(String customVariableName,
			ICustomFieldValueCollection collection, out ICustomFieldValue customVariableValue)
		{
			customVariableValue = null;

			// A name not found in the collection makes the variable invalid, not merely empty.
			if (!collection.TryGetByShortName(customVariableName, out customVariableValue))
			{
				return false;
			}

			//Mass simulator class accepts only string or list types.
			if (!(customVariableValue.CustomField.TypeDefinition is ITypeString)
				&& !Evaluation.ReportCategories.Utilities.CustomVariable
				.IsListType(customVariableValue.CustomField.TypeDefinition))
			{
				return false;
			}

			return true;
		}
	}
}
