/*
 * Wraps an otherwise untranslated exception as a CreationFailed error; its message is rebuilt from
 * the inner exception each time ErrorCode is read.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	class UnknownErrorException : TaskInstanceErrorExceptionBase
	{
		/// <summary>
		/// The inner exception must not be null, because its Message is read before the base
		/// constructor runs.
		/// </summary>
		public UnknownErrorException(Exception innerException) : base(innerException.Message, innerException)
		{
		}

		public override ErrorCode ErrorCode
		{
			get
			{
				string message = string.Empty;
				message = GetFirstMessage(InnerException, message);
				CollectAllMessages(ref message, InnerException);
				return new ErrorCode() { Value = TaskInstanceErrorCode.CreationFailed, Message = message };
			}
		}
	}
}
