/*
 * Reports that a controller vault item has a different original as a NotUpdatable error code,
 * building a new ErrorCode on each read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class ControllerVaultHasDifferentOriginalException : TaskInstanceErrorExceptionBase
	{
		public ControllerVaultHasDifferentOriginalException(string message) : base(message)
		{
		}
		public override ErrorCode ErrorCode
		{
			get
			{
				string message = string.Empty;
				message = GetFirstMessage( message);
				// Here the exception itself, not an inner one, is handed to CollectAllMessages.
				CollectAllMessages(ref message, this);
				return new ErrorCode { Value = TaskInstanceErrorCode.NotUpdatable, Message = message};
			}
		}
	}
}
