using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the observe cache limits state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class ObserveCacheLimits : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="ObserveCacheLimits"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public ObserveCacheLimits(CacheAlgorithm instance) : base(instance)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache algorithm observed cache limits.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.ObserveCacheLimits; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			var observer = new CacheCleaner(Context.ItemCacheAdapter, Context.CacheUri);
			// The path that does not use cache mode also arrives here straight from XVaultExists.
			// In that case, when the vault exists, the whole cache folder is removed.
			if (Context.XVaultExist && Context.CacheModeOn)
			{
				Context.SendStatusMessage(Exception, string.Format("Removing any empty folders (if exists)."));
				observer.ObserveLimit(new EmptyFolder());
				var maxCacheSizeLimit = GetMaxCacheSizeLimit();

				// clean up the cache only if its size reaches the maximum cache size limit
				if (Context.CacheSize >= maxCacheSizeLimit)
				{
					var sizeToClean = Context.CacheSize - maxCacheSizeLimit;
					Context.SendStatusMessage(Exception, string.Format("Removing as many cache items to clean up at least {0}. Max size limit is {1}.", CacheAlgorithm.ToFuzzyByteString(sizeToClean), CacheAlgorithm.ToFuzzyByteString(maxCacheSizeLimit)));
					observer.ObserveLimit(new CacheSize(sizeToClean));
				}
				else
				{
					Context.SendStatusMessage(Exception, string.Format("Max size limit is {0} already observed.", CacheAlgorithm.ToFuzzyByteString(maxCacheSizeLimit)));
				}

				// MaxValue marks that no oldest item is known, and adding any retention time to it
				// would overflow.
				if (Context.LastUpdateOfOldestCacheItem != DateTime.MaxValue)
				{
					var retentionTimeSpan = Context.ConfiguredRetentionTime;
					try
					{
						// Remove all cache folder older than the configured retention time
						DateTime observedControlDateTime = Context.LastUpdateOfOldestCacheItem.Add(retentionTimeSpan);
						// Example: the oldest item was updated on day 1 and the retention time is
						// 30 days, so cleanup starts once the current time is past day 31.
						if (observedControlDateTime < DateTime.Now)
						{
							Context.SendStatusMessage(Exception, string.Format("Removing cache items that are older than {0} days.", retentionTimeSpan.TotalDays));
							observer.ObserveLimit(new CacheRetentionTime(retentionTimeSpan));
						}
						else
						{
							Context.SendStatusMessage(Exception, string.Format("There is no cache item older than {0} days.", retentionTimeSpan.TotalDays));
						}
					}
					catch (Exception exception)
					{
						Exception = exception;
						Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Error while observing the retention time limits.");
						Context.Cancel();
					}
				}
			}
			else if (Context.XVaultExist)
			{
				observer.ObserveLimit(new NoCache());
			}
			base.Transform();
		}

		/// <summary>
		/// The smaller of the two limits is used. Example: 500 GB free at 10% gives 50 GB. With a
		/// fixed size of 20 GB, the limit is 20 GB.
		/// </summary>
		private long GetMaxCacheSizeLimit()
		{
			var allowedMaximumCacheSize = Context.AvailableFreeXVaultSpace * Context.ConfiguredCacheSizeInPercent / 100;
			if (allowedMaximumCacheSize < Context.ConfiguredFixedCacheSize)
			{
				return allowedMaximumCacheSize;
			}
			return Context.ConfiguredFixedCacheSize;
		}
	}
}
