using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    /// <summary>
    /// Exception that is thrown if the versioning is disabled on data vault.
    /// </summary>
    internal class VersioningDisabledException : TaskInstanceErrorExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersioningDisabledException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public VersioningDisabledException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Gets an error code that can be stored in the task instance error information.
        /// </summary>
        public override Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode ErrorCode
            => new ErrorCode
            {
                Value = TaskInstanceErrorCode.FatalErrorVersioningDisabled,
                Message = Message
            };
    }
}
