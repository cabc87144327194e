using System;

namespace Brimerel.DataImport.Utilities.ImportService
{
	/// <summary>
	/// Holds info about a log event
	/// </summary>
	internal class LogEventArgs : EventArgs
	{
		internal enum EventSeverity
		{
			/// <summary>
			/// Info is 0, so a default EventSeverity means Info. Warning and Error follow as 1 and
			/// 2, in rising severity.
			/// </summary>
			Info = 0,
			Warning,
			Error,
		}

		/// <summary>
		/// Consctructor for the e
		/// </summary>
		public LogEventArgs(Guid guid, string message, EventSeverity severity)
		{
			Guid = guid;
			Message = message;
			Severity = severity;
		}

		/// <summary>
		/// Gets the identifier for this event.
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Gets the logging message.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Gets the logging severity.
		/// </summary>
		public EventSeverity Severity { get; private set; }
	}
}
