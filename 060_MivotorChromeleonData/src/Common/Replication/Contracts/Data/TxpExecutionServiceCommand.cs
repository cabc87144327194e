/*
 * Envelope for one command sent to the execution service: a header object, an operation type and
 * an optional data chunk whose meaning depends on that type. The header field is declared as
 * CommandHeaderBase, and the KnownType list tells the data contract serializer which derived
 * header types to expect there. Both serializers use the private fields for header and data, while
 * the public properties only expose them.
 */
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// This is how we communication to the instrument
    /// </summary>
    [ProtoContract, 
     DataContract,  
     KnownType(typeof (GetDataVaultPropertiesCommand)), 
     KnownType(typeof (GetDownloadOperationIdCommand)), 
     KnownType(typeof (GetOperationStatusCommand)), 
     KnownType(typeof (GetServerInfoCommand)), 
     KnownType(typeof (GetSyncOperationIdCommand)),
     KnownType(typeof (GetUploadOperationIdCommand)), 
     KnownType(typeof (GetUploadedTxpCommand)), 
     KnownType(typeof (DatabaseTransactionCommitCommand)),
     KnownType(typeof (DatabaseTransactionRollbackCommand)), 
     KnownType(typeof (DownloadTxpCommand)),
     KnownType(typeof (GetLastUploadedTxpCommand)),
     KnownType(typeof (TransmitTxpCommand)),
     KnownType(typeof (RemoveOperationCommand)),
     KnownType(typeof(IsValidTaskIdentifierCommand))]
    public class TxpExecutionServiceCommand
    {
        [DataMember(Name = "CommandData")]
        [ProtoMember(1)]
        private Chunk m_CommandData;

        [DataMember(Name = "CommandHeader")]
        [ProtoMember(2)]
        private CommandHeaderBase m_CommandHeader;

        /// <summary>
        /// Used by serializers; it leaves header, type and data unset.
        /// </summary>
        public TxpExecutionServiceCommand()
        {
        }

        public TxpExecutionServiceCommand(
            CommandHeaderBase commandHeader,
            OperationTypeEnum type)
        {
            m_CommandHeader = commandHeader;
            CommandType = type;
        }

        public CommandHeaderBase CommandHeader
        {
            get { return m_CommandHeader; }
        }

        /// <summary>
        /// The private setter means the type can only come from the constructor or from
        /// deserialization.
        /// </summary>
        [ProtoMember(3)]
        [DataMember(Name = "CommandType")]
        public OperationTypeEnum CommandType { get; private set; }

        /// <summary>
        /// Arbitrary command data; depends on command type
        /// </summary>
        public Chunk CommandData
        {
            // The data chunk is set separately from the constructor, so a command can be sent
            // without any data.
            get { return m_CommandData; }
            set { m_CommandData = value; }
        }
    }
}
