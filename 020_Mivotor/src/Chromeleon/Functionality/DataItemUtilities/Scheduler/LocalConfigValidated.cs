using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the local config validated state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class LocalConfigValidated : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="LocalConfigValidated"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public LocalConfigValidated(CacheAlgorithm instance) : base(instance)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache algorithm settings validated successfully.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.LocalConfigValidated; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			// Only settings with KeepRawData set, a positive retention time, a positive percent
			// and a positive fixed size turn cache mode on. Missing settings count as off.
			Context.SendStatusMessage(null, string.Format(CultureInfo.CurrentCulture, Context.CacheModeOn ? Resources.LocalCachedNetworkSequenceModeOn : Resources.LocalCachedNetworkSequenceModeOff));

			bool containsCacheUrl = null != Context.CacheUri;
			Message = string.Format(CultureInfo.CurrentCulture, containsCacheUrl ? Resources.LocalNetworkSequenceCacheUrlAvailable : Resources.LocalNetworkSequenceCacheUrlNotAvailable);
			// Without a cache URI, every later state would work on a null URI, so the run stops
			// here.
			if (!containsCacheUrl)
			{
				Context.Cancel();
			}
			base.Transform();
		}
	}
}
