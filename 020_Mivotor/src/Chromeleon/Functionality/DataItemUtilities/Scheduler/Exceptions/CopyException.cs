/*
 * Marks a copy failure. Its ErrorCode is rebuilt on every read: starting from an empty string, it
 * applies the base helpers GetFirstMessage and CollectAllMessages to this exception and reports
 * the text under ErrorCopyItem.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class CopyException : TaskInstanceErrorExceptionBase
    {
        public CopyException(string message)
            : base(message)
        {
        }

        public override ErrorCode ErrorCode
        {
            get
            {
                string result = string.Empty;
                result = GetFirstMessage(result);
                CollectAllMessages(ref result, this);

                return new ErrorCode { Value = TaskInstanceErrorCode.ErrorCopyItem, Message = result };
            }
        }
    }
}
