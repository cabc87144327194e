/*
 * Report object for a library search hit on an imported peak. GetValue first asks
 * ImportedCategoryHelper whether the identifier maps to a built-in variable, judged against the
 * library metadata of the peak's chromatogram, and if so it defers to the base hit object.
 * Otherwise it looks the value up among the peak's additional values, keyed by identifier, hit
 * index and any arguments. Without a peak, every value is "n.a.".
 */
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
   public class ImportedLibSrchHitRptObject : LibrarySearchHitReportObject
   {
      private readonly IInjection m_Injection;
      private readonly IPeak m_Peak;
      /// <summary>
      /// Position of this hit among the peak's hits; it becomes part of the additional-value key,
      /// so each hit reads its own value.
      /// </summary>
      private readonly int m_HitIndex;
      
      public ImportedLibSrchHitRptObject(ISpectralLibrarySearchHit hitSpectrum, int hitIndex, IInjection injection, IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource source)
         : base(hitSpectrum, query, source)
      {
         m_Injection = injection;
         m_Peak = peak;
         m_HitIndex = hitIndex;
      }

      public override IReportObjectDescription Description
      {
         get
         {
            // Rebuilt from the injection on every access, unlike the base class, which returns a
            // shared neutral description.
            return ImportedLibSrchHitRptCategory.GetResultsInstance(m_Injection);
         }
      }

      public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
      {
         if (m_Peak != null)
         {
            // The peak's Chromatogram is dereferenced directly, so it must be non-null whenever a
            // peak is present.
            IEnumerable<IAdditionalValueMetaData> metaDataEnum = m_Peak.Chromatogram.GetImportedVariablesMetaData(ImportCategory.Library);
            if (ImportedCategoryHelper.CheckIfVariableMapsToCM(identifier, arguments, metaDataEnum))
               return base.GetValue(identifier, arguments);
            
            return CheckForAdditionalValue(identifier, arguments);
         }
         return new ReportValue("n.a.");
      }

      private ReportValue CheckForAdditionalValue(string identifier, IReportVariableArguments arguments)
      {
         if (m_Peak != null)
         {
            // The hit index is formatted with the invariant culture, so the key does not depend on
            // the current culture. Arguments are appended only when present, as a second BuildName
            // step.
            identifier = BaseImportSupport.BuildName(identifier, m_HitIndex.ToString(CultureInfo.InvariantCulture));
            if (arguments.Count > 0)
               identifier = BaseImportSupport.BuildName(identifier, ImportedCategoryHelper.ConvertArgumentsToInvariantArgs(arguments));

            // The peak must implement ISupportAdditionalValues, or this cast throws
            // InvalidCastException.
            object value = ((ISupportAdditionalValues)m_Peak).GetAdditionalValue(ImportCategory.Library, identifier);
            ReportValue reportValue;
            // A missing value and a value the helper cannot convert both fall through to "n.a.".
            if (value != null && ImportedCategoryHelper.CreateReportValueFromObject(value, out reportValue))
               return reportValue;
         }
         return new ReportValue("n.a.");
      }
   }
}
