/*
 * Builds the report category for a chromatogram's imported variables. There are no fixed
 * variables: each entry of the chromatogram's import metadata becomes one variable description
 * with its own formula id, header, type, unit, format and parameter editor.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
   /// <summary>
   /// Describes the imported chromatogram variables; the variable list comes from the import metadata of
   /// the chromatogram.
   /// </summary>
   public class ImportedChromatogramReportCategory : ReportCategory
   {
      /// <summary>
      /// Private, so instances only come from GetInstance, which fills in the variables.
      /// </summary>
      private ImportedChromatogramReportCategory()
      {
         ObjectName = ImportedVariableResources.NAME_IMPORTED_CHROMATOGRAM_RESULTS;
         HelpTopic = (int)HelpTopicId.RepVar_Imported_Chromatogram;
      }

      public static IReportObjectDescription GetInstance(IChromatogram chromatogram)
      {
         var instance = new ImportedChromatogramReportCategory();
         // Without a chromatogram the category keeps its name and help topic but holds no
         // variables.
         if (chromatogram != null)
         {
            IEnumerable<IAdditionalValueMetaData> metaDataEnum = chromatogram.GetImportedVariablesMetaData(ImportCategory.Chromatogram);
            foreach (var metaData in metaDataEnum)
            {
               // The library-search-hit category's helper also picks the argument editor for
               // chromatogram variables.
               var description = ImportedLibSrchHitRptCategory.GetReportVariableParameterEditor(metaData);
               instance.AddVariableDescription(metaData.FormulaId, metaData.VariableName, metaData.VariableHeader, ImportedCategoryHelper.ToValueType(metaData.DataType),
                  metaData.Unit, metaData.Format, description, HelpTopicId.RepVar_Imported_Chromatogram);
            }
         }
         return instance;
      }
   }
}
