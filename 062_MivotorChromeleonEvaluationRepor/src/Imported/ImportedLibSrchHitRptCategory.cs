/*
 * Describes the report variables available on an imported library search hit. GetResultsInstance
 * builds a new category for a given injection. Its CreateVariables step reads the library-category
 * metadata from the first signal's chromatogram and adds one variable description per entry. The
 * parameter editor for each entry comes from GetReportVariableParameterEditor. The string
 * constants are identifiers of built-in hit variables, several of which match the case labels in
 * LibrarySearchHitReportObject.GetValue.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySearchHit;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
   public class ImportedLibSrchHitRptCategory : ReportCategory
   {
      public const string MatchId = "match";
      public const string LibNameId = "libName";
      public const string LibraryRecordId = "specLib";
      public const string SequenceHeaderRecordId = "sequence";
      public const string AcquisitionStepId = "acqStep";
      public const string Cm6InjectionRecordId = "sample";

      public const string NameId = "name";
      public const string CommentId = "comment";
      public const string InjectionUrlId = "injUrl";

      public const string InjectionId = "injection";
      public const string InstrumentId = "instrument";
      public const string InstrumentMethodId = "instMethod";
      public const string AcquisitionDateTimeId = "injTime";

      public const string RetentionIndexId = "retIndex";
      public const string ObsoleteKovatsIndexId = "kovatsIndex";

      public const string SolventCompositionId = "solvents";
      public const string DetectorNameId = "detName";
      public const string DetectorSerialNumberId = "detSerNo";

      public const string ExtractDateTimeId = "extrTime";
      public const string ExtractUserId = "extrUser";
      public const string ExtremaCountId = "nExtrema";
      public const string BasicSpectrumDataId = "specData";

      public const string VersionId = "version";
      public const string UniqueId = "id";

      public const string SequenceNameId = "seqName";
      public const string InjectionNameId = "injName";

      public const string RetentionTimeId = "retTime";

      /// <summary>
      /// Private, so instances come only from GetResultsInstance, which fills in the variables
      /// right after construction.
      /// </summary>
      private ImportedLibSrchHitRptCategory()
         : base(ImportedLibSrchHitResources.CATEGORYNAME_HITSPECTRUM, HelpTopicId.SlsVarParentObject)
      {
      }

      private void CreateVariables(IInjection injection)
      {
         // If the injection is null, has no signals, or its first signal has no chromatogram, no
         // imported variables are added. Only the first signal's metadata is read, whatever the
         // other signals carry.
         if (injection != null && injection.Signals != null && injection.Signals.Count > 0 && injection.Signals[0].Chromatogram != null)
         {
            IEnumerable<IAdditionalValueMetaData> metaDataEnum = injection.Signals[0].Chromatogram.GetImportedVariablesMetaData(ImportCategory.Library);
            foreach (var metaData in metaDataEnum)
            {
               var description = GetReportVariableParameterEditor(metaData);
               AddVariableDescription(metaData.FormulaId, metaData.VariableName, metaData.VariableHeader, ImportedCategoryHelper.ToValueType(metaData.DataType), metaData.Unit, metaData.Format, description, (HelpTopicId)HelpTopic);
            }
         }
         // This runs on every path, including a null injection, so the "sample" identifier is
         // known even when there is no imported metadata.
         AddKnownVariableIdentifier(Cm6InjectionRecordId);
      }

      /// <summary>
      /// Chooses the parameter description from the metadata. No parameter type name gives
      /// NoParameters. A parameter type without an editor type gives an automatically created
      /// description. Both type names give an explicit description holding the two types and the
      /// min/max counts. Type.GetType returns null for a name it cannot resolve, so the resulting
      /// types can be null.
      /// </summary>
      internal static IReportVariableParameterDescription GetReportVariableParameterEditor(IAdditionalValueMetaData item)
      {
         IReportVariableParameterDescription result = NoParameters;
         if (!String.IsNullOrEmpty(item.ParamQualTypeName))
         {
            if (String.IsNullOrEmpty(item.EditorQualTypeName))
            {
               result = CreateAutoParameterDescription(item.MinParamCount, item.MaxParamCount, Type.GetType(item.ParamQualTypeName));
            }
            else
            {
               result = new ReportVariableParameterDescription(item.MinParamCount, item.MaxParamCount)
               {
                  ParameterContainerType = Type.GetType(item.ParamQualTypeName),
                  EditorControlType = Type.GetType(item.EditorQualTypeName)
               };
            }
         }

         return result;
      }

      /// <summary>
      /// Each call builds a fresh category, so the variable list reflects the injection passed in;
      /// nothing is cached here.
      /// </summary>
      public static IReportObjectDescription GetResultsInstance(IInjection injection)
      {
         var instance = new ImportedLibSrchHitRptCategory();
         instance.CreateVariables(injection);
         return instance;
      }
   }

}
