/*
 * Carries a fatal task-instance error whose ErrorCode property reports
 * FatalPermanentLockForInvalidRedirectionUrl with a message assembled by base-class helpers. The
 * constructor only passes its message and inner exception to the base.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class PermanentLockForMissingRedirectionItemException : TaskInstanceErrorExceptionBase
    {
        public PermanentLockForMissingRedirectionItemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public override ErrorCode ErrorCode
        {
            get
            {
                var message = string.Empty;
                // GetFirstMessage runs before CollectAllMessages, which takes this exception and
                // updates the message by ref.
                message = GetFirstMessage(message);

                CollectAllMessages(ref message, this);

                // Each read of the property builds a fresh ErrorCode.
                return new ErrorCode
                {
                    Value = TaskInstanceErrorCode.FatalPermanentLockForInvalidRedirectionUrl,
                    Message = message
                };
            }
        }
    }
}
