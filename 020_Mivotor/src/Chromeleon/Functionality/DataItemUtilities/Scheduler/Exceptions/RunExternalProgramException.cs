using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    /// <summary>
    ///     Exception that is thrown while running an external program as action.
    /// </summary>
    public class RunExternalProgramException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_ErrorCode;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunExternalProgramException"/> class.
        /// </summary>
        public RunExternalProgramException(string message)
            : base(message)
        {
            // The error code is built once from the constructor message, so ErrorCode always
            // returns the same instance.
            m_ErrorCode = new ErrorCode()
            {
                Value = TaskInstanceErrorCode.RunExternalProgramActionError,
                Message = message
            };
        }

        /// <summary>
        ///     Gets an error code that shows problem details while redirectedItem is executed in Task.
        /// </summary>
        public override Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode ErrorCode => m_ErrorCode;
    }
}
