/*
 * Exception for a scheduler task whose item changed before its download completed. Its ErrorCode
 * carries FatalModifiedBeforeDownloadCompleted plus the message, and is rebuilt on each read.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class ModifiedBeforeDownloadCompletedException : TaskInstanceErrorExceptionBase
    {
        public ModifiedBeforeDownloadCompletedException(string message) : base(message)
        {
        }

        public override ErrorCode ErrorCode => new ErrorCode
        {
            Value = TaskInstanceErrorCode.FatalModifiedBeforeDownloadCompleted,
            Message = Message
        };
    }
}
