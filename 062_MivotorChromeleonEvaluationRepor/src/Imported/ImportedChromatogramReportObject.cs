using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
    /// <summary>
    /// Same as <see cref="ChromatogramReportObject"/> but answers the imported variables from the values
    /// imported with the chromatogram.
    /// </summary>
    public class ImportedChromatogramReportObject : ChromatogramReportObject
    {
        public ImportedChromatogramReportObject(IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
            : base(chromatogram, query, customFormulaSource)
        {
        }

        public override IReportObjectDescription Description
        {
            get { return ImportedChromatogramReportCategory.GetInstance(Chromatogram); }
        }

        public override ReportValue GetDefaultValue()
        {
            return new ReportValue("n.a.");
        }

        /// <summary>
        /// Variables that map to native chromatogram values go to the base logic; all others are looked
        /// up among the imported values of the chromatogram.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (Chromatogram == null)
            {
                return new ReportValue("n.a.");
            }
            var importMetaData = Chromatogram.GetImportedVariablesMetaData(ImportCategory.Chromatogram);
            if (ImportedCategoryHelper.CheckIfVariableMapsToCM(identifier, arguments, importMetaData))
            {
                return base.GetValue(identifier, arguments);
            }

            // rebuild name with decimal seperator conversion for non-invariant languages
            if (arguments.Count > 0)
                identifier = BaseImportSupport.BuildName(identifier, ImportedCategoryHelper.ConvertArgumentsToInvariantArgs(arguments));

            var additionalValues = Chromatogram as ISupportAdditionalValues;
            object result = additionalValues == null ? null
                : additionalValues.GetAdditionalValue(ImportCategory.Chromatogram, identifier)
                  ?? additionalValues.GetAdditionalValue(ImportCategory.ReportSummary, identifier);
            ReportValue resultReportValue;
            if (ImportedCategoryHelper.CreateReportValueFromObject(result, out resultReportValue)) return resultReportValue;
            return new ReportValue("n.a.");
        }
    }
}
