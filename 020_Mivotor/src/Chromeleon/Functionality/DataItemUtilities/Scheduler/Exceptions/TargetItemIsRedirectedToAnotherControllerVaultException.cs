/*
 * Reports a target item redirected to another controller vault as NotUpdatable, the code also used
 * for the permanent-lock and different-original cases, and carries this exception's message.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class TargetItemIsRedirectedToAnotherControllerVaultException : TaskInstanceErrorExceptionBase
	{
		public TargetItemIsRedirectedToAnotherControllerVaultException(string message) : base(message)
		{
		}
		public override ErrorCode ErrorCode
		{
			get
			{
				var errorCode = new ErrorCode
				{
					Value = TaskInstanceErrorCode.NotUpdatable,
					Message = Message
				};
				return errorCode;
			}
		}
	}
}
