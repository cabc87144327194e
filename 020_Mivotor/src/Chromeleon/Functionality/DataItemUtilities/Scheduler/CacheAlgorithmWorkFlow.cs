/*
 * Advances the cache algorithm state machine by one step. Each state's Transform sends its status
 * message and then calls Transform here, which picks the next state and hands it to the context's
 * ChangeState. ChangeState runs that state's Transform, so the chain recurses until a state has no
 * successor (Done) or Canceled is reached. Initialized skips LocalConfigLoaded when settings were
 * passed to the constructor. XVaultExists skips the size, disk-space and oldest-item states when
 * cache mode is off.
 */
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	internal static class CacheAlgorithmWorkFlow
	{
		#region Public Methods
		/// <summary>
		/// Transforms to the next state.
		/// </summary>
		/// <param name="cacheAlgorithmState">State to transform.</param>
		public static void Transform(ICacheAlgorithmState cacheAlgorithmState)
		{
			if (cacheAlgorithmState == null)
			{
				throw new ArgumentNullException("cacheAlgorithmState");
			}
			if (cacheAlgorithmState.Context == null)
			{
				throw new InvalidOperationException("Cache algorithm instance must not be null.");
			}
			// Canceled ends the run: its stop message was already sent by the base Transform, and
			// returning here stops the recursion.
			if (cacheAlgorithmState.Name == CacheAlgorithmState.Canceled)
			{
				return;
			}
			var newState = TransformProtectedImpl(cacheAlgorithmState);
			// Null means the switch has no successor for this state, as for Done, which ends the
			// run.
			if (newState == null)
			{
				return;
			}

			// This runs the new state's Transform, so the whole run nests inside the first Start
			// call, one call level per state.
			cacheAlgorithmState.Context.ChangeState(newState);
		}
		#endregion

		#region Private Methods
		private static ICacheAlgorithmState TransformProtectedImpl(ICacheAlgorithmState cacheAlgorithmState)

		{
			ICacheAlgorithmState newState = null;
			// This is checked before the state name, so a Cancel set by the state just run, or by
			// an outside call to Cancel, always leads to Canceled instead of the normal successor.
			if (cacheAlgorithmState.Context.IsCanceled)
			{
				newState = new Canceled(cacheAlgorithmState.Context);
				return newState;
			}
			switch (cacheAlgorithmState.Name)
			{
				case CacheAlgorithmState.Initialized:
					{
						// expecting context.CacheUri at test time
						// skip loading from local configuration
						if (cacheAlgorithmState.Context.SkipLoadingFromLocalConfig)
						{
							newState = new LocalConfigValidated(cacheAlgorithmState.Context);
						}
						else
						{
							newState = new LocalConfigLoaded(cacheAlgorithmState.Context);
						}
					}
					break;
				case CacheAlgorithmState.LocalConfigLoaded:
					{
						newState = new LocalConfigValidated(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.LocalConfigValidated:
					{
						newState = new XVaultExists(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.XVaultExists:
					{
						// With cache mode off, the run goes straight to ObserveCacheLimits, where
						// an existing XVault leads to the NoCache limit on the whole cache folder.
						newState = cacheAlgorithmState.Context.CacheModeOn ? new CacheSizeComputed(cacheAlgorithmState.Context)
                                                                             : new ObserveCacheLimits(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.CacheSizeComputed:
					{
						newState = new FreeDiskSpace(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.FreeDiskSpace:
					{
						newState = new UpdateTimeOfOldestCacheItem(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.UpdateTimeOfOldestCacheItem:
					{
						newState = new ObserveCacheLimits(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.ObserveCacheLimits:
					{
						newState = new ComputedResultCacheSize(cacheAlgorithmState.Context);
					}
					break;
				case CacheAlgorithmState.ComputedResultCacheSize:
					{
						newState = new Done(cacheAlgorithmState.Context);
					}
					break;
			}
			return newState;
		}
		#endregion
	}
}
