using System;

namespace Brimerel.DataImport.Utilities.ImportService
{
	/// <summary>
	/// Holds info about a progress event
	/// </summary>
	internal class ProgressUpdateEventArgs : EventArgs
	{
		/// <summary>
		/// Consctructor for the e
		/// </summary>
		public ProgressUpdateEventArgs(Guid guid, int progress)
		{
			// Values are fixed at construction. The setters are private, so handlers cannot change
			// them.
			Guid = guid;
			Progress = progress;
		}

		/// <summary>
		/// Gets the identifier for this event.
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Gets the progress information for this event.
		/// </summary>
		public int Progress { get; private set; }
	}
}
