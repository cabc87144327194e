namespace Mivotor.Chromeleon.Data
{
	using System;

	using Mivotor.Chromeleon.Data.Common;

	/// <summary>
	/// Thrown whenever a delegate can not get a write lock.
	/// </summary>
	public class WriteLockDeniedException : DataAdapterException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WriteLockDeniedException" /> class.
		/// </summary>
		public WriteLockDeniedException() : this(ErrorMessages.WriteLockDenied)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WriteLockDeniedException" /> class
		/// with a specified error message.
		/// </summary>
		/// <param name="message"> The message that describes the error. </param>
		public WriteLockDeniedException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WriteLockDeniedException" /> class
		/// with a default error message and a reference to the inner exception that
		/// is the cause of this exception.
		/// </summary>
		/// <param name="inner"> The exception that is the cause of the current exception. </param>
		public WriteLockDeniedException(Exception inner) : this(ErrorMessages.WriteLockDenied, inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WriteLockDeniedException" /> class
		/// with a specified error message and a reference to the inner exception that
		/// is the cause of this exception.
		/// </summary>
		/// <param name="message"> The error message that explains the reason for the exception. </param>
		/// <param name="inner"> The exception that is the cause of the current exception. </param>
		public WriteLockDeniedException(string message, Exception inner) : base(message, inner)
		{
		}
	} // WriteLockDeniedException
}
