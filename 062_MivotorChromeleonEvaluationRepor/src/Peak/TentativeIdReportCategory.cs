/*
 * Describes the tentative identification report category. A single shared instance, built on first
 * use, registers seven report variables. Each variable has an id, a display name, a short header
 * and a help topic. The numeric variables also get a unit formula and a format pattern. Report
 * objects return this instance as their description and resolve incoming identifiers against it,
 * so the ids registered here must match the cases their value lookup switches on.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Utilities;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>
    /// Report categories for peak identification.
    /// </summary>
    public class TentativeIdReportCategory : ReportCategory
    {
        /// <summary>
        /// Shared instance, built on the first read of NeutralInstance and null until then.
        /// </summary>
        private static TentativeIdReportCategory s_NeutralInstance;

        /// <summary>
        /// Public so the report object's value switch can use the same id that is registered here,
        /// keeping the two in step.
        /// </summary>
        public const string IstdNameId = "istdName";

        /// <summary>
        /// Private, so a category with its variables registered is only reachable through
        /// NeutralInstance, which also calls CreateVariables.
        /// </summary>
        private TentativeIdReportCategory()
            : base(PeakVariableResources.TentativeIdentification, HelpTopicId.Rep_Var_Hits)
        {
        }

        /// <summary>
        /// Registers the variables in the order listed. String variables carry no unit or format,
        /// while the numeric ones pass a unit formula and a format pattern.
        /// </summary>
        private void CreateVariables()
        {
            AddStringVariableDescription(
                "name",
                PeakVariableResources.NAME,
                PeakVariableResources.NAME_HEADER,
                HelpTopicId.RepVar_TentativePeak_name);

            // The unit comes from the formula component.amount_unit, and the pattern keeps four
            // decimals, so an amount of 1.23456 prints as 1.2346.
            AddVariableDescription(
                "amount",
                PeakVariableResources.AMOUNT,
                PeakVariableResources.AMOUNT_HEADER,
                ReportValue.ValueType.Double,
                "component.amount_unit",
                "0.0000",
                NoParameters,
                HelpTopicId.RepVar_TentativePeak_amount);

            AddStringVariableDescription(
                "libName",
                MSSearchHitResources.LibName_DisplayName,
                MSSearchHitResources.LibName_ShortName,
                HelpTopicId.RepVar_TentativePeak_libName);

            // The unit formula is two quote characters, so no unit text appears, and the pattern 0
            // prints the match number as a whole number.
            AddVariableDescription(
                "match",
                MSSearchHitResources.Match_DisplayName,
                MSSearchHitResources.Match_ShortName,
                ReportValue.ValueType.Double,
                @"""""",
                "0",
                NoParameters,
                HelpTopicId.RepVar_TentativePeak_match);

            AddVariableDescription(
                "reverseMatch",
                MSSearchHitResources.ReverseMatch_DisplayName,
                MSSearchHitResources.ReverseMatch_ShortName,
                ReportValue.ValueType.Double,
                @"""""",
                "0",
                NoParameters,
                HelpTopicId.RepVar_TentativePeak_reverseMatch);

            // The unit is a percent sign; TentativePeakInfo keeps the hit probability as the
            // percentage it is, so a hit probability of 85 is shown as 85.
            AddVariableDescription(
                "probability",
                MSSearchHitResources.Probability_DisplayName,
                MSSearchHitResources.Probability_ShortName,
                 ReportValue.ValueType.Double,
                @"""%""",
                "0.00",
                NoParameters,
                HelpTopicId.RepVar_TentativePeak_probability);

            AddStringVariableDescription(
                IstdNameId,
                PeakVariableResources.IstdName_DisplayName,
                PeakVariableResources.IstdName_ShortName,
                HelpTopicId.RepVar_TentativePeak_istdName);
       }

        /// <summary>
        /// Creates the instance and registers its variables before returning it, so the first
        /// caller already gets a category with all its variables.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new TentativeIdReportCategory();
                    s_NeutralInstance.CreateVariables();
                }

                return s_NeutralInstance;
            }
        }
    }
}
