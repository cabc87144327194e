/*
 * Finds the end time of the last update of the oldest child of the cache folder and stores it on
 * the context for the retention check in ObserveCacheLimits. Each child's time is its last update
 * log entry's start time plus its duration. An empty folder gives DateTime.MaxValue, which makes
 * ObserveCacheLimits skip the retention check. A missing folder or any error cancels the run. An
 * offline folder leaves the previous value and lets the run go on.
 */
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the state class to calculate the oldest cache item of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class UpdateTimeOfOldestCacheItem : CacheAlgorithmStateBase
	{
		public UpdateTimeOfOldestCacheItem(CacheAlgorithm context) : base (context)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Get the last update time of the oldest cache item.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.UpdateTimeOfOldestCacheItem; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			// When the cache is offline, no message changes and nothing is canceled, so the run
			// moves on to ObserveCacheLimits.
			if (Context.ItemCacheAdapter.IsOnline(Context.CacheUri))
			{
				if (Context.ItemCacheAdapter.TryExists(Context.CacheUri))
				{
					try
					{
						// If the item is not an IParentItem, the cast yields null and the next
						// line throws into the catch below, which cancels the run.
						var cache = Context.ItemCacheAdapter.GetItem(Context.CacheUri) as IParentItem;
						// Sorts newest day first; because the full time is part of each key,
						// Distinct only drops exact duplicates, and items on the same day keep the
						// children's order.
						var dates = cache.Children
							.Select(d =>
							{
								var finalDate = d.LastUpdateLogEntry.StartTime.Add(d.LastUpdateLogEntry.Duration);
								return new
								{
									Year = finalDate.Year,
									Month = d.LastUpdateLogEntry.StartTime.Add(d.LastUpdateLogEntry.Duration).Month,
									Day = d.LastUpdateLogEntry.StartTime.Add(d.LastUpdateLogEntry.Duration).Day,
									FinalLastUpdateDate = d.LastUpdateLogEntry.StartTime.Add(d.LastUpdateLogEntry.Duration)
								};
							})
						.Distinct()
						.OrderByDescending(d => d.Year)
							.ThenByDescending(d => d.Month)
							.ThenByDescending(d => d.Day)
							.Select(d => d.FinalLastUpdateDate);


						// Reversing puts the oldest day first; with no children, FirstOrDefault
						// returns default(DateTimeOffset), which equals DateTimeOffset.MinValue.
						var lastDateUpdateTimeOfOldestCacheItem = dates.Reverse().FirstOrDefault();
						// For example, an empty folder gives MinValue here, so MaxValue is stored;
						// otherwise the time is converted to local time to compare with
						// DateTime.Now later.
						Context.LastUpdateOfOldestCacheItem = lastDateUpdateTimeOfOldestCacheItem != DateTimeOffset.MinValue ? lastDateUpdateTimeOfOldestCacheItem.LocalDateTime : DateTime.MaxValue;
						Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", Message, Context.LastUpdateOfOldestCacheItem);
					}
					catch (Exception exception)
					{
						Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", "Error updating time of oldest cache item in ", Context.CacheUri);
						Exception = exception;
						Context.Cancel();
					}
				}
				else
				{
					Message = string.Format(CultureInfo.CurrentCulture, Resources.NetworkSequenceCacheNotFound, Context.CacheUri);
					Context.Cancel();
				}
			}
			base.Transform();
		}
	}
}
