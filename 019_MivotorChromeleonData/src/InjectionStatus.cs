using System.ComponentModel;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Status of the instrument regarding an injection
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionConverter))]
	public enum InjectionStatus
	{
		/// <summary>
		/// idle status
		/// </summary>
		[ResourceDescription("Idle", typeof(Enums))]
		Idle,

		/// <summary>
		/// preparing status
		/// </summary>
		[ResourceDescription("Preparing", typeof(Enums))]
		Preparing,

		/// <summary>
		/// running status
		/// </summary>
		[ResourceDescription("Running", typeof(Enums))]
		Running,

		/// <summary>
		/// finished status
		/// </summary>
		[ResourceDescription("Finished", typeof(Enums))]
		Finished,

		/// <summary>
		/// interrupted status
		/// </summary>
		[ResourceDescription("Interrupted", typeof(Enums))]
		Interrupted,
		/// <summary>
		/// Undefined.
		/// </summary>
		UnknownEnumValue = 5,
		/// <summary>
		/// The injection is left out of the run.
		/// </summary>
		Excluded = 6,
		// States 020's scheduler reads: injected, nothing to do, and the two states of a
		// synchronization that did not finish.
		Injected = 7,
		NoAction = 8,
		UnknownSynchronization = 9,
		UnknownUnSynchronization = 10,
		Planned = Idle,
		// An injection not run yet waits for its turn.
		Waiting = Idle,
		Completed = Finished,
		// An injection passed over is still to be run.
		Skipped = Idle,
		Error = Interrupted
	};
}
