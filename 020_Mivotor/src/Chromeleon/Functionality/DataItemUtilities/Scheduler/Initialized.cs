using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the initialize state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class Initialized : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="Initialized"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public Initialized(CacheAlgorithm instance) : base(instance)
		{
			// Start state: it has no work of its own, so the base Transform only reports this
			// message and advances.
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Cache algorithm run started.");
		}


		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.Initialized; }
		}
	}
}
