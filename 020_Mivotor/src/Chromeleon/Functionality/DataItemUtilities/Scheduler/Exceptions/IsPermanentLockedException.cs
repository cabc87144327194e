/*
 * Exception for a scheduler task that reports the FatalIsPermanentLocked code. Each read of
 * ErrorCode builds a fresh ErrorCode carrying that value and the message passed to the
 * constructor.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class IsPermanentLockedException : TaskInstanceErrorExceptionBase
    {
        public IsPermanentLockedException(string message) : base(message)
        {
        }

        public override ErrorCode ErrorCode => new ErrorCode
        {
            Value = TaskInstanceErrorCode.FatalIsPermanentLocked,
            Message = Message
        };
    }
}
