/*
 * Describes the report variables of the isotope parameter category so that the report formula side
 * can list, format and look them up. The private constructor registers each variable once, keyed
 * by the string id constants, and the NeutralInstance property creates a single shared instance on
 * first use and returns it afterwards. Most numeric variables are doubles that carry a quoted unit
 * text and a numeric format string. Three variables take their names from resource strings in the
 * peptide or extraction parameter resources. The filter and extraction window variables instead
 * take their names from property metadata of the signal and extraction settings types.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide
{
	/// <summary>
	/// Sealed with a private constructor, so instances come only through NeutralInstance.
	/// </summary>
	public sealed class IsotopeReportCategory : ReportCategory
  {
    //  Variable Id constants:  These are used to identify variables
    public const string FilterId = "filter";
    /// <summary>
    /// Each id constant is passed to exactly one registration in the constructor, so the values
    /// must stay distinct and must match the ids that other code uses to look these variables up.
    /// </summary>
    public const string CollisionEnergyId = "collisionEnergy";
    public const string StartTimeId = "startTime";
    public const string EndTimeId = "endTime";
    public const string ExtractionTimeId = "extractionTime";
    public const string ExtractionWindowId = "extractionWindow";
    public const string IonCoelutionId = "ionCoelution";
    public const string MassRangesId = "massRanges";
    public const string NumberSmoothingPointsId = "nSmoothingPoints";
    public const string PrecursorMassId = "precursorMass";
    public const string RatioWindowId = "ratioWindow";
    public const string RatioWindowTypeId = "ratioWindowType";
    public const string SmoothingAlgorithmId = "smoothingAlgorithm";
    public const string TargetRatioId = "targetRatio";


		/// <summary>
		/// Holds the shared instance; it stays null until NeutralInstance is first read.
		/// </summary>
		private static IsotopeReportCategory s_NeutralInstance;

		/// <summary>
		/// The base class receives the category's display name and its help topic. The
		/// registrations below pass a unit literal wrapped in escaped quotes, such as "\"min\"",
		/// and a format string. With "0.000", a value of 1.5 is shown as 1.500. The smoothing point
		/// count uses an empty quoted unit and "0", so it is shown as a whole number.
		/// </summary>
		private IsotopeReportCategory()
      : base(PeptideVariableResources.IsotopeParametersCategoryName, HelpTopicId.RepVar_Peptide_Isotope_Params)
    {
      // Property metadata of MassTraceExtractionSettings, used only for the extraction window
      // variable, whose names come from the ExtractionWindow property instead of a resource
      // string.
      GlobalizedPropertyAttributeInfo extrInfo = new GlobalizedPropertyAttributeInfo(typeof(MassTraceExtractionSettings));
      // Property metadata of MsSignalExtraction, used only to register the filter variable from
      // its AutoFilter property.
      GlobalizedPropertyAttributeInfo signalInfo = new GlobalizedPropertyAttributeInfo(typeof(MsSignalExtraction));

      // filter
	    AddStringVariableDescription(signalInfo, MsSignalExtraction.PropertyNames.AutoFilter, FilterId,
	      HelpTopicId.isoAutoFilter);

      // Collision energy
			AddVariableDescription(CollisionEnergyId,
        ExtractionParametersResources.CollisionEnergy_DisplayName,
        ExtractionParametersResources.CollisionEnergy_ShortName,
				ValueType.Double, "\"V\"",
				"0.000", NoParameters, HelpTopicId.isoCollisionEnergy);
      // Start Time
      AddVariableDescription(
        StartTimeId,
				ExtractionParametersResources.StartTime_DisplayName,
        ExtractionParametersResources.StartTime_ShortName,
				ValueType.Double, "\"min\"",
        "0.000", NoParameters, HelpTopicId.isoStartTime);

      // End Time
      AddVariableDescription(
				EndTimeId, ExtractionParametersResources.EndTime_DisplayName,
        ExtractionParametersResources.EndTime_ShortName,
				ValueType.Double, "\"min\"",
        "0.000", NoParameters, HelpTopicId.isoEndTime);

      // Extraction time
      AddVariableDescription(
				ExtractionTimeId, ExtractionParametersResources.ExtractionTime_DisplayName,
        ExtractionParametersResources.ExtractionTime_ShortName,
				ValueType.Double, "\"min\"",
        "0.000", NoParameters, HelpTopicId.isoMassTraceExtractionTime);

      // Extraction window
      AddVariableDescription(extrInfo, MassTraceExtractionSettingsPropertyNames.ExtractionWindow,
        ExtractionWindowId, ValueType.Double, "\"min\"",
        "0.000", NoParameters, HelpTopicId.isoExtractionWindow);
      

      // Ion Coelution
      AddVariableDescription(
        IonCoelutionId, ExtractionParametersResources.IonCoelution_DisplayName,
        ExtractionParametersResources.IonCoelution_ShortName,
				ValueType.Double, "\"min\"",
        "0.000", NoParameters, HelpTopicId.isoRetentionTimeTolerance);

      // Mass Ranges
      AddVariableDescription(
        MassRangesId,
				PeptideVariableResources.MassRanges_DisplayName,
        PeptideVariableResources.MassRanges_ShortName,
				ValueType.Double, "\"m/z\"",
				"0.00000", NoParameters, HelpTopicId.isoExtractedIonMassRange);

      // Number of smoothing points
      AddVariableDescription(
        NumberSmoothingPointsId, ExtractionParametersResources.NumberOfSmoothingPoints_DisplayName,
        ExtractionParametersResources.NumberOfSmoothingPoints_ShortName,
				ValueType.Double, "\"\"", "0",
        NoParameters, HelpTopicId.isoNumberSmoothingPoints);

      // Precursor mass
      AddVariableDescription(
        PrecursorMassId, ExtractionParametersResources.PrecursorMass_DisplayName,
        ExtractionParametersResources.PrecursorMass_ShortName,
				ValueType.Double, "\"m/z\"",
				"0.00000", NoParameters, HelpTopicId.isoPrecursorMass);

      // Ratio window
      AddVariableDescription(
        RatioWindowId, ExtractionParametersResources.RatioWindow_DisplayName,
        ExtractionParametersResources.RatioWindow_ShortName,
				ValueType.Double, "\"%\"", "0",
				NoParameters, HelpTopicId.isoRatioWindow);

      // Ratio window type
      AddStringVariableDescription(RatioWindowTypeId,
        ExtractionParametersResources.RatioWindowType_DisplayName,
        ExtractionParametersResources.RatioWindowType_ShortName, HelpTopicId.isoRatioWindowType);

      // Smoothing Algorithm
		  AddStringVariableDescription(SmoothingAlgorithmId,
        ExtractionParametersResources.SmoothingAlgorithm_DisplayName,
        ExtractionParametersResources.SmoothingAlgorithm_ShortName,
        HelpTopicId.isoSmoothingAlgorithm);

      // Target ratio
      AddVariableDescription(TargetRatioId, ExtractionParametersResources.TargetRatio_DisplayName,
        ExtractionParametersResources.TargetRatio_ShortName,
				ValueType.Double, "\"%\"", "0",
				NoParameters, HelpTopicId.isoTargetRatio);
    }

    /// <summary>Returns a neutral instance of an <see cref="IReportObjectDescription" /></summary>
    public static IReportObjectDescription NeutralInstance
    {
      // Builds the category, with all of its variable descriptions, the first time it is read;
      // every later read returns that same object.
      get
      {
        // Only the first read finds the field null and runs the constructor.
        if (s_NeutralInstance == null)
        {
          s_NeutralInstance = new IsotopeReportCategory();
        }
        return s_NeutralInstance;
      }
    }

	}
}
