using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    /// <summary>
    ///     Exception that encapsulates exceptions thrown during Upload raw data backup actions.
    /// </summary>
    internal class FatalErrorCopyException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_TaskInstanceErrorCode;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalErrorCopyException"/> class.
        /// </summary>
        public FatalErrorCopyException(Exception exception)
            : base(exception.Message, exception.InnerException != null ? exception.InnerException : exception)
        {
            // The message starts from GetFirstMessage and then collects the messages of the whole
            // exception chain into one text for the stored error code.
            String message = string.Empty;
            message = GetFirstMessage(message);
            CollectAllMessages(ref message, exception);

            m_TaskInstanceErrorCode = new ErrorCode()
            {
                Value = TaskInstanceErrorCode.FatalErrorCopyItem,
                Message = message
            };
        }

        /// <summary>
        ///     Gets an error code that can be stored in the task instance error information.
        /// </summary>
        public override Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode ErrorCode =>
            m_TaskInstanceErrorCode;
    }
}
