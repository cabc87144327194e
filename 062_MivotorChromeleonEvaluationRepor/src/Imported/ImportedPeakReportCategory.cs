/*
 * Describes imported peak variables, split into three subcategories: peak results, calibration,
 * and purity and identification. Each instance carries a SubCategory value that fixes its object
 * name, its help topic and the import category whose metadata it reads from an injection's first
 * chromatogram. The public Get...Instance methods build fresh instances for a given injection. The
 * static properties lazily build and cache instances with no injection, which supply only a name
 * and a help topic. CreateGroupedVariableDescriptions combines both kinds into one variable per
 * subcategory under a shared import identifier.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
   public class ImportedPeakReportCategory : ReportCategory
   {
      public const string AmountId = "amount";
      public const string AmountModifiedId = "amount_modified";
      public const string AreaId = "area";
      public const string AsymmetryId = "asymmetry";
      public const string HeightId = "height";
      public const string NameId = "name";
      public const string RelativeAmountId = "rel_amount";
      public const string RelativeAreaId = "rel_area";
      public const string RelativeRetentionTimeId = "rel_retention_time";
      public const string RetentionTimeId = "retention_time";
      public const string StartTimeId = "start_time";
      public const string StopTimeId = "stop_time";
      public const string BaselineValueAtPeakEndId = "stop_value_baseline";
      public const string BaselineValueAtPeakRetentionId = "sig_value_baseline";
      public const string BaselineValueAtPeakStartId = "start_value_baseline";
      public const string SignalValueAtPeakEndId = "stop_value";
      public const string SignalValueAtPeakRetentionId = "sig_value";
      public const string SignalValueAtPeakStartId = "start_value";
      public const string StatisticalMomentsId = "moment";
      public const string TheoreticalPlatesId = "theoretical_plates";
      public const string WidthId = "width";

      public const string CalibrationCoefficiendId = "calCoefficient";
      public const string CalibrationModeId = "calMode";
      public const string CalibrationPointFXId = "calPointFX";
      public const string CalibrationPointStatusId = "calPointStatus";
      public const string CalibrationPointWeightId = "calPointWeight";
      public const string CalibrationPointXId = "calPointX";
      public const string CalibrationPointYId = "calPointY";
      public const string CalibrationResidualId = "calPointDist";
      public const string CalibrationTypeId = "calibration_type";
      public const string CalibrationWeightsId = "calibration_weight";
      public const string CorrelationCoefficientId = "correlation_coefficient";
      public const string NumberCalibrationPointsId = "nCalpoints";
      public const string NumberDisabledCalibrationPointsId = "nCalDisabled";
      public const string ReferenceInjectVolumeId = "reference_inject_volume";

      public const string VarianceId = "variance";
      public const string VarianceCoefficientId = "variance_coefficient";

      public const string CoeffOfDetId = "coeffOfDet";

      public const string StandardDeviationId = "standard_deviation";

      /// <summary>
      /// Formula identifier whose metadata entry gets a nested library search hit category as its
      /// value type instead of a scalar type.
      /// </summary>
      public const string SlsHitId = "hitSpec";
      public const string SlsHitsId = "nSlsHits";

      /// <summary>
      /// Set by InitializeObjectNameAndHelpTopic. It holds a single flag, or all three flags for
      /// the neutral instance.
      /// </summary>
      private SubCategory m_SubCategory;

      /// <summary>
      /// Lazily built caches. They are created with a null injection, so they hold only a name and
      /// a help topic and no imported variables.
      /// </summary>
      private static ImportedPeakReportCategory s_NeutralInstance;
      private static ImportedPeakReportCategory s_ResultInstance;
      private static ImportedPeakReportCategory s_CalibrationInstance;
      private static ImportedPeakReportCategory s_PurityAndIdInstance;

      /// <summary>
      /// Flags values, so the neutral instance can carry all three at once; GetHelpTopic and
      /// GetObjectName match only single values.
      /// </summary>
      [Flags]
      private enum SubCategory
      {
         Peaks = 0x0001,
         Calibration = 0x0002,
         PurityAndId = 0x0004,
      }

      /// <summary>
      /// Unlike the library hit category, nothing is passed to the base constructor; ObjectName and
      /// HelpTopic are assigned later in InitializeObjectNameAndHelpTopic.
      /// </summary>
      private ImportedPeakReportCategory()
      {
      }

      /// <summary>
      /// Returns exactly three descriptions, all under importId, in the order results, calibration,
      /// then purity and id. Each nests a category freshly built for the injection. Its help topic
      /// comes from the matching cached instance, which has the same subcategory and therefore the
      /// same topic.
      /// </summary>
      internal static IEnumerable<IReportVariableDescription> CreateGroupedVariableDescriptions(string importId, IInjection injection)
      {
         var result = new List<IReportVariableDescription>();

         var desc = new ReportVariableDescription(importId, GetResultsInstance(injection), ReportVariableParameterDescription.NoParameters, ResultsInstance.HelpTopic);
         result.Add(desc);

         desc = new ReportVariableDescription(importId, GetCalibrationInstance(injection), ReportVariableParameterDescription.NoParameters, CalibrationInstance.HelpTopic);
         result.Add(desc);

         desc = new ReportVariableDescription(importId, GetPurityAndIdInstance(injection), ReportVariableParameterDescription.NoParameters, PurityAndIdInstance.HelpTopic);
         result.Add(desc);

         return result;
      }

      /// <summary>
      /// Combines all three flags. GetHelpTopic and GetObjectName have no case for a combination,
      /// so this instance gets the default help topic and the general imported category name.
      /// Because the injection is null, it has no imported variables.
      /// </summary>
      public static IReportObjectDescription NeutralInstance
      {
         get
         {
            if (s_NeutralInstance == null)
            {
               s_NeutralInstance = new ImportedPeakReportCategory();
               s_NeutralInstance.CreateVariables(SubCategory.Peaks | SubCategory.Calibration | SubCategory.PurityAndId, null);
            }
            return s_NeutralInstance;
         }
      }
      
      private static IReportObjectDescription ResultsInstance
      {
         get
         {
            if (s_ResultInstance == null)
            {
               s_ResultInstance = new ImportedPeakReportCategory();
               s_ResultInstance.CreateVariables(SubCategory.Peaks, null);
            }
            return s_ResultInstance;
         }
      }
      
      /// <summary>
      /// Builds a new instance on each call, reading PeakResult metadata from the given injection.
      /// </summary>
      public static IReportObjectDescription GetResultsInstance(IInjection injection)
      {
         var instance = new ImportedPeakReportCategory();
         instance.CreateVariables(SubCategory.Peaks, injection);
         return instance;
      }

      private static IReportObjectDescription CalibrationInstance
      {
         get
         {
            if (s_CalibrationInstance == null)
            {
               s_CalibrationInstance = new ImportedPeakReportCategory();
               s_CalibrationInstance.CreateVariables(SubCategory.Calibration, null);
            }
            return s_CalibrationInstance;
         }
      }

      /// <summary>
      /// Same as GetResultsInstance but reads Calibration metadata; a new instance is built on each
      /// call.
      /// </summary>
      public static IReportObjectDescription GetCalibrationInstance(IInjection injection)
      {
         var instance = new ImportedPeakReportCategory();
         instance.CreateVariables(SubCategory.Calibration, injection);
         return instance;
      }

      private static IReportObjectDescription PurityAndIdInstance
      {
         get
         {
            if (s_PurityAndIdInstance == null)
            {
               s_PurityAndIdInstance = new ImportedPeakReportCategory();
               s_PurityAndIdInstance.CreateVariables(SubCategory.PurityAndId, null);
            }
            return s_PurityAndIdInstance;
         }
      }

      /// <summary>
      /// Same pattern for PurityAndId metadata; a new instance is built on each call.
      /// </summary>
      public static IReportObjectDescription GetPurityAndIdInstance(IInjection injection)
      {
         var instance = new ImportedPeakReportCategory();
         instance.CreateVariables(SubCategory.PurityAndId, injection);
         return instance;
      }

      private void CreateVariables(SubCategory subCategory, IInjection injection)
      {
         // This runs first so that HelpTopic is already set when it is passed to each variable
         // description below.
         InitializeObjectNameAndHelpTopic(subCategory);
         
         // The peaks category is the fallback; a combined flag value such as the neutral one also
         // resolves to PeakResult.
         ImportCategory importCategory = ImportCategory.PeakResult;
         if (subCategory == SubCategory.Calibration)
            importCategory = ImportCategory.Calibration;
         if (subCategory == SubCategory.PurityAndId)
            importCategory = ImportCategory.PurityAndId;
         
         // Only the first signal's chromatogram supplies metadata. A null injection, null or empty
         // signals, or a null chromatogram leaves the category with a name and help topic but no
         // variables.
         if (injection != null && injection.Signals != null && injection.Signals.Count > 0 && injection.Signals[0].Chromatogram != null)
         {
            IEnumerable<IAdditionalValueMetaData> metaDataEnum = injection.Signals[0].Chromatogram.GetImportedVariablesMetaData(importCategory);
            foreach (var metaData in metaDataEnum)
            {
               var description = ImportedLibSrchHitRptCategory.GetReportVariableParameterEditor(metaData);
               // For SlsHitId, the value type is a library hit category built from the same
               // injection, so formulas can reach the hit variables. string.Equals here is an
               // ordinal, case-sensitive comparison.
               if (string.Equals(metaData.FormulaId, SlsHitId))
                  AddVariableDescription(metaData.FormulaId, metaData.VariableName, metaData.VariableHeader, ImportedLibSrchHitRptCategory.GetResultsInstance(injection), 
                     metaData.Unit, metaData.Format, description, (HelpTopicId)HelpTopic);
               else
                  AddVariableDescription(metaData.FormulaId, metaData.VariableName, metaData.VariableHeader, ImportedCategoryHelper.ToValueType(metaData.DataType), metaData.Unit, metaData.Format, description, (HelpTopicId)HelpTopic);
            }

         }
      }

      /// <summary>
      /// Sets the subcategory, object name and help topic together, so the three stay consistent
      /// for this instance.
      /// </summary>
      void InitializeObjectNameAndHelpTopic(SubCategory subCategory)
      {
         m_SubCategory = subCategory;
         ObjectName = GetObjectName(m_SubCategory);
         HelpTopic = (int)GetHelpTopic(m_SubCategory);
      }

      /// <summary>
      /// Matches only a single flag. For example, the neutral value Peaks | Calibration |
      /// PurityAndId, which is 0x0007, matches no case and returns default(HelpTopicId).
      /// </summary>
      private static HelpTopicId GetHelpTopic(SubCategory subCategory)
      {
         switch (subCategory)
         {
            case SubCategory.Peaks:
               return HelpTopicId.RepVar_Imported_Peak_Results;
            case SubCategory.Calibration:
               return HelpTopicId.RepVar_Imported_Peak_Calibration;
            case SubCategory.PurityAndId:
               return HelpTopicId.RepVar_Imported_Peak_PurityAndId;
            default:
               return default(HelpTopicId);
         }
      }

      /// <summary>
      /// Uses the same matching rule as GetHelpTopic; a combined value such as 0x0007 gets
      /// NAME_IMPORTED_CATEGORY.
      /// </summary>
      private static string GetObjectName(SubCategory subCategory)
      {
         switch (subCategory)
         {
            case SubCategory.Peaks:
               return ImportedVariableResources.NAME_IMPORTED_PEAKS_CATEGORY;
            case SubCategory.Calibration:
               return ImportedVariableResources.NAME_IMPORTED_CALIBRATION_RESULTS;
            case SubCategory.PurityAndId:
               return ImportedVariableResources.NAME_IMPORTED_PURITYANDID_RESULTS;
            default:
               return ImportedVariableResources.NAME_IMPORTED_CATEGORY;
         }
      }
   }
}
