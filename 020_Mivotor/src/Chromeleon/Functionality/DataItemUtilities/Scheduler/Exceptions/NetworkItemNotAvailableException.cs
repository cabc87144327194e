/*
 * Error for a task instance whose network item is not reachable. Each read of ErrorCode builds a
 * new ErrorCode that pairs TaskInstanceErrorCode.NetworkPath with this exception's Message.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    public class NetworkItemNotAvailableException : TaskInstanceErrorExceptionBase
    {
        public NetworkItemNotAvailableException(string message)
            : base(message)
        {
        }

        public override ErrorCode ErrorCode
        {
            get { return new ErrorCode {Value = TaskInstanceErrorCode.NetworkPath, Message = this.Message}; }
        }
    }
}
