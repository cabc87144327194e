/*
 * Exception for a scheduler task that reports a temporary lock as an error. Its ErrorCode pairs
 * ErrorIsTemporarlyLocked with the message and is built anew on every read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class IsAlreadyLockException : TaskInstanceErrorExceptionBase
	{
		public IsAlreadyLockException(string message) : base(message)
		{
		}

		public override ErrorCode ErrorCode => new ErrorCode
		{
			Value = TaskInstanceErrorCode.ErrorIsTemporarlyLocked,
			Message = Message
		};
	}
}
