using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Represents status messages triggered out of the algorithm.
	/// </summary>
	internal class CacheAlgorithmEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes the event args.
		/// </summary>
		/// <param name="exception">The exception which occurs.</param>
		/// <param name="message">Status message to transform.</param>
		public CacheAlgorithmEventArgs(Exception exception, string message)
		{
			Exception = exception;
			// A null or empty message throws, so every SendStatusMessage call must pass text.
			if (string.IsNullOrEmpty(message))
			{
				throw new ArgumentNullException("message", Resources.CacheAlgorithmEventArgs_Message_must_be_set);
			}
			Message = message;
		}

		/// <summary>
		/// Occured exception.
		/// </summary>
		public Exception Exception
		{
			get;
			private set;
		}

		/// <summary>
		/// Status message.
		/// </summary>
		public string Message
		{
			get;
			private set;
		}
	}
}
