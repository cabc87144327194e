namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
    /// <summary>
    /// The pages of the MS raw spectra table's properties, in the order the table adds them.
    /// </summary>
    internal enum MsRawSpectraReportTablePropertiesGroupType
    {
        Spectrum = 0,
        Filter = 1,
        BaselineCorrection = 2,
        NoiseReduction = 3
    }
}
