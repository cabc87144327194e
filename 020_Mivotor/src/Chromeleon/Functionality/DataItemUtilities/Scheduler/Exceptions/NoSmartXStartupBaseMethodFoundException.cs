/*
 * Task-instance error raised when no SmartX startup base method is found. Its error code has the
 * value FatalNoSmartXStartupBaseMethodFound and carries the same message as the exception.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class NoSmartXStartupBaseMethodFoundException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_ErrorCode;

        public NoSmartXStartupBaseMethodFoundException(string message) : base(message)
        {
            // ReSharper disable once PossibleInvalidCastException
            m_ErrorCode = new ErrorCode { Value = TaskInstanceErrorCode.FatalNoSmartXStartupBaseMethodFound, Message = message };
        }

        public override ErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
        }
    }
}
