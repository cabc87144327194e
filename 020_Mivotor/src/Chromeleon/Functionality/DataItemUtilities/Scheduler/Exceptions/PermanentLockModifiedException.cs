/*
 * Reports a modified permanent lock with the FatalModifiedPermanentLock code; it is created either
 * from a message or by wrapping another exception.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class PermanentLockModifiedException : TaskInstanceErrorExceptionBase
	{
		public PermanentLockModifiedException(string message) : base(message)
		{
		}

		public PermanentLockModifiedException(System.Exception innerException) : base(innerException.Message, innerException)
		{
		}

		public override ErrorCode ErrorCode
		{
			get
			{
				string message = string.Empty;
				// With a wrapped exception, the message is assembled from it through the base
				// helpers; an instance made from a message alone uses Message directly.
				if (InnerException != null)
				{
					message = GetFirstMessage(InnerException, message);
					CollectAllMessages(ref message, InnerException);
				}
				else
				{
					message = Message;
				}
				return new ErrorCode { Value = TaskInstanceErrorCode.FatalModifiedPermanentLock, Message = message };
			}
		}
	}
}
