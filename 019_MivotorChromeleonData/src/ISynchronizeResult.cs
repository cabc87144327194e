using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Synchronize result as it is synchronizing procedure and method and detector signals.
	/// </summary>
	public interface ISynchronizeResult
	{
		/// <summary>
		/// Missing component traces.
		/// </summary>
		ISet<string> MissingComponentTraces { get; }

		/// <summary>
		/// Missing component names.
		/// </summary>
		ISet<string> MissingComponentNames { get; }

		/// <summary>
		/// Ambiguous component names.
		/// </summary>
		ISet<string> AmbiguousComponentNames { get; }

		/// <summary>
		/// Missing signal names.
		/// </summary>
		ISet<string> MissingSignalNames { get; }

		/// <summary>
		/// Indicates whether the synchronization was successful.
		/// </summary>
		bool Successful { get; }

		/// <summary>
		/// Error message.
		/// </summary>
		string ErrorMessage { get; }
	}
}
