namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of CompositeScoringResources.resx.
    /// </summary>
    internal class CompositeScoringResources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring.CompositeScoringResources", typeof(CompositeScoringResources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string CompScore => ResourceManager.GetString("CompScore", Culture);
        internal static string CompScore_Header => ResourceManager.GetString("CompScore_Header", Culture);
        internal static string ErrorCannotScoreWithCurrentData => ResourceManager.GetString("ErrorCannotScoreWithCurrentData", Culture);
        internal static string ErrorComponentNotFoundInQuanTrace => ResourceManager.GetString("ErrorComponentNotFoundInQuanTrace", Culture);
        internal static string ErrorCreateQuanTrace => ResourceManager.GetString("ErrorCreateQuanTrace", Culture);
        internal static string ErrorDotProduct => ResourceManager.GetString("ErrorDotProduct", Culture);
        internal static string ErrorInvalidCompScoreParameter => ResourceManager.GetString("ErrorInvalidCompScoreParameter", Culture);
        internal static string ErrorInvalidMassUnit => ResourceManager.GetString("ErrorInvalidMassUnit", Culture);
        internal static string ErrorInvalidPeptideSequence => ResourceManager.GetString("ErrorInvalidPeptideSequence", Culture);
        internal static string ErrorMissingTheoreticalMass => ResourceManager.GetString("ErrorMissingTheoreticalMass", Culture);
        internal static string ErrorNoChargeStateComponents => ResourceManager.GetString("ErrorNoChargeStateComponents", Culture);
        internal static string ErrorNoChromatogram => ResourceManager.GetString("ErrorNoChromatogram", Culture);
        internal static string ErrorNoComponent => ResourceManager.GetString("ErrorNoComponent", Culture);
        internal static string ErrorNoInjection => ResourceManager.GetString("ErrorNoInjection", Culture);
        internal static string ErrorNoMassTraces => ResourceManager.GetString("ErrorNoMassTraces", Culture);
        internal static string ErrorNoProcessingMethod => ResourceManager.GetString("ErrorNoProcessingMethod", Culture);
        internal static string ErrorNoReferenceTrace => ResourceManager.GetString("ErrorNoReferenceTrace", Culture);
        internal static string Format2DChannelError => ResourceManager.GetString("Format2DChannelError", Culture);
        internal static string FormatChromatogramError => ResourceManager.GetString("FormatChromatogramError", Culture);
        internal static string FormatComponentNotFoundInConfTraceError => ResourceManager.GetString("FormatComponentNotFoundInConfTraceError", Culture);
        internal static string FormatCreateConfTraceError => ResourceManager.GetString("FormatCreateConfTraceError", Culture);
        internal static string FormatMassAccuracyError => ResourceManager.GetString("FormatMassAccuracyError", Culture);
        internal static string FormatMissingTheoreticalMassError => ResourceManager.GetString("FormatMissingTheoreticalMassError", Culture);
        internal static string FormatNotAlignedError => ResourceManager.GetString("FormatNotAlignedError", Culture);
        internal static string FormatPeakNotFoundInChannel => ResourceManager.GetString("FormatPeakNotFoundInChannel", Culture);
        internal static string FormatScoringError => ResourceManager.GetString("FormatScoringError", Culture);
        internal static string InvalidConfChromatogram => ResourceManager.GetString("InvalidConfChromatogram", Culture);
        internal static string InvalidRefChromatogram => ResourceManager.GetString("InvalidRefChromatogram", Culture);
        internal static string IsoDotProduct => ResourceManager.GetString("IsoDotProduct", Culture);
        internal static string IsoDotProduct_Header => ResourceManager.GetString("IsoDotProduct_Header", Culture);
        internal static string MassAccuracy => ResourceManager.GetString("MassAccuracy", Culture);
        internal static string MassAccuracy_Header => ResourceManager.GetString("MassAccuracy_Header", Culture);
        internal static string PeakApexStdDev => ResourceManager.GetString("PeakApexStdDev", Culture);
        internal static string PeakApexStdDev_Header => ResourceManager.GetString("PeakApexStdDev_Header", Culture);
        internal static string resx => ResourceManager.GetString("resx", Culture);
        internal static string StatusComponentFound => ResourceManager.GetString("StatusComponentFound", Culture);
        internal static string StatusComponentNotFound => ResourceManager.GetString("StatusComponentNotFound", Culture);
        internal static string StatusScoringFailed => ResourceManager.GetString("StatusScoringFailed", Culture);
        internal static string StatusScoringIndeterminate => ResourceManager.GetString("StatusScoringIndeterminate", Culture);
        internal static string StatusScoringPassed => ResourceManager.GetString("StatusScoringPassed", Culture);
    }
}
