using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    /// <summary>
    /// This exception is thrown when an defined action by the user is not supported. Reason may be that the corresponding extension
    /// has been removed or is not supported anymore. Or there was a known issue while running regress and generate report actions at the same time. 
    /// It must not be used for unknown issues within an extension.
    /// </summary>
    class NotSupportedActionException : TaskInstanceErrorExceptionBase
    {
        /// <summary>
        /// The error code is built once in the constructor, so every read returns the same
        /// instance.
        /// </summary>
        private readonly ErrorCode m_ErrorCode;

        public NotSupportedActionException(string message)
            : base(message)
        {
            m_ErrorCode = new ErrorCode
            {
                Value=TaskInstanceErrorCode.FatalUnsupportedFeatureException,
                Message = message
            };
        }

        public override ErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
        }
    }

    /// <summary>
    /// This exception is thrown when a defined action in the action list does not support a defined item type.
    /// </summary>
    class NotSupportedItemTypeException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_ErrorCode;

        public NotSupportedItemTypeException(string message)
            : base(message)
        {
            // This shares the NotSupportedAction code with NotSupportedActionException; callers
            // can tell the two apart only by exception type or message.
            m_ErrorCode = new ErrorCode
            {
                Value = TaskInstanceErrorCode.FatalUnsupportedFeatureException,
                Message = message
            };
        }

        public override ErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
        }
    }

    /// <summary>
    /// This exception is thrown when a source or custom property item is of an unsupported type.
    /// </summary>
    class NotSupportedTaskObjectHandleException : TaskInstanceErrorExceptionBase
    {
        public NotSupportedTaskObjectHandleException(string message)
            : base(message)
        {
        }

        public override ErrorCode ErrorCode
        {
            // Unlike the other two exceptions, a new ErrorCode is built on each read, taking the
            // text from Message.
            get { return new ErrorCode { Value=TaskInstanceErrorCode.FatalUnsupportedObjectHandle,Message = Message}; }
        }
    }
}
