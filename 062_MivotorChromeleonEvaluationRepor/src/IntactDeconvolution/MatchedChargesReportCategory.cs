/*
 * Describes the report variables available for a single matched charge state of an intact
 * deconvolution component. One lazily created instance registers ten numeric variables in its
 * constructor, each with an identifier, display name, description, unit text, number format, no
 * parameters and a help topic. Every variable except charge takes its display name from
 * ChargeState.GetDisplayName, and its description is that same name in quotes.
 */
using System;
using Brimerel.Chromeleon.IntactDeconvolutionData.Results;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using ChargeState = Brimerel.Chromeleon.IntactDeconvolutionData.Results.ChargeState;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    public sealed class MatchedChargesReportCategory : ReportCategory
    {
        /// <summary>
        /// These identifiers are the keys passed to AddVariableDescription, so any value lookup for
        /// this category has to use exactly these strings.
        /// </summary>
        public const string ChargeId = "charge";
        public const string IntensityId = "intensity";
        public const string MeasuredMassId = "measuredMass";
        public const string MeasuredMzId = "measuredMz";
        public const string DeltaMassDaId = "deltaMassDa";
        public const string DeltaMassPpmId = "deltaMassPpm";
        public const string MostAbundantMzId = "mostAbundantMz";
        public const string FitFactorId = "fitFactor";
        public const string FitFactorLeftId = "fitFactorLeft";
        public const string FitFactorRightId = "fitFactorRight";
        
        /// <summary>
        /// Holds the single category instance, which is filled on the first read of
        /// NeutralInstance.
        /// </summary>
        private static MatchedChargesReportCategory s_NeutralInstance;
        
        /// <summary>
        /// The constructor is private, so NeutralInstance is the only way to obtain the category
        /// and the variables are registered only once.
        /// </summary>
        private MatchedChargesReportCategory()
            : base(IntactDeconvolutionResources.MatchedChargesCategoryName, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedCharge)
        {
            // Unlike the other variables, charge takes its name and header from resource strings,
            // and its format "0" shows it as a whole number.
            AddVariableDescription(ChargeId, IntactDeconvolutionResources.ChargeId_Name, IntactDeconvolutionResources.ChargeId_Header, ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeCharge);
            // Masses, m/z values and intensity use the four-decimal format "0.0000", while the fit
            // factor variables below use "0.00" with a percent unit.
            AddVariableDescription(IntensityId, GetDisplayName("Intensity"), GetDescription("Intensity"), ReportValue.ValueType.Numeric, "\"counts\"", "0.0000", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeIntensity);
            AddVariableDescription(MeasuredMassId, GetDisplayName("MeasuredMass"), GetDescription("MeasuredMass"), ReportValue.ValueType.Numeric, "\"amu\"", "0.0000", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeMeasuredMass);
            AddVariableDescription(MeasuredMzId, GetDisplayName("MeasuredMz"), GetDescription("MeasuredMz"), ReportValue.ValueType.Numeric, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeMeasuredMass);
            AddVariableDescription(DeltaMassDaId, GetDisplayName("DeltaMassDa"), GetDescription("DeltaMassDa"), ReportValue.ValueType.Numeric, "\"amu\"", "0.0000", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeDeltaMassDa);
            AddVariableDescription(DeltaMassPpmId, GetDisplayName("DeltaMassPpm"), GetDescription("DeltaMassPpm"), ReportValue.ValueType.Numeric, "\"ppm\"", "0.0000", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeDeltaMassPpm);
            AddVariableDescription(MostAbundantMzId, GetDisplayName("MostAbundantMz"), GetDescription("MostAbundantMz"), ReportValue.ValueType.Numeric, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeMostAbundantMz);
            AddVariableDescription(FitFactorId, GetDisplayName("FitFactor"), GetDescription("FitFactor"), ReportValue.ValueType.Numeric, "\"%\"", "0.00", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeFitFactor);
            AddVariableDescription(FitFactorLeftId, GetDisplayName("FitFactorLeft"), GetDescription("FitFactorLeft"), ReportValue.ValueType.Numeric, "\"%\"", "0.00", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeFitFactorLeft);
            AddVariableDescription(FitFactorRightId, GetDisplayName("FitFactorRight"), GetDescription("FitFactorRight"), ReportValue.ValueType.Numeric, "\"%\"", "0.00", NoParameters, HelpTopicId.ScriptingReferenceIntactDeconvolutionMatchedChargeFitFactorRight);
        }
        
        public static IReportObjectDescription NeutralInstance
        {
            // The first read creates and stores the instance through ??, and every later read
            // returns that same object.
            get { return s_NeutralInstance ?? (s_NeutralInstance = new MatchedChargesReportCategory()); }
        }
        
        /// <summary>
        /// Looks up the display name for a ChargeState property, so these labels match the ones
        /// ChargeState defines for itself.
        /// </summary>
        private static string GetDisplayName(string propertyName)
        {
            return ChargeState.GetDisplayName(propertyName);
        }

        /// <summary>
        /// The description is the display name wrapped by StringHelper.Quote, so it carries no text
        /// beyond that name.
        /// </summary>
        private static string GetDescription(string propertyName)
        {
            return StringHelper.Quote(ChargeState.GetDisplayName(propertyName));
        }
    }
}
