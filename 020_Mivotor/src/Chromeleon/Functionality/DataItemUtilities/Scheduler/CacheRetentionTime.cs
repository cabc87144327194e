/*
 * Selects the cache children whose retention has expired. A child's creation time is its last
 * update's start time plus its duration. Example: start 10:00 with a 30-minute duration gives
 * 10:30; with a two-day limit, the child is removed once the local time is past 10:30 two days
 * later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using System.Linq;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal class CacheRetentionTime : CacheLimitBase
    {
        private readonly TimeSpan m_RetentionTimeLimit;

        public CacheRetentionTime(TimeSpan retentionTimeLimit)
        {
            m_RetentionTimeLimit = retentionTimeLimit;
        }

        internal override IList<IDataItem> GetItemsToRemove(IDataItem cache)
        {
            IDictionary<IDataItem, DateTime> sequencesToBeRemoved = new Dictionary<IDataItem, DateTime>();

            // The cache must be an IParentItem and every child must have a LastUpdateLogEntry;
            // otherwise a NullReferenceException is thrown. Only the dictionary's keys are
            // returned.
            var folder = cache as IParentItem;
            foreach (IDataItem dataItem in folder.Children)
            {
                ITransactionLogEntry transactionLogEntry = dataItem.LastUpdateLogEntry;
                DateTimeOffset dataSetTime = transactionLogEntry.StartTime;
                TimeSpan measuringTime = transactionLogEntry.Duration;

                DateTimeOffset dataItemCreationDateTimeOffset = dataSetTime.Add(measuringTime);
                DateTime retentionDateTime = dataItemCreationDateTimeOffset.LocalDateTime.Add(m_RetentionTimeLimit);

                if (retentionDateTime < DateTime.Now)
                {
                    sequencesToBeRemoved.Add(dataItem, dataItemCreationDateTimeOffset.LocalDateTime);
                }
            }

            return sequencesToBeRemoved.Keys.ToList();
        }

        internal override string Name
        {
            // TotalDays can be fractional, e.g. a 36-hour limit reads as 1.5 days.
            get { return string.Format("Max retention time of {0} days", m_RetentionTimeLimit.TotalDays); }
        }

        internal override String GetCreatingItemListMessage(Uri cacheUri)
        {
            return String.Format(CultureInfo.InvariantCulture, Resources.GetListOfCachedNetworkSequencesToDelete, cacheUri);
        }
    }
}
