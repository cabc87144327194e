using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the cache size computed state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class CacheSizeComputed : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="CacheSizeComputed"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public CacheSizeComputed(CacheAlgorithm instance) : base(instance)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache size computed.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.CacheSizeComputed; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			var cacheUri = Context.CacheUri;

			// If the cache is offline, nothing is measured and the run is not cancelled. CacheSize
			// then stays -1.
			if (Context.ItemCacheAdapter.IsOnline(cacheUri))
			{
				// A missing cache folder is fatal. A null item only skips the measurement.
				if (Context.ItemCacheAdapter.TryExists(cacheUri))
				{
					var backupFolder = Context.ItemCacheAdapter.GetItem(cacheUri);
					if (null != backupFolder)
					{
						ComputeCacheSize(cacheUri, backupFolder, false);
					}
				}
				else
				{
					Message = string.Format(CultureInfo.CurrentCulture, Resources.NetworkSequenceCacheNotFound, cacheUri);
					Context.Cancel();
				}
			}
			base.Transform();
		}
	}
}
