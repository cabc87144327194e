/*
 * Checks and formats mass detection report parameters. ValidateMassDetectionParameters expects the
 * adduct at argument 0 and the output format at argument 1 and reports the first failure through
 * its out exception. The remaining helpers test what an injection has set, map an output format
 * option to a list separator and join formatted numbers with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum.Ms.Adducts;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.InstrumentMethod;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
	internal static class MassDetectionParameterHelper
	{
		public static bool ValidateAdductParameter(string adductFormulaValue, out Exception exception)
		{
			exception = null;

			// Fails on null or blank input; otherwise accepts the injection-adducts sentinel in
			// any casing, e.g. "injectionadducts", without consulting AdductHelper, or any value
			// AdductHelper.GetAdduct resolves to a non-null adduct.
			if (string.IsNullOrWhiteSpace(adductFormulaValue)
				|| (!adductFormulaValue.Equals(AdductParameters.UseInjectionAdductOptionValue, StringComparison.InvariantCultureIgnoreCase) && AdductHelper.GetAdduct(adductFormulaValue) == null))
			{
				exception = ReportUtilities.InvalidParameterValueException(adductFormulaValue);
				return false;
			}

			return true;
		}

		public static bool ValidateListSeparatorParameter(string listSeparatorValue, out Exception exception)
		{
			exception = null;

			OutputFormatOption outputFormatOption;
			if (!ChoiceHelper.TryParse(listSeparatorValue, out outputFormatOption))
			{
				exception = ReportUtilities.InvalidParameterValueException(listSeparatorValue);
				return false;
			}

			return true;
		}

		public static bool ValidateMassDetectionParameters(IReportVariableArguments arguments, out Exception exception)
		{
			exception = null;
			// Fewer than two arguments fail with a count error naming two; arguments past the
			// second are not inspected.
			if (arguments.Count < 2)
			{
				exception = ReportUtilities.InvalidParameterCountException(2);
				return false;
			}

			if (!ValidateAdductParameter(arguments[0].StringValue, out exception))
				return false;

			if (!ValidateListSeparatorParameter(arguments[1].StringValue, out exception))
				return false;

			return true;
		}
		public static bool InjectionChemicalFormulaSet(IInjection injection)
		{
			// A null injection counts as not set; the formula value is cast to string before the
			// blank check.
			return injection != null && !String.IsNullOrWhiteSpace((string)injection.TargetChemicalFormula);
		}

		public static bool InjectionAbsoluteTargetMassSet(IInjection injection)
		{
			double absoluteMass;
			return injection.TryGetAbsoluteTargetMass(out absoluteMass);
		}

		public static bool InjectionAdductsSet(IInjection injection)
		{
			// True when either the positive or the negative adduct list is non-blank.
			return injection != null && (!String.IsNullOrWhiteSpace((string)injection.TargetPositiveAdducts)
										 || !String.IsNullOrWhiteSpace((string)injection.TargetNegativeAdducts));
		}

		public static string GetFormattedString(List<double> doubleValues, string formatString, string listSeparator)
		{
			// Each value is formatted with the current culture, then joined: [1.5, 2.25] with "F2"
			// and "; " gives "1.50; 2.25" under en-US but "1,50; 2,25" under de-DE.
			var stringValues = doubleValues.Select(item => item.ToString(formatString, System.Globalization.CultureInfo.CurrentCulture)).ToList();
			return String.Join(listSeparator, stringValues);
		}

		public static bool UseInjectionAdduct(string adductParameterValue)
		{
			return adductParameterValue.Equals(AdductParameters.UseInjectionAdductOptionValue, StringComparison.InvariantCultureIgnoreCase);
		}

		public static string GetListSeparator(string listSeparatorParam)
		{
			string listSeparator;
			if (TryGetListSeparator(listSeparatorParam, out listSeparator))
				return listSeparator;
			// Unlike TryGetListSeparator, an unparseable option here throws instead of returning
			// false.
			throw new ArgumentException("unsupported list separator");
		}

		public static bool TryGetListSeparator(string outputFormatParam, out string listSeparator)
		{
			listSeparator = null;
			OutputFormatOption outputFormatOption;
			if (!ChoiceHelper.TryParse(outputFormatParam, out outputFormatOption))
				return false;

			switch (outputFormatOption)
			{
				case OutputFormatOption.SingleLine:
					// SingleLine uses the current culture's list separator and MultiLine a line
					// break, so the output depends on both the option and the culture.
					listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
					break;
				case OutputFormatOption.MultiLine:
					listSeparator = Environment.NewLine;
					break;
			}

			return true;
		}
	}
}
