/*
 * Protobuf contracts for the command and result headers exchanged with a TXP creation service.
 * CommandHeaderBase is the common base. Its ProtoInclude tags 1 to 7 let protobuf-net write and
 * restore the concrete subtype behind a CommandHeaderBase reference. Its
 * IsUsingBinarySerializedChunks flag records which useBinary mode produced the chunk data.
 * TxpCreationServiceCommand pairs one header with an operation type and an optional payload Chunk.
 * Each subclass numbers its own fields from 1.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.TxpCreation.Data.Commands
{
    /// <summary>
    /// Each subtype tag must stay unique and unchanged, or data written with one mapping would be
    /// read back as a different header type.
    /// </summary>
    [ProtoContract()]
    [ProtoInclude(1, typeof(RequestTxpCommand))]
    [ProtoInclude(2, typeof(RequestTxpResult))]
    [ProtoInclude(3, typeof(SetRedirectInfoCommand))]
    [ProtoInclude(4, typeof(SetRedirectInfoResult))]
    [ProtoInclude(5, typeof(RemoveXVaultSequenceCommand))]
    [ProtoInclude(6, typeof(RemoveXVaultSequenceResult))]
    [ProtoInclude(7, typeof(RemoveDownloadedXVaultSequenceCommand))]
    public class CommandHeaderBase
    {
        /// <summary>
        /// Field 101 stays clear of the subtype tags 1 to 7, which share this type's field numbers.
        /// </summary>
        [ProtoMember(101)]
        public bool IsUsingBinarySerializedChunks;
    }




    [ProtoContract]
    public class TxpCreationServiceCommand
    {
        #region methods

        public TxpCreationServiceCommand()
        { }
        /// <summary>
        /// The header can only be set here or by deserialization, because the backing field is
        /// readonly.
        /// </summary>
        public TxpCreationServiceCommand(CommandHeaderBase commandHeader, OperationTypeEnum type)
        {
            m_CommandHeader = commandHeader;
            CommandType = type;
        }

        #endregion

        #region properties

        public CommandHeaderBase CommandHeader
        {
            get { return m_CommandHeader; }
        }

        [ProtoMember(3)]
        public OperationTypeEnum CommandType { get; private set; }


        public Chunk CommandData
        {
            get { return m_CommandData; }
            set { m_CommandData = value; }
        }

        #endregion

        #region fields

        /// <summary>
        /// Protobuf writes the private backing fields as fields 1 and 2 and the CommandType
        /// property as field 3.
        /// </summary>
        [ProtoMember(1)]
        private Chunk m_CommandData;

        [ProtoMember(2)] 
        private readonly CommandHeaderBase m_CommandHeader;

        #endregion

    }

    [ProtoContract]
    public class RequestTxpCommand : CommandHeaderBase
    {
        #region methods

        public RequestTxpCommand()
        { }

        /// <summary>
        /// The useBinary argument goes into the base flag, which tells the receiver how the chunk
        /// data was serialized.
        /// </summary>
        public RequestTxpCommand(bool useBinary, Uri seqUrl, Uri contUrl)
        {
            SequenceUrl = seqUrl;
            ControllerUrl = contUrl;
            IsUsingBinarySerializedChunks = useBinary;
        }

        #endregion

        #region properties

        [DataMember]
        [ProtoMember(1)]
        public Uri SequenceUrl;

        [DataMember]
        [ProtoMember(2)]
        public Uri ControllerUrl;
        #endregion
    }

    [DataContract]
    [ProtoContract]
    public class SetRedirectInfoCommand : CommandHeaderBase
    {
        #region methods

        public SetRedirectInfoCommand()
        { }

        /// <summary>
        /// Stores the given Url and count, together with the chunk-format flag.
        /// </summary>
        public SetRedirectInfoCommand(bool useBinary, Uri url, int numberOfChunks)
        {
            Url = url;
            NumberOfChunks = numberOfChunks;
            IsUsingBinarySerializedChunks = useBinary;
        }

        #endregion

        #region properties

        [DataMember]
        [ProtoMember(1)]
        public Uri Url;

        [DataMember]
        [ProtoMember(2)]
        public int NumberOfChunks;
        #endregion
    }

    /// <summary>
    /// Carries only the inherited chunk-format flag.
    /// </summary>
    [ProtoContract]
    public class SetRedirectInfoResult : CommandHeaderBase
    {
    }

    [ProtoContract]
    public class RequestTxpResult : CommandHeaderBase
    {
        /// <summary>
        /// Serialized as field 1 of this subtype.
        /// </summary>
        [ProtoMember(1)]
        public bool IsQueued;
    }
    
    [ProtoContract]
    public class RemoveDownloadedXVaultSequenceCommand : CommandHeaderBase
    {
    }

    [ProtoContract]
    public class RemoveXVaultSequenceCommand : CommandHeaderBase
    {
    }
    [ProtoContract]
    public class RemoveXVaultSequenceResult : CommandHeaderBase
    {
        [ProtoMember(1)]
        public bool IsQueued;
    }
}
