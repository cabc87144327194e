/*
 * Carries a fatal task-instance error whose ErrorCode property pairs the fixed code
 * FatalControllerVaultItemNotFoundException with a message built by base-class helpers. The
 * constructor only forwards its arguments to the base.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class ControllerVaultItemNotFoundException : TaskInstanceErrorExceptionBase
    {
        public ControllerVaultItemNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public override ErrorCode ErrorCode
        {
            get
            {
                var message = string.Empty;
                // GetFirstMessage seeds the text first, and then CollectAllMessages receives this
                // exception and the message by ref.
                message = GetFirstMessage(message);

                CollectAllMessages(ref message, this);

                // A new ErrorCode is built on every read, and nothing is cached.
                return new ErrorCode
                {
                    Value = TaskInstanceErrorCode.FatalControllerVaultItemNotFoundException,
                    Message = message
                };
            }
        }
    }
}
