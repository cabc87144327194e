/*
 * Declares the argument shapes for report variables that take a component number, a charge number
 * or a condition. Each class derives from ParameterContainer, takes its localized display names
 * from the IntactDeconvolution resources, and marks its single argument as position 0. The
 * condition type overrides parsing and formatting so that leaving the condition out works in both
 * directions.
 */
using System.ComponentModel;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution.IntactDeconvolutionResources")]
    class ComponentNumberParameterDescription : ParameterContainer
    {
        public ComponentNumberParameterDescription()
        {
            // Matches DefaultValue(1); Numeric bounds the number from 1 up to int.MaxValue, though
            // the property is a double.
            Number = 1;
        }

        [Parameter(0), DefaultValue(1), Numeric(1, int.MaxValue, 0), GlobalizedProperty(DisplayNameId = "PARAMETER_INTACT_DECONVOLUTION_COMPONENT_NUMBER")]
        public double Number { get; set; }
    }

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution.IntactDeconvolutionResources")]
    class ChargeNumberParameterDescription : ParameterContainer
    {
        public ChargeNumberParameterDescription()
        {
            // Same default and range as the component number, under a different display name.
            Number = 1;
        }

        [Parameter(0), DefaultValue(1), Numeric(1, int.MaxValue, 0), GlobalizedProperty(DisplayNameId = "PARAMETER_INTACT_DECONVOLUTION_CHARGE_NUMBER")]
        public double Number { get; set; }
    }

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution.IntactDeconvolutionResources")]
    class ConditionParameterDescription : ParameterContainer
    {
        public ConditionParameterDescription()
        {
        }

        /// <summary>
        /// Defaults to null; the empty constructor leaves it unset.
        /// </summary>
        [Parameter(0), DefaultValue((string)null), GlobalizedProperty(DisplayNameId = "PARAMETER_INTACT_DECONVOLUTION_CONDITION")]
        public string Condition { get; set; }

        public override ParameterParseResult Parse(string[] args, IParserLocalization localization)
        {
            // With no arguments, the base parser is skipped and the result is built from a single
            // empty string, so an omitted condition is accepted.
            if (args.Length == 0)
            {
                return new ParameterParseResult(this, new[] { string.Empty });
            }

            return base.Parse(args, localization);
        }

        public override string[] ToArgumentStrings(IParserLocalization localization)
        {
            // Null, empty or whitespace-only conditions write no arguments at all, which Parse
            // above reads back through its no-argument branch.
            if (string.IsNullOrWhiteSpace(Condition))
            {
                return new string[] { };
            }

            return base.ToArgumentStrings(localization);
        }
    }
}
