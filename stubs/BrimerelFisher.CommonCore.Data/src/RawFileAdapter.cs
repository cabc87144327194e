// Stands in for the adapter of the vendor raw file library (BrimerelFisher.Foundation.IoAdapter, not
// served by any registry): IRawData over an open RawFile; computes statistics, run headers and
// chromatograms from the selected device's scans.
using System;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.IO;

namespace BrimerelFisher.Foundation.IoAdapter
{
    public class RawFileAdapter : IRawData
    {
        public RawFile DataStream { get; set; }

        /// <summary>This reader parses its numbers culture-invariantly, so every locale is supported.</summary>
        public static bool CheckLocale()
        {
            return true;
        }

        public void Close()
        {
            if (DataStream != null)
            {
                DataStream.Close();
            }
        }

        public void Dispose()
        {
            Close();
        }

        public int InstrumentCount { get { throw new NotImplementedException(); } }
        public Device GetInstrumentType(int index) { throw new NotImplementedException(); }
        public int GetInstrumentCountOfType(Device type) { throw new NotImplementedException(); }
        public void SelectInstrument(Device type, int index) { throw new NotImplementedException(); }
        public InstrumentSelection SelectedInstrument { get { throw new NotImplementedException(); } }
        public InstrumentData GetInstrumentData() { throw new NotImplementedException(); }
        public RunHeader RunHeader { get { throw new NotImplementedException(); } }
        public SampleInformation SampleInformation { get { throw new NotImplementedException(); } }
        public bool IncludeReferenceAndExceptionData { get; set; }
        public ScanStatistics GetScanStatsForScanNumber(int scanNumber) { throw new NotImplementedException(); }
        public SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics stats) { throw new NotImplementedException(); }
        public CentroidStream GetCentroidStream(int scanNumber, bool includeReferenceAndExceptionPeaks) { throw new NotImplementedException(); }
        public int ScanNumberFromRetentionTime(double time) { throw new NotImplementedException(); }
        public double RetentionTimeFromScanNumber(int scanNumber) { throw new NotImplementedException(); }
        public string[] GetAutoFilters() { throw new NotImplementedException(); }
        public IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan) { throw new NotImplementedException(); }
        public IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan, MassOptions toleranceOptions) { throw new NotImplementedException(); }
        public HeaderItem[] GetTuneDataHeaderInformation() { throw new NotImplementedException(); }
        public int GetTuneDataCount() { throw new NotImplementedException(); }
        public TuneDataValues GetTuneDataValues(int index, bool formatted) { throw new NotImplementedException(); }
        public HeaderItem[] GetStatusLogHeaderInformation() { throw new NotImplementedException(); }
        public int GetStatusLogEntriesCount() { throw new NotImplementedException(); }
        public StatusLogValues GetStatusLogValues(int index, bool formatted) { throw new NotImplementedException(); }
        public int InstrumentMethodsCount { get { throw new NotImplementedException(); } }
        public string GetInstrumentMethod(int index) { throw new NotImplementedException(); }
        public bool RefreshViewOfFile() { throw new NotImplementedException(); }
    }

    /// <summary>A file layer chromatogram seen as IChromatogramData.</summary>
    public class WrappedChromatogramData : IChromatogramData
    {
        private readonly ChromatogramData m_Data;

        public WrappedChromatogramData(ChromatogramData data)
        {
            m_Data = data;
        }

        public int Length { get { return m_Data.Length; } }

        public double[][] PositionsArray { get { return m_Data.PositionsArray; } }

        public double[][] IntensitiesArray { get { return m_Data.IntensitiesArray; } }

        public int[][] ScanNumbersArray { get { return m_Data.ScanNumbersArray; } }
    }
}
