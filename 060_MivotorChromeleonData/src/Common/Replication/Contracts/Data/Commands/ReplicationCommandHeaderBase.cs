// Base of the replication command and result headers; no file declared it. Like 012's
// TxpCreation CommandHeaderBase: the subtypes are protobuf includes (tags 1 on, in name order;
// a new header takes the next free tag) and field 101 tells how the chunks are serialized.
using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    // Protobuf-net writes each subtype under the field number of its include tag, so a tag, once
    // used, must keep its type. Renumbering the list to keep name order after inserting a header
    // would make data serialized with the old numbers read back as another type. The includes
    // cover commands, results and GetLastUploadedTxpCommandData alike, so a header deserialized as
    // CommandHeaderBase comes back as its concrete type. Tag 101 of IsUsingBinarySerializedChunks
    // shares this message's field numbers with the include tags, so the includes must stay clear
    // of 101.
    [DataContract]
    [ProtoContract]
    [ProtoInclude(1, typeof(CancelOperationCommand))]
    [ProtoInclude(2, typeof(CancelOperationResult))]
    [ProtoInclude(3, typeof(CleanUpTempDataCommand))]
    [ProtoInclude(4, typeof(CleanUpTempDataResult))]
    [ProtoInclude(5, typeof(DatabaseTransactionCommitCommand))]
    [ProtoInclude(6, typeof(DatabaseTransactionCommitResult))]
    [ProtoInclude(7, typeof(DatabaseTransactionRollbackCommand))]
    [ProtoInclude(8, typeof(DatabaseTransactionRollbackResult))]
    [ProtoInclude(9, typeof(DownloadTxpCommand))]
    [ProtoInclude(10, typeof(DownloadTxpResult))]
    [ProtoInclude(11, typeof(GetDataVaultPropertiesCommand))]
    [ProtoInclude(12, typeof(GetDataVaultPropertiesResult))]
    [ProtoInclude(13, typeof(GetDownloadOperationIdCommand))]
    [ProtoInclude(14, typeof(GetDownloadOperationIdResult))]
    [ProtoInclude(15, typeof(GetLastUploadedTxpCommand))]
    [ProtoInclude(16, typeof(GetLastUploadedTxpCommandData))]
    [ProtoInclude(17, typeof(GetLastUploadedTxpResult))]
    [ProtoInclude(18, typeof(GetOperationStatusCommand))]
    [ProtoInclude(19, typeof(GetOperationStatusResult))]
    [ProtoInclude(20, typeof(GetServerInfoCommand))]
    [ProtoInclude(21, typeof(GetServerInfoResult))]
    [ProtoInclude(22, typeof(GetSyncOperationIdCommand))]
    [ProtoInclude(23, typeof(GetSyncOperationIdResult))]
    [ProtoInclude(24, typeof(GetUploadOperationIdCommand))]
    [ProtoInclude(25, typeof(GetUploadOperationIdResult))]
    [ProtoInclude(26, typeof(GetUploadedTxpCommand))]
    [ProtoInclude(27, typeof(GetUploadedTxpResult))]
    [ProtoInclude(28, typeof(IsAlreadyUploadingCommand))]
    [ProtoInclude(29, typeof(IsAlreadyUploadingResult))]
    [ProtoInclude(30, typeof(IsValidTaskIdentifierCommand))]
    [ProtoInclude(31, typeof(IsValidTaskIdentifierResult))]
    [ProtoInclude(32, typeof(RemoveOperationCommand))]
    [ProtoInclude(33, typeof(RemoveOperationResult))]
    [ProtoInclude(34, typeof(RemoveRedirectInfoCommand))]
    [ProtoInclude(35, typeof(RemoveRedirectInfoResult))]
    [ProtoInclude(36, typeof(ReplicateCommand))]
    [ProtoInclude(37, typeof(ReplicateResult))]
    [ProtoInclude(38, typeof(SaveTxpCommand))]
    [ProtoInclude(39, typeof(SaveTxpResult))]
    [ProtoInclude(40, typeof(SetRedirectInfoCommand))]
    [ProtoInclude(41, typeof(SetRedirectInfoResult))]
    [ProtoInclude(42, typeof(TransmitTxpCommand))]
    [ProtoInclude(43, typeof(WaitForTxpExecutionCommand))]
    [ProtoInclude(44, typeof(WaitForTxpExecutionResult))]
    public class CommandHeaderBase
    {
        /// <summary>
        /// Tells the receiver whether the chunk data uses protobuf (true) or DataContract XML
        /// (false).
        /// </summary>
        [DataMember]
        [ProtoMember(101)]
        public bool IsUsingBinarySerializedChunks;
    }
}
