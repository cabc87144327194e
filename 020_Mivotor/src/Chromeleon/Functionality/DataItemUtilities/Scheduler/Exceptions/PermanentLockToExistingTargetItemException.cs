/*
 * Reports a permanent lock that points to an existing target item as NotUpdatable, putting this
 * exception's message in a new ErrorCode on each read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class PermanentLockToExistingTargetItemException : TaskInstanceErrorExceptionBase
	{
		public PermanentLockToExistingTargetItemException(string message) : base(message)
		{
		}
		public override ErrorCode ErrorCode
		{
			get
			{
				return new ErrorCode { Value = TaskInstanceErrorCode.NotUpdatable, Message = Message };
			}
		}
	}
}
