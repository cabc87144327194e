// Stands in for the interfaces of the vendor raw file library BrimerelFisher.CommonCore.Data (not
// served by any registry): the raw data access its callers use, chromatogram settings and results.
using System;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>Settings of one chromatogram trace.</summary>
    public interface IChromatogramSettings
    {
        TraceType Trace { get; }

        /// <summary>Scan filter the scans must match; empty or null takes every scan.</summary>
        string Filter { get; }

        double DelayInMin { get; }

        /// <summary>Precursor mass a fragment trace takes its scans from (0: any).</summary>
        double FragmentMass { get; }

        /// <summary>Whether reference and exception peaks count.</summary>
        bool IncludeReference { get; }

        Range[] MassRanges { get; }
    }

    /// <summary>Chromatogram traces: per trace the times, intensities and scan numbers of its points.</summary>
    public interface IChromatogramData
    {
        int Length { get; }

        double[][] PositionsArray { get; }

        double[][] IntensitiesArray { get; }

        int[][] ScanNumbersArray { get; }
    }

    /// <summary>Read access to the devices of a raw file; reads apply to the selected device.</summary>
    public interface IRawData : IDisposable
    {
        int InstrumentCount { get; }

        Device GetInstrumentType(int index);

        int GetInstrumentCountOfType(Device type);

        void SelectInstrument(Device type, int index);

        InstrumentSelection SelectedInstrument { get; }

        InstrumentData GetInstrumentData();

        RunHeader RunHeader { get; }

        SampleInformation SampleInformation { get; }

        bool IncludeReferenceAndExceptionData { get; set; }

        ScanStatistics GetScanStatsForScanNumber(int scanNumber);

        SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics stats);

        CentroidStream GetCentroidStream(int scanNumber, bool includeReferenceAndExceptionPeaks);

        int ScanNumberFromRetentionTime(double time);

        double RetentionTimeFromScanNumber(int scanNumber);

        string[] GetAutoFilters();

        IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan);

        IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan, MassOptions toleranceOptions);

        HeaderItem[] GetTuneDataHeaderInformation();

        int GetTuneDataCount();

        TuneDataValues GetTuneDataValues(int index, bool formatted);

        HeaderItem[] GetStatusLogHeaderInformation();

        int GetStatusLogEntriesCount();

        StatusLogValues GetStatusLogValues(int index, bool formatted);

        int InstrumentMethodsCount { get; }

        string GetInstrumentMethod(int index);

        bool RefreshViewOfFile();
    }
}
