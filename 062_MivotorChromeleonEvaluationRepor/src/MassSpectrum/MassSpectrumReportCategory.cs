using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;
using Mivotor.Chromeleon.Help;
using System;
using ValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
   /// <summary>
   /// This category defines the report variables available for a mass spectrum. Each variable is
   /// registered with an id, a display name, a short name, a value type, a unit, a format, an
   /// optional parameter description and a help topic.
   /// </summary>
   public class MassSpectrumReportCategory : ReportCategory
   {
      #region Constants
      /// <summary>
      /// Name of the variable containing the amount of mass of a mass spectrum
      /// </summary>
      public const string MassCountId = "mass_count";

      /// <summary>
      /// Name of the variable containing the mass parameters
      /// </summary>
      public const string MassId = "mass";

      /// <summary>
      /// Name of the variable containing the intensity parameters
      /// </summary>
      public const string IntensityId = "intensity";

      /// <summary>
      /// Name of the variable containing the relative intensity parameters
      /// </summary>
      public const string RelativeIntensityId = "rel_intensity";

      /// <summary>
      /// Name of the variable containing the minimal mass of a mass spectrum
      /// </summary>
      public const string MinimalMassId = "mass_min";

      /// <summary>
      /// Name of the variable containing the maximal mass of a mass spectrum
      /// </summary>
      public const string MaximalMassId = "mass_max";

      /// <summary>
      /// Name of the variable containing the range of the mass of a mass spectrum
      /// </summary>
      public const string MassRangeId = "mass_range";

      /// <summary>
      /// Name of the default precision.
      /// </summary>
      public const string DefaultMassPrecision = "0.0000";

      /// <summary>
      /// Name of the variable containing the spectrum type
      /// </summary>
      public const string SpectrumTypeId = "type";

      /// <summary>
      /// Name of the variable containing the resolution of the spectrum
      /// </summary>
      public const string ResolutionId = "resolution";

      /// <summary>
      /// Name of the variable containing the total ion current
      /// </summary>
      public const string TotalIonCurrentId = "TIC";

      /// <summary>
      /// Name of the variable containg a boolean indicating wether (true) or not (false) this spectrum is saturated.
      /// </summary>
      public const string SaturatedId = "saturated";

      #endregion Constants

      #region Constructor
      /// <summary>
      ///  Creates a MassSpectrumCategory object.
      /// </summary>
      public MassSpectrumReportCategory()
         : base(MassSpectrumResources.NAME_MASS_SPECTRUM_CATEGORY, HelpTopicId.RepVar_MassSpectrum)
      {
         // Mass count has no unit and no parameters, and it is formatted with "0", which shows
         // whole numbers.
         AddVariableDescription(MassCountId, MassSpectrumResources.MassCount_DisplayName, MassSpectrumResources.MassCount_ShortName,
                                ValueType.IntegerValue, "\"\"", "0", NoParameters, HelpTopicId.RepVar_MassSpectrum_mass_count);

         // Mass takes exactly two parameters: both the minimum and maximum counts passed here are
         // 2.
         ReportVariableParameterDescription massParameter = new ReportVariableParameterDescription(2, 2);
         massParameter.ParameterContainerType = typeof(MassParameters);
         massParameter.EditorControlType = typeof(MassParameterEditor);
         AddVariableDescription(MassId, MassSpectrumResources.Mass_DisplayName, MassSpectrumResources.Mass_ShortName,
                                ValueType.IntegerValue, "\"m/z\"", DefaultMassPrecision, massParameter, HelpTopicId.RepVar_MassSpectrum_mass);

         // Intensity takes at least two parameters and has no practical upper limit, since
         // Int32.MaxValue is passed as the maximum.
         ReportVariableParameterDescription intensityParameter = new ReportVariableParameterDescription(2, Int32.MaxValue);
         intensityParameter.ParameterContainerType = typeof(IntensityParameters);
         intensityParameter.EditorControlType = typeof(IntensityParameterEditor);
         AddVariableDescription(IntensityId, MassSpectrumResources.Intensity_DisplayName, MassSpectrumResources.Intensity_ShortName,
                                ValueType.IntegerValue, "\"counts\"", DefaultMassPrecision, intensityParameter, HelpTopicId.RepVar_MassSpectrum_intensity);

         ReportVariableParameterDescription relativeIntensityParameter = new ReportVariableParameterDescription(2, Int32.MaxValue);
         relativeIntensityParameter.ParameterContainerType = typeof(RelativeIntensityParameters);
         // Relative intensity reuses the intensity editor but stores its values in its own
         // RelativeIntensityParameters container.
         relativeIntensityParameter.EditorControlType = typeof(IntensityParameterEditor);
         AddVariableDescription(RelativeIntensityId, MassSpectrumResources.RelativeIntensity_DisplayName, MassSpectrumResources.RelativeIntensity_ShortName,
                                ValueType.IntegerValue, "\"%\"", "0.00", relativeIntensityParameter, HelpTopicId.RepVar_MassSpectrum_rel_intensity);

         AddVariableDescription(MinimalMassId, MassSpectrumResources.MinimalMass_DisplayName, MassSpectrumResources.MinimalMass_ShortName,
                                ValueType.IntegerValue, "\"m/z\"", DefaultMassPrecision, NoParameters, HelpTopicId.RepVar_MassSpectrum_mass_min);

         AddVariableDescription(MaximalMassId, MassSpectrumResources.MaximalMass_DisplayName, MassSpectrumResources.MaximalMass_ShortName,
                                ValueType.IntegerValue, "\"m/z\"", DefaultMassPrecision, NoParameters, HelpTopicId.RepVar_MassSpectrum_mass_max);

         // Mass range is a string value, so it uses the general format instead of a numeric
         // precision.
         AddVariableDescription(MassRangeId, MassSpectrumResources.MassRange_DisplayName, MassSpectrumResources.MassRange_ShortName,
                                ValueType.StringValue, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_MassSpectrum_mass_range);

         AddVariableDescription(SpectrumTypeId, MassSpectrumResources.SpectrumType_DisplayName, MassSpectrumResources.SpectrumType_ShortName, ValueType.StringValue,
                                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_MassSpectrum_type);

         AddVariableDescription(ResolutionId, MassSpectrumResources.Resolution_DisplayName, MassSpectrumResources.Resolution_ShortName,
                                ValueType.IntegerValue, "\"m/z\"", DefaultMassPrecision, NoParameters, HelpTopicId.RepVar_MassSpectrum_resolution);

         // Total ion current accepts from zero to four parameters, so it can also be used with no
         // arguments.
         ReportVariableParameterDescription totalIonCurrentParameter = new ReportVariableParameterDescription(0, 4);
         totalIonCurrentParameter.ParameterContainerType = typeof(TotalIonCurrentParameters);
         totalIonCurrentParameter.EditorControlType = typeof(TotalIonCurrentParameterEditor);

         AddVariableDescription(TotalIonCurrentId, MassSpectrumResources.TIC_DisplayName, MassSpectrumResources.TIC_ShortName,
                                ValueType.IntegerValue, "\"counts\"", DefaultMassPrecision, totalIonCurrentParameter, HelpTopicId.RepVar_MassSpectrum_TIC);

         // The baseline-corrected and baseline correction info variables come from
         // SpectrumReportCategory, so this category shares their definitions instead of declaring
         // its own.
         AddVariableDescription(SpectrumReportCategory.CreateBaselineCorrectedVariable());
         AddVariableDescription(SpectrumReportCategory.CreateBaselineCorrectionInfoVariable());
      }
      #endregion Constructor

      #region Interfaces
      /// <summary>
      /// This is filled lazily by NeutralInstance and then kept for the lifetime of the process.
      /// </summary>
      static private MassSpectrumReportCategory s_NeutralInstance;
      /// <summary>
      /// Returns a neutral instance of the ReportCategory to be used with the
      /// common representation of the report categories.
      /// </summary>
      public static IReportObjectDescription NeutralInstance
      {
         get
         {
            // The check and the assignment are not synchronized. If two threads call this getter
            // for the first time at once, each can build its own instance, and the one stored last
            // is kept.
            if (s_NeutralInstance == null)
               s_NeutralInstance = new MassSpectrumReportCategory();

            return s_NeutralInstance;
         }
      }
      #endregion
   }
}
