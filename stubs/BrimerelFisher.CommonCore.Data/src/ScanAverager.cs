// Stands in for the scan averaging of the vendor raw file library
// (BrimerelFisher.CommonCore.BackgroundSubtraction, not served by any registry).
using System;
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.BackgroundSubtraction
{
    /// <summary>Tuning of the merge of high resolution scans.</summary>
    public class FtAverageOptions
    {
        public int MaxChargeDeterminations { get; set; }
        public bool MergeInParallel { get; set; }
        public int MaxScansMerged { get; set; }
        public int MergeTaskBatching { get; set; }
    }

    public interface IScanAverage
    {
        FtAverageOptions FtOptions { get; set; }

        Scan AverageSpectra(List<ScanStatistics> scans);
    }

    public static class ScanAverager
    {
        public static IScanAverage FromFile(IRawData rawData, bool alwaysMergeSegments, int scansCached)
        {
            throw new NotImplementedException();
        }
    }
}
