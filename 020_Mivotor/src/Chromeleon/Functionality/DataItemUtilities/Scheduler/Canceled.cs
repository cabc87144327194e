using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the cancelled state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class Canceled : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="Canceled"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public Canceled(CacheAlgorithm instance) : base(instance)
		{
			// Terminal state: the workflow returns before making a transition when the state is
			// Canceled.
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache algorithm run is stopped.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.Canceled; }
		}
	}
}
