/*
 * Holds constant text shared by the report category code. The unit values are formula expression
 * text: either a literal wrapped in escaped double quotes, or an expression that starts with chm.
 * or component. and concatenates with "+". The prefixes chm and component match
 * ChromatogramCategoryId and ComponentCategoryId below. The other groups are numeric format
 * strings, wavelength bounds and category identifier strings. CategoryIdentifiers gathers most of
 * those identifiers into one list. The const fields are copied into callers at compile time; the
 * static readonly fields are read from other classes when this type is initialized.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// Various constants shared by the report category files.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The stored text includes the quote characters, so the value is a quoted formula literal,
        /// not bare text.
        /// </summary>
        public const string UnusedHeader = "\"_ \"";
        public const string NoDefaultHeader = "\"\"";
        public const string InjectVolumeUnit = "\"μL\"";
        public const string FractionVolumeUnit = "\"μL\"";
        /// <summary>
        /// If component.amount_unit evaluates to ng, the expression yields ng/μL.
        /// </summary>
        public const string ConcentrationUnit = "component.amount_unit+\"/μL\"";
        public const string AmountUnit = "component.amount_unit";
        public const string PercentageUnit = "\"%\"";
        public const string SignalUnit = "chm.signalUnit";
        public const string SignalSlopeUnit = "chm.signalUnit+\"/min\"";
        /// <summary>
        /// Three constant pieces concatenate at compile time into one const. The text has spaces
        /// around "+", unlike the other signal units, while MinutesSquaredUnit embeds the same
        /// squared sign directly.
        /// </summary>
        public const string SignalCurvatureUnit = "chm.signalUnit + \"/min" + "\u00b2" + "\"";
        public const string AreaUnit = "chm.signalUnit+\"*min\"";
        public const string MinutesUnit = "\"min\"";
        public const string MinutesSquaredUnit = "\"min\u00b2\"";
        public const string SecondsUnit = "\"s\"";
        public const string HertzUnit = "\"Hz\"";
        /// <summary>
        /// NoUnit, NoDefaultUnit and NoDefaultHeader hold identical text, so comparing values
        /// cannot tell them apart; InjectVolumeUnit and FractionVolumeUnit are likewise identical.
        /// </summary>
        public const string NoUnit = "\"\"";
        public const string NoDefaultUnit = "\"\"";
        public const string UVWavelengthUnit = "\"nm\"";
        public const string MsMassUnit = "\"m/z\"";
        public const string MsIntensityUnit = "\"counts\"";
        public const string MsEnergyUnit = "\"V\"";
        public const string PpmUnit = "\"ppm\"";

        /// <summary>
        /// Unit for Molecular Weight Value fields in reports
        /// </summary>
        public const string AmuUnit = "\"amu\"";

        /// <summary>
        /// These are .NET custom numeric format strings. With "0.00", 3.14159 prints as 3.14 and 2
        /// prints as 2.00; each extra 0 adds a fixed decimal place.
        /// </summary>
        public const string Numeric0Format = "0";
        public const string Numeric1Format = "0.0";
        public const string Numeric2Format = "0.00";
        public const string Numeric3Format = "0.000";
        public const string Numeric4Format = "0.0000";
        public const string Numeric5Format = "0.00000";
        public const string Numeric6Format = "0.000000";

        /// <summary>
        /// Static readonly, not const, so the text comes from FormatUtilities when this type is
        /// initialized rather than being compiled into callers.
        /// </summary>
        public readonly static string DateTimeFormat = Mivotor.Common.ReportFormula.FormatUtilities.DateTimeFormat;
        public readonly static string GeneralFormat = Mivotor.Common.ReportFormula.FormatUtilities.GeneralFormat;

        /// <summary>
        /// Several categories have both a camel-case id and a lowercase id with the same letters,
        /// for example instMeth and instmeth. Both spellings are listed in CategoryIdentifiers, so
        /// an exact comparison against the list matches either form.
        /// </summary>
        public const string AuditTrailCategoryId = "audit";
        public const string ChromatogramCategoryId = "chm";
        public const string ComponentCategoryId = "component";
        public const string ObsoletePeakTabCategoryId = "peaktab";
        public const string CamelCaseUnidentifiedPeakGroupCategoryId = "uiPeakGroup";
        public const string LowercaseUnidentifiedPeakGroupCategoryId = "uipeakgroup";
        public const string PeakCategoryId = "peak";
        public const string PreconditionCategoryId = "precond";
        public const string ObsoleteSampleCategoryId = "smp";
        public const string InjectionCategoryId = "injection";
        public const string FractionCategoryId = "frac";
        public const string TubeCategoryId = "tube";
        public const string ObsoleteInstrumentMethodId = "pgm";
        public const string CamelCaseInstrumentMethodId = "instMeth";
        public const string LowercaseInstrumentMethodId = "instmeth";
        public const string SequenceCategoryId = "seq";
        public const string GeneralCategoryId = "gen";
        public const string CamelCaseEWorkflowCategoryId = "eWorkflow";
        public const string LowercaseEWorkflowCategoryId = "eworkflow";
        public const string ObsoleteProcessingMethodCategoryId = "qnt";
        public const string CamelCaseProcessingMethodCategoryId = "procMeth";
        public const string LowercaseProcessingMethodCategoryId = "procmeth";
        public const string CamelCaseLibrarySpectrumCategoryId = "libSpec";
        public const string LowercaseLibrarySpectrumCategoryId = "libspec";
        public const string CamelCaseUvSpectrumCategoryId = "uvSpectrum";
        public const string LowercaseUvSpectrumCategoryId = "uvspectrum";
        public const string DetectionParameterCategoryId = "det";
        public const string TableCategoryId = "table";
        public const string SystemSuitabilityTestDefinitionCategoryId = "sst";
        public const string CamelCaseSystemSuitabilityTestResultsCategoryId = "sstResult";
        public const string LowercaseSystemSuitabilityTestResultsCategoryId = "sstresult";
        public const string MassSpectrometryCategoryId = "ms";
        public const string DataAuditTrailCategoryId = "data_audit";
        public const string Cm6HistoryCategoryId = "history";
        public const string MsDetectionParameterCategoryId = "msDet";
        public const string LowerCaseMsDetectionParameterCategoryId = "msdet";
        public const string ImportedPeaksCategoryId = "peak_imported";
        public const string ImportedChromatogramCategoryId = "chm_imported";
        public const string CustomFormulasCategoryId = "cf";
        public const string PeptideCategoryId = "peptide";
        public const string NonTargetedMSCategoryId = "nontargetedms";
        public const string FrameReportCategoryId = "frame";
        /// <summary>
        /// Numeric Report Category for Singular Value tables
        /// </summary>
        public const string EvaluateId = "evaluate";
        /// <summary>
        /// Numeric Report Category for Custom Variables
        /// </summary>
        public const string CustomVarId = "customVar";
        /// <summary>
        /// Numeric Report Category for Calculated Mass
        /// </summary>
        public const string CalculatedMassId = "cal_mass";

        /// <summary>
        /// NontargetedMS - Spectral Library ID
        /// </summary>
        public const string SpectraLibraryId = "specLib";

        /// <summary>
        /// The lowercase spelling of SpectraLibraryId.
        /// </summary>
        public const string LowercaseSpectraLibraryId = "speclib";

        /// <summary>
        /// Bounds used as default wavelength limits; decimal, and internal to this assembly.
        /// </summary>
        internal const decimal DefaultMinimumWavelength = 1;
        internal const decimal DefaultMaximumWavelength = 999;

        /// <summary>
        /// Global Functions Report Category ID.
        /// </summary>
        public readonly static string GlobalFunctionsCategoryId = Mivotor.Common.ReportFormula.FormulaHelper.Global;
        /// <summary>
        /// Static field initializers run in text order, so GlobalFunctionsCategoryId above is
        /// assigned before this list copies it; moving it below would put null in the list.
        /// EvaluateId, CustomVarId, CalculatedMassId, SpectraLibraryId and
        /// LowercaseSpectraLibraryId are not in the list.
        /// </summary>
        public readonly static IEnumerable<string> CategoryIdentifiers = new List<string>
        {
            AuditTrailCategoryId,
            ChromatogramCategoryId,
            ComponentCategoryId,
            ObsoletePeakTabCategoryId,
            CamelCaseUnidentifiedPeakGroupCategoryId,
            LowercaseUnidentifiedPeakGroupCategoryId,
            PeakCategoryId,
            PreconditionCategoryId,
            ObsoleteSampleCategoryId,
            InjectionCategoryId,
            FractionCategoryId,
            TubeCategoryId,
            ObsoleteInstrumentMethodId,
            CamelCaseInstrumentMethodId,
            LowercaseInstrumentMethodId,
            SequenceCategoryId,
            GeneralCategoryId,
            CamelCaseEWorkflowCategoryId,
            LowercaseEWorkflowCategoryId,
            ObsoleteProcessingMethodCategoryId,
            CamelCaseProcessingMethodCategoryId,
            LowercaseProcessingMethodCategoryId,
            CamelCaseLibrarySpectrumCategoryId,
            LowercaseLibrarySpectrumCategoryId,
            CamelCaseUvSpectrumCategoryId,
            LowercaseUvSpectrumCategoryId,
            DetectionParameterCategoryId,
            TableCategoryId,
            SystemSuitabilityTestDefinitionCategoryId,
            CamelCaseSystemSuitabilityTestResultsCategoryId,
            LowercaseSystemSuitabilityTestResultsCategoryId,
            MassSpectrometryCategoryId,
            DataAuditTrailCategoryId,
            Cm6HistoryCategoryId,
            MsDetectionParameterCategoryId,
            LowerCaseMsDetectionParameterCategoryId,
            GlobalFunctionsCategoryId,
            ImportedPeaksCategoryId,
            ImportedChromatogramCategoryId,
            CustomFormulasCategoryId,
            PeptideCategoryId,
            NonTargetedMSCategoryId,
            FrameReportCategoryId
        };
    }
}
