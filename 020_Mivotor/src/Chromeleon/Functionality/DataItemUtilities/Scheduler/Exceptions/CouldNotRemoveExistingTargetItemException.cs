/*
 * Exception that turns a failed removal of an existing target item into a scheduler error code,
 * carrying a fatal code value and a message built by base-class helpers.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class CouldNotRemoveExistingTargetItemException : TaskInstanceErrorExceptionBase
    {
        public CouldNotRemoveExistingTargetItemException(string message) : base(message)
        {
        }

        public override Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode ErrorCode
        {
            get
            {
                var message = string.Empty;
                message = GetFirstMessage(message);

                // The message is passed by ref, so this call can extend the text GetFirstMessage
                // returned, using this exception as its input.
                CollectAllMessages(ref message, this);
                // Each read of the property builds a new ErrorCode, always with the same fatal
                // value.
                return new Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode
                {
                    Value = Common.Scheduler.Contracts.Data.TaskInstanceErrorCode.FatalRemovingExistingTargetItemFailed,
                    Message = message
                };
            }
        }
    }
}
