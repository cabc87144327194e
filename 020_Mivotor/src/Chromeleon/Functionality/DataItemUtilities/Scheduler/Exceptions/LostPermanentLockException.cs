/*
 * Thrown by ActionHandlerUtil when a remote item has lost its redirect URL and does not refer to
 * itself. Its ErrorCode reports FatalLostPermanentLockException together with the message.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class LostPermanentLockException : TaskInstanceErrorExceptionBase
	{
		public LostPermanentLockException(string message) : base(message)
		{
		}

		public override ErrorCode ErrorCode => new ErrorCode
		{
			Value = TaskInstanceErrorCode.FatalLostPermanentLockException,
			Message = Message
		};
	}
}
