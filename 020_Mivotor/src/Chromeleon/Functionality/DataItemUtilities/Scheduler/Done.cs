using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the done state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class Done : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="Done"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public Done(CacheAlgorithm instance) : base(instance)
		{
			// Terminal state: no case handles Done, so the transition yields null and the run
			// ends.
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache algorithm run is done.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.Done; }
		}
	}
}
