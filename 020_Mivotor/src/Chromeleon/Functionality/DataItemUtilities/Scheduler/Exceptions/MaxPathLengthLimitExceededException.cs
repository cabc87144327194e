/*
 * Reports an exceeded path length limit with the FatalMaxPathLengthLimitExceededException code and
 * the exception's own message, building a new ErrorCode on every read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class MaxPathLengthLimitExceededException : TaskInstanceErrorExceptionBase
	{
		public MaxPathLengthLimitExceededException(string message) : base(message)
		{
		}
		public override ErrorCode ErrorCode
		{
			get
			{
				return new ErrorCode() { Value = TaskInstanceErrorCode.FatalMaxPathLengthLimitExceededException, Message = Message };
			}
		}
	}
}
