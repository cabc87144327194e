/*
 * Exception for a scheduler task that reports a failure while releasing a temporary lock. Its
 * ErrorCode returns a new ErrorCode with ErrorReleaseTemporaryLock and the message each time it is
 * read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class ReleaseTemporaryLockException : TaskInstanceErrorExceptionBase
    {
        public ReleaseTemporaryLockException(string message) : base(message)
        {
        }

        public override ErrorCode ErrorCode => new ErrorCode
        {
            Value = TaskInstanceErrorCode.ErrorReleaseTemporaryLock,
            Message = Message
        };
    }
}
