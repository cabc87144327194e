/*
 * Exception whose ErrorCode reports FatalCheckBeforeDownloadCompletedFailed together with the
 * exception message. As with most of these task exceptions, the ErrorCode object is rebuilt on
 * every property read and is not stored.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class UpdateCheckBeforeDownloadCompletedFailedException : TaskInstanceErrorExceptionBase
    {
        public UpdateCheckBeforeDownloadCompletedFailedException(string message) : base(message)
        {
        }

        public override ErrorCode ErrorCode => new ErrorCode
        {
            Value = TaskInstanceErrorCode.FatalCheckBeforeDownloadCompletedFailed,
            Message = Message
        };
    }
}
