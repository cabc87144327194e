using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{

    /// <summary>
    /// the raw data file statistic.
    /// </summary>
    public interface IRawDataStatistic
    {
        /// <summary>
        /// the total bytes of all raw data files.
        /// </summary>
        long TotalBytes { get; }

        /// <summary>
        /// the total error counts.
        /// </summary>
        int ErrorCount { get; }

        /// <summary>
        /// the list of statistic file info.
        /// </summary>
        IList<RawDataStatisticFileInfo> StatisticFileInfoList { get; }

    }
}
