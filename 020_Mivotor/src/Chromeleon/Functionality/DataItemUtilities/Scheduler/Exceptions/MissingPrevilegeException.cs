/*
 * Exception for a scheduler task that fails because user privileges are missing. Its ErrorCode
 * yields a newly built ErrorCode with FatalMissingUserPrevileges and the exception message on
 * every read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class MissingPrevilegeException : TaskInstanceErrorExceptionBase
    {
        public MissingPrevilegeException(string message) : base(message)
        {
        }

        public override ErrorCode ErrorCode => new ErrorCode
        {
            Value = TaskInstanceErrorCode.FatalMissingUserPrevileges,
            Message = Message
        };
    }
}
