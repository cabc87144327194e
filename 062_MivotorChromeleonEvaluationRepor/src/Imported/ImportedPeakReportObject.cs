using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
    /// <summary>
    /// Same as <see cref="PeakReportObject"/> but appropriately treats prefixed varibales
    /// </summary>
    public class ImportedPeakReportObject : PeakReportObject
    {
        public ImportedPeakReportObject(IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
            : base(peak, query, customFormulaSource)
        {
        }

        public ImportedPeakReportObject(IChromatogram chromatogram, IPeakIdentification peakIdentification, ICustomFormulaSource customFormulaSource)
            : base(chromatogram, peakIdentification, customFormulaSource)
        {
        }

        public override IReportObjectDescription Description
        {
            get
            {
                return ImportedPeakReportCategory.NeutralInstance;
            }
        }

        public override ReportValue GetDefaultValue()
        {
            return new ReportValue("n.a");
        }

        /// <summary>
        /// A peak takes precedence over a peak identification; with neither set, the value is
        /// reported as not available.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (m_Peak != null)
            {
                var importMetaData = m_Peak.Chromatogram.GetImportedVariablesMetaData(ImportCategory.PeakResult);
                var reportValue = ImportedCategoryHelper.CheckIfVariableMapsToCM(identifier, arguments, importMetaData);

                // These two variables always go to the base peak logic, whatever the import
                // metadata says about them.
                if (String.Equals(identifier, "hitSpec") || String.Equals(identifier, "calCoefficient"))
                {
                    reportValue = true;
                }

                // Variables that map to native peak values go to the base logic; all others are
                // looked up among the imported additional values.
                return reportValue ? base.GetValue(identifier, arguments) : CheckForAdditionalValue(identifier, arguments);
            }

            // Without a peak, only imported calibration data can answer, keyed by the variable
            // name with its arguments in invariant form.
            if (m_PeakIdentification != null)
            {
                // Without arguments, the identifier is used as given.
                var convertedName = identifier;
                // rebuild name with decimal seperator conversion for non-invariant languages
                if (arguments.Count > 0)
                    convertedName = BaseImportSupport.BuildName(identifier, ImportedCategoryHelper.ConvertArgumentsToInvariantArgs(arguments));

                return GetImportedCalibrationGroupValue(convertedName);
            }
            return new ReportValue("n.a.");
        }

        /// <summary>
        /// Gets back the value for the imported identifier on the <c>IPeak</c>
        /// </summary>
        /// <param name="identifier">
        /// If the method has arguments: if the value is culture specific, the value will be converted
        /// to the invariant culture.
        /// </param>
        private ReportValue CheckForAdditionalValue(string identifier, IReportVariableArguments arguments)
        {
            //peak properties
            if (m_Peak != null)
            {
                // rebuild name with decimal seperator conversion for non-invariant languages
                if (arguments.Count > 0)
                    identifier = BaseImportSupport.BuildName(identifier, ImportedCategoryHelper.ConvertArgumentsToInvariantArgs(arguments));

                // retrieve the value from the peak.
                var additionalValues = (ISupportAdditionalValues)m_Peak;
                var result = additionalValues.GetAdditionalValue(ImportCategory.PeakResult, identifier)
                             ?? additionalValues.GetAdditionalValue(ImportCategory.ReportSummary, identifier)
                             ?? additionalValues.GetAdditionalValue(ImportCategory.VendorData, identifier);

                // The first category holding a value wins, in the order PeakResult,
                // ReportSummary, VendorData.
                ReportValue resultReportValue;
                // A value missing from all three categories, or one that cannot be converted, ends
                // up as not available.
                if (ImportedCategoryHelper.CreateReportValueFromObject(result, out resultReportValue)) return resultReportValue;
            }

            return new ReportValue("n.a.");
        }
    }
}
