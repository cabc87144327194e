using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the computed result cache size state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class ComputedResultCacheSize : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="ComputedResultCacheSize"/> state.
		/// </summary>
		/// <param name="context">The cache algorithm instance to deal with.</param>
		public ComputedResultCacheSize(CacheAlgorithm context) : base(context)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "New cache size computed.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.ComputedResultCacheSize; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			var cacheUri = Context.CacheUri;

			if (Context.ItemCacheAdapter.IsOnline(cacheUri))
			{
				if (Context.ItemCacheAdapter.TryExists(cacheUri))
				{
					// The cache is reloaded so that the size reflects the items removed during
					// cleanup, not the cached listing.
					if (Context.ItemCacheAdapter.Reload(cacheUri))
					{
						var backupFolder = Context.ItemCacheAdapter.GetItem(cacheUri);
						if (null != backupFolder)
						{
							ComputeCacheSize(cacheUri, backupFolder, true);
						}
					}
					else
					{
						Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", "Error reloading cache folder: ", cacheUri);
						Context.Cancel();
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
