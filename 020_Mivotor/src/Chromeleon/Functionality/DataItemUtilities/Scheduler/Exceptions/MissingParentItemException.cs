/*
 * Exception mapped to the CreationFailed task error code. Unlike the sibling exceptions that
 * rebuild it on each read, this one creates its ErrorCode once in the constructor, so every read
 * returns the same object holding the constructor's message.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class MissingParentItemException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_ErrorCode;

        public MissingParentItemException(string message) : base(message)
        {
            m_ErrorCode = new ErrorCode
                          {
                              Value = TaskInstanceErrorCode.CreationFailed,
                              Message = message
                          };
        }

        public override ErrorCode ErrorCode => m_ErrorCode;
    }
}
