/*
 * Holds a byte total, an error count and per-file entries for raw data, where -1 in either number
 * marks it as unknown. The + operator merges two statistics: it treats an unknown side as zero
 * unless both sides are unknown, and it copies both file lists into a new list.
 * RawDataStatisticExtensions builds partial statistics with the same -1 convention, so they can be
 * summed this way.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    public class RawDataStatistic : IRawDataStatistic
    {
        private readonly IList<RawDataStatisticFileInfo> m_StatisticFileInfoList;

        public RawDataStatistic()
        {
            // Starts empty with both counts unknown, so adding it to another statistic yields that
            // statistic's numbers.
            m_StatisticFileInfoList = new List<RawDataStatisticFileInfo>();
            TotalBytes = -1;
            ErrorCount = -1;
        }

        public RawDataStatistic(long totalBytes, int errorCount, IList<RawDataStatisticFileInfo> statisticFileInfos)
        {
            // Keeps the caller's list itself, so later changes to that list show through
            // StatisticFileInfoList.
            m_StatisticFileInfoList = statisticFileInfos;
            TotalBytes = totalBytes;
            ErrorCount = errorCount;
        }

        public long TotalBytes { get; private set; }

        public int ErrorCount { get; private set; }

        public IList<RawDataStatisticFileInfo> StatisticFileInfoList
        {
            get { return m_StatisticFileInfoList; }
        }

        public static RawDataStatistic operator +(RawDataStatistic c1, RawDataStatistic c2)
        {
            var newTotalBytes = GetNewTotalBytes(c1, c2);
            var newErrorCount = GetNewErrorCount(c1, c2);
            var rawDataStatisticFilesInfo = new List<RawDataStatisticFileInfo>();
            rawDataStatisticFilesInfo.AddRange(c1.StatisticFileInfoList);
            rawDataStatisticFilesInfo.AddRange(c2.StatisticFileInfoList);
            return new RawDataStatistic(newTotalBytes, newErrorCount, rawDataStatisticFilesInfo);
        }

        public static double ConvertBytesToMegabytes(long bytes)
        {
            // Divides by 1024 twice; for example, 3145728 bytes gives 3.0.
            return bytes / 1024.0f / 1024.0f;
        }

        public static double ConvertKilobytesToMegabytes(long kilobytes)
        {
            return kilobytes / 1024.0f;
        }

        private static long GetNewTotalBytes(IRawDataStatistic c1, IRawDataStatistic c2)
        {
            var newTotalBytes = -1L;
            // Example: 500 and -1 give 500, 500 and 200 give 700, and -1 with -1 stays -1;
            // GetNewErrorCount applies the same rule to errors.
            if ((c1.TotalBytes != -1) || (c2.TotalBytes != -1))
            {
                var bytesC1 = c1.TotalBytes == -1 ? 0 : c1.TotalBytes;
                var bytesC2 = c2.TotalBytes == -1 ? 0 : c2.TotalBytes;
                newTotalBytes = bytesC1 + bytesC2;
            }
            return newTotalBytes;
        }

        private static int GetNewErrorCount(IRawDataStatistic rawDataStatistic1, IRawDataStatistic rawDataStatistic2)
        {
            var getrDataStatistic1 = -1;
            if ((rawDataStatistic1.ErrorCount != -1) || (rawDataStatistic2.ErrorCount != -1))
            {
                var errorCount1 = rawDataStatistic1.ErrorCount == -1 ? 0 : rawDataStatistic1.ErrorCount;
                var errorCount2 = rawDataStatistic2.ErrorCount == -1 ? 0 : rawDataStatistic2.ErrorCount;
                getrDataStatistic1 = errorCount1 + errorCount2;
            }
            return getrDataStatistic1;
        }
    }
}
