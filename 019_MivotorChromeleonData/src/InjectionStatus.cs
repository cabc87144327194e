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
		// The first names are short: a data vault keeps each state's first name in a column of 16
		// characters (CD_SAMPLESTATUS.NAME); the scheduler's longer names stand for them.
		UnknownSync = 9,
		UnknownUnSync = 10,
		UnknownSynchronization = UnknownSync,
		UnknownUnSynchronization = UnknownUnSync,
		Planned = Idle,
		// An injection not run yet waits for its turn.
		Waiting = Idle,
		Completed = Finished,
		// An injection passed over is still to be run.
		Skipped = Idle,
		Error = Interrupted
	};
}
