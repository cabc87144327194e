/*
 * Thrown by ActionHandlerUtil.CheckDatabaseSchemaVersion when the parent item's data source schema
 * is older than the required version. Its ErrorCode reports FatalNotSupportedSourceDataVault with
 * the message.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class NotSupportedDataVaultVersionException : TaskInstanceErrorExceptionBase
    {
        public NotSupportedDataVaultVersionException(string message) : base(message)
        {
        }

        public override ErrorCode ErrorCode => new ErrorCode
        {
            Value = TaskInstanceErrorCode.FatalNotSupportedSourceDataVault,
            Message = Message
        };
    }
}
