/*
 * Defines a task-instance error exception whose ErrorCode property builds a new ErrorCode on each
 * read. That code pairs the FatalTargetParentIsNotLocked value with the exception's own message,
 * so reporters receive both together.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    class ParentItemOfControllerVaultItemIsNotTemporarlyLockedException : TaskInstanceErrorExceptionBase
    {
        public ParentItemOfControllerVaultItemIsNotTemporarlyLockedException(string message)
            : base(message)
        {
        }

        public override ErrorCode ErrorCode
        {
            get
            {
                return new ErrorCode()
                {
                    Value = TaskInstanceErrorCode.FatalTargetParentIsNotLocked,
                    Message = Message
                };
            }
        }
    }
}
