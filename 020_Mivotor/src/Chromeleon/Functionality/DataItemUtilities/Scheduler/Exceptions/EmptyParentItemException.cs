/*
 * Reports an empty parent item as a CreationFailed error that carries the constructor's message;
 * the ErrorCode is built once and reused on every read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class EmptyParentItemException : TaskInstanceErrorExceptionBase
	{
		private readonly ErrorCode m_ErrorCode;

		public EmptyParentItemException(string message) : base(message)
		{
			m_ErrorCode = new ErrorCode
			{
				Value = TaskInstanceErrorCode.CreationFailed,
				Message = message
			};
		}

		public override ErrorCode ErrorCode
		{
			get
			{
				return m_ErrorCode;
			}
		}
	}    
}
