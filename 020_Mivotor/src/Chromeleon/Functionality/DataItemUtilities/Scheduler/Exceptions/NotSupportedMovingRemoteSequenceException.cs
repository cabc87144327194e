/*
 * Exception carrying the OnlyAllowedMovingSequenceFromLocalToRemoteException task error code. The
 * ErrorCode object is created once in the constructor from the message argument and kept in a
 * readonly field, so repeated reads return the same instance.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class NotSupportedMovingRemoteSequenceException : TaskInstanceErrorExceptionBase
    {
        private readonly ErrorCode m_ErrorCode;

        public NotSupportedMovingRemoteSequenceException(string message) : base(message)
        {
            m_ErrorCode = new ErrorCode
            {
                Value = TaskInstanceErrorCode.OnlyAllowedMovingSequenceFromLocalToRemoteException,
                Message = message
            };
        }

        public override ErrorCode ErrorCode => m_ErrorCode;
    }
}
