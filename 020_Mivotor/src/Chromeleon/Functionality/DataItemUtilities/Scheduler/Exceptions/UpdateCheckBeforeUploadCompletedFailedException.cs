/*
 * Reports a failed update check before upload completion with the
 * ErrorCheckBeforeUploadCompletedFailed code and this exception's message, creating a new
 * ErrorCode on each read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class UpdateCheckBeforeUploadCompletedFailedException : TaskInstanceErrorExceptionBase
	{
		public UpdateCheckBeforeUploadCompletedFailedException(string message) : base(message)
		{
		}
		public override ErrorCode ErrorCode
		{
			get
			{
				return new ErrorCode() { Value = TaskInstanceErrorCode.ErrorCheckBeforeUploadCompletedFailed, Message = Message };
			}
		}
	}
}
