/*
 * Wraps an exception as a task-instance error that reports the NotSupported code together with the
 * wrapped exception's message.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    using System;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

    /// <summary>
    /// The item is not supported
    /// </summary>
    internal class NotSupportedErrorException : TaskInstanceErrorExceptionBase
    {
        #region Constructors

        /// <summary>
        /// The exception argument must not be null, because its Message is read for the base
        /// constructor call.
        /// </summary>
        public NotSupportedErrorException(Exception exception)
            : base(exception.Message, exception)
        {
        }

        #endregion

        #region Overrides

        public override ErrorCode ErrorCode
        {
            // A new ErrorCode is built on each read.
            get { return new ErrorCode { Value = TaskInstanceErrorCode.NotSupported, Message = Message }; }
        }

        #endregion
    }
}
