/*
 * Picks the oldest children of the cache until their raw data sizes add up to at least the
 * requested amount. Each child's age is its last update's start time plus its duration. The query
 * sorts newest first and Reverse turns that into oldest first. Example: with 100 bytes requested
 * and oldest sizes 40, 50 and 30, the running totals are 40, 90 and 120, so all three are removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal class CacheSize : CacheLimitBase
    {
        private readonly long m_AmountToCleanupInBytes;

        public CacheSize(long amountToCleanupInBytes)
        {
            m_AmountToCleanupInBytes = amountToCleanupInBytes;
        }

        internal override IList<IDataItem> GetItemsToRemove(IDataItem cache)
        {
            long totalsize = 0;

            var folder = cache as IParentItem;
            var orderedDataItems =
                from d in
                    (from child in folder.Children
                     select new
                     {
                         // Only whole calendar fields of the offset's own clock time are used, so
                         // children finishing within the same second share the same sort key.
                         child.LastUpdateLogEntry.StartTime.Add(child.LastUpdateLogEntry.Duration).Year,
                         child.LastUpdateLogEntry.StartTime.Add(child.LastUpdateLogEntry.Duration).Month,
                         child.LastUpdateLogEntry.StartTime.Add(child.LastUpdateLogEntry.Duration).Day,
                         child.LastUpdateLogEntry.StartTime.Add(child.LastUpdateLogEntry.Duration).Hour,
                         child.LastUpdateLogEntry.StartTime.Add(child.LastUpdateLogEntry.Duration).Minute,
                         child.LastUpdateLogEntry.StartTime.Add(child.LastUpdateLogEntry.Duration).Second,
                         Item = child
                     }).Distinct()
                orderby d.Year descending, d.Month descending, d.Day descending, d.Hour descending, d.Minute descending,
                        d.Second descending
                select d.Item;

            IDictionary<IDataItem, long> sequencesToBeRemoved = new Dictionary<IDataItem, long>();

            foreach (IDataItem dataItem in orderedDataItems.Reverse())
            {
                IRawDataStatistic rawDataStatistic = dataItem.GetRawDataStatistic();
                var dataItemSizeInBytes = 0L;
                if (rawDataStatistic != null)
                {
                    // A missing statistic or a TotalBytes of -1 counts as zero bytes, but the item
                    // is still selected.
                    dataItemSizeInBytes = rawDataStatistic.TotalBytes != -1 ? rawDataStatistic.TotalBytes : 0L;
                }

                sequencesToBeRemoved.Add(dataItem, dataItemSizeInBytes);
                totalsize += dataItemSizeInBytes;
                // The item that crosses the limit is included. With an amount of zero or less,
                // exactly one item is chosen; if the total never reaches the amount, every child
                // is chosen; an empty cache yields an empty list.
                if (totalsize >= m_AmountToCleanupInBytes)
                {
                    break;
                }
            }

            return sequencesToBeRemoved.Keys.ToList();
        }

        internal override string Name
        {
            get { return String.Format(CultureInfo.CurrentCulture, "Size to cleanup is {0}", CacheAlgorithm.ToFuzzyByteString(m_AmountToCleanupInBytes)); }
        }

        internal override String GetCreatingItemListMessage(Uri cacheUri)
        {
            return String.Format(CultureInfo.InvariantCulture, Resources.GetListOfCachedNetworkSequencesToDelete, cacheUri);
        }
    }
}
