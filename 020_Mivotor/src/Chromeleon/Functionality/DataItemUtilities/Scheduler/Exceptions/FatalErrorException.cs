/*
 * Wraps another task-instance error as fatal. It keeps the wrapped exception's message and its
 * error-code message but always reports the FatalErrorException code. The inner exception is the
 * wrapped one's own inner exception when there is one, otherwise the wrapped exception itself.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class FatalErrorException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_TaskInstanceErrorCode;

        public FatalErrorException(TaskInstanceErrorExceptionBase exception) : base(exception.Message, exception.InnerException != null ? exception.InnerException : exception)
        {
            m_TaskInstanceErrorCode = new ErrorCode
            {
                // ReSharper disable once PossibleInvalidCastException
                Value = TaskInstanceErrorCode.FatalErrorException,
                Message = exception.ErrorCode.Message
            };
        }
        public override ErrorCode ErrorCode
        {
            get { return m_TaskInstanceErrorCode; }
        }
    }
}
