/*
 * Filters a statistic's file entries by interface type and builds a fresh RawDataStatistic from
 * only those entries, summing sizes and counting failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    public static class RawDataStatisticExtensions
    {
        public static IList<RawDataStatisticFileInfo> GetRawFileInfoListOfType(this IRawDataStatistic rawDataStatistic, Type interfaceType)
        {
            // ToList builds a new list on each call, so the caller may change it without touching
            // the source statistic.
            return 
                rawDataStatistic.StatisticFileInfoList.Where(delegate(RawDataStatisticFileInfo rawDataStatisticFileInfo)
                    {
                        return rawDataStatisticFileInfo.InterfaceType == interfaceType;
                    }).ToList();
        }

        public static IRawDataStatistic GetPartialStatisticOfType(this IRawDataStatistic rawDataStatistic, Type interfaceType)
        {
            var rawFileInfoListOfType = GetRawFileInfoListOfType(rawDataStatistic, interfaceType);
            var errorCount = -1;
            var totalBytes = -1L;
            foreach (var rawDataStatisticFileInfo in rawFileInfoListOfType)
            {
                // NoMmappedCsmFileFound counts as success here, so that file's Size is added
                // instead of it being counted as an error.
                if ((rawDataStatisticFileInfo.ErrorCode == RawFileStatisticErrorCode.None) || (rawDataStatisticFileInfo.ErrorCode == Mivotor.Chromeleon.Data.RawFileStatisticErrorCode.NoMmappedCsmFileFound))
                {
                    // Totals start at -1 and switch to 0 on first use, so an empty match keeps
                    // both unknown; sizes 10 (None) and 20 (NoMmappedCsmFileFound) plus one other
                    // code give 30 bytes and 1 error.
                    if (totalBytes == -1) totalBytes = 0;
                    totalBytes += rawDataStatisticFileInfo.Size;
                }
                else
                {
                    if (errorCount == -1) errorCount = 0;
                    errorCount++;
                }
            }
            return new RawDataStatistic(totalBytes, errorCount, rawFileInfoListOfType);
        }
    }
}
